/*
 * Draws one result row as horizontal bars, one per word score; on hover it highlights itself and
 * opens a FollowMouse panel with the row's data.
 */
using DG.Tweening;
using WELVEVIO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace WELVEVIO
{
    public class ResultDataItem : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        public Text Name;
        public Transform Scores;
        private ResultData Data;
        private float wight;

        public FollowMouse showBar;
        public Image Bg;

        private void Awake()
        {
            // The first bar's layout width is taken as the full width for a score of 100.
            wight = Scores.GetChild(0).GetComponent<RectTransform>().rect.width;
        }
        public void SetData(ResultData data)
        {
            Data = data;
            Name.text = data.Name;
            int num = 0;
            foreach (ResultData.ResultItem item in data.Data)
            {
                // Bars are filled in the order of the data's items, so Scores needs a child for
                // each item.
                DisWord(item.score, Scores.GetChild(num).GetComponent<RectTransform>());
                num++;
            }
        }

        private void DisWord(int score, RectTransform obj)
        {
            obj.gameObject.SetActive(true);
            // Scores of zero or below get a one-unit bar rather than a zero or negative width.
            if (score <= 0)
            {
                obj.sizeDelta = new Vector2(1, obj.sizeDelta.y);
            }
            else
            {
                // Scales linearly: with a full width of 300, a score of 40 gives 300 * 40 / 100 =
                // 120.
                float w = wight * score / 100;
                obj.sizeDelta = new Vector2(w, obj.sizeDelta.y);
            }
            obj.GetChild(0).GetComponent<Text>().text = score.ToString();
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            Bg.color = new Color(1, 1, 1, 0.3f);
            if (Data!=null)
            {
                showBar.SetData(Data);
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            Bg.color = new Color(1, 1, 1, 0);
            showBar.Close();
        }
    }
}
