using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Home menu with buttons for the e-book, online PK and the user's own page.
/// </summary>
public class FirstPanel : MonoBehaviour
{
    Button bookButton;//电子课本
    Button pkButton;//在线PK
    Button selfButton;//我的界面

    
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// 初始化组件
    /// </summary>
    public void Init()
    {
        bookButton = transform.Find("Buttons/bookButton").GetComponent<Button>();

        pkButton = transform.Find("Buttons/pkButton").GetComponent<Button>();

        selfButton = transform.Find("Buttons/MeButton").GetComponent<Button>();

        SetButtonEvents();
    }

    /// <summary>
    /// 设置按钮事件
    /// </summary>
    void SetButtonEvents()
    {
        //电子课本
        bookButton.onClick.AddListener(OnBookBtnClicked);

        //pk
        pkButton.onClick.AddListener(OnPkBtnClicked);

        //我的
        selfButton.onClick.AddListener(OnSelfBtnClicked);
    }


    /// <summary>
    /// 显示Infopanel
    /// </summary>
    void OnSelfBtnClicked()
    {
        GameObject.Find("Canvas").transform.Find("MineInfo").gameObject.SetActive(true);
    }

    void OnPkBtnClicked()
    {
        Debug.Log("在线pk");
        // Only starts the connection; MainStart.OnConnectedToMaster changes to the PK scene after
        // it connects.
        new_Engine.PhotonEngine.Instance.Connect();
    }

    void OnBookBtnClicked()
    {
        Debug.Log("电子课本");
        SceneManager.LoadScene(Singleton<EnumManager>.Instance.GetSceneName(Scenes.E_BooksStart));
    }
}
