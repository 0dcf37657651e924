/*
 * Lets the user pick a book type, a book and a unit, then opens that unit. The book dropdown is
 * filled from the chosen type and the unit dropdown from the chosen book. Open stores the three
 * choices in E_BookDataManager, then loads the Loading scene. It loads it at once when the unit's
 * asset bundle is already there; otherwise it shows a tip and waits for
 * AssetbundleManager.DownBookAB to report back. Start wires every listener before it selects the
 * "tk" type, so both lists are filled before the first click.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using WELVEVIO;

/// <summary>
/// 电子课本书架：选择课本类型、课本和单元，缺少课本资源包时先下载，然后进入 Loading 场景
/// </summary>
public class E_BooksStart : BaseCallback
{
    private BookType bookType;
    private Dropdown bookDropdown, unitDropdown;

    private void Start()
    {
        Transform shelf = GameObject.Find("Canvas/Shelf").transform;
        bookDropdown = shelf.Find("BookDropdown").GetComponent<Dropdown>();
        unitDropdown = shelf.Find("UnitDropdown").GetComponent<Dropdown>();
        // The type buttons are named by type; the shelf offers "tk", the type the reader lays out.
        foreach (Button typeButton in shelf.Find("Types").GetComponentsInChildren<Button>())
        {
            // typeButton is a fresh variable in each pass, so each listener captures its own
            // button's name.
            typeButton.onClick.AddListener(() => OnTypeClicked(typeButton.name));
        }
        bookDropdown.onValueChanged.AddListener(OnBookChanged);
        shelf.Find("OpenButton").GetComponent<Button>().onClick.AddListener(OnOpenClicked);
        OnTypeClicked("tk");
    }

    private void OnTypeClicked(string type)
    {
        bookType = Singleton<EnumManager>.Instance.GetBookTypeByString(type);
        bookDropdown.ClearOptions();
        bookDropdown.AddOptions(Singleton<GameDataManager>.Instance.GetAllBookName()[bookType]);
        // Units are refilled here for option 0, since replacing the options goes through no
        // value-changed call here.
        OnBookChanged(0);
    }

    private void OnBookChanged(int index)
    {
        unitDropdown.ClearOptions();
        unitDropdown.AddOptions(Singleton<GameDataManager>.Instance.GetUnitNameByBook(bookType, bookDropdown.options[index].text));
    }

    private void OnOpenClicked()
    {
        E_BookDataManager data = Singleton<E_BookDataManager>.Instance;
        data.bookType = bookType;
        // Book and unit names are the texts of the options each dropdown currently shows.
        data.bookName = bookDropdown.options[bookDropdown.value].text;
        data.unitName = unitDropdown.options[unitDropdown.value].text;
        string book = data.GetBookName(bookType);
        // The bundle name combines the type's book name with the book and unit names; when HasBook
        // finds it, nothing is downloaded.
        if (BookTool.HasBook(BookTool.GetAbName(book, data.bookName, data.unitName)))
        {
            OpenLoading();
            return;
        }
        UnityUISingleton<TipSingleton>.Instance.Show("提示", "正在下载课本资源，请稍等...", "", null, false);
        // OpenLoading is passed as the callback, so the scene changes only once the download
        // reports back.
        AssetbundleManager.DownBookAB(book, data.bookName, data.unitName, OpenLoading);
    }

    private void OpenLoading()
    {
        SceneManager.LoadScene(Singleton<EnumManager>.Instance.GetSceneName(Scenes.Loading));
    }

    public override void SetBackButtonEvent()
    {
        base.SetBackButtonEvent();
        // The base handler runs first, then the Start scene loads.
        SceneManager.LoadScene(Singleton<EnumManager>.Instance.GetSceneName(Scenes.Start));
    }
}
