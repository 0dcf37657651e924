/*
 * Account panel. At Start it finds its widgets, attaches ChangePasswordPanel to a ChangePassword
 * object under its grandparent, and fills the avatar, name and account fields from
 * DataManager.LoginData. The avatar arrives asynchronously through WebTools.GetHead and is set
 * only when no error comes back. The exchange-code field shows only when IsHaveCard reports no
 * card. Its button posts a signed form and shows a tip chosen by the returned error id.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

public class SelfInfoPanel : MonoBehaviour
{
    private RawImage rawImage;
    private Text nameText, accountText, cardTimeText;
    private Button editorBtn, exchangeBtn, quitBtn;
    private InputField exchangeCodeInput;
    private ChangePasswordPanel changePassword;

    // Start is called before the first frame update
    void Start()
    {
        Init();
        SetInfo();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void Init()
    {
        Transform trans = transform.Find("AccountInfo");
        rawImage = trans.Find("Head/BG/Mask/Image").GetComponent<RawImage>();
        nameText = trans.Find("GameObject/name").GetComponent<Text>();
        accountText = nameText.transform.parent.Find("account").GetComponent<Text>();
        editorBtn = trans.Find("Editor").GetComponent<Button>();
        cardTimeText = transform.Find("CardTime").GetComponent<Text>();
        exchangeCodeInput = transform.Find("Exchange/InputField_ExchangeCode").GetComponent<InputField>();
        exchangeBtn = exchangeCodeInput.transform.Find("ExchangeBtn").GetComponent<Button>();
        quitBtn = transform.Find("Quit/QuitBtn").GetComponent<Button>();
        // ChangePassword is looked up as a child of this panel's grandparent. The edit button only
        // activates it.
        changePassword = transform.parent.parent.Find("ChangePassword").gameObject.AddComponent<ChangePasswordPanel>();
    }

    private void SetInfo()
    {
        //设置头像
        WebTools.GetHead(Singleton<DataManager>.Instance.LoginData.data.avatar, (error, texture) =>
        {
            if(string.IsNullOrEmpty(error))
            {
                rawImage.texture = texture;
            }
        });
        nameText.text = Singleton<DataManager>.Instance.LoginData.data.username;
        accountText.text = Singleton<DataManager>.Instance.LoginData.data.account;

        editorBtn.onClick.AddListener(() =>
        {
            changePassword.gameObject.SetActive(true);
        });

        quitBtn.onClick.AddListener(()=> {
            Debug.Log("quit application");
            Application.Quit();
        });

        DateTime endTime;
        // The out date fills the expiry text whether or not a card exists, so with no card it
        // shows whatever value IsHaveCard wrote.
        exchangeCodeInput.gameObject.SetActive(!Singleton<DataManager>.Instance.IsHaveCard(out endTime));
        cardTimeText.text = "课程卡到期时间："+ endTime.ToLongDateString();
        exchangeBtn.onClick.AddListener(onExchangeCodeBtn);
    }

    private void onExchangeCodeBtn()
    {
        // Only empty input is rejected here. Any other text is sent to the server unchecked.
        if(string.IsNullOrEmpty(exchangeCodeInput.text))
        {
            UnityUISingleton<TipSingleton>.Instance.Show("提示", "请输入正确的兑换码", "好的", null);
            return;
        }
        String timeStamp = Singleton<ToolFunManager>.Instance.GetTimeStamp(true);
        // The key is UserMd5 of secretid followed by the timestamp, and the same timestamp is also
        // sent as its own field.
        string secret = Singleton<ToolFunManager>.Instance.UserMd5(Singleton<URLManager>.Instance.secretid + timeStamp);
        // The names and values are given in matching order: safekey, timestamp, serialnumber,
        // account.
        WWWForm form = UnityWebRequestMgr.Instance.GetForm(new string[] { "safekey", "timestamp", "serialnumber", "account" },
            new string[] { secret, timeStamp, exchangeCodeInput.text, Singleton<DataManager>.Instance.LoginData.data.account });
        UnityWebRequestMgr.Instance.Post(Singleton<URLManager>.Instance.exchangeCardURL, form, (uwr) =>
        {
            if (string.IsNullOrEmpty(uwr.error))
            {
                // Reads the integer found under errorinfo and then errorid in the response text.
                int errorId = Singleton<ToolFunManager>.Instance.GetWebRequestIntValue(new string[] { "errorinfo", "errorid" }, uwr.downloadHandler.text);
                // 1 means success and quits once the tip is confirmed. 14 means the code is
                // already used, 13 means a wrong code, and any other id gets a generic failure
                // that shows the id.
                if(errorId == 1)
                {
                    UnityUISingleton<TipSingleton>.Instance.Show("提示", "课程卡兑换成功，请退出程序后，重新登录", "好的", ()=>
                    {
                        Application.Quit();
                    });
                }else if(errorId == 14)
                {
                    UnityUISingleton<TipSingleton>.Instance.Show("提示", "该兑换码已经被使用["+ errorId + "]", "好的", null);
                }else if(errorId == 13)
                {
                    UnityUISingleton<TipSingleton>.Instance.Show("提示", "兑换码错误[" + errorId + "]", "好的", null);
                }
                else
                {
                    UnityUISingleton<TipSingleton>.Instance.Show("提示", "课程卡兑换失败[" + errorId + "]", "好的", null);
                }
            }
            else
            {
                // Reached when the request itself reports an error, before any response is parsed.
                UnityUISingleton<TipSingleton>.Instance.Show("提示", "课程卡兑换失败，请重试", "好的", null);
            }
        });
    }
}
