/*
 * Settings panel for window size, full screen and sound. Awake loads a ResolutionItem prefab,
 * builds one toggle per DataManager.resolutions entry in a scroll list, and shows the chosen size
 * on a button that opens that list above a mask. Picking a size only updates resolutionIndex and
 * DataManager's copy, and the screen changes only when Save is pressed. The sound toggle writes
 * IsMute straight away.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 分辨率和音效设置界面
/// </summary>
public class ResolutionAndAudioEffectSet : MonoBehaviour
{
    private Transform resolutionItem;
    private Button resolutionButton;
    private GameObject resolutionListObj, maskObj;
    private Toggle fullScreenToggle, audioEffectToggle;
    private Button saveButton;
    /// <summary>
    /// Index into DataManager.resolutions. It starts at 0, so the first entry counts as chosen
    /// until the user picks another.
    /// </summary>
    private int resolutionIndex;
    private void Awake()
    {
        // Loaded before InitUI because CreateResolutionItem instantiates this prefab for every
        // list entry.
        resolutionItem = Resources.Load<Transform>(Singleton<URLManager>.Instance.myPrefabPath + "ResolutionItem");
        InitUI();
    }

    private void OnEnable()
    {
        // Runs after Awake each time the panel is shown, so the toggles reflect the current screen
        // and mute state. The size button is disabled in full screen because a size is only
        // applied in windowed mode.
        fullScreenToggle.isOn = Screen.fullScreen;
        resolutionButton.interactable = !Screen.fullScreen;
        audioEffectToggle.isOn = !Singleton<GlobalManager>.Instance.IsMute;
    }

    private void InitUI()
    {
        resolutionButton = transform.Find("Resolution/ResolutionButton").GetComponent<Button>();
        resolutionListObj = transform.Find("ResolutionList").gameObject;
        maskObj = transform.Find("Mask").gameObject;
        fullScreenToggle = transform.Find("FullScreen/Toggle").GetComponent<Toggle>();
        audioEffectToggle = transform.Find("AudioEffiect/Toggle").GetComponent<Toggle>();
        saveButton = transform.Find("SaveSet").GetComponent<Button>();

        saveButton.onClick.AddListener(OnSaveSetClicked);
        
        InitResolutions();
        SetResolution();
        SetEvents();
    }

    /// <summary>
    /// 保存设置
    /// </summary>
    private void OnSaveSetClicked()
    {
        if(fullScreenToggle.isOn)
        {
            SetFullScreen();
        }
        else
        {
            SetWindow(resolutionIndex);
        }
        // Reports the full-screen choice to GlobalSet after the screen mode has been applied.
        UnityUISingleton<GlobalSet>.Instance.SetState(fullScreenToggle.isOn);
    }

    /// <summary>
    /// 初始化分辨率
    /// </summary>
    private void InitResolutions()
    {
        foreach (Vector2 resolutionItemInfo in Singleton<DataManager>.Instance.resolutions)
        {
            // The label joins the two components with "*", so (1920, 1080) gives "1920*1080".
            // IndexOf returns the first equal entry, so duplicate sizes would share an index.
            CreateResolutionItem(resolutionItemInfo.x+"*"+resolutionItemInfo.y,Singleton<DataManager>.Instance.resolutions.IndexOf(resolutionItemInfo));
        }
    }

    /// <summary>
    /// 创建分辨率条
    /// </summary>
    private void CreateResolutionItem(string str,int index)
    {
        Transform resoluteItem = Instantiate(resolutionItem, transform.Find("ResolutionList").GetComponent<ScrollRect>().content);
        resoluteItem.Find("Item Label").GetComponent<Text>().text = str;
        // Joining the parent's ToggleGroup keeps at most one size item on.
        resoluteItem.GetComponent<Toggle>().group = resoluteItem.parent.GetComponent<ToggleGroup>();
        resoluteItem.GetComponent<Toggle>().onValueChanged.AddListener((value) =>
        {
            // Only the toggle turning on acts: it records the index, closes the list and mask, and
            // refreshes the button label.
            if (value)
            {
                resolutionIndex = index;
                Singleton<DataManager>.Instance.resolutionIndex = index;
                resolutionListObj.SetActive(false);
                maskObj.SetActive(false);
                SetResolution();
            }
        });
        resoluteItem.gameObject.SetActive(true);
        // The listener is added before this line, so if this changes the toggle's state, that
        // listener runs too.
        resoluteItem.GetComponent<Toggle>().isOn = resolutionIndex == index;

        // Entries wider than the monitor's current width stay listed but cannot be picked. With a
        // 1600-wide display, a 1920 entry is disabled.
        if ( Screen.currentResolution.width<Singleton<DataManager>.Instance.resolutions[index].x)
        {
            resoluteItem.GetComponent<Toggle>().interactable = false;
        }
    }
    /// <summary>
    /// 设置分辨率按钮文本
    /// </summary>
    private void SetResolution()
    {
        Text txt = resolutionButton.transform.Find("Label").GetComponent<Text>();
        // Uses resolutionIndex directly, so an empty resolutions list would throw here during
        // Awake.
        txt.text = Singleton<DataManager>.Instance.resolutions[resolutionIndex].x +"*"+ Singleton<DataManager>.Instance.resolutions[resolutionIndex].y;
    }

    /// <summary>
    /// 设置点击事件
    /// </summary>
    private void SetEvents()
    {
        resolutionButton.onClick.AddListener(() =>
        {
            resolutionListObj.SetActive(true);
            maskObj.SetActive(true);
        });

        //遮罩点击
        maskObj.GetComponent<Button>().onClick.AddListener(() => {
            resolutionListObj.SetActive(false);
            maskObj.SetActive(false);
        });

        //全屏点击
        fullScreenToggle.onValueChanged.AddListener((value) => {
            resolutionButton.interactable = !value;
        });

        //音效点击
        audioEffectToggle.onValueChanged.AddListener((value)=> {
            Singleton<GlobalManager>.Instance.IsMute = !value;
        });
    }

    /// <summary>
    /// 全屏
    /// </summary>
    private void SetFullScreen()
    {
        Screen.fullScreen = true;
    }

    /// <summary>
    /// 窗口
    /// </summary>
    /// <param name="index"></param>
    private void SetWindow(int index)
    {
        Vector2 resolutionItemInfo = Singleton<DataManager>.Instance.resolutions[index];
        // The third argument false requests windowed mode at the chosen size.
        Screen.SetResolution((int)resolutionItemInfo.x, (int)resolutionItemInfo.y,false);
    }
}
