/*
 * Main menu controller. Awake attaches FirstPanel to the First object and MineSet to the MineInfo
 * panel, keeping the MineSet as setPanel before base.Awake is called. When Photon reaches the
 * master server after the connect started from FirstPanel's PK button, it loads the PKSet scene.
 */
using Photon.Realtime;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainStart : BaseCallback
{
    MineSet setPanel;

    protected override void Awake()
    {
        GameObject.Find("Canvas/First").AddComponent<FirstPanel>().Init();
        setPanel = GameObject.Find("Canvas").transform.Find("MineInfo").gameObject.AddComponent<MineSet>();
        base.Awake();
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public override void InitUnifiedPanel()
    {
        base.InitUnifiedPanel();
        // The unified panel is reparented under MineInfo, so it becomes inactive along with that
        // panel when the back button hides it.
        UnityUISingleton<UnifiedPanelSingleton>.Instance.transform.SetParent(setPanel.transform);
    }

    /// <summary>
    /// 点击返回按钮时，关闭当前页面
    /// </summary>
    public override void SetBackButtonEvent()
    {
        base.SetBackButtonEvent();
        setPanel.gameObject.SetActive(false);
    }

    public override void OnConnected()
    {
        base.OnConnected();
    }

    public override void OnDisconnected(DisconnectCause cause)
    {
        base.OnDisconnected(cause);
    }

    public override void OnConnectedToMaster()
    {
        base.OnConnectedToMaster();
        SceneManager.LoadScene(Singleton<EnumManager>.Instance.GetSceneName(Scenes.PKSet));
    }
}
