/*
 * Moves a UI element to the mouse on each physics step and fills its child labels with result
 * words and scores.
 */
using UnityEngine;
using UnityEngine.UI;
using WELVEVIO;

namespace WELVEVIO
{
    public class FollowMouse : MonoBehaviour
    {
        private RectTransform obj;
        /// <summary>
        /// Scale factors to a 1920x1080 reference, fixed when the component is created. A
        /// 1280-pixel-wide screen gives 1.5, so mouse x 640 maps to 960.
        /// </summary>
        float w = 1920f / Screen.width;
        float h = 1080f / Screen.height;

        void OnEnable()
        {
            obj = GetComponent<RectTransform>();
        }

        private void FixedUpdate()
        {
            obj.anchoredPosition = new Vector2(Input.mousePosition.x * w, Input.mousePosition.y * h);
        }

        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Close()
        {
            gameObject.SetActive(false);
        }

        public void SetData(ResultData data)
        {
            int count = 0;
            foreach (ResultData.ResultItem item in data.Data)
            {
                transform.GetChild(count).GetChild(1).GetComponent<Text>().text = item.word + "  " + item.score;
                count++;
            }
            gameObject.SetActive(true);
        }
    }
}
