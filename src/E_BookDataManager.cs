/*
 * Manages the read-along resources for the selected book type, book name and unit. It fetches the
 * online version list and compares it with the list saved on disk. It downloads the read-along
 * bundle and the book pages bundle, records their new versions and loads assets from the bundles.
 * GetEBookVersion must complete before the IsNeedDownLoad and download methods run, since they
 * read onlineVersionData. The three bundles are held in fields and released together by UnloadAB.
 */
using System.Collections.Generic;
using UnityEngine;
using WELVEVIO;
using System.IO;
using LitJson;

//课本点读业务数据处理
public class E_BookDataManager : Singleton<E_BookDataManager>
{
    /// <summary>
    /// Constant 5 for every book and unit.
    /// </summary>
    public int TK_UNIT_PAGE_COUNT
    {
        get
        {
            return 5;
        }
    }

    /// <summary>
    /// 每种课本有多少页
    /// </summary>
    public int TK_BOOK_PAGE_COUNT
    {
        get
        {
            //默认是20页
            return 20;
        }
    }
    /// <summary>
    /// Selection state that feeds every bundle name and path built below; callers set it before
    /// checking, downloading or loading.
    /// </summary>
    public BookType bookType = BookType.TK;

    public string bookName = "";

    public string unitName = "";

    /// <summary>
    /// Book content bundle from AssetbundleManager, keyed by display book name, book name and unit.
    /// </summary>
    AssetBundle bookAB;

    /// <summary>
    /// Loaded from E_BookPath as &lt;key&gt;_ebook.ab.
    /// </summary>
    AssetBundle e_bookAB;//点读资源

    /// <summary>
    /// Loaded from E_BookPagesPath as &lt;key&gt;.ab.
    /// </summary>
    AssetBundle e_bookPagesAB;//课本全貌

    /// <summary>
    /// 在线版本数据
    /// </summary>
    VersionData onlineVersionData;

    /// <summary>
    /// 本地版本数据
    /// </summary>
    VersionData localVersionData
    {
        get
        {
            // Read from the saved JSON on first access and cached; if the load gives null, the
            // next access tries again.
            if (_localVersionData == null)
            {
                _localVersionData = ToolFunManager.Instance.LoadJson<VersionData>(URLManager.Instance.E_BookPath, URLManager.Instance.ebookVersionFileName);
            }
            return _localVersionData;
        }
    }
    /// <summary>
    /// SaveNewVersionJson changes this cached object in place and then writes it back to disk.
    /// </summary>
    VersionData _localVersionData;

    /// <summary>
    /// 卸载AB包，回到主界面时卸载
    /// </summary>
    public void UnloadAB()
    {
        // Unload(true) also destroys every object already loaded from these bundles.
        AssetbundleManager.InitBooksData();

        if (bookAB != null)
        {
            bookAB.Unload(true);
        }
        if (e_bookAB != null)
        {
            e_bookAB.Unload(true);
        }
        if (e_bookPagesAB != null)
        {
            e_bookPagesAB.Unload(true);
        }
    }




    /// <summary>
    /// 获取课本点读资源版本
    /// </summary>
    /// <param name="dele"></param>
    public void GetEBookVersion(DelegateManager.SimpleDelegate dele)
    {
        //先检查文件夹是否存在 , 不存在则创建本地文件夹地址
        if (!Directory.Exists(URLManager.Instance.E_BookPath))
        {
            // Created up front so that the JSON save below and the read-along download have a
            // folder to write into.
            Directory.CreateDirectory(URLManager.Instance.E_BookPath);
        }

        //本地保存路径
        string savePath = Path.Combine(URLManager.Instance.E_BookPath, URLManager.Instance.ebookVersionFileName);
        //版本号下载地址
        string url = URLManager.Instance.ebookAssetURL + URLManager.Instance.ebookVersionFileName;

        UnityWebRequestMgr.Instance.Get(url, (UnityEngine.Networking.UnityWebRequest uwr) =>
        {
            if (string.IsNullOrEmpty(uwr.error))
            {
                Debug.Log("资源版本号：" + uwr.downloadHandler.text);
                onlineVersionData = ToolFunManager.Instance.JsonToClass<VersionData>(uwr.downloadHandler.text);
                // The online list is saved only when no local file exists yet. An existing local
                // file therefore keeps its older versions, and IsNeedDownLoadEBookAB still sees
                // the difference.
                if (!File.Exists(savePath) && onlineVersionData != null)
                {
                    Debug.Log("保存json到本地");
                    ToolFunManager.Instance.SaveJson<VersionData>(onlineVersionData, URLManager.Instance.E_BookPath, URLManager.Instance.ebookVersionFileName);
                }
                Debug.Log(onlineVersionData == null ? "获取版本号为空" : "获取版本号不为空");
            }
            else
            {
                Debug.Log(uwr.error);
                // Without the online list the saved one stands in, so bundles already downloaded
                // count as up to date.
                if (onlineVersionData == null && File.Exists(savePath))
                {
                    onlineVersionData = localVersionData;
                }
            }
            // Runs after success and after failure, so callers go on either way.
            dele?.Invoke();
        });

    }

    #region abname
    /// <summary>
    /// 获取课本点读资源包的包名
    /// </summary>
    /// <returns></returns>
    string GetE_BookABName()
    {
        string ebookName = "";
        // With bookName "1" and unitName "U2", TK gives "tk_1", TKA gives "tka_book1_u2" and
        // DICTIONARY gives "dict_1". A value outside these cases gives an empty string.
        switch (bookType)
        {
            case BookType.TK:
                ebookName = "tk_" + bookName;
                break;
            case BookType.TKA:
                ebookName = "tka_book" + bookName + "_" + unitName;
                break;
            case BookType.DICTIONARY:
                ebookName = "dict_" + bookName;
                break;
        }
        // Lowercased to match the names that SaveNewVersionJson stores.
        return ebookName.ToLower();
    }
    /// <summary>
    /// 需不需要下载点读资源
    /// </summary>
    /// <returns></returns>
    public bool IsNeedDownLoadEBookAB()
    {
        string ebookName = GetE_BookABName();
        bool r = false;
        Debug.Log("点读ab包: " + ebookName);
        // The online list must hold an entry for this key, since its version is read straight from
        // the Find result.
        string _version = onlineVersionData.versions.Find(book => book.name == ebookName).version;
        VersionDataObj versionObj = localVersionData.versions.Find(book => book.name == ebookName.ToLower());
        string _localVersion = versionObj?.version;
        //版本号不一样 || json文件发生异常
        if (versionObj == null || new System.Version(_localVersion) < new System.Version(_version) || !File.Exists(Path.Combine(URLManager.Instance.E_BookPath, GetE_BookABName() + "_ebook.ab")))
        {
            //需要下载
            r = true;
        }
        return r;
    }

    /// <summary>
    /// 课本2的ab包名字
    /// </summary>
    /// <returns></returns>
    public bool IsNeedDownLoadEBookPagesAB()
    {
        // TK with bookName "1" gives "TK_1_pages", which is lowercased to "tk_1_pages" for lookups
        // and the file name.
        string ebookName = bookType.ToString()+"_"+bookName+"_pages";
        bool r = false;
        string _version = onlineVersionData.versions.Find(book => book.name == ebookName.ToLower()).version;
        VersionDataObj versionObj = localVersionData.versions.Find(book => book.name == ebookName.ToLower());
        // Same rule as the read-along check, applied to <key>.ab under E_BookPagesPath.
        if (versionObj == null || new System.Version(versionObj.version) < new System.Version(_version) || !File.Exists(Path.Combine(URLManager.Instance.E_BookPagesPath, ebookName.ToLower() + ".ab")))
        {
            //需要下载
            r = true;
        }
        return r;
    }
    #endregion

    #region 下载
    //点读资源下载
    public void DownLoadE_BookAB(DelegateManager.SimpleDelegateFloat progressDele, DelegateManager.SimpleDelegate overDele)
    {
        string abname = GetE_BookABName();
        string url = Path.Combine(URLManager.Instance.ebookAssetURL, abname + ".ab");
        // The server file is <key>.ab but the saved file is <key>_ebook.ab, the name that the
        // checks and loaders look for.
        string savePath = Path.Combine(URLManager.Instance.E_BookPath, abname + "_ebook.ab");
        Debug.Log("下载地址："+url);
        // The version entry is updated only on success, so a failed download is found again by the
        // next check. overDele runs in both cases.
        GlobalDown.Get.DownFile(url, savePath, (bool b) =>
        {
            if (b)
            {
                SaveNewVersionJson(abname);
            }
            overDele?.Invoke();
        }, progress =>
         {
             progressDele?.Invoke(progress);
         });
    }

    //课本全页面资源下载
    public void DownLoadE_BookPagesAB(DelegateManager.SimpleDelegateFloat progressDele, DelegateManager.SimpleDelegate overDele)
    {
        // Keeps the enum casing; it is lowercased for the URL and file, and SaveNewVersionJson
        // lowercases it again so the stored key matches IsNeedDownLoadEBookPagesAB.
        string abname = bookType.ToString() + "_" + bookName+"_pages";
        string url = Path.Combine(URLManager.Instance.ebookAssetPagesURL, abname.ToLower() + ".ab");
        string savePath = Path.Combine(URLManager.Instance.E_BookPagesPath, abname.ToLower() + ".ab");
        // The pages folder is created here; the read-along folder is created in GetEBookVersion.
        if (!Directory.Exists(URLManager.Instance.E_BookPagesPath))
        {
            Directory.CreateDirectory(URLManager.Instance.E_BookPagesPath);
        }
        Debug.Log("下载地址：" + url);
        GlobalDown.Get.DownFile(url, savePath, (bool b) =>
        {
            if (b)
            {
                SaveNewVersionJson(abname);
            }
            overDele?.Invoke();
        }, (float progress)=> {
            progressDele?.Invoke(progress);
        });
    }

    /// <summary>
    /// 存储新的版本号到版本json
    /// </summary>
    /// <param name="_name"></param>
    void SaveNewVersionJson(string _name)
    {
        VersionDataObj versionObj = localVersionData.versions.Find(book => book.name == _name.ToLower());
        // Needs an online entry for the name, since its version is read directly.
        string tempVersion = onlineVersionData.versions.Find(book => book.name == _name.ToLower()).version;
        // A missing local entry is added and an existing one overwritten. The whole local list is
        // then saved, keeping every version recorded so far.
        if (versionObj == null)
        {
            versionObj = new VersionDataObj()
            {
                name = _name.ToLower(),
                version = tempVersion
            };
            localVersionData.versions.Add(versionObj);
        }
        else
        {
            versionObj.version = tempVersion;
        }
        //存储最新的版本json
        ToolFunManager.Instance.SaveJson(localVersionData, URLManager.Instance.E_BookPath, URLManager.Instance.ebookVersionFileName);
    }

    #endregion

    #region 获取课本信息

    /// <summary>
    /// 获取课本字符串参数 例如“TK English”
    /// </summary>
    /// <param name="_type"></param>
    /// <returns></returns>
    public string GetBookName(BookType _type)
    {
        string book_name = "";

        // The result is passed as the first argument to LoadBookAB and BookTool.GetUnitData. A
        // value outside these cases gives an empty string.
        switch (_type)
        {
            case BookType.TK:
                book_name = "TK English";
                break;
            case BookType.TKA:
                book_name = "TK English Advance";
                break;
            case BookType.DICTIONARY:
                book_name = "TK Dictionary";
                break;
        }

        return book_name;
    }
    #endregion

    #region 加载课本ab包
    //加载课本点读ab包
    public void LoadE_BookAb()
    {
        // Logs every currently loaded bundle before the read-along bundle is replaced.
        foreach (var item in AssetBundle.GetAllLoadedAssetBundles())
        {
            Debug.Log("------------------"+item.name);
        }
        // The previous copy is unloaded first because Unity will not load a bundle that is already
        // loaded.
        if (e_bookAB != null)
        {
            e_bookAB.Unload(true);
        }
        Debug.Log("[E_BookManager]" + Path.Combine(URLManager.Instance.E_BookPath, GetE_BookABName() + "_ebook.ab"));
        // LoadFromFile gives null when the file is missing.
        e_bookAB = AssetBundle.LoadFromFile(Path.Combine(URLManager.Instance.E_BookPath, GetE_BookABName() + "_ebook.ab"));
    }
    //加载课本ab包
    public void LoadBookAB()
    {
        if (bookAB != null)
        {
            bookAB.Unload(true);
        }
        // A null result is only logged, so later asset calls try LoadBookAB again.
        bookAB = AssetbundleManager.LoadBookAB(GetBookName(bookType), bookName, unitName);
        if (bookAB != null)
        {
            Debug.Log("成功加载ab包");
        }
        else
        {
            Debug.LogError("加载ab包失败");
        }
    }
    /// <summary>
    /// 加载课本全貌ab包
    /// </summary>
    public void LoadE_BookPagesAB()
    {
        if (e_bookPagesAB != null)
        {
            e_bookPagesAB.Unload(true);
        }
        // Same name as in DownLoadE_BookPagesAB, for example "tk_1_pages.ab" after lowercasing.
        string abname = bookType.ToString() + "_" + bookName+"_pages.ab";
        Debug.Log("课本页面ab包："+abname);
        e_bookPagesAB = AssetBundle.LoadFromFile(Path.Combine(URLManager.Instance.E_BookPagesPath, abname.ToLower()));
    }
    #endregion

    /// <summary>
    /// 加载课本某种类型的单词图片
    /// </summary>
    /// <param name="pWord"></param>
    /// <returns></returns>
    public Sprite GetWordSprite(string pword)
    {
        if (bookAB == null)
        {
            bookAB = AssetbundleManager.LoadBookAB(GetBookName(bookType), bookName, unitName);
        }
        string spritename = pword;

        // March and May get "(M)" after RemoveSymbol, which maps them to their own sprite names.
        if (pword == "March" || pword == "May")
        {
            spritename = GameRunData.RemoveSymbol(pword) + "(M)";
        }
        else
        {
            spritename = GameRunData.RemoveSymbol(pword);
        }
        var tempSprite = bookAB.LoadAsset<Sprite>(spritename);

        // Unload(false) releases the bundle but keeps the returned sprite alive.
        bookAB.Unload(false);

        return tempSprite;
    }
    
    //加载课本全貌单词图片
    public Sprite GetRealWordSprite(string pword)
    {
        string spritename = pword;

        if (pword == "March" || pword == "May")
        {
            spritename = GameRunData.RemoveSymbol(pword) + "(M)";
        }
        else
        {
            spritename = GameRunData.RemoveSymbol(pword);
        }
        // Needs LoadE_BookPagesAB first; nothing here loads the pages bundle.
        var tempSprite = e_bookPagesAB.LoadAsset<Sprite>(spritename);

        return tempSprite;
    }
    /// <summary>
    /// 加载课本点读的声音资源
    /// </summary>
    /// <param name="pWord"></param>
    /// <returns></returns>
    public AudioClip GetWordAudioClip(string pword)
    {
        if (bookAB == null)
        {
            Debug.Log("ab包为空，不能加载声音");
            bookAB = AssetbundleManager.LoadBookAB(GetBookName(bookType), bookName, unitName);
        }
        // The word is used as given, without the RemoveSymbol or March and May mapping used for
        // sprites.
        var tempSound = bookAB.LoadAsset<AudioClip>(pword);

        bookAB.Unload(false);

        return tempSound;
    }
    /// <summary>
    /// 加载课本点读句子音频
    /// </summary>
    /// <param name="sentenceid"></param>
    /// <returns></returns>
    public AudioClip GetSentenceAudioClip(string sentenceid)
    {
        if (bookAB == null)
        {
            Debug.Log("ab包为空，不能加载图片");
            bookAB = AssetbundleManager.LoadBookAB(GetBookName(bookType), bookName, unitName);
        }
        var tempSound = bookAB.LoadAsset<AudioClip>(sentenceid);
        bookAB.Unload(false);
        return tempSound;
    }
    public AudioClip GetE_BookAudioClip(string soundid)
    {
        if (e_bookAB == null)
        {
            Debug.Log("点读ab资源为空");
            // Uses the same file name as LoadE_BookAb.
            e_bookAB = AssetBundle.LoadFromFile(Path.Combine(URLManager.Instance.E_BookPath, GetE_BookABName() + "_ebook.ab"));
        }
        AudioClip tempSound = e_bookAB.LoadAsset<AudioClip>(soundid);
        e_bookAB.Unload(false);
        return tempSound;
    }
    /// <summary>
    /// 获取课本全貌的某页面图片
    /// </summary>
    /// <param name="page"></param>
    /// <returns></returns>
    public Sprite GetE_BookPageSprite(int page)
    {
        if (e_bookAB == null)
        {
            e_bookAB = AssetBundle.LoadFromFile(Path.Combine(URLManager.Instance.E_BookPath, GetE_BookABName() + "_ebook.ab"));
        }
        // bookName "1" and page 3 give the sprite name "1-3".
        Sprite sp = e_bookAB.LoadAsset<Sprite>(bookName+"-"+page);
        e_bookAB.Unload(false);
        return sp;
    }


    /// <summary>
    /// 获取课本全貌某一页预制体
    /// </summary>
    /// <param name="page"></param>
    public GameObject LoadE_BookPagePrefab(int pageIndex)
    {
        // Page 4 of TK book "1" gives "TK_1_4.prefab"; LoadE_BookPagesAB must have run first.
        return e_bookPagesAB.LoadAsset<GameObject>(bookType.ToString() + "_" + bookName + "_" +pageIndex.ToString()+".prefab");
    }

    /// <summary>
    /// 获取某单元的数据
    /// </summary>
    /// <param name="unit"></param>
    /// <returns></returns>
    public UnitData GetUnitData(string unit)
    {
        // Uses the given unit, not the unitName field.
        return BookTool.GetUnitData(GetBookName(bookType), bookName, unit);
    }
}
