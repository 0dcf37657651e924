/*
 * Data model and lookup helpers for course books. The serializable BookData, LevelData and
 * UnitData mirror book JSON read with JsonUtility, and the sentence and dialogue classes hold
 * master lists searched by id. BookTool loads each JSON from AssetbundleManager.BookListBundle on
 * first access and keeps it in a static field. It maps each of three book names to its book list
 * and asset-bundle name. TaskData ties one book, level and unit together and resolves its bundle
 * name and unit content when constructed.
 */
using System.Linq;
using System.Collections.Generic;
using System.IO;

using UnityEngine;


namespace WELVEVIO {
    public class ALLData {
    }

    public class TaskData {

        public string bookName;
        public string levelName;
        public string unitName;

        public string abName;

        public UnitData StudyData;



        /// <summary>
        /// The bundle name and unit data are resolved once here; the unit is found by exact level
        /// and unit name.
        /// </summary>
        public TaskData(string book, string level, string unit) {
            bookName = book;
            levelName = level;
            unitName = unit;

            abName = BookTool.GetAbName(book, level, unit);

            StudyData = BookTool.GetUnitData(book, level, unit);
        }

        /// <summary>
        /// Checks the local book folder for abName, so the result reflects the files on disk at
        /// call time.
        /// </summary>
        public bool HasBook() {
            return BookTool.HasBook(abName);
        }

        public override string ToString() {
            return bookName + "_" + levelName + "_" + unitName;
        }
    }



    [System.Serializable]
    public class BookData {
        public string name;
        public List<LevelData> Levels;
        public BookData() {
            Levels = new List<LevelData>();
        }
    }

    [System.Serializable]
    public class LevelData {
        public string name;
        public List<UnitData> Units;
        public LevelData() {
            Units = new List<UnitData>();
        }
    }

    [System.Serializable]
    public class UnitData {
        public string name;
        public List<string> words;

        public List<string> sentences;
        public List<string> paragraphs;
        public List<string> dialogues;
        public List<string> songs;

        public UnitData() {
            words = new List<string>();
            sentences = new List<string>();
            paragraphs = new List<string>();
            dialogues = new List<string>();
            songs = new List<string>();
        }
    }


    [System.Serializable]
    public class DialogueData {
        public List<DialogueObj> dialoguelist;

        public DialogueObj Dialogue(string pID) {

            // SingleOrDefault returns null when no dialogue has the id and throws
            // InvalidOperationException when two share it.
            return dialoguelist.Where(obj => obj.id == pID).SingleOrDefault();
        }
    }

    [System.Serializable]
    public class DialogueObj {
        public string id;
        public List<string> speakers;
        public List<Lines> lines;
    }

    [System.Serializable]
    public class Lines {
        public int s; //名稱編號
        public string line; //句子
    }

    [System.Serializable]
    public class SentenceData {
        public List<SentenceObj> sentenceslist;
        public SentenceObj Sentence(string pId) {
            // Same rule as Dialogue: null on a miss, an exception on a duplicate id.
            return sentenceslist.Where(obj => obj.id == pId).SingleOrDefault();
        }

        [System.Serializable]
        public class SentenceObj {
            public string id;
            public string sentence;
        }
    }

    /// <summary>
    ///     全局
    /// </summary>
    public class BookTool {

        private static BookData _tk;
        private static BookData _tka;
        private static BookData _dict;
        private static SentenceData _masterSen;
        private static DialogueData _masterDia;

        /// <summary>
        /// Parsed on first read and then reused; BookListBundle must be loaded before the first
        /// read.
        /// </summary>
        public static BookData TK {
            get {
                if (_tk == null) {
                    _tk = JsonUtility.FromJson<BookData>(AssetbundleManager.BookListBundle.LoadAsset<TextAsset>("book_tk.json").ToString());
                }
                return _tk;
            }
        }

        public static BookData TKA {
            get {
                if (_tka == null) {
                    _tka = JsonUtility.FromJson<BookData>(AssetbundleManager.BookListBundle.LoadAsset<TextAsset>("book_tka.json").ToString());
                }
                return _tka;
            }
        }

        public static BookData Dict {
            get {
                if (_dict == null) {
                    _dict = JsonUtility.FromJson<BookData>(AssetbundleManager.BookListBundle.LoadAsset<TextAsset>("book_dictionary.json").ToString());
                }
                return _dict;
            }
        }


        public static SentenceData MasterSen {
            get {
                if (_masterSen == null) {
                    _masterSen = JsonUtility.FromJson<SentenceData>(AssetbundleManager.BookListBundle.LoadAsset<TextAsset>("MasterSentenceList.json").ToString());
                }
                return _masterSen;
            }
        }

        public static DialogueData MasterDia {
            get {
                if (_masterDia == null) {
                    _masterDia = JsonUtility.FromJson<DialogueData>(AssetbundleManager.BookListBundle.LoadAsset<TextAsset>("MasterDialogueList.json").ToString());
                }
                return _masterDia;
            }
        }




        /// <summary>
        /// Unknown names log an error and return null.
        /// </summary>
        private static BookData GetBook(string book) {
            BookData data = null;
            switch (book) {
                case "TK English":
                    data = TK;
                    break;
                case "TK English Advance":
                    data = TKA;
                    break;
                case "TK Dictionary":
                    data = Dict;
                    break;
                default:
                    Debug.LogError("错误的课本名字");
                    break;
            }
            return data;
        }

        public static List<LevelData> GetLevels(string book, string level) {
            // Matches by substring in both directions, so level "Level 1" returns levels named
            // "Level 1" and "Level 10" and also one named "1".
            return GetBook(book).Levels.Where((obj) => {
                return obj.name.Contains(level) || level.Contains(obj.name);
            }).ToList();
        }

        public static LevelData GetLevelData(string book, string level) {
            return GetBook(book).Levels.Where((obj) => {
                // Exact name match; FirstOrDefault gives null when no level matches and the first
                // one when names repeat.
                return obj.name == level;
            }).FirstOrDefault();

        }

        public static UnitData GetUnitData(string book, string level, string unit) {
            // Searches only the level with the exact level name and returns null if no unit has
            // that name.
            return GetLevelData(book, level).Units.Where(obj => {
                return obj.name == unit;
            }).FirstOrDefault();
        }




        /// <summary>
        /// Builds a lowercase bundle name; the advanced book also adds the unit, so level "2" and
        /// unit "U3" give "tka_book2_u3". An unknown book logs an error and returns an empty
        /// string.
        /// </summary>
        public static string GetAbName(string book, string level, string unit) {
            string str = "";

            switch (book) {
                case "TK English":
                    str = "tk_" + level;
                    break;
                case "TK English Advance":
                    str = "tka_book" + level + "_" + unit;
                    break;
                case "TK Dictionary":
                    str = "dict_" + level;
                    break;
                default:
                    Debug.LogError("书名错误！");
                    break;
            }
            return str.ToLower();
        }

        public static bool IsTKA(string name) {
            return name.Equals("TK English Advance");
        }

        public static bool IsTK(string name) {
            return name.Equals("TK English");
        }

        public static bool IsDict(string name) {
            return name.Equals("TK Dictionary");
        }

        /// <summary>
        ///     判定是否有该课本
        /// </summary>
        public static bool HasBook(string abName) {
            // Creates the book folder if it is absent, even though the call only checks for a
            // file.
            if (!Directory.Exists(Constants.TKBookPath)) {
                Directory.CreateDirectory(Constants.TKBookPath);
            }

            // The extension is added only when missing, so "tk_a" becomes "tk_a.ab".
            if (!abName.Contains(".ab")) {
                abName += ".ab";
            }
            if (File.Exists(Path.Combine(Constants.TKBookPath, abName))) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 获取句子
        /// </summary>
        public static string GetSents(string id) {
            var str = MasterSen.sentenceslist.Where(obj => { return obj.id == id; }).SingleOrDefault();
            // A missing id logs an error and returns the id itself as the text, so callers always
            // get a string.
            if (str == null) {
                Debug.LogError("无此ID" + id);
                return id;
            }
            return str.sentence;
        }

        /// <summary>
        /// 获取对话
        /// </summary>
        public static DialogueObj GetDia(string id) {
            var obj = MasterDia.Dialogue(id);
            // Unlike GetSents, a miss returns null after the log, so callers must check the
            // result.
            if (obj == null) {
                Debug.LogError("无此ID" + id);
            }
            return obj;
        }
    }
}
