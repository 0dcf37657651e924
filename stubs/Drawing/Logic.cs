// Stand-in for the drawing asset (TeldaVel.DrawingAndColoring.Logic): the members the scripts call, holding
// state only; there is no drawing.
using System.Collections.Generic;
using UnityEngine;

namespace TeldaVel.DrawingAndColoring.Logic
{
    /// <summary>The drawing surface of one page or view.</summary>
    public class DrawingContents : MonoBehaviour
    {
    }

    public class Area : MonoBehaviour
    {
        /// <summary>Drawing surfaces by page key.</summary>
        public static Dictionary<int, DrawingContents> drawingContentsDic = new Dictionary<int, DrawingContents>();
    }

    public class Tool : MonoBehaviour
    {
        public enum ToolFeature
        {
            Line
        }

        public ToolFeature feature;
    }

    public class GameManager : MonoBehaviour
    {
        public GameObject zoonInBtnObj;
        public GameObject zoonOutBtnObj;
        public Tool currentTool;
    }
}
