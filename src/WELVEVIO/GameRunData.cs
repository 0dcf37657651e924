/*
 * Holds static state for an online word-game room: the word pool dealt during play, a cache of
 * player avatars, the latest results, and the room data sent out as JSON. SetRoomSet creates fresh
 * room data and must come first, because SetData, SetStudents and the later phase setters write
 * into it. Each phase setter changes the state, which the roomState property copies into
 * roomData.StateCode, and then calls RPCTool.Get.GetGameData. Words move from _allWords into
 * UseList as they are dealt, so none repeats until the pool runs low.
 */
using Photon.Pun;
using Photon.Realtime;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using static PropertyKey;

namespace WELVEVIO
{
    public class GameRunData
    {
        /// <summary>
        /// _allWords is the undealt pool and UseList holds the words dealt since the last refill;
        /// together they hold each distinct word of the current tasks once.
        /// </summary>
        private static List<TaskData> AllDatas = new List<TaskData>();
        private static List<string> _allWords = new List<string>();
        private static List<string> UseList = new List<string>();

        /// <summary>
        /// Avatar textures keyed by player UserId; CreatRoomData clears it.
        /// </summary>
        private static Dictionary<string, Texture2D> Heads = new Dictionary<string, Texture2D>();

        /// <summary>
        /// Words are deduplicated across tasks. If two tasks both list "cat", the pool gets one
        /// "cat", while each task's OLStudyData keeps its full list. This throws
        /// NullReferenceException unless CreatRoomData has run, because SetRoomData writes into
        /// roomData.
        /// </summary>
        public static void SetData(int id,List<TaskData> _datas)
        {
            AllDatas.Clear();
            AllDatas.AddRange(_datas);

            _allWords.Clear();
            UseList.Clear();

            List<OLStudyData> data = new List<OLStudyData>();

            foreach (TaskData item in _datas)
            {
                OLStudyData _data = new OLStudyData();
                _data.abName = item.abName;
                _data.word = new List<string>();
                _data.word.AddRange(item.StudyData.words);
                foreach (string word in item.StudyData.words)
                {
                    if (!_allWords.Contains(word))
                    {
                        _allWords.Add(word);
                    }
                }
                data.Add(_data);
            }

            SetRoomData(id, data);
        }

        /// <summary>
        /// Stores the texture only when the callback reports no error; a repeat download for the
        /// same player replaces the cached one.
        /// </summary>
        private static void SetHead(Player player)
        {
            WebTools.GetHead(player.CustomProperties[Singleton<PropertyKey>.Instance.Avatar].ToString(), (string error, Texture2D texture) =>
              {
                  if (string.IsNullOrEmpty(error))
                  {
                      if (!Heads.ContainsKey(player.UserId))
                      {
                          Heads.Add(player.UserId, texture);
                      }
                      else
                      {
                          Heads[player.UserId] = texture;
                      }
                  }
                  else
                  {
                      Debug.Log(error);
                  }
              });
        }
        /// <summary>
        /// When the avatar is not cached it is downloaded here; if the download fails, null is
        /// returned.
        /// </summary>
        public static Texture2D GetHead(Player player)
        {
            if (Heads.ContainsKey(player.UserId))
            {
                return Heads[player.UserId];
            }
            else
            {
                SetHead(player);
                // Returns a texture here only if the callback has already stored it by the time
                // SetHead returns; otherwise it returns null, and a later call may find it cached.
                return Heads.ContainsKey(player.UserId) ? Heads[player.UserId] : null;
            }
        }

        public static void GameInit()
        {
            // Returns every dealt word to the pool, so a new round starts from the full set.
            _allWords.AddRange(UseList);
            UseList.Clear();
        }

        /// <summary>
        /// Deals without repeats. With one word or fewer left, the used words are moved back to the
        /// pool and the first pool entry is taken, so the last remaining word goes out next. With
        /// both lists empty this throws.
        /// </summary>
        public static string GetRandomWord()
        {
            string word;
            if (_allWords.Count <= 1)
            {
                _allWords.AddRange(UseList);
                UseList.Clear();
                word = _allWords[0];
            }
            else
            {
                word = _allWords[UnityEngine.Random.Range(0, _allWords.Count)];
            }
            // Remove deletes the first match, which is the only one because SetData keeps the pool
            // free of duplicates.
            _allWords.Remove(word);
            UseList.Add(word);
            return word;
        }

        /// <summary>
        /// Picks an undealt word without removing it, so GetRandomWord can still deal it later. It
        /// never returns a word dealt since the last refill, and with an empty pool the list
        /// indexer throws.
        /// </summary>
        public static string GetCoverWord()
        {
            return _allWords[UnityEngine.Random.Range(0, _allWords.Count)];
        }

        //单词图片
        public static Sprite LoadWordSprite(string pword)
        {
            string _name;
            Sprite sprite = null;
            // The sprite name is the word with symbols removed; only "March" and "May" get "(M)"
            // appended, so "May" looks up "May(M)". The bundle is still found by the unmodified
            // word.
            if (pword == "March" || pword == "May")
            {
                _name = RemoveSymbol(pword) + "(M)";
            }
            else
            {
                _name = RemoveSymbol(pword);
            }
            AssetBundle _ab = AssetbundleManager.GetAb(pword);
            if (_ab != null)
                sprite = _ab.LoadAsset<Sprite>(_name);
            return sprite;
        }
        //单词音频
        public static AudioClip LoadWordAudio(string pword)
        {
            AudioClip _audio = null;
            AssetBundle _ab = AssetbundleManager.GetAb(pword);
            // Audio clips are looked up by the exact word, symbols included, unlike sprites.
            if (_ab != null)
                _audio = _ab.LoadAsset<AudioClip>(pword);
            return _audio;
        }
        //去除符号
        public static string RemoveSymbol(string pStr)
        {
            // The first pattern removes ':', ',', '!', '.', '?' and '-'. Then each '/' becomes a
            // space and the ends are trimmed, e.g. "Hi, Tom!" gives "Hi Tom" and "he/she" gives
            // "he she".
            string str = Regex.Replace(pStr, "[:,!...?.-]", "");
            return Regex.Replace(str, "[/]", " ").Trim();
        }

        private static List<ResultData> allResult;

        public static void SetResult(List<ResultData> datas)
        {
            // Keeps the caller's list itself, so later changes to it show up through GetResult.
            allResult = datas;
        }

        public static List<ResultData> GetResult
        {
            get
            {
                return allResult;
            }
        }

        private static OLRoomData roomData;
        private static OLRoomState _roomState;

        public static int GetGameId
        {
            get
            {
                return roomData.GameId;
            }
        }

        private static OLRoomState roomState
        {
            get
            {
                return _roomState;
            }
            // The setter mirrors the enum into roomData.StateCode as its integer, e.g. Ready
            // becomes 2. With no room data, only the field changes.
            set
            {
                _roomState = value;
                if (roomData != null)
                {
                    roomData.StateCode = ((int)roomState);
                }
            }
        }

        public static void CreatRoomData()
        {
            Debug.Log("-----创建新的房间数据-----");
            // The new instance starts with GameId and StateCode at 0 and null lists until the
            // setters fill them.
            roomData = new OLRoomData();
            Heads.Clear();
        }

        private static void SetRoomData(int id, List<OLStudyData> data)
        {
            roomData.GameId = id;
            roomData.Datas = new List<OLStudyData>();
            roomData.Datas.AddRange(data);
        }

        //对战房间
        public static string ClassName;

        public static int PlayerCount;

        public static void SetStudents(List<string> students)
        {
            Debug.Log("-----设置本次游戏玩家-----");
            roomData.UserIds = new List<string>();
            roomData.UserIds.AddRange(students);
            PlayerCount = roomData.UserIds.Count;
            Debug.Log(students.ToStringFull());
            Debug.Log("-----设置结束-----");
        }

        //设置--》选择--》准备--》开始设置
        public static void SetRoomSet()
        {
            CreatRoomData();
            roomState = OLRoomState.Set;
            roomData.GameName = ClassName;

            Debug.Log("-----设置阶段-----");
            RPCTool.Get.GetGameData();
        }

        public static void SetRoomSelect(string room=null)
        {
            roomState = OLRoomState.Select;
            // With no argument, the previous game name is kept.
            roomData.GameName = (room == null ? roomData.GameName : room);
            Debug.Log("-----选择阶段-----");
            RPCTool.Get.GetGameData();
        }

        public static void SetRoomReady()
        {
            roomState = OLRoomState.Ready;
            Debug.Log("-----准备阶段-----");
            RPCTool.Get.GetGameData();
        }

        public static void SetRoomRun()
        {
            roomState = OLRoomState.Run;
            Debug.Log("-----开始游戏-----");
            RPCTool.Get.GetGameData();
        }

        public static void SetRoomFinish()
        {
            roomState = OLRoomState.Finish;
            Debug.Log("-----结算环节-----");
            RPCTool.Get.GetGameData();
        }

        public static string GetRoomData
        {
            get
            {
                // Uses Unity's JsonUtility to serialize the state code, game id, game name, word
                // lists and user ids; this and GetGameId both need roomData to be set.
                return JsonUtility.ToJson(roomData);
            }
        }

        //背景声音
        public static bool HasMusic = true;
    }

    //游戏结算数据
    public class ResultData
    {
        //昵称
        public string Name;
        //结果数据（单词/得分）
        public List<ResultItem> Data;
        //总得分
        public int Score;
        //头像
        public Texture2D Icon;
        //第几名
        public int Rank;

        public ResultData(string name, Texture2D icon = null)
        {
            Name = name;
            Data = new List<ResultItem>();
            Score = 0;
            Icon = icon;
            Rank = 0;
        }

        /// <summary>
        /// Starts with one zero-score entry per word, so every word appears even if it is never
        /// scored; Icon stays null.
        /// </summary>
        public ResultData(string name, List<string> words)
        {
            Name = name;
            Data = new List<ResultItem>();

            foreach (string str in words)
            {
                Data.Add(new ResultItem { word = str, score = 0 });
            }
            Score = 0;
            Rank = 0;
        }

        public ResultData(string name, List<string> words, Texture2D icon)
        {
            Name = name;
            Data = new List<ResultItem>();

            foreach (string str in words)
            {
                Data.Add(new ResultItem { word = str, score = 0 });
            }
            Score = 0;
            Icon = icon;
            Rank = 0;
        }

        /// <summary>
        /// Score adds to the total, while the per-word entry is overwritten. SetScore("cat", 3)
        /// then SetScore("cat", 5) gives Score 8 and a "cat" entry of 5. An unknown word gets a new
        /// entry.
        /// </summary>
        public void SetScore(string word, int score)
        {
            Score += score;
            ResultItem _data = Data.Where(obj => obj.word == word).SingleOrDefault();
            if (_data != null)
            {
                _data.score = score;
            }
            else
            {
                Data.Add(new ResultItem { word = word, score = score });
            }

        }

        public class ResultItem
        {
            //单词
            public string word;
            //得分
            public int score;
        }
    }
}
