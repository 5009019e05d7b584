// Stands in for the GameSparks SDK's connection to the game's server (GameSparks.Core.GS): the server is a folder on this machine.
using System;
using System.IO;
using UnityEngine;

namespace GameSparks.Core
{
    public static class GS
    {
        static string m_folder;

        /// <summary>
        /// The folder that holds the server's files. Default: a "server" folder inside Application.persistentDataPath.
        /// </summary>
        public static string Folder
        {
            get { return m_folder ?? Path.Combine(Application.persistentDataPath, "server"); }
            set { m_folder = value; }
        }

        /// <summary>
        /// The server's clock.
        /// </summary>
        public static DateTime ServerTime
        {
            get { return DateTime.Now; }
        }

        /// <summary>
        /// Signs the device in: its space on the server is opened.
        /// </summary>
        public static void SignIn()
        {
            Directory.CreateDirectory(Folder);
        }
    }
}
