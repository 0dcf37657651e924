/*
 * Runs an eight-round two-card quiz: each round, one card holds a random word whose audio plays
 * and the other holds a decoy word, and players pick a card. CreatNewData builds the round and
 * sends it as JSON to each shown player, and ShowData draws the cards and starts TimeOver. After
 * five seconds, TimeOver calls BoutOver to score each player 100 or 0, then RunGame starts the
 * next round. Picks arrive through GetData as SetSelectResult calls, and results are kept in the
 * shared OLGameManager.
 */
using DG.Tweening;
using Photon.Pun;
using Photon.Realtime;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using WELVEVIO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace WELVEVIO
{
    public class SelectGameManager : OLGame
    {
        private bool IsReady;
        public GameObject ReadyBar;
        public Text PlayerNumber;
        public GameObject GameBar;
        private bool IsBegin;
        private int TitleNum;
        public List<OLSelectCard> Cards;
        public GameObject Item_Player;
        public Text TileNumber;
        /// <summary>
        /// Players who receive questions and are scored; leavers are removed, while _allPlayer
        /// keeps every joined player's item.
        /// </summary>
        private List<SPlayerItem> ShowPlayer;
        private Dictionary<string, SPlayerItem> _allPlayer;
        private OLGameManager _OLManager;
        public AudioSource _WodPlay;
        /// <summary>
        /// The current round's question; ShowData, BoutOver and late joiners read it.
        /// </summary>
        private OLSelectGameData NowData;
        public List<Sprite> Icons;
        private List<Sprite> UseIcon;
        public OLTimeShow _TimeCtrl;
        // Start is called before the first frame update

        void Start()
        {
            InitData();
        }
        void InitData()
        {
            _OLManager = OLGameManager.Get;
            ShowPlayer = new List<SPlayerItem>();
            _allPlayer = new Dictionary<string, SPlayerItem>();
            ReadyGame();
        }

        /// <summary>
        /// The ready and game phases exclude each other, so IsReady and IsBegin are set to opposite
        /// values.
        /// </summary>
        private void SetReady(bool active)
        {
            ReadyBar.SetActive(active);
            GameBar.SetActive(!active);
            IsReady = active;
            IsBegin = !active;
        }

        public override void ReadyGame()
        {
            SetReady(true);
            BeginBtn.SetActive(false);
            base.ReadyGame();
        }

        public override void SetPlayerState(Player player)
        {
            base.SetPlayerState(player);
            _OLManager.PlayerOnLine();
            SPlayerItem item;
            if (!_allPlayer.ContainsKey(player.UserId))
            {
                // A new UserId gets a fresh item cloned from the Item_Player template, plus a
                // result entry.
                GameObject obj = Instantiate(Item_Player, Item_Player.transform.parent);
                obj.SetActive(true);
                item = obj.GetComponent<SPlayerItem>();
                item.SetData(player.CustomProperties[Singleton<PropertyKey>.Instance.Username].ToString(), GameRunData.GetHead(player), player.UserId);
                _allPlayer.Add(player.UserId, item);
                OLGameManager.Get.SetResult(player);
            }
            else
            {
                item = _allPlayer[player.UserId];
                // A returning player is switched online only if they are on the offline list.
                if (OffHasPlayer(player))
                {
                    RemoveOff(player);
                    item.OnOLine();
                }
            }

            // Puts new and returning players among those who are questioned and scored.
            ShowPlayer.Add(item);
            // The start button appears only during the ready phase.
            if (ShowPlayer.Count > 0 && IsReady)
            {
                BeginBtn.SetActive(true);
            }
            // Someone joining mid-game is sent the current question at once and given its answer.
            if (IsBegin)
            {
                RequestSelectData(player.UserId);
                item.SetQue(NowData.RightWord.id);
            }
        }

        public override void PlayerLeftRoom(Player player)
        {
            base.PlayerLeftRoom(player);
            if (_allPlayer.ContainsKey(player.UserId))
            {
                _allPlayer[player.UserId].OnOffLine();
                // Removed players are no longer sent questions or scored.
                ShowPlayer.Remove(_allPlayer[player.UserId]);
                if (ShowPlayer.Count == 0)
                {
                    BeginBtn.SetActive(false);
                }
            }
        }

        #region 游戏流程
        public override void StartGame()
        {
            base.StartGame();
            SetReady(false);
            TitleNum = 0;
            RunGame();
        }

        void RunGame()
        {
            // TitleNum runs from 1 to 8; the ninth call ends the game.
            if (TitleNum < 8)
            {
                TitleNum += 1;
                TileNumber.text = TitleNum.ToString() + "/8";
                // CreatNewData must run before ShowData, which reads NowData, and before Play,
                // because it sets the audio clip.
                CreatNewData();
                ShowData();
                _WodPlay.Play();
            }
            else
            {
                GameOver();
            }
        }

        public override void GetData(string name, params object[] param)
        {
            base.GetData(name, param);
            // Calls without parameters are ignored.
            if (param == null || param.Length == 0)
            {
                return;
            }
            switch (name)
            {
                case "RequestSelectData":
                    RequestSelectData(param[0].ToString());
                    break;
                case "SetSelectResult":
                    // Only a string id followed by an int card index is accepted; anything else is
                    // dropped.
                    if (param.Length > 1 && param[0] is string selectId && param[1] is int selectNum)
                    {
                        SetSelectResult(selectId, selectNum);
                    }
                    break;
                default:
                    break;
            }

        }

        private void CreatNewData()
        {
            string RightWord = GameRunData.GetRandomWord();
            string CoverWord = GameRunData.GetCoverWord();
            // The right word goes on card 0 or 1 at random, and the decoy on the other.
            int id = UnityEngine.Random.Range(0, 2);
            int covid = id == 0 ? 1 : 0;

            int iconid = UnityEngine.Random.Range(0, Icons.Count);
            // The decoy icon is the previous one, wrapping to the last: with 4 icons, 0 gives 3
            // and 2 gives 1, so the two differ whenever there is more than one icon.
            int coviconid = (iconid == 0) ? Icons.Count - 1 : iconid - 1;
            OLSelectGameData.GameItem item1 = new OLSelectGameData.GameItem() { id = id, word = RightWord, right = true, iconId = iconid };
            OLSelectGameData.GameItem item2 = new OLSelectGameData.GameItem() { id = covid, word = CoverWord, right = false, iconId = coviconid };
            NowData = new OLSelectGameData() { RightWord = item1, CoverWord = item2 };
            _WodPlay.clip = GameRunData.LoadWordAudio(RightWord);
            string Data = JsonUtility.ToJson(NowData);
            // Each shown player is sent the question individually, and their item is told the
            // right card index.
            foreach (var item in ShowPlayer)
            {
                RPCTool.Get.SetSelectDataToOne(Data, GetPlayer(item.Id));
                item.SetQue(NowData.RightWord.id);
            }
        }
        private void RequestSelectData(string id)
        {
            RPCTool.Get.SetSelectDataToOne(JsonUtility.ToJson(NowData), GetPlayer(id));
        }
        private void ShowData()
        {
            // Card indexes come from the ids set in CreatNewData, so the right word and the decoy
            // land on different cards.
            Cards[NowData.RightWord.id].ShowIcon(GameRunData.LoadWordSprite(NowData.RightWord.word), Icons[NowData.RightWord.iconId]);
            Cards[NowData.CoverWord.id].ShowIcon(GameRunData.LoadWordSprite(NowData.CoverWord.word), Icons[NowData.CoverWord.iconId]);
            StartCoroutine("TimeOver");
        }
        void SetSelectResult(string id, int num)
        {
            // Rejects indexes outside the card list before they are used to read Cards.
            if (num < 0 || num >= Cards.Count)
            {
                Debug.Log("不存在的选项" + num);
                return;
            }
            if (_allPlayer.ContainsKey(id))
            {
                _allPlayer[id].ShowSelect(num, Cards[num].Bg.sprite);
            }
            else
            {
                Debug.Log("不存在的ID" + id);
            }
        }
        IEnumerator TimeOver()
        {
            float time = 5;
            // The time display is started once with whole seconds; the loop itself counts down
            // frame time.
            _TimeCtrl.ShowTime((int)time);
            while (time > 0)
            {
                time -= Time.deltaTime;
                yield return null;
            }
            BoutOver();
            // A one-second pause leaves the answer on screen before the next round.
            yield return new WaitForSeconds(1);
            RunGame();
        }

        private void BoutOver()
        {
            GetComponent<AudioSource>().Play();
            Cards[NowData.RightWord.id].OnRight(true);
            foreach (var item in ShowPlayer)
            {
                item.BoutOver();
                // Only shown players are scored: 100 for a right pick and 0 otherwise, stored
                // under the right word.
                OLGameManager.Get.GetResult(item.Id).SetScore(NowData.RightWord.word, item.IsRight ? 100 : 0);
            }
            OLGameManager.Get.ResultSort();
            foreach (var item in _allPlayer)
            {
                // After sorting, every joined player's leader marker is set from IsOne, offline
                // players included.
                item.Value.SetOne(OLGameManager.Get.IsOne(item.Key));
            }
        }

        public override void GameOver()
        {
            // Cleared first, so players who join after this point are not sent a question.
            IsBegin = false;
            base.GameOver();
            foreach (var item in _allPlayer)
            {
                ResultData data = _OLManager.GetResult(item.Key);
                // Sends every joined player, online or not, their final score and rank.
                RPCTool.Get.SendStudentResult(GetPlayer(item.Key), data.Score, data.Rank);
            }
            _OLManager.OverGame();
        }
        #endregion
    }
}
