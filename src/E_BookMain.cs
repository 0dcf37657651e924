/*
 * Controls the e-book scene. Each Init reloads the book page asset bundles. On the first Init it
 * attaches the left tab bar, the right size bar, the content area, the page view and the directory
 * to fixed scene paths, and routes their callbacks back into this class. Tab clicks switch between
 * the page view and the song, word and sentence content, and directory picks jump to a double
 * page. Other scripts reach it through the lazily found Instance. The PK button connects to the
 * network, and once connected to the master the current unit is saved and the PK scene is loaded.
 */
using TeldaVel.DrawingAndColoring.Logic;
using new_Engine;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class E_BookMain : BaseCallback
{
    private LeftBarCtrl leftBarCtrl;

    private RightBarCtrl rightBarCtrl;

    private OtherContentCtrl contentCtrl;

    private BookPageCtrl bookPageCtrl;

    private E_BookDirectory directory;

    private Button pkBtn;

    /// <summary>
    /// Instance is looked up with FindObjectOfType on first access and then cached; it stays null
    /// if no E_BookMain is in the scene.
    /// </summary>
    private static E_BookMain _instance;
    public static E_BookMain Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(E_BookMain)) as E_BookMain;
            }

            return _instance;
        }
    }

    /// <summary>
    /// OtherContentCtrl.Show sets this to the drawing key of the content view it shows.
    /// </summary>
    public int CurrentPage;

    private void Start()
    {
        Init();
    }

    private void Update()
    {
    }

    public void Init()
    {
        // Emptied on the first Init of a book screen only, because OtherContentCtrl.Init and the
        // pages register their drawing areas into it once, and a repeated Init keeps them.
        if (contentCtrl == null)
        {
            Area.drawingContentsDic.Clear();
        }

        //加载数据
        Singleton<E_BookDataManager>.Instance.UnloadAB();
        // The bundles are unloaded and loaded again on every Init, even when all controllers
        // already exist.
        Singleton<E_BookDataManager>.Instance.LoadE_BookPagesAB();

        // Every block below is guarded by a null check, so components are added and listeners
        // registered only once per instance, however often Init is called.
        if (leftBarCtrl == null)
        {
            leftBarCtrl = GameObject.Find("UICanvas/BookPageArea/LeftBar").AddComponent<LeftBarCtrl>();
            leftBarCtrl.SetButtonEvent(LeftBarButtonEvent);
            leftBarCtrl.Init();
        }

        if (rightBarCtrl == null)
        {
            rightBarCtrl = GameObject.Find("UICanvas/BookPageArea/RightBar").AddComponent<RightBarCtrl>();
            rightBarCtrl.SetChangeSizeEvent(OnChangeSizeBtnClicked);
            rightBarCtrl.Init();
        }

        if (contentCtrl == null)
        {
            // Init runs before the area is hidden, so the drawing areas are registered while it is
            // inactive. It stays hidden until a tab other than Book or practice is chosen.
            contentCtrl = GameObject.Find("Canvas/BookArea/BookPageArea").transform.Find("BookContentArea").gameObject.AddComponent<OtherContentCtrl>();
            contentCtrl.Init();
            contentCtrl.gameObject.SetActive(false);
        }

        if (bookPageCtrl == null)
        {
            bookPageCtrl = GameObject.Find("Canvas/BookArea/BookPageArea").AddComponent<BookPageCtrl>();
            bookPageCtrl.Init();
        }

        if (directory == null)
        {
            directory = GameObject.Find("UICanvas").transform.Find("Directory").gameObject.AddComponent<E_BookDirectory>();
            directory.SetEvent(DirectoryEvent);
            directory.Init();
            // Built after the page controller, because the directory entries come from its
            // directory structure.
            directory.CreateDirectory(bookPageCtrl.GetDirectoryStruct());
        }

        if (pkBtn == null)
        {
            pkBtn = GameObject.Find("UICanvas/PKButton").GetComponent<Button>();
            pkBtn.onClick.AddListener(OnPKButtonClicked);
        }
    }

    private void DirectoryEvent(int value)
    {
        bookPageCtrl.SetDoublePage(value);
    }

    /// <summary>
    /// 按钮事件
    /// </summary>
    private void LeftBarButtonEvent(string tabName)
    {
        // Tab names are the button object names from the left bar. "practice" only logs, "Book"
        // returns to the pages, and any other name hides the pages and shows that content for the
        // current units.
        switch (tabName)
        {
            case "practice":
                Debug.Log("practice");
                break;
            case "Book":
                BookViewState(true);
                ResetButtons();
                break;

            default:
                BookViewState(false);
                contentCtrl.Show(tabName, bookPageCtrl.GetCurrentUnits());
                break;
        }
    }

    /// <summary>
    /// 书本视图状态显示状态
    /// </summary>
    public void BookViewState(bool isShow)
    {
        if (isShow)
        {
            bookPageCtrl.ShowPage();
        }
        else
        {
            bookPageCtrl.ClosePage();
        }
    }

    /// <summary>
    /// 设置按钮显示状态
    /// </summary>
    public void SetLeftButtonState(string _na)
    {
        // An empty name is what OtherContentCtrl returns when no content view is active, so the
        // book view is restored instead of marking a tab.
        if (_na == "")
        {
            BookViewState(true);
            ResetButtons();
            return;
        }
        leftBarCtrl.SetButtonStateByName(_na);
    }

    /// <summary>
    /// 恢复按钮初始状态
    /// </summary>
    public void ResetButtons()
    {
        // The left bar markers are reset only when content was showing; the directory is hidden in
        // every case.
        if (contentCtrl.gameObject.activeSelf)
        {
            contentCtrl.gameObject.SetActive(false);
            leftBarCtrl.ResetButtons();
        }

        directory.gameObject.SetActive(false);
    }

    /// <summary>
    /// 导航菜单按钮
    /// </summary>
    public void OnDirectoryButton()
    {
        if (directory.gameObject.activeSelf)
        {
            directory.gameObject.SetActive(false);
        }
        else
        {
            // The current double page is selected before the directory is shown, so it opens on
            // the page being viewed.
            directory.SelectPage(bookPageCtrl.GetCurrentDoublePage());
            directory.gameObject.SetActive(true);
        }
    }

    public override void SetBackButtonEvent()
    {
        base.SetBackButtonEvent();

        SceneManager.LoadScene(Singleton<EnumManager>.Instance.GetSceneName(Scenes.E_BooksStart));
    }

    /// <summary>
    /// 书本的拖动
    /// </summary>
    public bool bookDrag
    {
        // Set-only; a value set before the page controller exists is ignored.
        set
        {
            if (bookPageCtrl != null)
            {
                bookPageCtrl.SetDrag(value);
            }
        }
    }

    public void OnChangeSizeBtnClicked(bool value)
    {
        if (bookPageCtrl != null)
        {
            bookPageCtrl.SetPageSize(value);
        }
    }

    /// <summary>
    /// 放大缩小按钮状态
    /// </summary>
    public void SetZoonBtnState()
    {
        GameManager manager = FindObjectOfType<GameManager>();
        // Both buttons read the same size state, so exactly one of zoom in and zoom out is
        // visible.
        manager.zoonInBtnObj.SetActive(!bookPageCtrl.IsBigSize());
        manager.zoonOutBtnObj.SetActive(bookPageCtrl.IsBigSize());
    }

    #region PK
    private void OnPKButtonClicked()
    {
        // Only starts the connection; the scene change happens later, in OnConnectedToMaster.
        PhotonEngine.Instance.Connect();
    }

    public override void OnConnectedToMaster()
    {
        base.OnConnectedToMaster();
        // Adds the current book type, book and unit (flag true) before loading the PK setup scene.
        Singleton<GameDataManager>.Instance.AddOrRemoveBookUnit(Singleton<E_BookDataManager>.Instance.bookType, Singleton<E_BookDataManager>.Instance.bookName,
            Singleton<E_BookDataManager>.Instance.unitName, true);
        SceneManager.LoadScene(Singleton<EnumManager>.Instance.GetSceneName(Scenes.PKSet));
    }
    #endregion
}
