/*
 * Picks a book from one dropdown and its units from a toggle list. Init must run before the object
 * is enabled, because OnEnable uses the dropdown, label and buttons it looks up. The first
 * OnEnable fills the dropdown with every TK book, then every TKA book, then every DICTIONARY book,
 * and wires the listeners; each later OnEnable only reselects the stored index. The index is
 * mapped back to a book type and name, which drive the SelectUnitCtrl toggles and the
 * comma-separated unit summary. Toggle changes go straight into GameDataManager, and OK runs the
 * delegate given to SetOkButtonEvent.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Linq;

public class SelectBookUnitCtrl:MonoBehaviour
{
    Dropdown bookDropdown;

    Button unitButton;
    Text unitText;

    GameObject UnitPanelObj;
    SelectUnitCtrl unitCtrl;

    Button cancleButton;
    Button okButton;

    Dictionary<BookType, List<string>> bookList;

    int bookIndex;
    BookType _booktype;
    string _bookname;
    DelegateManager.SimpleDelegate okButtonEvent;

    public void Init()
    {
        bookDropdown= transform.Find("BG/BookDropdown").GetComponent<Dropdown>();

        unitButton = transform.Find("BG/UnitSelect").GetComponent<Button>();
        unitButton.onClick.AddListener(OnUnitButtonClicked);
        unitText= unitButton.transform.Find("Label").GetComponent<Text>();


        UnitPanelObj = transform.Find("BG/UnitsPanel").gameObject;
        unitCtrl = UnitPanelObj.AddComponent<SelectUnitCtrl>();
        unitCtrl.InitEvent(SelectUnitEvent);

        cancleButton = transform.Find("BG/CancleButton").GetComponent<Button>();
        okButton = transform.Find("BG/OkButton").GetComponent<Button>();
    }

    public void SetOkButtonEvent(DelegateManager.SimpleDelegate de)
    {
        // Only the first delegate is kept, and later calls are ignored.
        if (okButtonEvent==null)
        {
            okButtonEvent=de;
        }
    }

    void SelectUnitEvent(BookType _bt,string _bn,string _un,bool _isSelect)
    {
        Debug.Log(_bt.ToString() + ":  " + _bn + ":  " + _un + ":  " + _isSelect.ToString());

        Singleton<GameDataManager>.Instance.AddOrRemoveBookUnit(_bt, _bn, _un, _isSelect);

        //教材相关数据变化

        unitText.text = String.Join(", ",Singleton<GameDataManager>.Instance.GetUnitInSelectBook(_bt, _bn));
    }

    void OnUnitButtonClicked()
    {
        //打开单元选择界面
        unitCtrl.gameObject.SetActive(true);
        SetUnitPanel();
    }

    void SetUnitPanel()
    {
        unitCtrl.SetUnits(_booktype,_bookname);
        // If no unit is recorded for the book, a list with one empty string makes the summary
        // blank.
        unitText.text = String.Join(", ", Singleton<GameDataManager>.Instance.GetUnitInSelectBook(_booktype,_bookname)??new List<string> { ""});
    }

    void OnEnable()
    {
        SetBookDropdown();
    }

    void SetBookDropdown()
    {
        if (bookList==null)
        {
            bookList = Singleton<GameDataManager>.Instance.GetAllBookName();
            List<string> strlist = new List<string>();

            // Joining with a prefixed separator and splitting on '|' gives every name its type
            // prefix: TK books A and B make "TK: A|TK: B", which splits into "TK: A" and "TK: B".
            var str1= "TK: " + String.Join("|TK: ", bookList[BookType.TK]);
            var str2 = "TKA: " + String.Join("|TKA: ", bookList[BookType.TKA]);
            var str3 = "DICTIONARY: " + String.Join("|DICTIONARY: ", bookList[BookType.DICTIONARY]);
            strlist.AddRange(str1.Split('|'));
            strlist.AddRange(str2.Split('|'));
            strlist.AddRange(str3.Split('|'));

            bookDropdown.ClearOptions();
            bookDropdown.AddOptions(strlist);
            // Listeners are added only inside this first-time block, so re-enabling the panel does
            // not attach them twice.
            bookDropdown.onValueChanged.AddListener(OnBookDropdownValueChanged);

            unitText.text = "";
            cancleButton.onClick.AddListener(OnCancleButtonClicked);
            okButton.onClick.AddListener(OnOkButtonClicked);
        }

        bookDropdown.value = bookIndex;
        // This is called directly because setting the value the dropdown already has raises no
        // change event, yet the book and unit panel still need refreshing.
        OnBookDropdownValueChanged(bookIndex);
    }

    void OnBookDropdownValueChanged(int value)
    {
        Debug.Log("value: "+value);
        bookIndex = value;

        // Ranges follow the option order: with 3 TK and 2 TKA books, values 0–2 are TK, 3–4 are
        // TKA item value−3, and 5 and up are DICTIONARY item value−5.
        if (value <= bookList[BookType.TK].Count - 1)//TK
        {
            Debug.Log("tk: "+value);

            _booktype = BookType.TK;
            _bookname = bookList[BookType.TK][value];
        }
        else if (value <= bookList[BookType.TKA].Count + bookList[BookType.TK].Count - 1)//TKA
        {
            Debug.Log("tka: "+(value - bookList[BookType.TK].Count));

            _booktype = BookType.TKA;
            _bookname = bookList[BookType.TKA][value-bookList[BookType.TK].Count];
        }
        else//DICTIONARY
        {
            Debug.Log("dictionary: "+(value - bookList[BookType.TK].Count - bookList[BookType.TKA].Count));

            _booktype = BookType.DICTIONARY;
            _bookname = bookList[BookType.DICTIONARY][value - bookList[BookType.TK].Count-bookList[BookType.TKA].Count];
        }

        // The unit panel is hidden on a book change, but SetUnitPanel still rebuilds its toggles
        // and the summary for the new book.
        unitCtrl.gameObject.SetActive(false);
        SetUnitPanel();
    }


    void OnCancleButtonClicked()
    {
        UnitPanelObj.SetActive(false);
        gameObject.SetActive(false);
    }

    void OnOkButtonClicked()
    {
        okButtonEvent?.Invoke();
        gameObject.SetActive(false);
    }

}
