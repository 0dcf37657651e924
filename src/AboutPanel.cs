using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the app version and whether a newer version exists.
/// </summary>
public class AboutPanel : MonoBehaviour
{
    Text versionText;
    Text versionInfoText;

    // Start is called before the first frame update
    void Start()
    {
        versionText = transform.Find("version").GetComponent<Text>();
        versionInfoText = transform.Find("versioninfo").GetComponent<Text>();

        // Application.version is the player version from Unity settings, shown as e.g. "V1.2".
        versionText.text = "V" + Application.version;

        Debug.Log("是否有新版本：" + Singleton<GlobalManager>.Instance.IsNewVersion);
        versionInfoText.text = Singleton<GlobalManager>.Instance.IsNewVersion ? "有新版本，请更新后使用" : "已是最新版本...";
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
