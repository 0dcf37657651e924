/*
 * Holds two flags that other components set and read, one for dragging and one for zooming;
 * Drag_panel skips moves while IsZoomIning is true.
 */
using UnityEngine;

public class OperationManager : MonoBehaviour
{
    private bool draging;
    /// <summary>
    /// 是否正在拖动
    /// </summary>
    public bool IsDraging
    {
        get { return draging; }
        set { draging = value; }
    }

    private bool zoomining;
    /// <summary>
    /// 是否正在缩放
    /// </summary>
    public bool IsZoomIning
    {
        get { return zoomining; }
        set { zoomining = value; }
    }
}
