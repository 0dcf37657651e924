/*
 * A detail card for one sentence that shows its text and forwards play requests for its id from
 * its Button or from a click anywhere on the card. PlaySentence and PauseSentence, called from
 * outside, start and stop a pulsing icon and colour the text. Close stops coroutines and
 * deactivates the card, and any deactivation reports the id through the hide handler.
 */
using WELVEVIO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

public class SentenceCard_2 : MonoBehaviour,IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    private RectTransform animationRect;
    private string sentence_id;
    private Sequence sequence;
	private DelegateManager.SimpleDelegateString _palyEvent;
	private DelegateManager.SimpleDelegateString _hideEvent;
    void Start()
    {
    }

    void Update()
    {

    }
    /// <summary>
    /// The listeners read the handlers only when clicked, so SetPlayEvent may be called after Init.
    /// The card starts with its background image hidden.
    /// </summary>
    public void Init(string id)
    {
        sentence_id = id;
        transform.Find("SentenceText").GetComponent<Text>().text = BookTool.GetSents(id);
        transform.Find("SentenceText").GetComponent<Text>().color = Color.black;
        if (animationRect == null)
        {
            animationRect = transform.Find("Button/Image").GetComponent<RectTransform>();
        }
        transform.Find("Button").GetComponent<Button>().onClick.AddListener(() =>
        {
            _palyEvent?.Invoke(sentence_id);
        });
        transform.Find("Close/Close").GetComponent<Button>().onClick.AddListener(() =>
        {
            StopAllCoroutines();
            gameObject.SetActive(false);
        });
        transform.GetComponent<Image>().enabled = false;
    }
    public void SetPlayEvent(DelegateManager.SimpleDelegateString clickEvent)
    {
        _palyEvent = clickEvent;
    }
    public void SetHideEvent(DelegateManager.SimpleDelegateString clickEvent)
    {
        _hideEvent = clickEvent;
    }
    public void OnPointerEnter(PointerEventData eventData)
    {
        transform.GetComponent<Image>().enabled = true;
    }
    public void OnPointerExit(PointerEventData eventData)
    {
        transform.GetComponent<Image>().enabled = false;
    }
    private void OnDisable()
    {
        _hideEvent?.Invoke(sentence_id);
    }
    public void PlaySentence()
    {
        // The tween is built on the first play and reused afterwards. It scales the icon to 1.5
        // over 0.25 s and back to 1 over 0.25 s, and it loops without end (-1).
        if (sequence == null)
        {
            Debug.Log("play");
            sequence = DOTween.Sequence();
            sequence.Append(animationRect.GetComponent<RectTransform>().DOScale(1.5f * Vector2.one, 0.25f));
            sequence.Append(animationRect.GetComponent<RectTransform>().DOScale(1 * Vector2.one, 0.25f));
            sequence.SetLoops(-1);
            // Pausing snaps the icon back to scale 1, so it never stays frozen mid-pulse.
            sequence.OnPause(() =>
            {
                animationRect.GetComponent<RectTransform>().localScale = 1 * Vector2.one;
            });
        }
        transform.Find("SentenceText").GetComponent<Text>().color = Singleton<ToolFunManager>.Instance.HexToColor("3366FF"); 
        sequence.Play();
    }
    public void PauseSentence()
    {
        transform.Find("SentenceText").GetComponent<Text>().color = Color.black;
        // This depends on an earlier PlaySentence, because the sequence is created only there.
        sequence.Pause();
    }

    private void OnDestroy()
    {
        // The looping tween would otherwise stay with the tween engine after the card is gone.
        sequence.Kill();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        _palyEvent?.Invoke(sentence_id); ;
    }
}
