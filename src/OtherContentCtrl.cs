/*
 * Hosts the song, word and sentence views shown in place of the book pages. Init finds or adds
 * their controllers once, hides the views and registers each view's Drawing area in
 * Area.drawingContentsDic under keys that follow the book's pages. Show activates the view for a
 * tab and the given units, hides the previous one and records the view's key as
 * E_BookMain.CurrentPage. Update turns on the current view's Drawing image only while the line
 * tool is selected.
 */
using TeldaVel.DrawingAndColoring.Logic;
using UnityEngine;
using UnityEngine.UI;

public class OtherContentCtrl : MonoBehaviour
{
    SongViewCtrl songViewCtrl;
    WordViewCtrl wordViewCtrl;
    SentenceViewCtrl sentenceViewCtr;
    GameObject currentView;
    /// <summary>
    /// Drawing key of the song view; word and sentence use the next two keys. For a TK book with 20
    /// pages it is 20 / 2 + 1 = 11, so the keys are 11, 12 and 13. Other book types keep the
    /// default 0.
    /// </summary>
    int firstDrawingKey;
    private GameManager gameManager;

    public void Init()
    {
        if (gameManager == null)
        {
            gameManager = FindObjectOfType<GameManager>();
        }

        if ((Singleton<E_BookDataManager>.Instance.bookType) == BookType.TK)
        {
            firstDrawingKey = (Singleton<E_BookDataManager>.Instance.TK_BOOK_PAGE_COUNT / 2) + 1;
        }
        if (songViewCtrl == null)
        {
            songViewCtrl = transform.Find("SongView").GetComponent<SongViewCtrl>();
            songViewCtrl.gameObject.SetActive(false);
            // Dictionary.Add throws on a duplicate key, so each view may be registered only once;
            // the null checks ensure that for this instance.
            Area.drawingContentsDic.Add(firstDrawingKey, songViewCtrl.transform.Find("Drawing").GetComponent<DrawingContents>());
        }

        if (wordViewCtrl == null)
        {
            wordViewCtrl = transform.Find("WordView").gameObject.AddComponent<WordViewCtrl>();
            wordViewCtrl.gameObject.SetActive(false);
            Area.drawingContentsDic.Add(firstDrawingKey + 1, wordViewCtrl.transform.Find("Drawing").GetComponent<DrawingContents>());
        }

        if (sentenceViewCtr == null)
        {
            sentenceViewCtr = transform.Find("SentenceView").gameObject.AddComponent<SentenceViewCtrl>();
            sentenceViewCtr.gameObject.SetActive(false);
            Area.drawingContentsDic.Add(firstDrawingKey + 2, sentenceViewCtr.transform.Find("Drawing").GetComponent<DrawingContents>());
        }
    }

    private void Update()
    {
        // The Drawing image is enabled only when a tool is selected and its feature is Line; with
        // no tool it is disabled.
        if (currentView != null && currentView.transform.Find("Drawing").GetComponent<Image>() != null)
        {
            currentView.transform.Find("Drawing").GetComponent<Image>().enabled = gameManager.currentTool != null && gameManager.currentTool.feature == Tool.ToolFeature.Line;
        }
    }

    public void Show(string tab, System.Collections.Generic.List<string> units)
    {
        gameObject.SetActive(true);

        switch (tab)
        {
            case "song":
                bool hasSong;
                songViewCtrl.Init(units, out hasSong);
                // Without a song, Show returns before changing views, and closing the tip puts the
                // left bar back on whichever view is still active, or on the book view if none is.
                if (!hasSong)
                {
                    UnityUISingleton<TipSingleton>.Instance.Show("提示", "本单元没有歌曲", "好的", () =>
                     {
                         E_BookMain.Instance.SetLeftButtonState(GetCurrentViewName());
                     }, true, true);
                    return;
                }

                if (currentView != null)
                {
                    currentView.SetActive(false);
                }
                // The video is loaded only after the previous view is hidden, and before the song
                // view becomes current.
                songViewCtrl.LoadVideo(false);
                currentView = songViewCtrl.gameObject;
                E_BookMain.Instance.CurrentPage = firstDrawingKey;
                break;
            case "word":
                if (currentView != null)
                {
                    currentView.SetActive(false);
                }
                currentView = wordViewCtrl.gameObject;
                wordViewCtrl.Init(units);
                // The current page follows the shown view, so drawing targets the area registered
                // under the same key.
                E_BookMain.Instance.CurrentPage = firstDrawingKey + 1;
                break;
            case "sentence":
                if (currentView != null)
                {
                    currentView.SetActive(false);
                }
                currentView = sentenceViewCtr.gameObject;
                sentenceViewCtr.Init(units);
                E_BookMain.Instance.CurrentPage = firstDrawingKey + 2;
                break;
        }

        currentView.SetActive(true);
    }

    private string GetCurrentViewName()
    {
        // An empty string means no content view is visible; SetLeftButtonState treats it as a
        // return to the book.
        string tab = "";

        if (currentView == null || !currentView.activeSelf)
        {
            return tab;
        }

        if (currentView.name == "SongView")
        {
            tab = "song";
        }

        if (currentView.name == "WordView")
        {
            tab = "word";
        }

        if (currentView.name == "SentenceView")
        {
            tab = "sentence";
        }

        return tab;
    }

    private void OnDisable()
    {
        // All three views are hidden, but currentView keeps its reference; the next Show
        // deactivates it again before switching.
        songViewCtrl.gameObject.SetActive(false);
        wordViewCtrl.gameObject.SetActive(false);
        sentenceViewCtr.gameObject.SetActive(false);
    }
}
