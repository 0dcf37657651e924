/*
 * Base for card views: Init stores the id before calling InitUI, so an overriding InitUI can read
 * _id, and SetEvent does nothing unless overridden.
 */
using UnityEngine;
using UnityEngine.UI;

public class BaseCard : MonoBehaviour
{
    protected Image _image;
    protected Text _text;
    protected string _id;
    protected AudioClip _clip;
    protected DelegateManager.SimpleDelegateString _event;

    public virtual void Init(string id)
    {
        _id = id;

        InitUI();
    }

    protected virtual void InitUI()
    {
    }

    public virtual void SetEvent(DelegateManager.SimpleDelegateString clickEvent)
    {
    }
}
