/*
 * Drives two opposing full-screen icons and a quit button, found by child paths under GlobalIcons.
 * Init must run before RefreshIcon or SetState, because it looks up the icon objects they use. One
 * icon switches to full screen, and the other returns to a window at the resolution DataManager
 * selects. After each click the icons are swapped and the MyUIEvent on GlobalIcons is reset.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GlobalSet : UnityUISingleton<GlobalSet>
{
    private GameObject fullScreenIconObj;
    private GameObject _fullScreenIconObj;
    private Button _quitButton;

    public override void Awake()
    {
        base.Awake();
        
    }


    public void Init()
    {
        // These paths must exist, or Find returns null and .gameObject throws. Each Init call adds
        // another set of listeners.
        fullScreenIconObj = transform.Find("GlobalIcons/FullScreen").gameObject;
        _fullScreenIconObj = transform.Find("GlobalIcons/_FullScreen").gameObject;
        fullScreenIconObj.GetComponent<Button>().onClick.AddListener(() =>
                {
                    // The icons are swapped directly instead of through RefreshIcon. A full-screen
                    // change applies at the end of the frame, so Screen.fullScreen would still
                    // report the old mode.
                    _fullScreenIconObj.SetActive(true);
                    fullScreenIconObj.SetActive(false);
                    OnFullScreenButtonClicked();
                    transform.Find("GlobalIcons").GetComponent<MyUIEvent>().ResetUI();
                }
            );
        _fullScreenIconObj.GetComponent<Button>().onClick.AddListener(() =>
            {
                _fullScreenIconObj.SetActive(false);
                fullScreenIconObj.SetActive(true);
                On_FullScreenButtonClicked();
                transform.Find("GlobalIcons").GetComponent<MyUIEvent>().ResetUI();
            }
        );
        _quitButton = transform.Find("GlobalIcons/Quit").GetComponent<Button>();
        _quitButton.onClick.AddListener(() =>
                {
                    _quitButton.transform.parent.GetComponent<MyUIEvent>().ResetUI();
                    Application.Quit();
                }
            );
        RefreshIcon();
    }


    void Update()
    {
    }

    public void RefreshIcon()
    {
        fullScreenIconObj.SetActive(!Screen.fullScreen);
        _fullScreenIconObj.SetActive(Screen.fullScreen);
        Debug.Log("currentresolution: "+Screen.currentResolution.ToString());
    
    }

    /// <summary>
    /// Sets the icons from the argument alone; the screen mode is left unchanged.
    /// </summary>
    public void SetState(bool isFullScreen)
    {
        fullScreenIconObj.SetActive(!isFullScreen);
        _fullScreenIconObj.SetActive(isFullScreen);
    }
    
    IEnumerator SetText()
    {
        // Waits for the end of the frame so Screen.width and height report the applied size. The
        // text reads, for example, "1280*720  " followed by the app version.
        yield return new WaitForEndOfFrame();
        transform.Find("GlobalController/BG/Text").GetComponent<Text>().text = Screen.width + "*" + Screen.height+"  "+Application.version;
    }
    
    /// <summary>
    /// 改变全屏
    /// </summary>
    public void OnFullScreenButtonClicked()
    {
        Screen.fullScreen = true;
    }

    /// <summary>
    /// 取消全屏
    /// </summary>
    public void On_FullScreenButtonClicked()
    {
        SetWindow();
    }
    
    
    
    void SetWindow()
    {
        // resolutionIndex must be in range for DataManager's resolutions. x and y are cast to int
        // and applied in windowed mode, so (1280, 720) gives a 1280x720 window.
        Screen.SetResolution((int)Singleton<DataManager>.Instance.resolutions[Singleton<DataManager>.Instance.resolutionIndex].x,(int)Singleton<DataManager>.Instance.resolutions[Singleton<DataManager>.Instance.resolutionIndex].y,false);
    }


}
