/*
 * Wires two buttons under a child named BG to one owner-supplied handler, passing true for one
 * button and false for the other.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
public class RightBarCtrl : MonoBehaviour
{
    private Button amplificationButton, narrowButton;
    private DelegateManager.SimpleDelegateBool changeSizeEvent;
    public void SetChangeSizeEvent(DelegateManager.SimpleDelegateBool _event)
    {
        changeSizeEvent = _event;
    }
    public void Init()
    {
        // The null checks let Init run again without adding a second listener, and the handler is
        // read at click time, so SetChangeSizeEvent may come before or after Init.
        if (amplificationButton == null)
        {
            amplificationButton = transform.Find("BG/amplificationButton").GetComponent<Button>();
            amplificationButton.onClick.AddListener(() => {
                changeSizeEvent?.Invoke(true);
            });
        }
        if (narrowButton == null)
        {
            narrowButton = transform.Find("BG/narrowButton").GetComponent<Button>();
            narrowButton.onClick.AddListener(() => {
                changeSizeEvent?.Invoke(false);
            });
        }
    }
}
