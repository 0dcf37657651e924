/*
 * Shows one player in the choice game: head, name, offline and leader markers, and one state
 * marker at a time out of selected, right and wrong. SetQue stores each round's correct card
 * index, ShowSelect records the player's pick and whether it matches, and BoutOver reveals right
 * or wrong.
 */
using WELVEVIO;
using UnityEngine;
using UnityEngine.UI;

namespace WELVEVIO
{
    public class SPlayerItem : MonoBehaviour
    {
        public string Id;
        public RawImage Head;
        public GameObject OffLine;
        public GameObject NoOne;
        public Text Name;
        /// <summary>
        /// The marker currently shown; StateInit hides it before another one is shown.
        /// </summary>
        private GameObject NowState;
        public GameObject Right;
        public GameObject Wrong;
        public GameObject Select;
        private int Answer;
        /// <summary>
        /// Reset to false each round, so a player who never picks is shown as wrong.
        /// </summary>
        public bool IsRight;

        public void SetData(string name, Texture2D head, string id)
        {
            Id = id;
            SetName(name);
            SetHead(head);
            StateInit();
            SetOne(false);
            gameObject.SetActive(true);
        }
        void SetHead(Texture2D Icon)
        {
            Head.texture = Icon;
        }
        void SetName(string name)
        {
            Name.text = name;
        }
        public void SetOne(bool active)
        {
            NoOne.SetActive(active);
        }
        void SetOffLine(bool active)
        {
            OffLine.SetActive(active);
        }

        public void OnOffLine()
        {
            SetOffLine(true);
            // Hides whichever state marker was showing when the player goes offline.
            StateInit();
        }
        public void OnOLine()
        {
            SetOffLine(false);
        }

        public void SetQue(int num)
        {
            StateInit();
            Answer = num;
            IsRight = false;
        }

        private void StateInit()
        {
            if (NowState != null)
            {
                NowState.SetActive(false);
            }
        }
        private void SetRight()
        {
            StateInit();
            NowState = Right;
            ShowState();
        }
        private void SetWrong()
        {
            StateInit();
            NowState = Wrong;
            ShowState();
        }

        private void SetSelect()
        {
            StateInit();
            NowState = Select;
            ShowState();

        }
        private void ShowState()
        {
            NowState.SetActive(true);
        }
        public void ShowSelect(int num,Sprite icon)
        {
            Select.GetComponent<Image>().sprite = icon;
            // The card index is zero-based and the label one-based: index 0 shows 1.
            Select.GetComponentInChildren<Text>(true).text = (num+1).ToString();
            SetSelect();
            // A later pick replaces an earlier one, so only a round's last choice counts.
            IsRight = (num == Answer)?true:false;
            // Requires an AudioSource on the same object.
            GetComponent<AudioSource>().Play();
        }

        public void BoutOver()
        {
            if (IsRight)
            {
                SetRight();
            }
            else
            {
                SetWrong();
            }
        }
    }
}
