using UnityEngine;
using System;
using System.Collections;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;

public class ServerManager : MonoBehaviour
{
    /// <summary>
    /// True until the save file on the server has been handed to DatabaseManager.
    /// </summary>
    public static bool WaitForLog = true;

    IEnumerator Start()
    {
        GS.SignIn();

        // DatabaseManager creates the user in its Start
        while (DatabaseManager.currentUser == null)
        {
            yield return null;
        }

        new FileRequest(DatabaseManager.m_saveFileName).Download(OnSaveFileDownloaded);
    }

    void OnSaveFileDownloaded(FileResponse response)
    {
        DatabaseManager.OnSaveFileDownloaded(response.Data);
    }

    public static void UploadFile(byte[] data, string name)
    {
        new FileRequest(name).Upload(data);
    }
}

public class ServerCommunication
{
    public static DateTime CurrentDateTime
    {
        get
        {
            return GS.ServerTime;
        }
    }
}
