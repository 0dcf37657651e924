/*
 * Pinch-to-scale for this object. While two or more touches are down, it sets IsZoomIning on an
 * OperationManager on the same object, if one exists, and changes localScale by the frame-to-frame
 * change in distance between the first two touches.
 */
using UnityEngine;

public class TouchZoomIn : MonoBehaviour
{
    private Touch oldTouch1;
    private Touch oldTouch2;

    [SerializeField]
    private Vector2 minSize;
    [SerializeField]
    private Vector2 maxSize;

    void Start()
    {
    }

    void Update()
    {
        if (Input.touchCount <= 1)
        {
            if (GetComponent<OperationManager>() != null)
            {
                if (GetComponent<OperationManager>().IsZoomIning)
                {
                    GetComponent<OperationManager>().IsZoomIning = false;
                }
            }
            return;
        }

        if (GetComponent<OperationManager>() != null)
        {
            GetComponent<OperationManager>().IsZoomIning = true;
        }

        Touch newTouch1 = Input.GetTouch(0);
        Touch newTouch2 = Input.GetTouch(1);

        // When the second finger lands, only the baseline is recorded, so the first pinch frame
        // never compares against stale positions.
        if (newTouch2.phase == TouchPhase.Began)
        {
            oldTouch2 = newTouch2;
            oldTouch1 = newTouch1;
            return;
        }
        float oldDistance = Vector2.Distance(oldTouch1.position, oldTouch2.position);
        float newDistance = Vector2.Distance(newTouch1.position, newTouch2.position);

        //两个距离之差，为正表示放大手势， 为负表示缩小手势
        float offset = newDistance - oldDistance;

        //放大因子， 一个像素按 0.01倍来算(100可调整)
        float scaleFactor = offset / 100f;
        var oldScale = transform.localScale;
        // All three axes change by the same amount: fingers moving 50 px further apart add 0.5, so
        // a scale of 1 becomes 1.5.
        var newScale = new Vector3(oldScale.x + scaleFactor, oldScale.y + scaleFactor, oldScale.z + scaleFactor);
        // //缩小手势
        if (offset < 0)
        {
            // A shrink applies when the new x or y is still above minSize, and a growth when
            // either is still below maxSize; z is never checked.
            if (newScale.x > minSize.x || newScale.y > minSize.y)
            {
                transform.localScale = newScale;
            }
        }
        // //放大手势
        if (offset > 0)
        {
            if (newScale.x < maxSize.x || newScale.y < maxSize.y)
            {
                transform.localScale = newScale;
            }
        }
        // The baseline advances every frame, even when a step is refused, so each frame measures
        // only its own finger movement.
        oldTouch1 = newTouch1;
        oldTouch2 = newTouch2;
    }
}
