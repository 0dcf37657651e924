/*
 * Dropdown that plays the shared click sound, unless GlobalManager reports mute, after the base
 * click handling has run.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 自定义Dropdown方法
/// </summary>
public class NewDropdown : Dropdown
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
