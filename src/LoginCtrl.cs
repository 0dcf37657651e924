/*
 * Runs the login screen. Start picks a resolution, looks up the controls, fills them from
 * PlayerPrefs, wires the handlers and checks the app version with the server. Login stores or
 * clears the remembered credentials, then posts the account, an MD5 of the password and a
 * timestamped key, and lets in only teacher accounts. After success the response goes to
 * DataManager, the asset bundle data is initialised and the read-along versions are fetched before
 * the Start scene loads.
 */
using UnityEngine;

using UnityEngine.UI;
using System.IO;
using System;
using System.Diagnostics;
using Debug = UnityEngine.Debug;
using UnityEngine.Networking;

public class LoginCtrl : BaseCallback 
{
    //账号输入框
    InputField _accountInputField;

    //密码输入框
    InputField _passwordInputField;

    //登录按钮
    Button _loginBtn;

    //记住密码
    Toggle _rememberToggle;

    //忘记密码按钮
    Button _forgetPWBtn;


    protected override void Awake()
    {
        base.Awake();
        UnityUISingleton<UnifiedPanelSingleton>.Instance.Hide();
    }

    // Start is called before the first frame update
    void Start()
    {
        // GetObj must come before SetEvent, which adds listeners to the controls GetObj looks up.
        SetResolution();
        GetObj();
        SetEvent();
        CheckVersion();
    }

    // Update is called once per frame
    void Update()
    {

    }

    #region 屏幕自适应
    /// <summary>
    /// 设置屏幕分辨率
    /// </summary>
    void SetResolution()
    {
        int i = 0;
        // Picks the largest listed width not above the screen width. For example, a 1680-wide
        // screen passes 1280 and 1600, giving index 1 and 1600x900. A screen narrower than 1280
        // keeps index 0.
        for (int j = 0; j < DataManager.Instance.resolutions.Count; j++)
        {
            if (Screen.width > (int)DataManager.Instance.resolutions[j].x)
            {
                i = j;
                DataManager.Instance.resolutionIndex = i;
            }
            else if (Screen.width == (int)DataManager.Instance.resolutions[j].x)
            {
                i = j;
                DataManager.Instance.resolutionIndex = i;
                break;
            }
        }
        Screen.SetResolution((int)DataManager.Instance.resolutions[i].x, (int)DataManager.Instance.resolutions[i].y, true);
        UnityUISingleton<GlobalSet>.Instance.SetState(true);
    }
    #endregion

    /// <summary>
    /// 检查版本号
    /// </summary>
    void CheckVersion()
    {
        // The waiting tip is replaced by whichever dialog the response callback shows.
        UnityUISingleton<TipSingleton>.Instance.Show("版本检查", "正在检查版本号...", "", () =>
         {

         }, false, true);

        UnityWebRequestMgr.Instance.Get(URLManager.Instance.versionURL, (UnityWebRequest uwr) =>
        {
            if (string.IsNullOrEmpty(uwr.error))
            {
                // The app version, latestVersion and lowestVersion must all parse as
                // System.Version.
                string _verion = Application.version;
                //获取最新的版号
                string _latestVersion = ToolFunManager.Instance.GetWebRequestStringValue(new string[2] { "data", "latestVersion" }, uwr.downloadHandler.text);

                //强制更新的版本号
                string _lowestVersion = ToolFunManager.Instance.GetWebRequestStringValue(new string[2] { "data", "lowestVersion" }, uwr.downloadHandler.text);

                ToolFunManager.Instance.GetWebRequestStringValue(new string[2] { "data", "link" }, uwr.downloadHandler.text);

                //deta强制更新的日期
                ToolFunManager.Instance.GetWebRequestIntValue(new string[2] { "data", "date" }, uwr.downloadHandler.text);

                //desc更新描述
                ToolFunManager.Instance.GetWebRequestStringValue(new string[2] { "data", "desc" }, uwr.downloadHandler.text);

                Version _curVersion = new Version(_verion);
                Version _latest = new Version(_latestVersion);
                Version _lowest = new Version(_lowestVersion);

                // Below lowestVersion the dialog only offers the updater. Below latestVersion
                // only, IsNewVersion is set and the offer is shown with different flags. Otherwise
                // the tip closes. For example, current 1.2 with lowest 1.0 and latest 1.3 takes
                // the middle branch.
                if (_curVersion < _lowest)
                {
                    UnityUISingleton<TipSingleton>.Instance.Show("版本检查", "检查到有新版本，需要更新版本才能使用", "确定", () =>
                      {
                          StartUpUpdater();
                      }, false, false);
                }
                else if (_curVersion < _latest)
                {
                    GlobalManager.Instance.IsNewVersion = true;
                    UnityUISingleton<TipSingleton>.Instance.Show("版本检查", "检查到有新版本，是否更新", "确定", () =>
                     {
                         StartUpUpdater();
                     }, true, false);
                }
                else
                {
                    UnityUISingleton<TipSingleton>.Instance.Close();
                }

            }
            else
            {
                // A network error shows only a tip; login is not blocked.
                UnityUISingleton<TipSingleton>.Instance.Show("版本检查", "网络出现错误，请检查网络连接情况", "确定", () =>
                 {

                 }, true, true);
            }
        });
    }

    /// <summary>
    /// 启动更新器
    /// </summary>
    void StartUpUpdater()
    {
        try
        {
            //获取当前目录
            string path = Path.Combine(Environment.CurrentDirectory, "updater.exe");
            Debug.Log(path);
            // The app quits right after launching the updater. If the launch throws, the message
            // is shown and confirming it quits.
            Process.Start(path);
            Application.Quit();
        }
        catch (Exception exception)
        {
            Debug.Log(exception.Message);
            UnityUISingleton<TipSingleton>.Instance.Show("提示", "出现其他错误，" + exception.Message, "确定", () =>
             {
                 Application.Quit();
             }, false, false);
        }

    }

    /// <summary>
    /// 获取物体
    /// </summary>
    void GetObj()
    {
        // If any of these names is missing, Find returns null and GetComponent throws.
        Transform root = GameObject.Find("Canvas/BG").transform;
        _accountInputField = root.Find("account").GetComponent<InputField>();
        _passwordInputField = root.Find("password").GetComponent<InputField>();
        _loginBtn = root.Find("loginButton").GetComponent<Button>();
        _rememberToggle = root.Find("GameObject/Remember_Toggle").GetComponent<Toggle>();
        _forgetPWBtn = root.Find("GameObject/ForgetPW_Text").GetComponent<Button>();

        InitUI();
    }

    /// <summary>
    /// 设置监听事件
    /// </summary>
    void SetEvent()
    {
        _rememberToggle.onValueChanged.AddListener(ToggleEvent);
        _loginBtn.onClick.AddListener(LoginBtnEvent);
        _forgetPWBtn.onClick.AddListener(ForetPWBtnEvent);
    }

    /// <summary>
    /// 初始化界面
    /// </summary>
    void InitUI()
    {
        _accountInputField.text = "";
        _passwordInputField.text = "";
        if (PlayerPrefs.HasKey("account"))
        {
            _accountInputField.text = PlayerPrefs.GetString("account");
        }
        if (PlayerPrefs.HasKey("password"))
        {
            _passwordInputField.text = PlayerPrefs.GetString("password");
        }
        // On first run the toggle's scene default is stored, so bool.Parse always finds a value;
        // the stored value then overrides the toggle.
        if (!PlayerPrefs.HasKey("remember"))
        {
            PlayerPrefs.SetString("remember", _rememberToggle.isOn.ToString());
        }
        _rememberToggle.isOn = bool.Parse(PlayerPrefs.GetString("remember"));
    }

    /// <summary>
    /// 切换记住密码选项事件
    /// </summary>
    /// <param name="value"></param>
    private void ToggleEvent(bool value)
    {
        // Stored as "True" or "False", which bool.Parse reads back in InitUI.
        PlayerPrefs.SetString("remember", value.ToString());
    }

    /// <summary>
    /// 忘记密码按钮事件
    /// </summary>
    void ForetPWBtnEvent()
    {
    }

    /// <summary>
    /// 登录按钮事件
    /// </summary>
    void LoginBtnEvent()
    {
        // Input that is only whitespace counts as empty, but the untrimmed text is what is saved
        // and sent.
        if (_accountInputField.text.Trim() == "" || _passwordInputField.text.Trim() == "")
        {
            Debug.Log("账号或密码不能为空");
            UnityUISingleton<TipSingleton>.Instance.Show("提示", "账号或密码不能为空...", "好的", () =>
              {

              }, false, true);
        }
        else
        {
            // Saved before the request, so they are kept even if this login then fails.
            if (_rememberToggle.isOn)
            {
                PlayerPrefs.SetString("account", _accountInputField.text);
                PlayerPrefs.SetString("password", _passwordInputField.text);
            }
            else
            {
                PlayerPrefs.DeleteKey("account");
                PlayerPrefs.DeleteKey("password");
            }
            UnityUISingleton<TipSingleton>.Instance.Show("提示", "正在登录，请等待...", "", () =>
            {

            }, false, true);
            Login(_accountInputField.text, _passwordInputField.text);
        }
    }

    /// <summary>
    /// 账号登录
    /// </summary>
    /// <param name="account"></param>
    /// <param name="password"></param>
    public void Login(string account, string password)
    {
        // The key is an MD5 of the configured id followed by the timestamp. The password is sent
        // as its MD5.
        string timeStamp = ToolFunManager.Instance.GetTimeStamp(true);
        //标识符
        string safeKey = ToolFunManager.Instance.UserMd5(URLManager.Instance.secretid + timeStamp);

        string passWord = ToolFunManager.Instance.UserMd5(password);

        WWWForm form = UnityWebRequestMgr.Instance.GetForm(new string[5] { "safekey", "timestamp", "account", "password", "deviceid" }, new string[5] { safeKey, timeStamp, account, passWord, SystemInfo.deviceUniqueIdentifier });

        UnityWebRequestMgr.Instance.Post(URLManager.Instance.accountLoginURL, form, (UnityWebRequest uwr) =>
        {
            if (string.IsNullOrEmpty(uwr.error))
            {
                Debug.Log("【账号密码登录】" + uwr.downloadHandler.text);
                int errorIdCode = ToolFunManager.Instance.GetWebRequestIntValue(new string[2] { "errorinfo", "errorid" }, uwr.downloadHandler.text);
                // errorid 1 leads to the role check on data.type: only "teacher" gets in, while
                // "student" or any other type is refused. Codes 12, 21 and 22 have their own
                // messages; other codes show the number.
                if (errorIdCode == 1)
                {
                    // The password is stored as typed, not as its MD5, and before the role check,
                    // so a refused login still stores it.
                    DataManager.Instance.Password = password;
                    string type = ToolFunManager.Instance.GetWebRequestStringValue(new string[2] { "data", "type" }, uwr.downloadHandler.text);
                    if (type == "teacher")
                    {
                        DataManager.Instance.SetLoginData(uwr.downloadHandler.text);

                        Debug.Log("账号验证为【老师】，允许登录");
                        UnityUISingleton<TipSingleton>.Instance.Show("提示", "登录成功，正在进入...", "", null, true, true);

                        LoginSuccess();
                    }
                    else if (type == "student")
                    {
                        Debug.Log("账号验证为【学生】，不允许登录");
                        UnityUISingleton<TipSingleton>.Instance.Show("提示", "当前为【学生】账号，不允许登录", "好的", null, true, true);
                    }
                    else
                    {
                        UnityUISingleton<TipSingleton>.Instance.Show("提示", "登录失败，未知账号类型", "好的", null, true, true);
                    }
                }
                else
                {
                    if (errorIdCode == 12)
                    {
                        Debug.Log("登录失败，安全验证没通过");
                        UnityUISingleton<TipSingleton>.Instance.Show("提示", "登录失败，安全验证没通过", "好的", null, false, true);
                    }
                    else if (errorIdCode == 21)
                    {
                        Debug.Log("登录失败，账号密码错误");
                        UnityUISingleton<TipSingleton>.Instance.Show("提示", "登录失败，账号密码错误，请重新输入", "好的", () =>
                         {

                         }, false, true);
                    }
                    else if (errorIdCode == 22)
                    {
                        UnityUISingleton<TipSingleton>.Instance.Show("提示", "该账号已在其他设备登录", "好的", () =>
                        {

                        }, false, true);
                    }
                    else
                    {
                        UnityUISingleton<TipSingleton>.Instance.Show("提示", "登录失败，错误码：" + errorIdCode, "好的", null, false, true);
                    }
                }
            }
            else
            {
                UnityUISingleton<TipSingleton>.Instance.Show("提示", "登录失败，网络错误", "好的", () =>
                {

                }, false, true);
                Debug.Log("登录失败，网络错误");
            }
        });
    }

    void LoginSuccess()
    {
        UnityUISingleton<TipSingleton>.Instance.Show("提示", "正在下载资源包，请等待...", "", () =>
        {

        }, false, true);
        // Version data is initialised first. The read-along versions are fetched only after
        // AssetbundleManager.Init completes, and the Start scene loads whether or not that fetch
        // succeeds.
        WELVEVIO.ResVerData.Init();
        WELVEVIO.AssetbundleManager.Init(() =>
        {
            Singleton<E_BookDataManager>.Instance.GetEBookVersion(()=> {
                UnityEngine.SceneManagement.SceneManager.LoadScene(EnumManager.Instance.GetSceneName(Scenes.Start));
            });
        });
    }
}
