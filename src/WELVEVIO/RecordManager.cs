/*
 * Runs a timed eight-round word game in which each player's slot climbs a vertical track according
 * to their score. SetPlayerState gives each joining player a slot from the six-slot layout; once
 * those slots are full, it switches to the twelve-slot layout and reassigns every registered
 * player. StartGame leads to GameRun, which broadcasts a random word and starts the TimeOver
 * coroutine. After ten seconds, TimeOver sends the bout-over RPC and waits until SetBoutReady or
 * CheckBoutOver sets IsReady. It then writes each round score into the shared OLGameManager
 * results and starts the next round, until GameOver sends each player their score and rank.
 */
using DG.Tweening;
using Photon.Pun;
using Photon.Realtime;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace WELVEVIO
{
    public class RecordManager : OLGame
    {
        /// <summary>
        /// Set in Awake to the instance that woke most recently; RecordPlayer.MoveY reaches the
        /// manager through it.
        /// </summary>
        public static RecordManager Get;
        /// <summary>
        /// Number of rounds; it also scales the track, since PlayerMoveY maps a total of num_Titel
        /// * 100 points to the full height.
        /// </summary>
        public int num_Titel = 8;

        public Text NumShow;
        public HorizontalOrVerticalLayoutGroup Team_six;
        public HorizontalOrVerticalLayoutGroup Team_twelve;
        private HorizontalOrVerticalLayoutGroup NowTeam;
        public Transform Pos_six_Begin;
        public Transform Pos_twelve_Begin;
        private Transform NowBegin;
        public Transform Pos_End;
        /// <summary>
        /// Vertical distance from the current layout's start point to Pos_End; recomputed whenever
        /// the layout changes.
        /// </summary>
        private float overallCount;
        private List<RecordPlayer> players = new List<RecordPlayer>();
        /// <summary>
        /// Maps a Photon UserId to the slot that player holds; PlayerLeftRoom does not remove
        /// entries, so a returning player gets the same slot.
        /// </summary>
        private Dictionary<string, RecordPlayer> _allPlayer;
        private List<RecordPlayer> ShowPlayer = new List<RecordPlayer>(); //在线的玩家
        private List<string> OFFLinePlayer = new List<string>();
        public List<Sprite> Bgs;
        private Player Manager;
        private int Ready;
        public GameObject ReadyBar;
        public GameObject Planobj;
        public GameObject IconBar;
        public Image Plan;
        private bool IsGame;
        public RecordIconManager IconManager;

        private List<Player> _BoutOverList = new List<Player>();//完成该轮游戏的玩家

        private int NowTitle;
        private string NowWord;

        private bool IsReady;
        /// <summary>
        /// Count of registered players who are online; it bounds how many bout reports TimeOver
        /// waits for.
        /// </summary>
        private int num_players;

        protected override void Awake()
        {
            base.Awake();
            Get = this;
        }
        void Start()
        {
            SetData();
        }
        /// <summary>
        /// Resets to the six-slot layout and collects its child slots; players are registered
        /// later, one by one, through SetPlayerState.
        /// </summary>
        public void SetData()
        {
            Debug.Log("-----游戏加载-----");
            NowTitle = 0;
            ShowPlayer.Clear();
            int PlayerNumber = PhotonNetwork.PlayerList.Length;
            Manager = PhotonNetwork.LocalPlayer;
            NumShow.text = num_players.ToString();
            players.Clear();
            NowTeam = Team_six;
            Team_twelve.gameObject.SetActive(false);
            Team_six.gameObject.SetActive(true);
            NowBegin = Pos_six_Begin;
            overallCount = Pos_End.position.y - NowBegin.position.y;
            for (int i = 0; i < NowTeam.transform.childCount; i++)
            {
                players.Add(NowTeam.transform.GetChild(i).GetComponent<RecordPlayer>());
            }
            _allPlayer = new Dictionary<string, RecordPlayer>();
            BeginBtn.SetActive(false);
            ReadyGame();
        }
        public override void ReadyGame()
        {
            base.ReadyGame();
            OnReady();
        }
        /// <summary>
        /// A layout group positions its children, so both groups are switched off during the game
        /// to let the DOMoveY tweens move the slots.
        /// </summary>
        public void OnReady(bool active = true)
        {
            Team_six.enabled = active;
            Team_twelve.enabled = active;
            if (active)
            {
                foreach (RecordPlayer item in ShowPlayer)
                {
                    item.OnReady();
                }
            }
            ReadyBar.SetActive(active);
        }
        public override void StartGame()
        {
            base.StartGame();
            BeginBtn.SetActive(false);
            OnBegin();
        }
        public void OnBegin() //开始游戏
        {
            OnReady(false);
            foreach (RecordPlayer item in ShowPlayer)
            {
                item.OnBegin();
            }
            IsGame = true;
            Planobj.SetActive(true);
            IconBar.SetActive(true);
            // Fixes the counted players to the slots shown when the game starts.
            num_players = ShowPlayer.Count;
            GameRun();
        }

        /// <summary>
        /// Maps a total score linearly onto the track: with 8 rounds and overallCount 400, a score
        /// of 200 gives 200 * 400 / 800 = 100 units above the start point. The tween lasts one
        /// second.
        /// </summary>
        public void PlayerMoveY(RecordPlayer player, int score)
        {
            float y = score * overallCount / (num_Titel * 100) + NowBegin.position.y;
            player.transform.DOMoveY(y, 1);
        }
        public override void SetPlayerState(Player player)
        {
            base.SetPlayerState(player);
            OLGameManager.Get.PlayerOnLine();
            RecordPlayer item;
            if (!_allPlayer.ContainsKey(player.UserId))
            {
                // Slots run out when every child of the current layout is taken; the whole roster
                // then moves to the twelve-slot layout in dictionary order.
                if (players.Count <= _allPlayer.Count)
                {
                    players.Clear();
                    NowTeam = Team_twelve;
                    Team_twelve.gameObject.SetActive(true);
                    Team_six.gameObject.SetActive(false);
                    NowBegin = Pos_twelve_Begin;
                    overallCount = Pos_End.position.y - NowBegin.position.y;
                    for (int i = 0; i < NowTeam.transform.childCount; i++)
                    {
                        players.Add(NowTeam.transform.GetChild(i).GetComponent<RecordPlayer>());
                    }
                    OLGameManager.Get.SetResult(player);
                    int num = 0;
                    ShowPlayer.Clear();
                    // ToList iterates a copy, so writing new slots into _allPlayer inside the loop
                    // does not change the collection being enumerated.
                    foreach (var item1 in _allPlayer.ToList())
                    {
                        _allPlayer[item1.Key] = players[num];
                        Player _player = GetPlayer(item1.Key);
                        _allPlayer[item1.Key].SetData((_player.CustomProperties[Singleton<PropertyKey>.Instance.Username].ToString()), GameRunData.GetHead(_player), Bgs[0]);
                        if (IsGame)
                        {
                            _allPlayer[item1.Key].OnBegin();
                        }
                        else
                        {
                            _allPlayer[item1.Key].OnReady();
                        }
                        ShowPlayer.Add(_allPlayer[item1.Key]);
                        num++;
                    }
                    // Puts each moved slot back at its accumulated height on the new track.
                    UpdatePlayerState();
                    if (IsGame)
                    {
                        // Sends the current round's word to the joining player alone.
                        RPCTool.Get.SetRecordWordToOne(NowWord, player);
                    }
                }
                // The new player takes the next free slot, whose index equals the number of
                // players already registered.
                item = players[_allPlayer.Count];
                _allPlayer.Add(player.UserId, item);
                ShowPlayer.Add(item);
            }
            else
            {
                item = _allPlayer[player.UserId];
            }
            // Runs for new and returning players alike, so a rejoining player's slot is refreshed
            // with their current name and head.
            item.SetData(player.CustomProperties[Singleton<PropertyKey>.Instance.Username].ToString(), GameRunData.GetHead(player), Bgs[0]);
            if (IsGame)
            {
                item.OnBegin();
            }
            else
            {
                item.OnReady();
            }
            OLGameManager.Get.SetResult(player);
            // A returning player is taken off the offline list and their slot's offline marker is
            // hidden.
            if (OffHasPlayer(player))
            {
                RemoveOff(player);
                _allPlayer[player.UserId].OnOline();
            }
            // Counts the registered players who are online, so offline ones are not waited for.
            num_players = _allPlayer.Keys.Count(id => !OffHasPlayer(GetPlayer(id)));
            NumShow.text = num_players.ToString();
            // While a bout-end wait is open, the joining player counts as having reported, so
            // TimeOver does not wait on them; IsReady starts false, so this also runs for players
            // who join before the first bout.
            if (!IsReady)
            {
                SetBoutReady(player);
            }
            if (IsGame == false && num_players > 0)
            {
                BeginBtn.SetActive(true);
            }
        }
        public override void PlayerLeftRoom(Player player)
        {
            base.PlayerLeftRoom(player);
            if (_allPlayer.ContainsKey(player.UserId))
            {
                _allPlayer[player.UserId].OnOffLine();
                // Decrements rather than recounting; the leaver's slot and dictionary entry
                // remain.
                num_players--;
                if (!IsGame && num_players <= 0)
                {
                    BeginBtn.SetActive(false);
                }
                if (!IsReady)
                {
                    // The leaver's report no longer counts; the finish condition is re-checked
                    // against the lowered num_players.
                    _BoutOverList.Remove(player);
                    CheckBoutOver();
                }
            }
        }

        public void SetScore(Player player, int score)
        {
            // Shows a player's score for the current round and moves their slot; the dictionary
            // indexer throws if the UserId has no slot.
            _allPlayer[player.UserId].SetScore(score);
        }

        /// <summary>
        /// Moves each slot to its player's accumulated result score and stores that score as the
        /// slot's banked total.
        /// </summary>
        private void UpdatePlayerState()
        {
            foreach (var item in _allPlayer)
            {
                int score_all = OLGameManager.Get.GetResult(item.Key).Score;
                PlayerMoveY(item.Value, score_all);
                item.Value.SetResultScore(score_all);
            }
        }

        void GameRun()
        {
            // With nobody counted, the game ends at once instead of starting a round.
            if (num_players <= 0)
            {
                GameOver();
                return;
            }
            // NowTitle counts from 1, so rounds 1 through num_Titel are played and the call after
            // that ends the game.
            NowTitle++;
            if (NowTitle <= num_Titel)
            {
                Debug.Log("第" + NowTitle + "轮游戏开始");
                Plan.fillAmount = 0;
                string _word = GameRunData.GetRandomWord();
                RPCTool.Get.SetRecordWord(_word);
                // The label reads, for example, "3/8".
                IconManager.SetData(_word, NowTitle + "/" + num_Titel);
                NowWord = _word;
                StartCoroutine(TimeOver());
            }
            else
            {
                GameOver();
            }
        }
        /// <summary>
        /// Records that a player has finished the current bout; a player who reports twice is
        /// counted once. With no counted players, the wait is released immediately.
        /// </summary>
        public void SetBoutReady(Player player)
        {
            if (num_players <= 0)
            {
                IsReady = true;
                return;
            }
            if (!_BoutOverList.Contains(player))
            {
                _BoutOverList.Add(player);
            }
            Debug.Log("一个玩家准备就绪！还有" + (num_players - _BoutOverList.Count) + "个玩家没有准备好");
            CheckBoutOver();
        }

        /// <summary>Ends the wait once every counted player has reported the bout over.</summary>
        private void CheckBoutOver()
        {
            // Uses >= so the wait can still end after num_players has dropped below the number of
            // reports collected.
            if (_BoutOverList.Count >= num_players)
            {
                IsReady = true;
                _BoutOverList.Clear();
            }
        }
        /// <summary>
        /// Runs one bout: ten seconds of filling the progress bar, then the bout-over broadcast and
        /// a wait on IsReady, then scoring and the next round.
        /// </summary>
        IEnumerator TimeOver()
        {
            Debug.Log("游戏开始");
            float time = 10;
            while (time > 0)
            {
                time -= Time.deltaTime;
                yield return null;
                // The fill grows linearly; with 4 seconds left it is 1 - 4/10 = 0.6.
                Plan.fillAmount = 1 - time / 10;
            }
            // Set after the loop so the bar ends full, since time finishes slightly below zero.
            Plan.fillAmount = 1;
            // Cleared before the broadcast so reports that follow it are collected by
            // SetBoutReady.
            IsReady = false;
            RPCTool.Get.OnRecordBoutOver();
            while (IsReady == false)
            {
                yield return 0;
            }
            yield return new WaitForSeconds(1);
            Debug.Log("所有玩家准备结束，开始下一轮");
            foreach (var item in _allPlayer)
            {
                // Stores each slot's round score under this round's word; BoutOver then folds that
                // score into the slot's total.
                OLGameManager.Get.GetResult(item.Key).SetScore(NowWord, item.Value.GetNowScore);
                item.Value.BoutOver();
            }
            OLGameManager.Get.ResultSort();
            GameRun();
        }

        public override void GameOver()
        {
            IsGame = false;
            base.GameOver();
            // Sends every registered player, offline ones included, their final score and rank.
            foreach (var item in _allPlayer)
            {
                ResultData data = OLGameManager.Get.GetResult(item.Key);
                RPCTool.Get.SendStudentResult(GetPlayer(item.Key), data.Score, data.Rank);
            }
            OLGameManager.Get.OverGame();
        }
    }
}
