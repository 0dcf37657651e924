/*
 * Builds the unit toggle list for one book. SetUnits destroys the previous toggle objects, loads
 * the unit prefab on first use, and creates one toggle for each unit name GameDataManager gives
 * for the book. Each toggle starts on when the unit is already recorded as selected. Its changes
 * go to the delegate passed to InitEvent, together with the book type and name that were current
 * when the toggle was made.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SelectUnitCtrl:MonoBehaviour
{
    Transform unitPrefab;
    List<GameObject> unitObjs;

    BookType _booktype;
    string _bookname;
    DelegateManager.UnitSelectDelegate _selectDelegate;


    public void InitEvent(DelegateManager.UnitSelectDelegate _delegate)
    {
        _selectDelegate = _delegate;
    }

    /// <summary>
    /// 设置单元目录
    /// </summary>
    public void SetUnits(BookType bt,string bookname)
    {
        _booktype=bt;
        _bookname = bookname;

        if (unitObjs!=null&&unitObjs.Count>0)
        {
            for (int i = 0; i < unitObjs.Count; i++)
            {
                Destroy(unitObjs[i]);
            }
        }

        if (unitPrefab==null)
        {
            unitPrefab = Resources.Load<Transform>(Singleton<URLManager>.Instance.myPrefabPath + "unit");
        }

        foreach (string unitname in Singleton<GameDataManager>.Instance.GetUnitNameByBook(bt,bookname))
        {
            InstantiateUnit(unitname);
        }
    }

    /// <summary>
    /// 初始化单元
    /// </summary>
    void InstantiateUnit(string unitname)
    {
        var unitobj = Instantiate(unitPrefab, transform.Find("Viewport/Content")) ;
        unitobj.name = unitname;

        var toggle = unitobj.GetComponent<Toggle>();
        // isOn is set before the listener is attached, so setting the initial state sends nothing
        // to the delegate.
        toggle.isOn = Singleton<GameDataManager>.Instance.ExistBookUnit(_booktype, _bookname, unitname);

        var label = unitobj.Find("Item Label").GetComponent<Text>();
        // The label is the type, " Unit " and the unit name: TK with unit "3" shows "TK Unit 3".
        label.text = _booktype.ToString() + " Unit " + unitname;

        toggle.onValueChanged.AddListener(delegate (bool value)
        {
            _selectDelegate?.Invoke(_booktype, _bookname, unitname, value);
        });


        if (unitObjs==null)
        {
            unitObjs = new List<GameObject>();
        }
        unitObjs.Add(unitobj.gameObject);

    }
}
