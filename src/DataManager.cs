/*
 * Holds state shared across scenes: the parsed login response, the password kept after login, the
 * chosen class index and the selectable screen resolutions. SetLoginData must run before
 * LoginData, GetClassObj or IsHaveCard are used, since each reads the parsed object.
 */
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// 全局数据管理 是一个单例模式 不继承unity
/// </summary>
public class DataManager : Singleton<DataManager>
{

    /// <summary>
    /// 登录数据
    /// </summary>
    LoginData _LoginData;
    public LoginData LoginData { get { return _LoginData; } }

    /// <summary>
    ///保存在PlayerPrefs里面的密码
    /// </summary>
    string password;
    public string Password { get { return password; } set { password = value; } }

    /// <summary>
    /// 选择班级的索引
    /// </summary>
    public int ClassIndex;

    public int resolutionIndex;

    /// <summary>
    /// 分辨率
    /// </summary>
    public List<Vector2> resolutions;

    #region 存储方式
    public void SetLoginData(string jsonstr)
    {
        Debug.Log("logindata: " + jsonstr);
        // Each call replaces the earlier login data with the whole response text parsed as
        // LoginData.
        _LoginData = ToolFunManager.Instance.JsonToClass<LoginData>(jsonstr);
    }
    #endregion

    public LoginData.ClassObj GetClassObj
    {
        get
        {
            // ClassIndex must stay within the classes list.
            return LoginData.data.classes[ClassIndex];
        }
    }

    public bool IsHaveCard(out System.DateTime dateTime)
    {
        bool r= false;
        dateTime = System.DateTime.Now;
        // The out value ends as the date of the last card whose endtime is not "0", in list order.
        // The result is true if any such date is in the future. With no such card the out value
        // stays at the current time.
        if (_LoginData.data.card != null && _LoginData.data.card.Count>0)
        {
            foreach (var item in _LoginData.data.card)
            {
                if (item.endtime != "0")
                {
                    dateTime= ToolFunManager.Instance.GetDateTime(item.endtime);
                    Debug.Log(ToolFunManager.Instance.GetDateTime(item.endtime));
                    if (dateTime> System.DateTime.Now)
                    {
                        r= true;
                    }
                }
            }
        }
        return r;
    }
    public DataManager()
    {
        // Widths ascend; LoginCtrl.SetResolution depends on this order.
        List<Vector2> resolutions = new List<Vector2>();
        resolutions.Add(new Vector2(1280, 720));//16:9
        resolutions.Add(new Vector2(1600, 900));//16:9
        resolutions.Add(new Vector2(1920, 1080));//16:9
        this.resolutions = resolutions;
    }
}
