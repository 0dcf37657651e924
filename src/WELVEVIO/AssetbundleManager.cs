/*
 * Keeps Unity asset bundles for a word-learning app on disk and in memory, and downloads them when
 * they are missing or out of date. Init checks each shared bundle file against ResVerData and
 * queues downloads. DownList then fetches them one at a time, loads the book-list and word
 * bundles, and calls back. Per-task book bundles are downloaded by DownBook and loaded by
 * LoadBooksData, which maps every study word to its bundle so GetAb can find it. ResVerData keeps
 * a version string per name on disk, with "_n" appended while a download runs and the plain server
 * version once it succeeds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using LitJson;

namespace WELVEVIO
{
    public class AssetbundleManager
    {
        private static string path_book = Path.Combine(Constants.SavePath, "book.ab");
        private static string path_word = Path.Combine(Constants.SavePath, "word.ab");
        /// <summary>
        /// Shared bundles are cached here; DownList reassigns both after downloads, and the getters
        /// below load them lazily if nothing is assigned yet.
        /// </summary>
        private static AssetBundle _booklist;
        private static AssetBundle _wordBundle;
        private static AssetBundle _bookBundle;

        //整个列表资源包
        public static AssetBundle BookListBundle
        {
            get
            {
                // The first read loads the file; if the load fails the field stays null, so the
                // next read tries again.
                if (_booklist == null)
                {
                    Debug.Log("[ALLData]" + path_book);
                    _booklist = AssetBundle.LoadFromFile(path_book);
                }
                return _booklist;
            }
        }
        //单词资源包
        public static AssetBundle WordBundle
        {
            get
            {
                if (_wordBundle == null)
                {
                    Debug.Log("[ALLData]" + path_word);
                    _wordBundle = AssetBundle.LoadFromFile(path_word);
                }
                return _wordBundle;
            }
        }
        //当前课本资源包
        public static AssetBundle BookBundle
        {
            get
            {
                // Only LoadBook assigns this, so it stays null until LoadBook has loaded a bundle.
                return _bookBundle;
            }

        }

        private static string bookName;
        //当前课本名称
        public static void LoadBook(string AbName)
        {
            try
            {
                // Reloads only when the name changes or no bundle is held, so calling again with
                // the same name keeps the loaded bundle.
                if (String.IsNullOrEmpty(bookName) || !bookName.Equals(AbName) || _bookBundle == null)
                {
                    // Unload(true) also destroys assets already loaded from the old bundle.
                    if (_bookBundle != null) _bookBundle.Unload(true);
                    bookName = AbName;

                    Debug.Log("[ALLData]" + Path.Combine(Constants.TKBookPath, AbName + ".ab"));

                    _bookBundle = AssetBundle.LoadFromFile(Path.Combine(Constants.TKBookPath, AbName + ".ab"));
                }
            }
            catch (Exception e)
            {
                Debug.LogError("资源包加载错误:" + e);
            }
        }

        public static void Init(Action action = null)
        {
            if (!Directory.Exists(Constants.SavePath))
            {
                //如果本地数据文件夹不存在，则创建该文件夹

                Directory.CreateDirectory(Constants.SavePath);
            }
            if (!Directory.Exists(Constants.TKBookPath))
            {
                //如果本地数据文件夹不存在，则创建该文件夹

                Directory.CreateDirectory(Constants.TKBookPath);
            }

            // For each shared bundle, a missing file is always queued; an existing file is queued
            // only when its local version differs from the server's.
            bool _haveList = File.Exists(path_book);
            bool _haveWord = File.Exists(path_word);

            // Every ResVerData check below reads the server version list, so ResVerData.Init must
            // have filled it before this runs.
            Dictionary<string, string> downList = new Dictionary<string, string>();
            if (!_haveList)
            {
                downList.Add(Constants.Down_book, path_book);
                // Writing the "_n" marker before the download means an interrupted run leaves the
                // local version unequal to the server's, so the next Init queues the file again.
                ResVerData.SetDownVer("book");
            }
            else if(!ResVerData.EqualVer("book"))
            {
                downList.Add(Constants.Down_book, path_book);
                if (!ResVerData.OneVer("book"))
                {
                    File.Delete(path_book);
                }
                ResVerData.SetDownVer("book");
            }

            if (!_haveWord)
            {
                downList.Add(Constants.Down_word, path_word);
                ResVerData.SetDownVer("word");
            }
            else if (!ResVerData.EqualVer("word"))
            {
                downList.Add(Constants.Down_word, path_word);
                if (!ResVerData.OneVer("word"))
                {
                    File.Delete(path_word);
                }
                ResVerData.SetDownVer("word");
            }

            // Runs even when nothing is queued; DownList then loads both bundles and invokes the
            // callback at once.
            DownList(downList, action);
        }

        /// <summary>
        /// Works through the queue recursively. Each step downloads the entry returned by Last(),
        /// whose key is the URL and whose value is the local path. Only after a successful callback
        /// does it remove that entry and recurse, so downloads run one after another. If the
        /// callback reports false, nothing further runs and action is not invoked.
        /// </summary>
        private static void DownList(Dictionary<string, string> list,Action action = null)
        {
            if (list.Count != 0)
            {
                KeyValuePair<string, string> temp = list.Last();
                GlobalDown.Get.DownFile(temp.Key, temp.Value, (bool b) =>
                {
                    if (b)
                    {
                        // SetOverVer uses the file name without ".ab" as the version name, e.g.
                        // ".../book.ab" becomes "book", matching the names used in Init.
                        ResVerData.SetOverVer(temp.Value);
                        list.Remove(temp.Key);
                        DownList(list, action);
                    }
                }, null);
            }
            else
            {
                _booklist = AssetBundle.LoadFromFile(path_book);
                _wordBundle = AssetBundle.LoadFromFile(path_word);
                action?.Invoke();
            }
        }

        /// <summary>
        /// Maps each study word to the bundle that holds its assets; LoadBooksData fills it and
        /// GetAb reads it.
        /// </summary>
        private static Dictionary<string, AssetBundle> AllAb = new Dictionary<string, AssetBundle>();

        /// <summary>
        /// Unload(false) releases the bundles but keeps assets already loaded from them. Both maps
        /// are emptied, so GetAb returns null for every word until LoadBooksData runs again.
        /// </summary>
        public static void InitBooksData()
        {
            if (_bookBundle != null)
            {
                _bookBundle.Unload(false);
            }

            if (_allAb != null)
            {
                foreach (KeyValuePair<string, AssetBundle> item in _allAb)
                {
                    if (item.Value != null) item.Value.Unload(false);
                }
                _allAb.Clear();
            }

            if (AllAb != null)
            {
                AllAb.Clear();
            }
        }

        /// <summary>
        /// Each bundle file is loaded only once per call, even when several tasks share it, because
        /// _allAb is keyed by file name. A word listed in more than one task ends up mapped to the
        /// bundle of the last such task. If a file fails to load, its null entry stays in _allAb
        /// and that task's words get no mapping.
        /// </summary>
        public static void LoadBooksData(List<TaskData> tasks)
        {
            InitBooksData();
            Debug.Log("需要加载的AB包数量：" + tasks.Count);
            foreach (TaskData item in tasks)
            {
                string _abName = item.abName + ".ab";
                Debug.Log("加载Ab包：" + _abName);
                if (!_allAb.ContainsKey(_abName))
                {
                    Debug.Log("[ALLData]" + Path.Combine(Constants.TKBookPath, _abName));

                    _allAb.Add(_abName,AssetBundle.LoadFromFile(Path.Combine(Constants.TKBookPath, _abName)));
                }
                AssetBundle _ab = _allAb[_abName];
                if (_ab != null)
                {
                    foreach (string word in item.StudyData.words)
                    {
                        Debug.Log("给单词：" + word + "加上AB包");
                        if (AllAb.ContainsKey(word))
                        {
                            AllAb[word] = _ab;
                        }
                        else
                        {
                            AllAb.Add(word, _ab);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps a file name such as "x.ab" to its loaded bundle.
        /// </summary>
        private static Dictionary<string, AssetBundle> _allAb = new Dictionary<string, AssetBundle>();

        /// <summary>
        /// Unknown words are logged and return null; the loaders in GameRunData check for null
        /// before loading assets.
        /// </summary>
        public static AssetBundle GetAb(string word)
        {
            if (!AllAb.ContainsKey(word))
            {
                Debug.LogError("erro:不存在的任务[" + word + "]");
                return null;
            }
            return AllAb[word];
        }

        /// <summary>
        /// Only tasks whose HasBook() is false are queued, and each is marked "_n" in ResVerData
        /// before any download starts.
        /// </summary>
        public static void DownBooksData(List<TaskData> tasks, Action action = null)
        {
            List<TaskData> list = new List<TaskData>();

            foreach (TaskData item in tasks)
            {
                if (!item.HasBook())
                {
                    list.Add(item);
                    ResVerData.SetDownVer(item.abName);
                }
            }

            DownBook(list, action);
        }

        /// <summary>
        /// Follows the same sequential pattern as DownList. It downloads the last task's bundle
        /// from Constants.DownPath to Constants.TKBookPath, records its version and recurses on
        /// success. progressAction is passed to each download, and action runs only once the list
        /// is empty.
        /// </summary>
        private static void DownBook(List<TaskData> tasks, Action action = null, Action<float> progressAction = null)
        {
            if (tasks.Count>0)
            {
                TaskData task = tasks.Last();
                string url = Constants.DownPath + "/" + task.abName + ".ab";
                Debug.Log("url: " + url);
                string loadPath = Path.Combine(Constants.TKBookPath, task.abName + ".ab");

                GlobalDown.Get.DownFile(url, loadPath, (bool b) =>
                {
                    if (b)
                    {
                        ResVerData.SetOverVer(task.abName);
                        tasks.Remove(task);
                        DownBook(tasks, action, progressAction);
                    }
                },progressAction);
            }
            else
            {
                action?.Invoke();
            }
        }

        /// <summary>
        /// Downloads one book bundle named from book, level and unit, without the HasBook check or
        /// "_n" marking that DownBooksData applies.
        /// </summary>
        public static void DownBookAB(string book, string level, string unit, Action action = null, Action<float> progressAction = null)
        {
            List<TaskData> list = new List<TaskData>();
            list.Add(new TaskData(book, level, unit));
            DownBook(list, action, progressAction);
        }

        /// <summary>
        /// InitBooksData first releases the current book bundle and all task bundles. The bundle
        /// returned here is not stored in any field, so the caller holds the only reference.
        /// </summary>
        public static AssetBundle LoadBookAB(string book, string level, string unit)
        {
            InitBooksData();
            string abName = BookTool.GetAbName(book, level, unit) + ".ab";
            return AssetBundle.LoadFromFile(Path.Combine(Constants.TKBookPath, abName));
        }
    }

    public class ResVerData
    {
        [Serializable]
        public class VerSionData
        {
            public List<VerSionItem> versions;
        }

        [Serializable]
        public class VerSionItem
        {
            public string name;
            public string version;
        }

        private static string VerName = "VersionData.json";
        private static string path_LocalVer = Path.Combine(Constants.SavePath, VerName);
        private static string path_SeverVer = Constants.DownPath + "/" + VerName;
        private static VerSionData Data_Local;
        private static VerSionData Data_Sever;

        /// <summary>
        /// Starts the server load before reading the local file; Data_Sever is set only when
        /// WebTools.LoadData invokes its callback.
        /// </summary>
        public static void Init()
        {
            LoadSeverVerData();
            LoadLocalVerData();
        }

        private static void LoadLocalVerData()
        {
            if (!Directory.Exists(Constants.SavePath))
            {
                //如果本地数据文件夹不存在，则创建该文件夹

                Directory.CreateDirectory(Constants.SavePath);
            }

            // A local file that fails to parse is deleted and replaced by an empty list, so every
            // name then reads as version "" and differs from the server.
            if (File.Exists(path_LocalVer))
            {
                string str = File.ReadAllText(path_LocalVer);
                try
                {
                    Data_Local = JsonUtility.FromJson<VerSionData>(str);
                }
                catch (Exception)
                {
                    File.Delete(path_LocalVer);
                    Data_Local = new VerSionData();
                    Data_Local.versions = new List<VerSionItem>();
                }
            }
            else
            {
                Data_Local = new VerSionData();
                Data_Local.versions = new List<VerSionItem>();
            }
        }

        private static void LoadSeverVerData()
        {
            WebTools.LoadData(path_SeverVer, (string str) =>
            {
                Data_Sever = JsonUtility.FromJson<VerSionData>(str);
            });
        }

        /// <summary>
        /// Creates a missing entry with version "" and saves it at once, so even checks such as
        /// EqualVer can write VersionData.json. SingleOrDefault throws if two entries share a name.
        /// </summary>
        public static VerSionItem FindLocalVerItem(string name)
        {
            VerSionItem item = Data_Local.versions.Where(obj => obj.name == name).SingleOrDefault();

            if (item == null)
            {
                item = new VerSionItem();
                item.name = name;
                item.version = "";
                Data_Local.versions.Add(item);
                SaveLocalVer();
            }

            return item;
        }
        /// <summary>
        /// A missing name is logged and returns null, so callers that read .version then throw
        /// NullReferenceException.
        /// </summary>
        public static VerSionItem FindSeverVerItem(string name)
        {
            VerSionItem item = Data_Sever.versions.Where(obj => obj.name == name).SingleOrDefault();

            if (item == null)
            {
                Debug.LogError("名字错误：" + name);
            }
            return item;
        }

        public static void SaveLocalVer()
        {
            if (!Directory.Exists(Constants.SavePath))
            {
                //如果本地数据文件夹不存在，则创建该文件夹

                Directory.CreateDirectory(Constants.SavePath);
            }
            File.WriteAllText(path_LocalVer, JsonUtility.ToJson(Data_Local, true));
        }

        public static bool EqualVer(string name)
        {
            return FindLocalVerItem(name).version.Equals(FindSeverVerItem(name).version);
        }

        /// <summary>
        /// True when the local version up to the first "_" equals the server version, e.g. local
        /// "3_n" with server "3". It is also true when local already equals server.
        /// </summary>
        public static bool OneVer(string name)
        {
            string[] str = FindLocalVerItem(name).version.Split('_');
            return FindSeverVerItem(name).version.Equals(str[0]);
        }

        public static void SetDownVer(string name)
        {
            VerSionItem item = FindLocalVerItem(name);
            item.version = FindSeverVerItem(name).version;
            item.version += "_n";
            SaveLocalVer();
            Debug.Log("设置当前文件正在下载：" + name);
        }

        public static void SetOverVer(string path)
        {
            string name = new FileInfo(path).Name.Replace(".ab", "");
            FindLocalVerItem(name).version = FindSeverVerItem(name).version;
            SaveLocalVer();
            Debug.Log("设置当前文件下载完成：" + name);
        }
    }
}
