/*
 * Unity component that runs WebTools download coroutines, reached through a lazily spawned
 * singleton so that code without a MonoBehaviour can start downloads.
 */
using System;
using UnityEngine;

public class GlobalDown : MonoBehaviour
{

    private static GlobalDown _instance;
    public static GlobalDown Get
    {
        get
        {
            //预设
            if (_instance == null)
            {
                // Instantiate runs Awake on an active prefab's GlobalDown at once, which sets
                // _instance before the return below; otherwise Get returns null.
                UnityEngine.Object.Instantiate(Resources.Load("Prefabs/GlobalDown"));
            }
            return _instance;
        }
    }


    void Awake()
    {
        _instance = this;
    }

    public void DownFile(string url, string path, Action<bool> action = null, Action<float> progressAction = null)
    {
        StartCoroutine(WebTools.DownLoadFile(url, path, action, progressAction));
    }

    public void DownLoadBigFile(string url, string path, Action action)
    {
        StartCoroutine(WebTools.DownLoadBigFile(url, path, action));
    }


}
