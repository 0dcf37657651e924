/*
 * Groups helpers with no fields of their own. They cover Unix timestamp conversion both ways, MD5
 * hex hashing, a layout rebuild coroutine, LitJson path lookup, hex colour parsing, JsonUtility
 * file save and load, and writing bytes to a file. Each method works only on its arguments, the
 * clock or the file system.
 */
using System.Collections;
using LitJson;
using System.Collections.Generic;
using System.IO;
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using Random = System.Random;

public class ToolFunManager : Singleton<ToolFunManager>
{
    /// <summary>
    /// 时间戳转时间
    /// </summary>
    /// <param name="timeStamp"></param>
    /// <returns></returns>
    public DateTime GetDateTime(string timeStamp)
    {
        // The epoch is treated as UTC and converted to local time, so the result is local. The
        // input must be in seconds, and each second is 10,000,000 ticks. In UTC+8, "1000" gives
        // 1970-01-01 08:16:40, and a 13-digit millisecond stamp would be read as seconds.
        DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
        long lTime = long.Parse(timeStamp) * 10000000;
        TimeSpan toNow = new TimeSpan(lTime);

        return startTime.Add(toNow);
    }

    /// <summary>
    /// md5加密
    /// </summary>
    /// <param name="str"></param>
    /// <returns></returns>
    public string UserMd5(string str)
    {
        StringBuilder pwd = new StringBuilder();
        MD5 md5 = MD5.Create();
        // Hashes the UTF-8 bytes. Each of the 16 hash bytes becomes two lowercase hex digits,
        // giving 32 characters.
        byte[] s = md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(str));
        for (int i = 0; i < s.Length; i++)
        {
            pwd.Append(s[i].ToString("x2"));
        }

        return pwd.ToString();
    }

    /// <summary>
    /// 获取时间戳
    /// </summary>
    /// <param name="bflag">为true时获取10位时间戳为false时获取13位时间戳</param>
    public string GetTimeStamp(bool bflag = true)
    {
        // Elapsed time since the 1970 epoch in UTC. Convert.ToInt64 rounds instead of truncating,
        // so 12.6 s becomes "13".
        TimeSpan ts = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0);
        string ret;
        if (bflag)
            ret = Convert.ToInt64(ts.TotalSeconds).ToString();
        else
            ret = Convert.ToInt64(ts.TotalMilliseconds).ToString();

        return ret;
    }

    /// <summary>
    /// 刷新UI排版
    /// </summary>
    /// <param name="rect"></param>
    /// <param name="action"></param>
    /// <returns></returns>
    public IEnumerator UpdateLayout(RectTransform rect, System.Action action = null)
    {
        // Rebuilds, waits for the frame end, rebuilds again and waits once more before running
        // action, so nested layouts settle. It runs only when passed to StartCoroutine.
        LayoutRebuilder.ForceRebuildLayoutImmediate(rect);
        yield return new WaitForEndOfFrame();
        LayoutRebuilder.ForceRebuildLayoutImmediate(rect);
        yield return new WaitForEndOfFrame();
        action?.Invoke();
    }

    /// <summary>
    /// 获取字符串相应key的值
    /// </summary>
    /// <param name="keys"></param>
    /// <param name="text"></param>
    /// <returns></returns>
    public int GetWebRequestIntValue(string[] keys, string text)
    {
        JsonData jsonData = JsonMapper.ToObject(text);
        // Each key steps one level deeper. For {"data":{"count":"5"}} with keys ["data","count"],
        // the value is 5. Strings and numbers both work, since the final value is parsed from
        // ToString.
        for (int i = 0; i < keys.Length; i++)
        {
            jsonData = jsonData[keys[i]];
        }

        return int.Parse(jsonData.ToString());
    }

    /// <summary>
    /// 获取字符串相应key的值
    /// </summary>
    /// <param name="keys"></param>
    /// <param name="text"></param>
    /// <returns></returns>
    public string GetWebRequestStringValue(string[] keys, string text)
    {
        string str = "";
        JsonData jsonData = JsonMapper.ToObject(text);
        for (int i = 0; i < keys.Length; i++)
        {
            jsonData = jsonData[keys[i]];
        }

        // A null final value yields an empty string instead of throwing.
        if (jsonData != null)
        {
            str = jsonData.ToString();
        }

        return str;
    }

    /// <summary>
    /// 字符串转颜色
    /// </summary>
    /// <param name="hex"></param>
    /// <returns></returns>
    public Color HexToColor(string hex)
    {
        // Expects RRGGBB without "#"; any characters after the sixth are ignored. "FF8000" gives
        // (1, 0.502, 0) with alpha 1. Fewer than six characters makes Substring throw.
        var r = byte.Parse(hex.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
        var g = byte.Parse(hex.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
        var b = byte.Parse(hex.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);

        float R = r / 255f;
        float G = g / 255f;
        float B = b / 255f;

        return new Color(R, G, B);
    }

    /// <summary>
    /// 解析Json为类
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="jsonStr"></param>
    /// <returns></returns>
    public T JsonToClass<T>(string jsonStr)
    {
        return JsonUtility.FromJson<T>(jsonStr);
    }

    /// <summary>
    /// 存储Json文件
    /// </summary>
    /// <param name="t">实体类</param>
    /// <param name="path">路径</param>
    /// <param name="na">文件名</param>
    public void SaveJson<T>(T t, string path, string na)
    {
        // Pretty-printed JSON. The folder is created if needed, and an existing file of that name
        // is overwritten.
        string json = JsonUtility.ToJson(t, true);
        if (!Directory.Exists(path))
        {
            Directory.CreateDirectory(path);
        }

        File.WriteAllText(Path.Combine(path, na), json);
    }

    /// <summary>
    /// 加载Json文件
    /// </summary>
    /// <param name="path"></param>
    /// <param name="na"></param>
    /// <typeparam name="T"></typeparam>
    /// <returns></returns>
    public T LoadJson<T>(string path, string na)
    {
        // T must be a type JsonUtility can fill. If the file is missing, StreamReader throws.
        return JsonUtility.FromJson<T>(GetJsonString(Path.Combine(path, na)));
    }

    public string GetJsonString(string id)
    {
        using (StreamReader sr = new StreamReader(id))
        {
            return sr.ReadToEnd();
        }
    }
    
    /// <summary>
    /// 安装文件
    /// </summary>
    /// <param name="path"></param>
    /// <param name="bytes"></param>
    /// <returns></returns>
    public void InstallFile(string path, byte[] bytes, System.Action action = null)
    {
        FileInfo file = new FileInfo(path);
        if (file.Exists)
        {
            // The old file is deleted before a fresh one is created. action runs only after the
            // stream is closed, so the bytes are on disk by then.
            file.Delete();
        }

        using (Stream stream = file.Create())
        {
            stream.Write(bytes, 0, bytes.Length);
        }
        action?.Invoke();
    }
}
