/*
 * Click handler for sound hotspots. A click looks up the clip named by this object's trimmed name.
 * With no children it plays that clip alone. With children it passes that clip, then one clip per
 * child name in child order, to PlaySounds. Awake removes E_BookClickButton and Image from every
 * direct child, so the children only add sounds to this one and do not take clicks themselves. The
 * enter and exit handlers are empty and exist only to satisfy their interfaces.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class E_BookClickButton : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{
    public void OnPointerClick(PointerEventData eventData)
    {
        OnClick();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
    }

    public void OnPointerExit(PointerEventData eventData)
    {
    }

    protected void Awake()
    {
        if (transform.childCount > 0)
        {
            //子节点只作为附加音效，不单独响应点击
            for (int i = 0; i < transform.childCount; i++)
            {
                Destroy(transform.GetChild(i).GetComponent<E_BookClickButton>());
                Destroy(transform.GetChild(i).GetComponent<Image>());
            }
        }
    }

    /// <summary>
    /// 播放本节点及子节点对应的音效
    /// </summary>
    private void OnClick()
    {
        string clipName = transform.name.Trim();
        AudioClip clip = Singleton<E_BookDataManager>.Instance.GetE_BookAudioClip(clipName);

        if (transform.childCount > 0)
        {
            Debug.Log("childcount: " + transform.childCount);

            List<AudioClip> clips = new List<AudioClip> { clip };
            for (int i = 0; i < transform.childCount; i++)
            {
                Debug.Log(transform.GetChild(i).name);
                clips.Add(Singleton<E_BookDataManager>.Instance.GetE_BookAudioClip(transform.GetChild(i).name));
            }

            Debug.Log("clip count: " + clips.Count);
            UnitySingleton<AudioSourceSingleton>.Instance.PlaySounds(clips);
            return;
        }

        UnitySingleton<AudioSourceSingleton>.Instance.PlaySound(clip);
    }
}
