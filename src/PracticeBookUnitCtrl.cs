/*
 * Lists the chosen book units as rows, one per unit, built from GameDataManager's selection for
 * TK, TKA and DICTIONARY in that order. Init attaches the unit picker panel, whose OK button
 * rebuilds the rows, and the add button that opens it. Each row's delete button removes its unit
 * from the data and also removes the row itself. HasSelectBookUnit reads the row list, so it
 * tracks both rebuilds and deletes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 教师端选择PK课程界面逻辑
/// </summary>
public class PracticeBookUnitCtrl : MonoBehaviour
{
    //单元部件预制体
    private Transform bookUnitPrefab;
    //添加单元的脚本
    private SelectBookUnitCtrl bookUnitCtrl;
    //添加单元按钮
    private Button addButton;
    //单元物体
    private List<GameObject> bookUnitObjs;
    /// <summary>
    /// 初始化
    /// </summary>
    public void Init()
    {
        if (bookUnitCtrl == null)
        {
            // The picker is a child of this panel's grandparent and is set up only once.
            bookUnitCtrl = transform.parent.parent.Find("SelectBookUnit").gameObject.AddComponent<SelectBookUnitCtrl>();
            bookUnitCtrl.Init();
            bookUnitCtrl.SetOkButtonEvent(Refresh);
        }
        if (addButton == null)
        {
            addButton = transform.Find("BG/AddButton").GetComponent<Button>();
            addButton.onClick.AddListener(OnAddBtnClicked);
        }
        if (bookUnitPrefab == null)
        {
            // Loaded before Refresh, which instantiates it.
            bookUnitPrefab = Resources.Load<Transform>(Singleton<URLManager>.Instance.myPrefabPath + "BookUnitPrefab");
        }
        Refresh();
    }
    /// <summary>
    /// 点击添加
    /// </summary>
    private void OnAddBtnClicked()
    {
        bookUnitCtrl.gameObject.SetActive(true);
    }

    /// <summary>
    /// 刷新
    /// </summary>
    private void Refresh()
    {
        // Old rows are destroyed and the list emptied so a rebuild never shows duplicates.
        if (bookUnitObjs != null && bookUnitObjs.Count > 0)
        {
            for (int i = 0; i < bookUnitObjs.Count; i++)
            {
                Destroy(bookUnitObjs[i]);
            }
            bookUnitObjs.Clear();
        }
        CreateBookUnits(BookType.TK);
        CreateBookUnits(BookType.TKA);
        CreateBookUnits(BookType.DICTIONARY);
    }

    private void CreateBookUnits(BookType bookType)
    {
        List<GameDataManager.BookInfo> list = Singleton<GameDataManager>.Instance.GetSelectBook(bookType);
        if (list == null)
            return;
        foreach (var bookname in list)
        {
            foreach (var unit in bookname.units)
            {
                InstantiateBookUnit(bookType, bookname.name, unit);
            }
        }
    }

    private void InstantiateBookUnit(BookType bookType, string bookname, string unitname)
    {
        Transform tf = GameObject.Instantiate(bookUnitPrefab, transform.Find("BG/Scroll View/Viewport/Content"));
        // Row text reads, for example, "[TK] Reader Unit 3" for book "Reader" and unit "3".
        tf.Find("Text").GetComponent<Text>().text = 
            "[" + bookType.ToString() + "] " + bookname + " Unit " + unitname;
        tf.Find("DeleteButton").GetComponent<Button>().onClick.AddListener(() =>
        {
            Singleton<GameDataManager>.Instance.AddOrRemoveBookUnit(bookType, bookname, unitname, false);
            // Dropping the row from the list keeps HasSelectBookUnit in step before the object is
            // destroyed.
            if(bookUnitObjs != null && bookUnitObjs.Contains(tf.gameObject))
                bookUnitObjs.Remove(tf.gameObject);
            Destroy(tf.gameObject);
        });
        if (bookUnitObjs == null)
            bookUnitObjs = new List<GameObject>();
        bookUnitObjs.Add(tf.gameObject);
    }

    /// <summary>
    /// 是否有选择单位
    /// </summary>
    /// <returns></returns>
    public bool HasSelectBookUnit()
    {
        return bookUnitObjs != null && bookUnitObjs.Count > 0;
    }
}
