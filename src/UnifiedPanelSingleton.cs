/*
 * Holds a top bar with a back button. Awake shows the bar and finds the button, SetBackButtonEvent
 * replaces the button's handler, and Hide turns the bar off.
 */
using UnityEngine;
using UnityEngine.UI;

public class UnifiedPanelSingleton : UnityUISingleton<UnifiedPanelSingleton>
{
    private Transform top;
    Button backButton;
    public override void Awake()
    {
        base.Awake();
        top = transform.Find("Top");
        top.gameObject.SetActive(true);
        backButton = top.Find("BackButton").GetComponent<Button>();
    }

    /// <summary>
    /// 设置返回按钮事件
    /// </summary>
    /// <param name="simpleDelegate"></param>
    public void SetBackButtonEvent(DelegateManager.SimpleDelegate simpleDelegate)
    {
        // Replaces any earlier callback. The callback runs before the click sound, and a null
        // delegate still plays the sound.
        backButton.onClick.RemoveAllListeners();
        backButton.onClick.AddListener(() =>
        {
            simpleDelegate?.Invoke();
            backButton.GetComponent<NewButton>()?.PlayClickClip();
        });
    }

    /// <summary>
    /// 隐藏
    /// </summary>
    public void Hide()
    {
        // Only the Top bar is deactivated. Nothing in this class shows it again except Awake.
        top.gameObject.SetActive(false);
    }
}
