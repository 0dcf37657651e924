/*
 * Lets a UI panel be dragged inside its parent RectTransform, either freely or along one axis, and
 * keeps it within configured bounds. OnPointerDown records where the panel and the pointer were,
 * both in the parent's local space, and brings the panel to the front. OnDrag moves the panel by
 * the pointer's offset since the press and then clamps it. Moves are skipped while an
 * OperationManager on the same object reports zooming. ResetPos puts the panel back where it was
 * at Start.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class Drag_panel : MonoBehaviour, IPointerDownHandler, IDragHandler, IEndDragHandler
{
    /// <summary>
    /// Stored as a Vector2, so ResetPos restores x and y and sets z to 0.
    /// </summary>
    private Vector2 defaultPos;//用于记录组件原来位置
    private Vector2 originalLocalPointerPosition;
    private Vector3 originalPanelLocalPosition;
    private RectTransform panelRectTransform;
    private RectTransform parentRectTransform;

    /// <summary>
    /// Bounds are local positions in the parent's space and apply only to axes that can move; the
    /// defaults allow ±615 horizontally and ±470 vertically.
    /// </summary>
    [SerializeField]
    private Vector3 minPosition = new Vector3(-615, -470, 0);//组件可拖动的最小位置
    [SerializeField]
    private Vector3 maxPosition = new Vector3(615, 470, 0);//组件可拖动的最大位置

    /// <summary>
    /// isHorizontal locks y and isVertical locks x. With both false the panel moves freely; with
    /// both true it does not move.
    /// </summary>
    [SerializeField]
    private bool isHorizontal;//是否可水平拖动
    [SerializeField]
    private bool isVertical;//是否可垂直拖动

    private bool tempBool;

    void Start()
    {
        defaultPos = transform.localPosition;
        panelRectTransform = transform as RectTransform;

        parentRectTransform = panelRectTransform.parent as RectTransform;
    }

    public void OnPointerDown(PointerEventData data)
    {
        // The RectTransforms are read again on each press, so the drag uses whatever parent the
        // panel has at that moment.
        panelRectTransform = transform as RectTransform;
        parentRectTransform = panelRectTransform.parent as RectTransform;
        originalPanelLocalPosition = panelRectTransform.localPosition;
        // The pointer is converted into the parent's local space using the press camera; OnDrag
        // converts the same way, so the difference between the two is an offset in parent units.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(parentRectTransform, data.position, data.pressEventCamera, out originalLocalPointerPosition);

        // Becoming the last sibling draws this panel above the others under the same parent.
        transform.SetAsLastSibling();
    }

    public void OnDrag(PointerEventData data)
    {
        if (GetComponent<OperationManager>() != null && GetComponent<OperationManager>().IsZoomIning)
        {
            return;
        }

        Vector2 localPointerPosition;
        // The panel moves only when the screen point converts; ClampToWindow runs either way.
        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(parentRectTransform, data.position, data.pressEventCamera, out localPointerPosition))
        {
            // Example: press at local (10, 0) with the panel at (100, 50), pointer now at (40,
            // 20), gives an offset of (30, 20), so a free drag puts the panel at (130, 70).
            Vector3 offsetToOriginal = localPointerPosition - originalLocalPointerPosition;

            if (!isVertical && !isHorizontal)
            {
                panelRectTransform.localPosition = originalPanelLocalPosition + offsetToOriginal;
            }
            else
            {
                // Locked axes keep their current value, and z is never changed.
                float posX = panelRectTransform.localPosition.x;
                float posY = panelRectTransform.localPosition.y;
                float posZ = panelRectTransform.localPosition.z;

                if (!isVertical)
                {
                    posX = originalPanelLocalPosition.x + offsetToOriginal.x;
                }

                if (!isHorizontal)
                {
                    posY = originalPanelLocalPosition.y + offsetToOriginal.y;
                }

                panelRectTransform.localPosition = new Vector3(posX, posY, posZ);
            }
        }

        ClampToWindow();
    }

    public void OnEndDrag(PointerEventData eventData)
    {
    }

    private void ClampToWindow()
    {
        // Only the axes that can move are clamped, matching the locks used in OnDrag.
        Vector3 pos = panelRectTransform.localPosition;

        if (!isVertical)
        {
            pos.x = Mathf.Clamp(panelRectTransform.localPosition.x, minPosition.x, maxPosition.x);
        }

        if (!isHorizontal)
        {
            pos.y = Mathf.Clamp(panelRectTransform.localPosition.y, minPosition.y, maxPosition.y);
        }
        print("pos.x=" + pos.x);
        print("pos.y=" + pos.y);
        panelRectTransform.localPosition = pos;
    }

    /// <summary>
    /// 恢复初始位置
    /// </summary>
    public void ResetPos()
    {
        // panelRectTransform is set only by Start or by a press, so before either of those this
        // does nothing.
        if (panelRectTransform != null)
        {
            panelRectTransform.localPosition = defaultPos;
        }
    }
}
