/*
 * Static network helpers built on the legacy WWW class and UnityWebRequest. Downloads either block
 * the calling thread by spinning on isDone or run as coroutines that report progress each frame. A
 * successful download goes through InstallFile, which replaces the file at the target path and
 * then calls back with true; a failure logs and calls back with false. GET and POST helpers pass
 * the response text to a callback. DownLoadBigFile resumes a partial file with an HTTP Range
 * request.
 */
using UnityEngine;

using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

using UnityEngine.UI;
using UnityEngine.Networking;

public class WebTools : MonoBehaviour {


    /// <summary>
    /// Any existing file is deleted first and then the whole byte array is written; the callback
    /// runs only after the stream is closed, and an IO exception stops it from running.
    /// </summary>
    private static void InstallFile(string path, byte[] bytes, Action action = null) {
        var fileinfo = new FileInfo(path);

        if (File.Exists(path)) {
            Debug.Log("删除旧文件："+path);
            File.Delete(path);
        }
        using (Stream stream = fileinfo.Create()) {
            stream.Write(bytes, 0, bytes.Length);
        }
        Debug.Log("保存文件：" + path);

        action?.Invoke();
    }


    //同步方式下载，应用于热更新、下载等
    public static void NowDownFile(string url, string path, Action<bool> action = null) {
        // The empty loop spins until the request completes, so the calling thread is blocked for
        // the whole download.
        WWW www = new WWW(url);
        while (!www.isDone) {
        }
        if (string.IsNullOrEmpty(www.error)) {

            InstallFile(path, www.bytes, () => {
                action?.Invoke(true);
            });

        } else {
            Debug.LogError("下载错误:" + www.error);
            action?.Invoke(false);
        }
    }


    //协程下载，应用于热更新、资源更新等
    public static IEnumerator DownLoadFile(string url, string path, Action<bool> action = null, Action<float> progressAction = null) {

        WWW www = new WWW(url);

        while (!www.isDone) {
            // Progress, from 0 to 1, is reported once per frame after the frame ends.
            yield return new WaitForEndOfFrame();
            progressAction?.Invoke(www.progress);
        }
        yield return www;

        if (string.IsNullOrEmpty(www.error)) {
            Debug.Log("下载完成，开始保存到本地");
            InstallFile(path, www.bytes, () => {
                action?.Invoke(true);
            });
        } else {
            Debug.LogError("下载错误:" + www.error);
            action?.Invoke(false);
        }
    }


    //协程下载，应用于热更新、资源更新等
    public static IEnumerator DownLoadFile(string url, string path, Slider slider, Action<bool> action = null) {
        WWW www = new WWW(url);
        while (!www.isDone) {
            // The slider gets the raw 0–1 progress, so a slider with the default 0–1 range fills
            // fully.
            slider.value = www.progress;
            yield return 0;
        }
        if (string.IsNullOrEmpty(www.error)) {
            InstallFile(path, www.bytes, () => {
                action?.Invoke(true);
            });
        } else {
            Debug.LogError("下载错误:" + www.error);
            action?.Invoke(false);
        }
    }


    //协程下载，应用于热更新、资源更新等
    public static IEnumerator DownLoadFile(string url, string path, Image image, Action<bool> action = null) {
        WWW www = new WWW(url);
        while (!www.isDone) {
            image.fillAmount = www.progress;
            yield return 0;
        }
        if (string.IsNullOrEmpty(www.error)) {
            InstallFile(path, www.bytes, () => {
                action?.Invoke(true);
            });
        } else {
            Debug.LogError("下载错误:" + www.error);
            action?.Invoke(false);
        }
    }

    #region 网络Get请求
    //网址后面跟的?号分割参数，&来做参数间的分割。
    public static IEnumerator SendData(string url, Action<string> action = null) {
        WWW www = new WWW(url);
        yield return www;
        // On error the callback receives an empty string, the same value as an empty body.
        if (string.IsNullOrEmpty(www.error)) {
            action?.Invoke(www.text);
        } else {
            Debug.LogError("[error]:" + www.error);
            action?.Invoke("");
        }
    }

    //上面的是GET请求，下面发送带参数的POST请求，参数是通过form表单发送的
    public static IEnumerator SendData(string url, Dictionary<string, string> from, Action<string> action = null) {
        WWWForm form = new WWWForm();
        // Each dictionary pair becomes one form field, and attaching the form makes the request a
        // POST.
        foreach (var item in from) {
            form.AddField(item.Key, item.Value);
        }
        WWW www = new WWW(url, form);
        yield return www;
        if (string.IsNullOrEmpty(www.error)) {
            action?.Invoke(www.text);
        } else {
            Debug.LogError("[error]:" + www.error);
            action?.Invoke("");
        }
    }

    //发送带参数的POST请求，参数是通过form表单发送的
    public static IEnumerator SendData(string url, WWWForm from, Action<string> action = null) {
        WWW www = new WWW(url, from);
        yield return www;
        if (string.IsNullOrEmpty(www.error)) {
            action?.Invoke(www.text);
        } else {
            Debug.LogError("[error]:" + www.error);
            action?.Invoke("");
        }
    }

    //同步下载
    public static void LoadData(string url, Action<string> action = null) {
        // Blocks like NowDownFile; the callback gets the text, or an empty string on error.
        WWW www = new WWW(url);
        while (!www.isDone) {
        }
        if (string.IsNullOrEmpty(www.error)) {
            if (action != null) {
                action(www.text);
            }
        } else {
            Debug.LogError("[error]:" + www.error);
            if (action != null) {
                action("");
            }
        }
    }
    #endregion

    #region 下载大文件
    public static IEnumerator DownLoadBigFile(string url, string path, Action action = null, bool hasNew = false) {

        // hasNew discards any partial file, so the download starts again from byte 0.
        if (hasNew && File.Exists(path)) {
            File.Delete(path);
        }

        // A HEAD request reads the remote size first; if it fails, the error is logged and the
        // action is never called.
        UnityWebRequest send = UnityWebRequest.Head(url);
        yield return send.SendWebRequest();
        if (!string.IsNullOrEmpty(send.error)) {
            Debug.LogError(send.error);
            send.Dispose();
            yield break;
        }

        long romoteLength = long.Parse(send.GetResponseHeader("Content-Length"));
        send.Dispose();

        //创建保存目录
        string dirPath = Path.GetDirectoryName(path);
        if (!Directory.Exists(dirPath)) {
            Directory.CreateDirectory(dirPath);
        }

        // OpenOrCreate keeps the bytes from an earlier run, and their count is the resume point.
        using (FileStream fs = new FileStream(path, FileMode.OpenOrCreate, FileAccess.Write)) {

            long nowLength = fs.Length;

            Debug.Log("当前已下载的文件长度:" + ShowLength(fs.Length));

            if (nowLength < romoteLength) {
                Debug.Log("需要下载：" + ShowLength(romoteLength - nowLength));

                //断点续传核心，设置本地文件流的起始位置
                fs.Seek(nowLength, SeekOrigin.Begin);

                //创建下载连接
                UnityWebRequest down = UnityWebRequest.Get(url);
                //告诉服务器请求数据下标区间
                down.SetRequestHeader("Range", "bytes=" + nowLength + "-" + romoteLength);
                // The Range header asks for bytes from the local length onward, so a 10 MB file
                // with 4 MB saved requests only the remaining part.
                down.SendWebRequest();
                long responseLength = 0;
                while (!down.isDone) {
                    yield return null;
                    // downloadHandler.data holds everything this request has received so far, so
                    // only the bytes past responseLength are written: if it grows from 1000 to
                    // 2500 bytes, that frame writes bytes 1000 to 2499.
                    byte[] data = down.downloadHandler.data;
                    // Bodies with status 400 or above are not written to the file.
                    if (data != null && down.responseCode < 400) {
                        long length = data.Length - responseLength;
                        fs.Write(data, (int)responseLength, (int)length);
                        responseLength += length;
                        nowLength += length;
                    }
                }
                //检查错误
                if (!string.IsNullOrEmpty(down.error)) {
                    Debug.LogError(down.error);
                    down.Dispose();
                    yield break;
                }
                down.Dispose();
                Debug.Log("当前已下载完成" + ShowLength(fs.Length));
                fs.Dispose();

                action?.Invoke();
            } else {
                fs.Dispose();
                action?.Invoke();
            }
        }
    }

    /// <summary>
    /// Divides by 1024 until the value is below 1024 or the unit reaches PB, then rounds: 5242880
    /// bytes becomes 5120 KB, then 5 MB, shown as "5MB".
    /// </summary>
    private static string ShowLength(double size) {
        string[] unit = new string[] { "B", "KB", "MB", "GB", "TB", "PB" };
        double mod = 1024.0;
        int i = 0;

        while (size >= mod) {
            if (i == 5) {
                break;
            }
            size /= mod;
            i++;
        }

        return Math.Round(size) + unit[i];
    }
    #endregion

    #region Get头像
    /// <summary>
    /// Blocks until done; on success the callback gets a null or empty error and the texture,
    /// otherwise the error text and null.
    /// </summary>
    public static void GetHead(string url, Action<string, Texture2D> action = null) {
        WWW www = new WWW(url);
        while (!www.isDone) {
        }
        if (string.IsNullOrEmpty(www.error)) {
            if (action != null) {
                action(www.error, www.texture);
            }
        } else {
            Debug.LogError("下载错误:" + www.error);
            if (action != null) {
                action(www.error, null);
            }
        }
    }
    #endregion
}
