// Stands in for the GameSparks SDK's file requests (GameSparks.Api.Requests): upload and download of a named file on the server.
using System;
using System.IO;
using GameSparks.Api.Responses;
using GameSparks.Core;

namespace GameSparks.Api.Requests
{
    public class FileRequest
    {
        string m_name;

        public FileRequest(string name)
        {
            m_name = name;
        }

        string ServerPath
        {
            get { return Path.Combine(GS.Folder, m_name); }
        }

        public void Upload(byte[] data)
        {
            File.WriteAllBytes(ServerPath, data);
        }

        /// <summary>
        /// Answers with the file's bytes, or with no data when the server has no such file.
        /// </summary>
        public void Download(Action<FileResponse> onResponse)
        {
            onResponse(new FileResponse(File.Exists(ServerPath) ? File.ReadAllBytes(ServerPath) : null));
        }
    }
}
