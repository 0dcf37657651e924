/*
 * Button that plays the shared click sound on each click unless global mute is on; the sound
 * listener is added in Awake, and the visual state changes come from the base Button.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 自定义Button方法
/// </summary>
public class NewButton : Button
{
    private bool AllowClick; //是否允许点击
    private float Times = 0; //上次点击时间

    protected override void Awake()
    {
        // Registered here so the sound plays on every onClick invocation, alongside listeners
        // added elsewhere.
        onClick.AddListener(OnClick);
    }

    private void OnClick()
    {
        PlayClickClip();
    }

    private void Update()
    {
    }

    protected override void DoStateTransition(SelectionState state, bool instant)
    {
        base.DoStateTransition(state, instant);
        switch (state)
        {
            case SelectionState.Normal:
                break;
            case SelectionState.Highlighted:
                break;
            case SelectionState.Pressed:
                break;
            case SelectionState.Selected:
                break;
            case SelectionState.Disabled:
                break;
        }
    }

    public void PlayClickClip()
    {
        // The clip is loaded from Resources on every click rather than cached.
        if(Singleton<GlobalManager>.Instance.IsMute == false)
        {
            UnitySingleton<AudioSourceSingleton>.Instance.PlaySound(Resources.Load<AudioClip>("Audios/click"));
        }
    }
}
