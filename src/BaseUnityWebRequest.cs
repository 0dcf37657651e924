using System;
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// 请求完成回调，失败时 uwr.error 不为空
/// </summary>
public delegate void DelWebRequestCallback(UnityWebRequest uwr);

/// <summary>
/// 图片下载回调，成功时 error 为空
/// </summary>
public delegate void DelGetTextureCallback(string error, Texture2D texture);

/// <summary>
/// Web requests run as coroutines on this object; each callback gets the finished request.
/// </summary>
public class BaseUnityWebRequest : MonoBehaviour
{
    public void Get(string url, DelWebRequestCallback callback)
    {
        StartCoroutine(Send(UnityWebRequest.Get(url), callback));
    }

    public void Post(string url, WWWForm form, DelWebRequestCallback callback)
    {
        StartCoroutine(Send(UnityWebRequest.Post(url, form), callback));
    }

    /// <summary>
    /// keys and values pair up by index.
    /// </summary>
    public WWWForm GetForm(string[] keys, string[] values)
    {
        WWWForm form = new WWWForm();
        for (int i = 0; i < keys.Length; i++)
        {
            form.AddField(keys[i], values[i]);
        }
        return form;
    }

    /// <summary>
    /// progress is reported every frame until done; a timeout of 0 waits without limit.
    /// </summary>
    public void GetTexture(string url, Action<float> progress, DelGetTextureCallback callback, int timeout)
    {
        StartCoroutine(LoadTexture(url, progress, callback, timeout));
    }

    /// <summary>
    /// The bytes are written to savePath only when the request succeeds.
    /// </summary>
    public void Download(string url, string savePath, DelWebRequestCallback callback)
    {
        StartCoroutine(Send(UnityWebRequest.Get(url), (UnityWebRequest uwr) =>
        {
            if (string.IsNullOrEmpty(uwr.error))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(savePath));
                File.WriteAllBytes(savePath, uwr.downloadHandler.data);
            }
            callback?.Invoke(uwr);
        }));
    }

    IEnumerator Send(UnityWebRequest uwr, DelWebRequestCallback callback)
    {
        yield return uwr.SendWebRequest();
        callback?.Invoke(uwr);
    }

    IEnumerator LoadTexture(string url, Action<float> progress, DelGetTextureCallback callback, int timeout)
    {
        UnityWebRequest uwr = UnityWebRequestTexture.GetTexture(url);
        uwr.timeout = timeout;
        UnityWebRequestAsyncOperation operation = uwr.SendWebRequest();
        while (!operation.isDone)
        {
            progress?.Invoke(operation.progress);
            yield return null;
        }
        callback?.Invoke(uwr.error, string.IsNullOrEmpty(uwr.error) ? DownloadHandlerTexture.GetContent(uwr) : null);
    }
}
