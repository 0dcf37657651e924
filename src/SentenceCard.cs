/*
 * A numbered sentence row that shows the text and 1-based position for its id. A click greys the
 * row and reports the id to the click handler, and the background image shows only while the
 * pointer is over the row.
 */
using UnityEngine;
using UnityEngine.UI;
using WELVEVIO;
using UnityEngine.Networking;
using UnityEngine.EventSystems;
public class SentenceCard : BaseCard, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{
    private void OnEnable()
    {
        StartCoroutine(ToolFunManager.Instance.UpdateLayout(GetComponent<RectTransform>(),null));
    }
    public override void Init(string id)
    {
        base.Init(id);
    }
    public void Init(string id, int index)
    {
        Init(id);
        // The index is 0-based, so index 2 is displayed as 3.
        transform.Find("Index/Text").GetComponent<Text>().text = (index + 1).ToString();
    }
    protected override void InitUI()
    {
        base.InitUI();
        _text = transform.Find("Text").GetComponent<Text>();
        _text.text = BookTool.GetSents(_id);
    }
    public void SetState(bool b)
    {
        transform.Find("Index/Image").gameObject.SetActive(b);
        // True marks the row as chosen, with grey text and Index/Image shown; false restores black
        // text and hides the image.
        _text.color = b ? Color.gray : Color.black;
        transform.Find("Index/Text").GetComponent<Text>().color = b ? Color.gray : Color.black;
    }
    public override void SetEvent(DelegateManager.SimpleDelegateString clickEvent)
    {
        base.SetEvent(clickEvent);
        _event = clickEvent;
	}
    public void OnPointerClick(PointerEventData eventData)
    {
        // The row greys before the handler runs, so the handler can call SetState(false) to undo
        // it.
        SetState(true);
        _event?.Invoke(_id);
    }
    public void OnPointerExit(PointerEventData eventData)
    {
        transform.GetComponent<Image>().enabled = false;
    }
    public void OnPointerEnter(PointerEventData eventData)
    {
        transform.GetComponent<Image>().enabled = true;
    }
}
