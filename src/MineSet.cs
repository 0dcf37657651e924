/*
 * Drives the tabbed "mine" screen. At Start, Init finds three tab toggles and their panels under
 * MineInfo and attaches SelfInfoPanel, ResolutionAndAudioEffectSet and AboutPanel to those panels.
 * InitEvent then wires each toggle to recolor its label, play a click and show or hide its panel.
 * Init must run first because the listeners use the fields it fills.
 */
using UnityEngine;
using UnityEngine.UI;


public class MineSet : MonoBehaviour
{
    private Toggle infoToggle, resolutionToggle, aboutToggle;

    private GameObject infoPanelObj, resolutionPanelObj, aboutPanelObj;
    // Start is called before the first frame update
    void Start()
    {
        Init();
        InitEvent();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void Init()
    {
        infoToggle = transform.Find("MineInfo/Tabs/SelfInfo").GetComponent<Toggle>();
        resolutionToggle = transform.Find("MineInfo/Tabs/Resolution").GetComponent<Toggle>();
        aboutToggle = transform.Find("MineInfo/Tabs/About").GetComponent<Toggle>();
        infoPanelObj = transform.Find("MineInfo/SelfInfo").gameObject;
        resolutionPanelObj = transform.Find("MineInfo/Resolution").gameObject;
        aboutPanelObj = transform.Find("MineInfo/About").gameObject;

        // The panel scripts are added at runtime, so the scene objects only need the named
        // children these scripts look up.
        infoPanelObj.AddComponent<SelfInfoPanel>();
        resolutionPanelObj.AddComponent<ResolutionAndAudioEffectSet>();
        aboutPanelObj.AddComponent<AboutPanel>();
    }

    private void InitEvent()
    {
        infoToggle.onValueChanged.AddListener((value) => {
            // A toggle that turns on gets a white label, and one that turns off goes back to the
            // color from hex BF7E3B.
            infoToggle.transform.Find("Text").GetComponent<Text>().color = value ? Color.white: Singleton<ToolFunManager>.Instance.HexToColor("BF7E3B");
            PlayClickAudio(value);
            infoPanelObj.SetActive(value);
        });

        resolutionToggle.onValueChanged.AddListener((value) => {
            resolutionToggle.transform.Find("Text").GetComponent<Text>().color = value ? Color.white : Singleton<ToolFunManager>.Instance.HexToColor("BF7E3B");
            PlayClickAudio(value);
            resolutionPanelObj.SetActive(value);
        });

        aboutToggle.onValueChanged.AddListener((value) => {
            aboutToggle.transform.Find("Text").GetComponent<Text>().color = value ? Color.white : Singleton<ToolFunManager>.Instance.HexToColor("BF7E3B");
            PlayClickAudio(value);
            aboutPanelObj.SetActive(value);
        });
    }

    /// <summary>
    /// Plays the click only when sound is not muted and the toggle turned on, so a toggle switching
    /// off makes no sound.
    /// </summary>
    private void PlayClickAudio(bool value)
    {
        if (!Singleton<GlobalManager>.Instance.IsMute)
        {
            if (value)
            {
                UnitySingleton<AudioSourceSingleton>.Instance.PlaySound(Resources.Load<AudioClip>("Audios/click"), null);
            }
        }
    }
}
