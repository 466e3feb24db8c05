using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

public class DownloadManager : MonoSingleton<DownloadManager>
{
    /// <summary>
    /// Reads fileName from the streaming assets, or from the persistent data folder when
    /// isPersistent; a failed read calls errorCallback instead of callback.
    /// </summary>
    public void ResourceLoadText(string fileName, Action<string> callback, Action errorCallback, bool isPersistent)
    {
        string filePath = (isPersistent ? Application.persistentDataPath : Application.streamingAssetsPath) + "/" + fileName;
        StartCoroutine(LoadText(filePath, callback, errorCallback));
    }

    private IEnumerator LoadText(string filePath, Action<string> callback, Action errorCallback)
    {
        using (UnityWebRequest request = UnityWebRequest.Get(filePath))
        {
            yield return request.SendWebRequest();
            if (request.result != UnityWebRequest.Result.Success)
            {
                MDebug.LogError("Download " + filePath + " Error : " + request.error);
                errorCallback?.Invoke();
                yield break;
            }
            callback?.Invoke(request.downloadHandler.text);
        }
    }
}
