/*
 * Displays one player's slot on the race track: name, head image, round score and online state. It
 * also keeps the banked total that positions the slot. The manager fills it with SetData, switches
 * it with OnReady and OnBegin, and after each bout calls BoutOver to add the round score to the
 * total.
 */
using UnityEngine;
using UnityEngine.UI;

namespace WELVEVIO
{
    public class RecordPlayer : MonoBehaviour
    {
        public Text Score;
        public Text Name;
        public GameObject Fire;
        public RawImage Icon;
        public GameObject OffLine;
        private Image BG;

        private int score_all;
        private int score_now;
        private bool hasPlayer;
        private bool IsBegin;
        /// <summary>
        /// Returns the slot to its pre-game look; OnReady calls it each time.
        /// </summary>
        public void Init()
        {
            BG = transform.GetChild(2).GetComponent<Image>();
            Name.gameObject.SetActive(false);
            Fire.SetActive(false);
            OffLine.SetActive(false);
            IsBegin = false;
        }
        public void SetData(string name, Texture2D head, Sprite bg)
        {
            Score.text = name;
            Name.text = name;
            Icon.texture = head;
            hasPlayer = true;
        }

        public void OnReady()
        {
            Init();
            Score.text = Name.text;
            gameObject.SetActive(true);
        }

        /// <summary>
        /// Slots with no assigned player are hidden when the game begins.
        /// </summary>
        public void OnBegin()
        {
            if (hasPlayer == false)
            {
                gameObject.SetActive(false);
            }
            else
            {
                IsBegin = true;
                gameObject.SetActive(true);
                Name.gameObject.SetActive(true);
                Fire.SetActive(true);
                Score.text = "0";
            }
        }
        public void OnOline()
        {
            if (IsBegin)
            {
                Name.gameObject.SetActive(true);
                Fire.SetActive(true);
                Score.text = "等待下一题";
            }
            OffLine.SetActive(false);
        }
        public void OnOffLine()
        {
            OffLine.SetActive(true);
        }

        public void SetResultScore(int score)
        {
            score_all = score;
        }
        public void SetScore(int score)
        {
            Score.text = score.ToString();
            score_now = score;
            MoveY();
        }
        /// <summary>
        /// Places the slot at the banked total plus the round score; for example, 200 banked and 50
        /// this round moves it to the height for 250.
        /// </summary>
        private void MoveY()
        {
            RecordManager.Get.PlayerMoveY(this, score_all + score_now);
        }
        /// <summary>
        /// Slots without a player keep their values.
        /// </summary>
        public void BoutOver()
        {
            if (hasPlayer)
            {
                score_all += score_now;
                score_now = 0;
                Score.text = "";
            }
        }
        public int GetNowScore
        {
            get { return score_now; }
        }
    }
}
