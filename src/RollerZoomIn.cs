/*
 * Resizes the object with the mouse scroll wheel every frame. The scale is multiplied by 1 +
 * scroll × changeRatio, and any step that would take either axis outside minSize to maxSize is
 * skipped entirely.
 */
using UnityEngine;

public class RollerZoomIn : MonoBehaviour
{
    [SerializeField]
    private Vector2 minSize;
    [SerializeField]
    private Vector2 maxSize;
    [SerializeField]
    private float changeRatio;

    private void Start()
    {

    }

    private void Update()
    {
        float rollerValue = Input.GetAxis("Mouse ScrollWheel");
        SetSize(rollerValue);
    }

    private void SetSize(float rollerValue)
    {
        Vector2 scale = transform.localScale;
        // Example: scale (1, 1), scroll 0.1 and ratio 2 give (1.2, 1.2). A negative scroll shrinks
        // the scale the same way.
        Vector2 newSize = scale + scale * rollerValue * changeRatio;
        if (newSize.x < minSize.x || newSize.y < minSize.y)
        {
            return;
        }
        if (newSize.x > maxSize.x || newSize.y > maxSize.y)
        {
            return;
        }
        transform.localScale = newSize;
    }
}
