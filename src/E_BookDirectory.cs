/*
 * Builds and drives a page directory in which each spread becomes a toggle in one ToggleGroup,
 * showing thumbnails and page numbers. Init loads the prefab and content parent and must run
 * before CreateDirectory. CreateDirectory adds one toggle per spread in ascending key order.
 * Turning a toggle on records it, invokes the callback stored by SetEvent with the spread number
 * and hides the directory. SelectPage switches toggles from code and goes through the same
 * listener.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class E_BookDirectory : MonoBehaviour
{
    private Transform pagePrefab;
    private Transform pageParent;

    private Dictionary<int, Toggle> pageToggles;

    private DelegateManager.SimpleDelegateInt _pageToggleEvent;
    private Button hideButton;

    private int PagetIndex;

    private void OnEnable()
    {
    }

    /// <summary>
    /// 初始化
    /// </summary>
    public void Init()
    {
        if (pagePrefab == null)
        {
            pagePrefab = Resources.Load<Transform>(Singleton<URLManager>.Instance.myPrefabPath + "DirectoryPage");
        }

        if (pageParent == null)
        {
            pageParent = transform.Find("Scroll View").GetComponent<ScrollRect>().content;
        }

        if (hideButton == null)
        {
            hideButton = transform.Find("hideButton").GetComponent<Button>();
            // This runs only while hideButton is null, so repeated Init calls add the listener
            // once.
            hideButton.onClick.AddListener(OnHideBtnClicked);
        }
    }

    /// <summary>
    /// 注册页码选项回调事件
    /// </summary>
    /// <param name="_event"></param>
    public void SetEvent(DelegateManager.SimpleDelegateInt _event)
    {
        _pageToggleEvent = _event;
    }

    /// <summary>
    /// 创建目录
    /// </summary>
    /// <param name="pages"></param>
    public void CreateDirectory(Dictionary<int, List<int>> pages)
    {
        List<int> keys = new List<int>(pages.Keys);
        keys.Sort();

        foreach (int key in keys)
        {
            CreatePage(key, pages[key]);
        }
    }

    /// <summary>
    /// 创建分页
    /// </summary>
    /// <param name="index"></param>
    /// <param name="pages"></param>
    private void CreatePage(int index, List<int> pages)
    {
        Transform pageTf = Instantiate(pagePrefab, pageParent);

        pageTf.GetComponent<Toggle>().group = pageParent.GetComponent<ToggleGroup>();

        // Runs for both on and off changes: the click sound plays unless muted and the page-number
        // style follows the value, but only on reports the spread and hides the panel.
        pageTf.GetComponent<Toggle>().onValueChanged.AddListener((b) =>
        {
            Debug.Log("select toggle: " + index + "    value: " + b);

            if (!Singleton<GlobalManager>.Instance.IsMute)
            {
                UnitySingleton<AudioSourceSingleton>.Instance.PlaySound(Resources.Load<AudioClip>("Audios/click"));
            }

            if (b)
            {
                PagetIndex = index;

                _pageToggleEvent?.Invoke(index);

                gameObject.SetActive(false);
            }

            for (int i = 0; i < pageTf.Find("PageIndex").childCount; i++)
            {//修改对应页码样式
                pageTf.Find("PageIndex").GetChild(i).Find("SelectObj").gameObject.SetActive(b);
                pageTf.Find("PageIndex").GetChild(i).Find("Text").GetComponent<Text>().color = b ? Color.white : Color.black;
            }
        });

        Transform pageImgTf = pageTf.Find("Pages/GameObject/Image");
        Transform pageIndexTf = pageTf.Find("PageIndex/Index");

        // The first page fills the template image and label. Each further page clones both, so
        // spread [3,4] shows thumbnails and labels for 3 and then 4.
        pageImgTf.GetComponent<Image>().sprite = Singleton<E_BookDataManager>.Instance.GetE_BookPageSprite(pages[0]);
        pageIndexTf.Find("Text").GetComponent<Text>().text = pages[0] + "";

        if (pages.Count > 1)
        {
            for (int i = 1; i < pages.Count; i++)
            {
                Instantiate(pageImgTf, pageImgTf.parent).GetComponent<Image>().sprite = Singleton<E_BookDataManager>.Instance.GetE_BookPageSprite(pages[i]);
                Instantiate(pageIndexTf, pageIndexTf.parent).Find("Text").GetComponent<Text>().text = pages[i] + "";
            }
        }

        if (pageToggles == null)
        {
            pageToggles = new Dictionary<int, Toggle>();
        }
        // Add throws if the spread number is already present, as happens when CreateDirectory runs
        // twice for the same spreads.
        pageToggles.Add(index, pageTf.GetComponent<Toggle>());
    }

    /// <summary>
    /// 翻页到指定页码
    /// </summary>
    /// <param name="index"></param>
    public void SelectPage(int index)
    {
        // The last selected toggle is turned off first. PagetIndex starts at 0, which matches no
        // toggle unless a spread 0 was created. Turning the target on fires its listener, which
        // invokes the callback and hides the directory.
        if (pageToggles.ContainsKey(PagetIndex))
        {
            pageToggles[PagetIndex].isOn = false;
        }
        pageToggles[index].isOn = true;
    }

    private void OnHideBtnClicked()
    {
        gameObject.SetActive(false);
    }
}
