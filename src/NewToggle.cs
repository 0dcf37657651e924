/*
 * Toggle that plays the shared click sound after the base click handling has run, skipping it when
 * GlobalManager reports mute.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 自定义Toggle方法
/// </summary>
public class NewToggle : Toggle
{
    public override void OnPointerClick(PointerEventData eventData)
    {
        base.OnPointerClick(eventData);
        PlayClickClip();
    }
    public void PlayClickClip()
    {
        if (Singleton<GlobalManager>.Instance.IsMute == false)
        {
            UnitySingleton<AudioSourceSingleton>.Instance.PlaySound(Resources.Load<AudioClip>("Audios/click"));
        }
    }
}
