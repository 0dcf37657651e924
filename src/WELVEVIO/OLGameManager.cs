/*
 * Tracks per-player results in the running online game scene and ends the game. Awake publishes
 * the instance through Get. Start activates the game object at GameRunData.GetGameId and, if music
 * is on, clicks the music button. SetResult registers each player once, GetResult hands out their
 * ResultData for scoring, ResultSort assigns ranks, and OverGame passes the list to GameRunData
 * before loading the result scene.
 */
using LitJson;
using Photon.Realtime;
using System;
using System.Collections.Generic;
using WELVEVIO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace WELVEVIO
{
    public class OLGameManager : MonoBehaviour
    {
        public static OLGameManager Get;
        //游戏结算数据
        public List<ResultData> Result_Data;
        //游戏列表
        public List<GameObject> GameList;
        //所有玩家的数据
        private Dictionary<string, ResultData> All_Data;
        //获胜音效
        public AudioSource _audio;

        //背景音乐开关
        public Button BgBtn;

        private string NoOne;

        private void Awake()
        {
            Get = this;
        }

        private void Start()
        {
            Result_Data = new List<ResultData>();
            All_Data = new Dictionary<string, ResultData>();
            // GameList needs an entry for every game id the room can carry; a larger id throws.
            GameList[GameRunData.GetGameId].SetActive(true);
            if (GameRunData.HasMusic)
            {
                BgBtn.onClick.Invoke();
            }
        }

        //背景音乐开关
        public void SetBg(bool active)
        {
            GameRunData.HasMusic = active;
        }

        public void SetResult(Player player)
        {
            if (!All_Data.ContainsKey(player.UserId))
            {
                ResultData data = new ResultData(player.CustomProperties[Singleton<PropertyKey>.Instance.Username].ToString(), GameRunData.GetHead(player));
                Result_Data.Add(data);
                All_Data.Add(player.UserId, data);
            }
        }

        public ResultData GetResult(string userID)
        {
            if (!All_Data.ContainsKey(userID))
            {
                Debug.LogError("不存在的玩家：" + userID);
            }
            // An unknown id is logged, and then the dictionary indexer throws
            // KeyNotFoundException.
            return All_Data[userID];
        }

        /// <summary>
        /// Sorts by score, highest first, and numbers ranks from 1 with no shared places. Scores
        /// 10, 7, 7 give ranks 1, 2, 3, and the order of equal scores is not fixed because
        /// List.Sort is unstable.
        /// </summary>
        public void ResultSort()
        {
            Result_Data.Sort(new Comparison<ResultData>(ScoreCom));
            int count = 0;
            foreach (ResultData item in Result_Data)
            {
                count++;
                item.Rank = count;
                Debug.Log("-----" + item.Name + "-----第" + count + "名：" + item.Score + "分-----");
            }
        }

        /// <summary>
        /// Meaningful only after ResultSort; before that every Rank is 0.
        /// </summary>
        public bool IsOne(string id)
        {
            return All_Data[id].Rank == 1;
        }

        int ScoreCom(ResultData data1, ResultData data2)
        {
            return data2.Score.CompareTo(data1.Score);
        }

        public void OverGame()
        {
            GameRunData.SetResult(Result_Data);
            SceneManager.LoadScene("ResultScene");
        }

        public void QuitGame()
        {
            GameRunData.SetRoomSelect();
            SceneManager.LoadScene(Singleton<EnumManager>.Instance.GetSceneName(Scenes.SelectGame));
        }

        public void PlayerOnLine()
        {
            _audio.Play();
        }
    }
}
