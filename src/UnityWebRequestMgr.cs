using UnityEngine;
using UnityEngine.Networking;

public class UnityWebRequestMgr : BaseUnityWebRequest
{
    private static UnityWebRequestMgr instance;
    public static UnityWebRequestMgr Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new GameObject("UnityWebRequestMgr").AddComponent<UnityWebRequestMgr>();
            }
            return instance;
        }
    }
    public void CopyFile(string inPath, string outPath, DelWebRequestCallback callback = null)
    {
        outPath = outPath.Replace("file://", null);
        switch (Application.platform)
        {
            case RuntimePlatform.OSXEditor:
            case RuntimePlatform.OSXPlayer:
            case RuntimePlatform.WindowsPlayer:
            case RuntimePlatform.WindowsEditor:
            case RuntimePlatform.IPhonePlayer:
                inPath = "file://" + inPath;
                break;
            // On other platforms inPath is passed on exactly as given.
            default:
                break;
        }
        Download(inPath, outPath, callback);
    }
}
