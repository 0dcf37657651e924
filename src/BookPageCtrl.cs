/*
 * Shows a textbook as numbered two-page spreads and moves between them. For the TK book type, Init
 * builds doublePages, which maps each spread number to its page numbers, from the book's page
 * count and the opened unit; ShowPage then builds and reveals the current spread. Spreads and
 * single pages are instantiated the first time they are shown and cached in doublePageObjs and
 * pages, so later visits only toggle visibility. Each move hides the current spread, changes
 * CurrentDoubePage and then shows the new one.
 */
using System.Collections.Generic;
using TeldaVel.DrawingAndColoring.Logic;
using UnityEngine;
using UnityEngine.UI;

public class BookPageCtrl : MonoBehaviour
{
    #region 变量

    private Transform _pageArea;
    /// <summary>
    /// The child is looked up on first access and cached; because a destroyed Unity object compares
    /// equal to null, it is searched for again after that.
    /// </summary>
    private Transform pageArea
    {
        get
        {
            if (_pageArea == null)
            {
                _pageArea = transform.Find("BookArea/Viewport/TK");
            }

            return _pageArea;
        }
    }
    private Button _last;
    private Button lastBtn
    {
        get
        {
            if (_last == null)
            {
                _last = transform.Find("Last").GetComponent<Button>();
            }

            return _last;
        }
    }
    private Button _next;
    private Button nextBtn
    {
        get
        {
            if (_next == null)
            {
                _next = transform.Find("Next").GetComponent<Button>();
            }

            return _next;
        }
    }
    private Button _directory;
    private Button directoryBtn
    {
        get
        {
            if (_directory == null)
            {
                _directory = transform.Find("Directory").GetComponent<Button>();
            }

            return _directory;
        }
    }
    
    /// <summary>
    /// 所有显示过的单页，key为页码，value为页对象
    /// </summary>
    private Dictionary<int, GameObject> pages;
    //当前页码为key，对应的单页页码为List
    private Dictionary<int, List<int>> doublePages;
    //当前已显示页面，key为页码，value为双页对象
    private Dictionary<int, GameObject> doublePageObjs;
    private int ShowPageCount;

    private int _currentDoublePage;

    /// <summary>
    /// The setter also writes E_BookMain.Instance.CurrentPage, so E_BookMain receives a spread
    /// number, not a single page number.
    /// </summary>
    private int CurrentDoubePage
    {
        get
        {
            return _currentDoublePage;
        }
        set
        {
            _currentDoublePage = value;
            E_BookMain.Instance.CurrentPage = _currentDoublePage;
        }
    }

    private string CurrentBookFile;

    #endregion

    #region 初始化

    /// <summary>
    /// 初始化
    /// </summary>
    public void Init()
    {
        pages = new Dictionary<int, GameObject>();
        doublePages = new Dictionary<int, List<int>>();

        // Only the TK case fills doublePages and sets the current spread, and ShowPage below reads
        // doublePages[CurrentDoubePage], which needs that entry.
        switch (Singleton<E_BookDataManager>.Instance.bookType)
        {
            case BookType.TK:
                CurrentBookFile = "TK" + Singleton<E_BookDataManager>.Instance.bookName;
                ShowPageCount = Singleton<E_BookDataManager>.Instance.TK_BOOK_PAGE_COUNT / 2;
                SetTKDoublePages();
                break;
            case BookType.TKA:
                break;
            case BookType.DICTIONARY:
                break;    
        }

        SetButtonEvent();

        ShowPage();

        // Layout is refreshed for the parent and then for this object once the first spread
        // exists.
        StartCoroutine(Singleton<ToolFunManager>.Instance.UpdateLayout(transform.parent.GetComponent<RectTransform>()));
        StartCoroutine(Singleton<ToolFunManager>.Instance.UpdateLayout(GetComponent<RectTransform>()));
    }

    /// <summary>
    /// 课本，每页的划分
    /// </summary>
    private void SetTKDoublePages()
    {
        //获取当前打开页，firstPage是课本内容页码从1开始
        int firstPage = (int.Parse(Singleton<E_BookDataManager>.Instance.unitName) - 1) * Singleton<E_BookDataManager>.Instance.TK_UNIT_PAGE_COUNT + 1;
        // With TK_UNIT_PAGE_COUNT 4 and unitName "3", firstPage is 2*4+1 = 9 and the spread is 9/2
        // + 9%2 = 5, which the loop below fills with pages 9 and 10; int.Parse throws if unitName
        // is not an integer.
        CurrentDoubePage = firstPage / 2 + firstPage % 2;

        //课本，从封面开始分页，每页两个课本内容页
        for (int i = 1; i <= Singleton<E_BookDataManager>.Instance.TK_BOOK_PAGE_COUNT; i += 2)
        {
            // Each odd i opens spread i/2+1 holding pages i and i+1, and a final odd page stands
            // alone; for example, 5 pages give {1:[1,2], 2:[3,4], 3:[5]}.
            int index = i / 2 + 1;

            for (int j = i; j < i + 2; j++)
            {
                if (j <= Singleton<E_BookDataManager>.Instance.TK_BOOK_PAGE_COUNT)
                {
                    if (!doublePages.ContainsKey(index))
                    {
                        doublePages.Add(index, new List<int>());
                    }

                    if (doublePages[index].Count >= 2)
                    {
                        index += 1;
                        doublePages.Add(index, new List<int>());
                    }

                    doublePages[index].Add(j);
                }
            }
        }

        Debug.Log("count: " + doublePages.Count);
    }

    #endregion

    #region 事件

    /// <summary>
    /// 关闭当前页面
    /// </summary>
    public void ClosePage()
    {
        // The current spread must already have been built by ShowPage. It is only hidden, so its
        // pages and drawings stay cached.
        doublePageObjs[CurrentDoubePage].SetActive(false);
    }

    /// <summary>
    /// 打开页面，若未初始化则会先进行初始化
    /// </summary>
    public void ShowPage()
    {
        if (doublePageObjs == null)
        {
            doublePageObjs = new Dictionary<int, GameObject>();
        }

        // Only pages missing from pages are built. The first InitPage call for a spread also
        // creates the spread object and adds it to doublePageObjs, which the SetActive below
        // relies on.
        if (!doublePageObjs.ContainsKey(CurrentDoubePage))
        {
            foreach (int child in doublePages[CurrentDoubePage])
            {
                if (!pages.ContainsKey(child))
                {
                    InitPage(child);
                }
            }
        }
        
        E_BookMain.Instance.CurrentPage = CurrentDoubePage;

        doublePageObjs[CurrentDoubePage].SetActive(true);
    }

    /// <summary>
    /// 页面大小切换
    /// </summary>
    /// <param name="value">为真时显示大图</param>
    public void SetPageSize(bool value)
    {
        // Large means scale 1 and small means 0.5. A new spread starts at 0.5, and IsBigSize
        // reports true only for exactly Vector3.one.
        doublePageObjs[CurrentDoubePage].transform.localScale = (value ? 1.0f : 0.5f) * Vector3.one;

        StartCoroutine(Singleton<ToolFunManager>.Instance.UpdateLayout(pageArea.GetComponent<RectTransform>()));
    }

    /// <summary>
    /// 是否可拖拽
    /// </summary>
    /// <param name="enableDrag"></param>
    public void SetDrag(bool enableDrag)
    {
        transform.Find("BookArea").GetComponent<ScrollRect>().horizontal = enableDrag;
        transform.Find("BookArea").GetComponent<ScrollRect>().vertical = enableDrag;
    }

    private void InitPage(int singlePage)
    {
        Debug.Log("double_" + CurrentDoubePage);
        //当前画布
        Transform currentDPage = pageArea.Find("double_" + CurrentDoubePage);
        // Reuses a child already named double_N under the page area; otherwise it clones the
        // DoublePage prefab and registers it by spread number in doublePageObjs and
        // Area.drawingContentsDic, both with Add, which throws on a key that already exists.
        if (currentDPage == null)//创建新的双页面
        {
            currentDPage = GameObject.Instantiate(Resources.Load<Transform>(Singleton<URLManager>.Instance.myPrefabPath + "DoublePage"), pageArea);
            currentDPage.name = "double_" + CurrentDoubePage;

            currentDPage.localScale = 0.5f * Vector2.one;

            if (doublePageObjs == null)
            {
                doublePageObjs = new Dictionary<int, GameObject>();
            }

            doublePageObjs.Add(CurrentDoubePage, currentDPage.gameObject);

            Area.drawingContentsDic.Add(CurrentDoubePage, currentDPage.GetComponent<DrawingContents>());
        }
        //双页的一页
        Transform target = GameObject.Instantiate(Singleton<E_BookDataManager>.Instance.LoadE_BookPagePrefab(singlePage).transform, currentDPage.Find("pages"));
        target.Find("Image").GetComponent<Image>().sprite = Singleton<E_BookDataManager>.Instance.GetE_BookPageSprite(singlePage);
        //添加点击事件和预览音效
        for (int i = 0; i < target.Find("Sounds").childCount; i++)
        {
            // Each direct child of Sounds becomes a clickable sound hotspot, and
            // E_BookClickButton's Awake removes click handling from that child's own children.
            target.Find("Sounds").GetChild(i).gameObject.AddComponent<E_BookClickButton>();
        }
        target.gameObject.SetActive(true);
        target.name = singlePage + "";

        target.localScale = Vector3.one;

        StartCoroutine(Singleton<ToolFunManager>.Instance.UpdateLayout(pageArea.GetComponent<RectTransform>()));

        //添加至记录总数组
        pages.Add(singlePage, target.gameObject);
    }
    /// <summary>
    /// 设置显示的连续双页页码
    /// </summary>
    /// <param name="doublePage"></param>
    public void SetDoublePage(int doublePage)
    {
        // ClosePage must run before CurrentDoubePage changes, because it hides whatever spread the
        // current number points to.
        ClosePage();

        CurrentDoubePage = doublePage;

        ShowPage();
    }

    #endregion


    /// <summary>
    /// 前一页按钮事件
    /// </summary>
    void LastButtonEvent()
    {
        // On spread 1, Max(1, 0) keeps the value at 1, so the button hides and reshows the same
        // spread instead of going below the first one.
        if (CurrentDoubePage <= 0)
        {
            return;
        }

        ClosePage();

        CurrentDoubePage = Mathf.Max(1, CurrentDoubePage - 1);

        ShowPage();

        E_BookMain.Instance.SetZoonBtnState();
    }

    /// <summary>
    /// 后一页按钮事件
    /// </summary>
    void NextButtonEvent()
    {
        // The keys are sorted to find the last spread. On the last spread, for example 3 of keys
        // 1..3, Min(4, 3) stays at 3 and the same spread is shown again.
        List<int> keys = new List<int>(doublePages.Keys);
        keys.Sort();
        if (CurrentDoubePage > keys[keys.Count - 1])
        {
            return;
        }

        ClosePage();

        CurrentDoubePage = Mathf.Min(CurrentDoubePage + 1, keys[keys.Count - 1]);

        ShowPage();
        
        E_BookMain.Instance.SetZoonBtnState();
    }

    void SetButtonEvent()
    {
        lastBtn.onClick.AddListener(LastButtonEvent);
        nextBtn.onClick.AddListener(NextButtonEvent);
        directoryBtn.onClick.AddListener(DirectoryButtonEvent);
    }

    public bool IsBigSize()
    {
        return doublePageObjs[CurrentDoubePage].transform.localScale == Vector3.one;
    }

	private void DirectoryButtonEvent()
	{
        E_BookMain.Instance.OnDirectoryButton();
	}

    #region 接口

    public Dictionary<int, List<int>> GetDirectoryStruct()
    {
        // Returns the dictionary itself, so a caller's changes also change navigation here.
        return doublePages;
    }

    public int GetCurrentDoublePage()
    {
        Debug.Log("CurrentDoubePage: " + CurrentDoubePage);
        return CurrentDoubePage;
    }

    /// <summary>
    /// 获取当前draw单元名，最多两个单元
    /// </summary>
    public List<string> GetCurrentUnits()
    {
        // Returns one unit per page of the spread, in page order. With TK_UNIT_PAGE_COUNT 4,
        // spread [4,5] gives ["1","2"] and [5,6] gives ["2","2"], so a unit can appear twice.
        List<string> units = new List<string>();
        foreach (int result in doublePages[CurrentDoubePage])
        { 
            units.Add(CalcUnit(result));
        }
        return units;
    }
    /// <summary>
    /// 根据页码计算当前单元
    /// </summary>
    /// <param name="page">当前页码</param>
    /// <returns></returns>
    private string CalcUnit(int page)
    {
        // Rounds page / TK_UNIT_PAGE_COUNT up: with 4 pages per unit, page 8 is unit 2 and page 9
        // is unit 3.
        int currentUnit = page / Singleton<E_BookDataManager>.Instance.TK_UNIT_PAGE_COUNT;

        if (page % Singleton<E_BookDataManager>.Instance.TK_UNIT_PAGE_COUNT == 0)
        {
            currentUnit = page / Singleton<E_BookDataManager>.Instance.TK_UNIT_PAGE_COUNT;
        }
        else
        {
            currentUnit = page / Singleton<E_BookDataManager>.Instance.TK_UNIT_PAGE_COUNT + 1;
        }
        Debug.Log("unit: " + currentUnit);
        return "" + currentUnit;
    }

    #endregion
}
