/*
 * Shows the final results scene: the first three entries on a podium and a numbered card for every
 * entry, in the order GameRunData.GetResult supplies them. The full per-word table opens through
 * OpenAllBar, and the two buttons either quit or reload the game scene.
 */
using DG.Tweening;
using DG.Tweening.Plugins.Options;
using System;
using System.Collections.Generic;
using WELVEVIO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace WELVEVIO
{
    public class ResultManager : OLGame
    {

        private List<ResultData> AllDatas;
        public Transform Podium;
        public GameObject card;
        public ResultAllManager AllBar;
        private bool isInit = true;
        // Start is called before the first frame update

        void Start()
        {
            SetData(GameRunData.GetResult);
        }

        public void SetData(List<ResultData> datas)
        {
            AllDatas = new List<ResultData>();
            AllDatas.AddRange(datas);
            // With fewer than three results, only that many podium places are filled; the rest
            // stay as they are in the scene.
            if (AllDatas.Count < 3)
            {
                for (int i = 0; i < AllDatas.Count; i++)
                {
                    Podium.GetChild(i).GetChild(1).GetComponent<Text>().text = AllDatas[i].Name;
                    // A null icon leaves the podium's default image in place.
                    if (AllDatas[i].Icon != null)
                    {
                        Podium.GetChild(i).GetChild(0).GetChild(0).GetComponent<RawImage>().texture = AllDatas[i].Icon;
                    }
                    Podium.GetChild(i).gameObject.SetActive(true);
                }
            }
            else
            {
                for (int i = 0; i < 3; i++)
                {
                    Podium.GetChild(i).GetChild(1).GetComponent<Text>().text = AllDatas[i].Name;
                    if (AllDatas[i].Icon != null)
                    {
                        Podium.GetChild(i).GetChild(0).GetChild(0).GetComponent<RawImage>().texture = AllDatas[i].Icon;
                    }
                    Podium.GetChild(i).gameObject.SetActive(true);
                }
            }
            for (int i = 0; i < AllDatas.Count; i++)
            {
                // The rank shown is the list position plus one; it is not derived from the scores.
                int num = i + 1;
                GameObject obj = Instantiate(card, card.transform.parent);
                obj.transform.GetChild(0).GetComponent<Text>().text = num.ToString();
                obj.transform.GetChild(1).GetComponent<Text>().text = AllDatas[i].Name;
                obj.transform.GetChild(2).GetComponent<Text>().text = AllDatas[i].Score.ToString();
                obj.SetActive(true);
            }
        }

        /// <summary>
        /// Orders higher scores first: data1 at 200 and data2 at 300 gives 1, so data1 sorts after
        /// data2.
        /// </summary>
        private int ScoreCom(ResultData data1,ResultData data2)
        {
            return data2.Score.CompareTo(data1.Score);
        }
        public void OpenAllBar()
        {
            // The table is built only once, because its SetData clones rows on every call; later
            // opens just show it again.
            if (isInit)
            {
                isInit = false;
                AllBar.SetData( AllDatas);
            }
            else
            {
                AllBar.gameObject.SetActive(true);
            }
        }

        public override void SetPlayerState(Photon.Realtime.Player player)
        {
            base.SetPlayerState(player);
        }

        public void OnQuitClick()
        {
            QuitGame();
        }
        public void OnAgainClick()
        {
            SceneManager.LoadScene("OLGame");
        }
    }
}
