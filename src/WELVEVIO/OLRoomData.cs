/*
 * Serializable data shapes for an online room, its per-bundle word lists and a pair of game word
 * items, in the form JsonUtility writes them.
 */
using System;
using System.Collections.Generic;

namespace WELVEVIO
{
    [Serializable]
    public class OLRoomData
    {
        /// <summary>
        /// Set from OLRoomState through GameRunData, so 0 means Set and 4 means Finish.
        /// </summary>
        public int StateCode;

        public int GameId;

        public string GameName;

        public List<OLStudyData> Datas;

        public List<string> UserIds;
    }

    /// <summary>
    /// 房间阶段：设置--》选择--》准备--》开始--》结算；其整数值即 OLRoomData.StateCode
    /// </summary>
    public enum OLRoomState
    {
        Set,
        Select,
        Ready,
        Run,
        Finish
    }

    [Serializable]
    public class OLStudyData
    {
        public string abName;

        public List<string> word;
    }

    [Serializable]
    public class OLSelectGameData
    {
        public GameItem RightWord;

        public GameItem CoverWord;

        [Serializable]
        public class GameItem
        {
            public int id;
            //单词
            public string word;
            //是否真实
            public bool right;
            //单词图片id
            public int iconId;
        }
    }
}
