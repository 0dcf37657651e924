/*
 * Gives a UI element pointer reactions: each pointer callback first runs a delegate registered
 * through SetEvent, then a built-in effect. The built-in effects tween the RectTransform between
 * the position and scale cached in Awake and configured targets, and show or hide a mask. isShow
 * records whether the element is shown, and isReset blocks ShowUI while a reset is running. Press
 * and release scaling is separate and switched by isDownEvent.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;
using UnityEngine.UI;

public class MyUIEvent : MonoBehaviour, IPointerEnterHandler, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
{
    /// <summary>
    /// One delegate per event type; SetEvent overwrites it, so registering again replaces the
    /// earlier handler and passing null turns it off.
    /// </summary>
    private DelegateManager.SimpleDelegate clickEvent;
    private DelegateManager.SimpleDelegate downEvent;
    private DelegateManager.SimpleDelegate upEvent;
    //进入鼠标委托
    private DelegateManager.SimpleDelegate enterEvent;
    //离开鼠标委托
    private DelegateManager.SimpleDelegate exitEvent;

    //遮罩层
    [SerializeField] private GameObject maskImage = null;
    //按下/抬起时按钮缩放逻辑开关
    [SerializeField] private bool isDownEvent;
    //鼠标离开重置和点击UI重置开关
    [SerializeField] private bool isResetWhenExit = true;
    [SerializeField] private bool isResetWhenClick;
    //UI移动开关
    [SerializeField] private bool moveX = false;
    [SerializeField] private bool moveY = false;
    //目标位置
    [SerializeField] private Vector2 targetPosition = new Vector2(0, 0);
    //UI伸缩开关
    [SerializeField] private bool changeScale = false;
    //目标缩放比
    [SerializeField] private Vector2 targetScale;
    //UI初始位置
    private Vector2 defaultPositon;
    //UI初始缩放比
    private Vector2 defaultScale;
    //是否展示UI
    private bool isShow = false;
    /// <summary>
    /// Set while a reset tween runs; ShowUI returns early while it is true.
    /// </summary>
    private bool isReset = false;
    //点击音效
    public AudioClip clickClip;

    private void Awake()
    {
        // Cached once so ResetUI and UpEvent can return to the layout the element had when it
        // awoke.
        defaultPositon = GetComponent<RectTransform>().anchoredPosition;
        defaultScale = GetComponent<RectTransform>().localScale;
    }
    #region 鼠标事件
    /// <summary>
    /// 鼠标点击时执行
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerClick(PointerEventData eventData)
    {
        // The external handler runs before the built-in click effect.
        if (clickEvent != null)
            clickEvent();
        ClickEvent();
    }

    /// <summary>
    /// 鼠标按下执行
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerDown(PointerEventData eventData)
    {
        if (downEvent != null)
            downEvent();
        DownEvent();
    }

    /// <summary>
    /// 鼠标进入执行
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerEnter(PointerEventData eventData)
    {
        if (enterEvent != null)
            enterEvent();
        EnterEvent();
    }

    /// <summary>
    /// 鼠标离开执行
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerExit(PointerEventData eventData)
    {
        if (exitEvent != null)
            exitEvent();
        ExitEvent();
    }

    /// <summary>
    /// 鼠标抬起执行
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerUp(PointerEventData eventData)
    {
        if (upEvent != null)
            upEvent();
        UpEvent();
    }

    //根据类型设置委托
    public void SetEvent(UIEventType _type, DelegateManager.SimpleDelegate _event)
    {
        switch (_type)
        {
            case UIEventType.PointerEnter:
                enterEvent = _event;
                break;
            case UIEventType.PointerClick:
                clickEvent = _event;
                break;
            case UIEventType.PointerUp:
                upEvent = _event;
                break;
            case UIEventType.PointerExit:
                exitEvent = _event;
                break;
            case UIEventType.PointerDown:
                downEvent = _event;
                break;
            default:
                break;
        }
    }
    #endregion 

    #region 执行一次方法
    //鼠标点击执行一次
    private void ClickEvent()
    {
        // The first click shows the element; once it is shown, a click resets it only when
        // isResetWhenClick is set, and otherwise does nothing.
        if (isShow)
        {
            if (isResetWhenClick)
                ResetUI();
        }
        else
            ShowUI();
    }

    //鼠标进入执行一次
    private void EnterEvent()
    {
    }

    //展示UI
    private void ShowUI()
    {
        if (isReset)
            return;
        // Axes and scale tween independently over 0.2 s. For example, with targetPosition.x = 300,
        // anchoredPosition.x moves from its current value to 300, then isShow becomes true and the
        // mask appears.
        if (moveX == true)
        {
            Sequence sequence = DOTween.Sequence();
            sequence.Append(GetComponent<RectTransform>().DOAnchorPosX(targetPosition.x, 0.2f));
            sequence.AppendCallback(() =>
            {
                isShow = true;
                if (maskImage != null)
                    maskImage.SetActive(true);
            });
        }
        // Only the X sequence sets isShow, so with moveY or changeScale alone a later click calls
        // ShowUI again instead of resetting.
        if (moveY == true)
        {
            DOTween.Sequence().Append(GetComponent<RectTransform>().DOAnchorPosY(targetPosition.y, 0.2f));
        }
        if (changeScale == true)
        {
            DOTween.Sequence().Append(GetComponent<RectTransform>().DOScale(targetScale, 0.2f));
        }
    }

    //鼠标离开执行一次
    private void ExitEvent()
    {
        // With isResetWhenExit on (the default), leaving the element starts a reset even if it was
        // never shown.
        if (!isResetWhenExit)
            return;
        ResetUI();
    }

    //重置UI
    public void ResetUI()
    {
        // isReset is cleared when a reset tween ends, so ShowUI works again afterwards.
        isReset = true;
        if (moveX == true)
        {
            Sequence sequence = DOTween.Sequence();
            sequence.Append(GetComponent<RectTransform>().DOAnchorPosX(defaultPositon.x, 0.2f));
            // The mask is hidden and isShow is cleared only after the X tween ends, matching where
            // ShowUI sets them.
            sequence.AppendCallback(() =>
            {
                isShow = false;
                isReset = false;
                if (maskImage != null)
                    maskImage.SetActive(false);
            });
        }
        if (moveY == true)
        {
            DOTween.Sequence().Append(GetComponent<RectTransform>().DOAnchorPosY(defaultPositon.y, 0.2f)).AppendCallback(() => isReset = false);
        }
        if (changeScale == true)
        {
            DOTween.Sequence().Append(GetComponent<RectTransform>().DOScale(defaultScale, 0.2f)).AppendCallback(() => isReset = false);
        }

    }

    //鼠标按下执行
    private void DownEvent()
    {
        if (!isDownEvent)
            return;
        // The pressed size is fixed at 1.1 times unit scale, whatever defaultScale is; for
        // example, a default of (0.8, 0.8) grows to (1.1, 1.1).
        DOTween.Sequence().Append(GetComponent<RectTransform>().DOScale(1.1f * Vector2.one, 0.2f));
    }

    //鼠标抬起执行
    private void UpEvent()
    {
        if (!isDownEvent)
            return;
        // Release returns to the cached default scale, not to 1.
        DOTween.Sequence().Append(GetComponent<RectTransform>().DOScale(defaultScale, 0.2f));
    }
    #endregion
}

/// <summary>
/// 鼠标事件类型，SetEvent 按类型设置委托
/// </summary>
public enum UIEventType
{
    PointerEnter,
    PointerClick,
    PointerUp,
    PointerExit,
    PointerDown
}
