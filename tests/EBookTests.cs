/*
 * Drives the e-book scenes end to end on the shared player and server. OpenBook logs in, goes from
 * the first menu to the shelf, picks a unit and waits until the reader shows the spread of the
 * current page, and most tests start from there. The tests then check the bundle files on disk,
 * when a download counts as due, bundle naming, page turning and the directory, zoom and chained
 * sound spots, the content tabs, and opening PK from the book. The version test edits the saved
 * version file and restores it at its end, so later tests in the collection read the same
 * versions.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Photon.Pun;
using TeldaVel.DrawingAndColoring.Logic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Video;
using WELVEVIO;
using Xunit;

/// <summary>The shelf, loading, the reader, its content tabs and PK from the book.</summary>
[Collection("Scenes")]
public class EBookTests
{
    /// <summary>
    /// These are GameObject paths for Player.Find and Play.Do commands: Pages and Content lie under
    /// the world Canvas, while Tabs lies under UICanvas.
    /// </summary>
    const string Pages = "Canvas/BookArea/BookPageArea/";
    const string Content = "Canvas/BookArea/BookPageArea/BookContentArea/";
    const string Tabs = "UICanvas/BookPageArea/LeftBar/Tabs/";

    /// <summary>Logs in, opens the shelf and the reader on TK book A at the given unit (0-based option).</summary>
    public static void OpenBook(int unit, bool fresh = false)
    {
        // With fresh, Play.Open wipes the data folder and restarts on Login, so the shelf has to
        // download the book again; without it the previous test's scene and saved files are kept.
        if (fresh)
        {
            Play.Open("Login", fresh: true);
        }
        StartTests.LogIn(Play.Server);
        Play.Do("click Canvas/First/Buttons/bookButton");
        // Waiting for the OpenButton as well as the scene name makes sure the shelf has been
        // built, and one more frame runs before the dropdown is used.
        Play.Until(() => SceneManager.GetActiveScene().name == "E_BooksStart" && GameObject.Find("Canvas/Shelf/OpenButton") != null);
        Player.Frame();
        // unit is the dropdown option index, so 1 opens unit "2", as the first test's check of
        // unitName shows.
        Play.Do("choose Canvas/Shelf/UnitDropdown " + unit, "click Canvas/Shelf/OpenButton");
        // The reader counts as ready once an object named double_ plus the current page exists,
        // the spread holding that page; while E_BookMain has no instance the name is just
        // "double_" and the wait goes on.
        Play.Until(() => SceneManager.GetActiveScene().name == "E_BookMain" && GameObject.Find("double_" + E_BookMain.Instance?.CurrentPage) != null);
    }

    /// <summary>
    /// Joins with commas the names of the Transforms whose parent is named pages inside the area,
    /// that is the page objects of one spread; for double_3 this gives "5,6".
    /// </summary>
    static string Shown(string area) => string.Join(",", Player.Find(area).GetComponentsInChildren<Transform>().Where(t => t.parent?.name == "pages").Select(t => t.name));

    [Fact]
    public void ShelfDownloadsTheBookAndLoadingFetchesTheReadingBundles()
    {
        // Option 1 gives TK, book A, unit 2, and the fresh start forces tk_a to be downloaded, so
        // both the reading and the pages bundles must exist afterwards.
        OpenBook(1, fresh: true);
        E_BookDataManager data = E_BookDataManager.Instance;
        Assert.Equal((BookType.TK, "A", "2"), (data.bookType, data.bookName, data.unitName));
        Assert.True(BookTool.HasBook("tk_a"));
        string reading = Path.Combine(URLManager.Instance.E_BookPath, "tk_a_ebook.ab");
        string pages = Path.Combine(URLManager.Instance.E_BookPagesPath, "tk_a_pages.ab");
        Assert.True(File.Exists(reading) && File.Exists(pages));

        // The reading bundle is back-dated while no download is due; after reopening the book its
        // write time is still in 2020, so the file was reused, not fetched again.
        File.SetLastWriteTimeUtc(reading, new System.DateTime(2020, 1, 1));
        Assert.False(data.IsNeedDownLoadEBookAB());
        Play.Do("click UICanvas/UnifiedPanelSingleton/Top/BackButton");
        Play.Until(() => SceneManager.GetActiveScene().name == "E_BooksStart" && GameObject.Find("Canvas/Shelf/OpenButton") != null);
        Player.Frame();
        Play.Do("click Canvas/Shelf/OpenButton");
        Play.Until(() => SceneManager.GetActiveScene().name == "E_BookMain");
        Assert.Equal(2020, File.GetLastWriteTimeUtc(reading).Year);
        Play.Do("click UICanvas/UnifiedPanelSingleton/Top/BackButton");
        Play.Until(() => SceneManager.GetActiveScene().name == "E_BooksStart" && GameObject.Find("Canvas/UnifiedPanelSingleton") != null);
        // After the download the shelf lists a single type button, tk.
        Assert.Equal(new[] { "tk" }, Player.Find("Canvas/Shelf/Types").GetComponentsInChildren<UnityEngine.UI.Button>().Select(b => b.name));
        Play.Do("click Canvas/UnifiedPanelSingleton/Top/BackButton");
        Play.Until(() => SceneManager.GetActiveScene().name == "Start");
    }

    [Fact]
    public void DownloadIsNeededForAMissingOrOlderBundle()
    {
        OpenBook(0);
        E_BookDataManager data = E_BookDataManager.Instance;
        string reading = Path.Combine(URLManager.Instance.E_BookPath, "tk_a_ebook.ab");
        // With the reading bundle moved away a download is due; it is moved back straight after.
        File.Move(reading, reading + ".moved");
        Assert.True(data.IsNeedDownLoadEBookAB());
        File.Move(reading + ".moved", reading);
        string versions = Path.Combine(URLManager.Instance.E_BookPath, "E_BookVersionData.json");
        // The saved versions change from "1.0" to "0.10", older than the server's, so a new
        // manager that fetches the versions reports both the reading and the pages bundles as due.
        File.WriteAllText(versions, File.ReadAllText(versions).Replace("\"1.0\"", "\"0.10\""));
        var started = new E_BookDataManager { bookType = BookType.TK, bookName = "A" };
        bool fetched = false;
        started.GetEBookVersion(() => fetched = true);
        Play.Until(() => fetched);
        Assert.True(started.IsNeedDownLoadEBookAB());
        Assert.True(started.IsNeedDownLoadEBookPagesAB());

        // Without the server the version fetch and the download fail: the saved versions stand, the older one stays due.
        new StandInServer().Dispose();
        // The constructor above pointed UNITY_WEB_HOST at the new server and Dispose killed that
        // process, so requests from here on fail until Play.Server.Use() sets the shared address
        // again.
        var offline = new E_BookDataManager { bookType = BookType.TK, bookName = "A" };
        bool over = fetched = false;
        offline.GetEBookVersion(() => fetched = true);
        // The download starts on the manager that saw the server's newer version; its second
        // callback still fires when the request fails, which the wait needs.
        started.DownLoadE_BookAB(null, () => over = true);
        Play.Until(() => fetched && over);
        // The host setting goes back to the shared server before the checks, so the remaining
        // tests reach it.
        Play.Server.Use();
        Assert.False(offline.IsNeedDownLoadEBookAB());
        Assert.True(started.IsNeedDownLoadEBookAB());
        // Puts "1.0" back so later tests see the original saved versions.
        File.WriteAllText(versions, File.ReadAllText(versions).Replace("\"0.10\"", "\"1.0\""));
    }

    [Fact]
    public void ReaderAndBookDataLoadAgain()
    {
        OpenBook(0);
        // The book data loads with a bundle name that has no file, then Init runs again;
        // drawingContentsDic must still hold the current page and the keys 11, 12 and 13.
        AssetbundleManager.LoadBooksData(new List<TaskData> { new TaskData("TK English", "A", "1") { abName = "tk_missing" } });
        E_BookMain.Instance.Init();
        Assert.True(new[] { E_BookMain.Instance.CurrentPage, 11, 12, 13 }.All(Area.drawingContentsDic.ContainsKey));
        // A normal load afterwards makes the apple bundle available through GetAb.
        AssetbundleManager.LoadBooksData(new List<TaskData> { new TaskData("TK English", "A", "1") });
        Assert.NotNull(AssetbundleManager.GetAb("apple"));
    }

    [Fact]
    public void BundleNamesFollowTheBookType()
    {
        // TK English names the bundle from the lowercase book only (tk_a), TK English Advance adds
        // book and unit (tka_book1_2), and TK Dictionary uses the book alone (dict_1).
        Assert.Equal("tk_a", BookTool.GetAbName("TK English", "A", "2"));
        Assert.Equal("tka_book1_2", BookTool.GetAbName("TK English Advance", "1", "2"));
        Assert.Equal("dict_1", BookTool.GetAbName("TK Dictionary", "1", "2"));
        Assert.Equal(BookType.TKA, EnumManager.Instance.GetBookTypeByString("TKA"));
        // GetBookTypeByString ignores case: "dictionary" maps to DICTIONARY.
        Assert.Equal(BookType.DICTIONARY, EnumManager.Instance.GetBookTypeByString("dictionary"));
    }

    [Fact]
    public void ReaderOpensOnTheUnitsSpreadAndTurnsPages()
    {
        OpenBook(1);
        // Spread n holds pages 2n-1 and 2n: unit 2 opens on spread 3 with pages 5 and 6, spread 1
        // shows 1 and 2, and spread 10 shows 19 and 20.
        Assert.Equal(3, E_BookMain.Instance.CurrentPage);
        Assert.Equal("5,6", Shown(Pages + "BookArea/Viewport/TK/double_3"));
        // Three clicks on Last go back from spread 3 to spread 1.
        Play.Do("click " + Pages + "Last", "click " + Pages + "Last", "click " + Pages + "Last");
        Assert.Equal(1, E_BookMain.Instance.CurrentPage);
        Assert.Equal("1,2", Shown(Pages + "BookArea/Viewport/TK/double_1"));
        Play.Do("click " + Pages + "Directory");
        // The directory lists ten entries; entry #9 carries the A-19 thumbnail, and picking it
        // then clicking Next ends on spread 10 with the directory closed.
        Assert.Equal(10, Player.Find("UICanvas/Directory/Scroll View/Viewport/Content").transform.childCount);
        Assert.Equal("A-19", Player.Find("UICanvas/Directory/Scroll View/Viewport/Content/#9/Pages/GameObject/Image").GetComponent<UnityEngine.UI.Image>().sprite.name);
        Play.Do("click UICanvas/Directory/Scroll View/Viewport/Content/#9", "click " + Pages + "Next");
        Assert.Equal(10, E_BookMain.Instance.CurrentPage);
        Assert.False(Play.Shown("UICanvas/Directory"));
        Assert.Equal("19,20", Shown(Pages + "BookArea/Viewport/TK/double_10"));
    }

    [Fact]
    public void SpreadsAndTheirUnitsFollowTheFivePageUnits()
    {
        // With five-page units, unit 3 (option 2) begins on page 11, so it opens on spread 6; one
        // step back, spread 5 (pages 9 and 10) gives units 2 and 2, and two more steps back,
        // spread 3 (pages 5 and 6) gives units 1 and 2.
        OpenBook(2);
        Assert.Equal(6, E_BookMain.Instance.CurrentPage);
        Assert.Equal("11,12", Shown(Pages + "BookArea/Viewport/TK/double_6"));
        Play.Do("click " + Pages + "Last");
        Assert.Equal(new List<string> { "2", "2" }, Player.Find("Canvas/BookArea/BookPageArea").GetComponent<BookPageCtrl>().GetCurrentUnits());
        Play.Do("click " + Pages + "Last", "click " + Pages + "Last");
        Assert.Equal(new List<string> { "1", "2" }, Player.Find("Canvas/BookArea/BookPageArea").GetComponent<BookPageCtrl>().GetCurrentUnits());
    }

    [Fact]
    public void RightBarZoomsAndSoundSpotsPlayInOrder()
    {
        OpenBook(1);
        string spread = Pages + "BookArea/Viewport/TK/double_3";
        // amplificationButton leaves the spread at scale 1, and narrowButton then halves it to
        // 0.5.
        Play.Do("click UICanvas/BookPageArea/RightBar/BG/amplificationButton");
        Assert.Equal(Vector3.one, Player.Find(spread).transform.localScale);
        Play.Do("click UICanvas/BookPageArea/RightBar/BG/narrowButton");
        Assert.Equal(0.5f * Vector3.one, Player.Find(spread).transform.localScale);

        var played = new List<string>();
        // Audio plays are read from the log: the 13-character prefix "[audio] play " is cut off
        // each matching line, leaving the clip name.
        Debug.Logged += line => { if (line.StartsWith("[audio] play a_")) played.Add(line.Substring(13)); };
        // One click on spot a_5_2 of page 5 plays three clips in a row, a_5_2 then a_5_2a and
        // a_5_2b, and frames run until all three have been logged.
        Play.Do("click " + spread + "/pages/5/Sounds/a_5_2");
        Play.Until(() => played.Count == 3);
        Assert.Equal(new[] { "a_5_2", "a_5_2a", "a_5_2b" }, played);
    }

    [Fact]
    public void ContentTabsShowSongWordsAndSentences()
    {
        OpenBook(0);
        // The song tab plus a click on the video view starts the player on the unit's song file,
        // tk_a_u1.mp4 for unit 1.
        Play.Do("click " + Tabs + "song", "click " + Content + "SongView");
        Assert.True(Player.Find(Content + "SongView").GetComponent<VideoPlayer>().isPlaying);
        Assert.EndsWith("e_booksongs/tk_a_u1.mp4", Player.Find(Content + "SongView").GetComponent<VideoPlayer>().url);

        // The last name in the sounds list is the one just played: clicking the first word plays
        // apple and shows its text and picture.
        List<string> played = ToolTests.Sounds();
        Play.Do("click " + Tabs + "word", "click " + Content + "WordView/Scroll View/Viewport/Content/#0");
        Assert.Equal("apple", played.Last());
        Assert.Equal("apple", Play.Text(Content + "WordView/Scroll View/Viewport/Content/#0/Text"));
        Assert.Equal("apple", Player.Find(Content + "WordView/Scroll View/Viewport/Content/#0/Image").GetComponent<UnityEngine.UI.Image>().sprite.name);

        string list = Content + "SentenceView/Sentences/Scroll View/Viewport/Sentences/";
        Play.Do("click " + Tabs + "sentence");
        // A sentence's highlight Image starts disabled; clicking the sentence opens its detail on
        // the left, whose text colour is HexToColor("3366FF") once a frame has run.
        Assert.False(Player.Find(list + "tk_a_1_s2").GetComponent<UnityEngine.UI.Image>().enabled);
        Play.Do("click " + list + "tk_a_1_s2");
        string detail = Content + "SentenceView/SentencesLeft/Scroll View/Viewport/Sentences/tk_a_1_s2";
        Assert.True(Play.Shown(detail));
        Player.Frame();
        Assert.Equal(ToolFunManager.Instance.HexToColor("3366FF"), Player.Find(detail + "/SentenceText").GetComponent<UnityEngine.UI.Text>().color);
        // Closing the detail hides the sentence's index image; the next sentence, s3, then opens
        // its own detail in the same colour.
        Play.Do("click " + detail + "/Close/Close");
        Assert.False(Play.Shown(list + "tk_a_1_s2/Index/Image"));
        Play.Do("click " + list + "tk_a_1_s3");
        Assert.Equal(ToolFunManager.Instance.HexToColor("3366FF"), Player.Find(detail.Replace("s2", "s3") + "/SentenceText").GetComponent<UnityEngine.UI.Text>().color);

        // The Book tab hides the content area and shows spread 1 again.
        Play.Do("click " + Tabs + "Book");
        Assert.False(Play.Shown(Content.TrimEnd('/')));
        Assert.True(Play.Shown(Pages + "BookArea/Viewport/TK/double_1"));
    }

    [Fact]
    public void UnitsWithoutASongShowTheTip()
    {
        // Unit 4 (option 3) has no song, so the song tab shows the tip; after OK the Book entry
        // under _Tabs is showing.
        OpenBook(3);
        Play.Do("click " + Tabs + "song");
        Assert.Equal("本单元没有歌曲", Play.Tip());
        Play.Do("click UICanvas/TipSingleton/Image/OKButton");
        Assert.True(Play.Shown("UICanvas/BookPageArea/LeftBar/_Tabs/Book"));
    }

    [Fact]
    public void PKFromTheBookPreselectsTheUnit()
    {
        // PK is entered once and Photon disconnected, so the reader opens with no connection; the
        // PK button must then join a room in PKSet and list TK A unit 2 as the first practice.
        PKTests.EnterPK();
        PhotonEngineDisconnect();
        OpenBook(1);
        Play.Do("click UICanvas/PKButton");
        Play.Until(() => SceneManager.GetActiveScene().name == "PKSet" && PhotonNetwork.InRoom);
        Player.Frame();
        Assert.Equal("[TK] A Unit 2", Play.Text("Canvas/PK/blackboard/Practice/BG/Scroll View/Viewport/Content/#0/Text"));
        PhotonEngineDisconnect();
    }

    /// <summary>
    /// Asks the app's PhotonEngine to disconnect and runs frames until Photon reports it is no
    /// longer connected, so the test ends out of any room.
    /// </summary>
    static void PhotonEngineDisconnect()
    {
        new_Engine.PhotonEngine.Instance.DisConnected();
        Play.Until(() => !PhotonNetwork.IsConnected);
    }
}
