/*
 * Lets the logged-in user change their password. Start finds the three input fields and the update
 * button, fills the form and wires the button, and OnEnable clears the form again each time the
 * panel is reopened. The click handler resets both labels and checks that the old password is not
 * blank and equals the password held in DataManager, and that the new one is not blank; only when
 * every check passes does it call UpdatePassword. UpdatePassword posts a signed form and, on
 * errorid 1, stores the new password in DataManager and shows a tip whose button hides the panel.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class ChangePasswordPanel : MonoBehaviour
{
    InputField userNameInput, oldPasswordInput, newPasswordInput;
    Button updateButton;

    /// <summary>
    /// 激活时刷新界面
    /// </summary>
    void OnEnable()
    {
        // On the first activation OnEnable runs before Start, so the fields are still null and
        // SetUI's null checks make this call do nothing; Start fills the form instead.
        SetUI();
    }

    // Start is called before the first frame update
    void Start()
    {
        Init();
        SetUI();
        SetEvents();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// 初始化控件
    /// </summary>
    void Init()
    {
        userNameInput = transform.Find("bg/Username/UsernameInput").GetComponent<InputField>();
        oldPasswordInput = transform.Find("bg/OldPassword/OldPasswordInput").GetComponent<InputField>();
        newPasswordInput = transform.Find("bg/NewPassword/NewPasswordInput").GetComponent<InputField>();
        updateButton = transform.Find("bg/Update").GetComponent<Button>();
    }

    /// <summary>
    /// 设置界面
    /// </summary>
    void SetUI()
    {
        //用户名
        if (userNameInput != null)
        {
            userNameInput.text = Singleton<DataManager>.Instance.LoginData.data.username;
            userNameInput.interactable = false;
        }

        //原密码
        if (oldPasswordInput != null)
        {
            oldPasswordInput.text = "";
        }

        //新密码
        if (newPasswordInput != null)
        {
            newPasswordInput.text = "";
        }

    }

    void SetEvents()
    {
        updateButton.onClick.AddListener(() =>
        {
            // Labels are reset first so a red mark from an earlier failed click clears once the
            // input is corrected.
            oldPasswordInput.transform.parent.Find("Label").GetComponent<Text>().text = "*原密码";
            newPasswordInput.transform.parent.Find("Label").GetComponent<Text>().text = "*新密码";

            bool hasOldPwd = true;
            // Whitespace-only input counts as blank, but the comparison with the stored password
            // below uses the untrimmed text.
            if (oldPasswordInput.text.Trim() == "")
            {
                Debug.Log("请输入原密码");
                oldPasswordInput.transform.parent.Find("Label").GetComponent<Text>().text = "<color=red>*原密码</color>";
                hasOldPwd = false;
            }
            else
            {
                if (oldPasswordInput.text != Singleton<DataManager>.Instance.Password)
                {
                    Debug.Log("请输入正确的原密码");
                    oldPasswordInput.transform.parent.Find("Label").GetComponent<Text>().text = "<color=red>*原密码</color>";
                    hasOldPwd = false;
                }
            }

            if (newPasswordInput.text.Trim() == "")
            {
                Debug.Log("请输入新密码");
                newPasswordInput.transform.parent.Find("Label").GetComponent<Text>().text = "<color=red>*新密码</color>";
                // One flag collects all three checks, so any failure blocks the request and both
                // labels can turn red in one click.
                hasOldPwd = false;
            }

            if (hasOldPwd)
            {
                UpdatePassword();
            }

        });
    }

    /// <summary>
    /// 调用修改密码服务器，修改登录时的密码
    /// </summary>
    void UpdatePassword()
    {
        var timestamp = Singleton<ToolFunManager>.Instance.GetTimeStamp(true);
        // safekey is the UserMd5 result of secretid followed by the same timestamp string that is
        // sent in the form.
        var safekey = Singleton<ToolFunManager>.Instance.UserMd5(Singleton<URLManager>.Instance.secretid + timestamp);

        // Names and values are paired by position, so both arrays must keep the same length and
        // order.
        var form = UnityWebRequestMgr.Instance.GetForm(new string[] { "safekey", "timestamp", "account", "password" }, new string[] { safekey, timestamp, Singleton<DataManager>.Instance.LoginData.data.account, newPasswordInput.text });

        UnityWebRequestMgr.Instance.Post(Singleton<URLManager>.Instance.updatePasswordURL, form, (UnityWebRequest uwr) =>
        {
            // A non-empty error means the request itself failed; otherwise errorinfo.errorid in
            // the JSON body decides, and any value other than 1 is shown in brackets.
            if (string.IsNullOrEmpty(uwr.error))
            {
                var jsonString = uwr.downloadHandler.text;
                int errorid = Singleton<ToolFunManager>.Instance.GetWebRequestIntValue(new string[] { "errorinfo", "errorid" }, jsonString);

                if (errorid == 1)
                {
                    //修改成功
                    Singleton<DataManager>.Instance.Password = newPasswordInput.text;
                    UnityUISingleton<TipSingleton>.Instance.Show("提示", "密码修改成功", "好的", () =>
                    {
                        gameObject.SetActive(false);
                    }, false);
                }
                else
                {
                    //修改失败
                    UnityUISingleton<TipSingleton>.Instance.Show("提示", "密码修改失败["+errorid+"]", "好的", null, false);
                }
            }
            else
            {
                //请求失败
                UnityUISingleton<TipSingleton>.Instance.Show("提示", "密码修改失败，请重试", "好的", null, false);
            }
        });
    }
}
