/// <summary>
/// 全局管理者类
/// </summary>
public class GlobalManager : Singleton<GlobalManager>
{
    /// <summary>
    /// 声音
    /// </summary>
    private bool isMute;

    /// <summary>
    /// The setter logs every assignment, even an unchanged value. Nothing in this class applies the
    /// mute.
    /// </summary>
    public bool IsMute
    {
        get => isMute;
        set
        {
            UnityEngine.Debug.Log("是否取消音效：" + value.ToString());
            isMute = value;
        }
    }

    /// <summary>
    /// 是否有新版本
    /// </summary>
    private bool isNewVersion = false;

    /// <summary>
    /// Like IsMute, this only logs the value and stores it.
    /// </summary>
    public bool IsNewVersion
    {
        get => isNewVersion;
        set
        {
            UnityEngine.Debug.Log("是否有新版本：" + value.ToString());
            isNewVersion = value;
        }
    }
}
