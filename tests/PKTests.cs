/*
 * Drives PK setup from the Start scene. EnterPK clears earlier unit selections and teams, logs in,
 * presses the PK button, and waits until PKSet is in a Photon room with its student list built. In
 * the path constants "#n" addresses a child by index. AddUnits opens the unit picker, picks a book
 * and units, and confirms. PhotonStudents.Join brings a student's client into the room, which
 * Offline reads from the head's OfflineObj. GameDataManager.Instance and DataManager.Instance
 * carry the selection between steps and tests, so every test here starts with EnterPK or a login.
 */
using System.Collections.Generic;
using System.Linq;
using Photon.Pun;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>The start screen's PK button and PK setup, with students' clients on the room server stand-in.</summary>
[Collection("Scenes")]
public class PKTests
{
    const string Board = "Canvas/PK/blackboard/";
    /// <summary>
    /// The student heads' container; tests trim the trailing slash to find the container itself and
    /// count its children.
    /// </summary>
    const string Students = Board + "Students/BG/Scroll View/Viewport/Content/";
    const string Units = "Canvas/PK/SelectBookUnit/BG/";

    /// <summary>Logs in, forgets any earlier selection and opens PK setup in the first class's room.</summary>
    public static void EnterPK()
    {
        // Units of all three book types are removed one by one. ?. with the empty list covers a
        // null selection. ToList iterates over copies, because removing a book's last unit drops
        // the book from the selection.
        foreach (BookType type in new[] { BookType.TK, BookType.TKA, BookType.DICTIONARY })
        {
            foreach (var book in GameDataManager.Instance.GetSelectBook(type)?.ToList() ?? new List<GameDataManager.BookInfo>())
            {
                book.units.ToList().ForEach(u => GameDataManager.Instance.AddOrRemoveBookUnit(type, book.name, u, false));
            }
        }
        GameDataManager.Instance.ClearTeam();
        // Starts with the word module ticked; NextNamesWhatIsMissingFirst unticks it.
        GameDataManager.Instance.HasWord = true;
        // Index 0 makes the first class's room the one entered.
        DataManager.Instance.ClassIndex = 0;
        StartTests.LogIn(Play.Server);
        Play.Do("click Canvas/First/Buttons/pkButton");
        // The scene name alone is not enough. The room must be joined and at least one head built
        // before clicks on "#0" can land.
        Play.Until(() => SceneManager.GetActiveScene().name == "PKSet" && PhotonNetwork.InRoom && Player.Find(Students.TrimEnd('/')).transform.childCount > 0);
    }

    /// <summary>
    /// A student counts as offline while the OfflineObj on their head is shown.
    /// </summary>
    static bool Offline(int student) => Play.Shown(Students + "#" + student + "/HeadBg/OfflineObj");

    static void AddUnits(int book, params int[] units)
    {
        Play.Do("click " + Board + "Practice/BG/AddButton", "choose " + Units + "BookDropdown " + book, "click " + Units + "UnitSelect");
        // A frame passes so the unit list for the chosen book is built before its rows are
        // clicked.
        Player.Frame();
        foreach (int unit in units)
        {
            Play.Do("click " + Units + "UnitsPanel/Viewport/Content/#" + unit);
        }
        Play.Do("click " + Units + "OkButton");
        // A frame passes so the practice list shows the confirmed units before callers read it.
        Player.Frame();
    }

    [Fact]
    public void PKSetupCreatesTheGameRoomForTheChosenStudents()
    {
        EnterPK();
        Assert.Equal("t01_Ms Li_Class 1", PhotonNetwork.CurrentRoom.Name);
        // The dropdown lists the teacher's classes in order.
        Assert.Equal(new[] { "Class 1", "Class 2" }, Player.Find(Board + "ClassDropdown").GetComponent<Dropdown>().options.Select(o => o.text));
        Assert.True(Offline(0));
        // A student client joining clears the offline mark on head #0, and leaving sets it again.
        StudentClient amy = PhotonStudents.Join("s01", "Amy");
        Play.Until(() => !Offline(0));
        amy.Leave();
        Play.Until(() => Offline(0));

        // Two students and unit 0 of book 0 are chosen. The practice row joins the bracketed type,
        // the book and the unit.
        Play.Do("click " + Students + "#0", "click " + Students + "#1");
        AddUnits(0, 0);
        Assert.Equal("[TK] A Unit 1", Play.Text(Board + "Practice/BG/Scroll View/Viewport/Content/#0/Text"));
        Play.Do("click " + Board + "NextStep");
        Play.Until(() => SceneManager.GetActiveScene().name == "SelectGame");
        // The game room's name is the class room's name with "_1" appended. PlayerCount counts the
        // two chosen students.
        Assert.Equal("t01_Ms Li_Class 1_1", PhotonNetwork.CurrentRoom.Name);
        Assert.Equal(2, WELVEVIO.GameRunData.PlayerCount);
    }

    [Fact]
    public void AnotherClassGetsItsOwnRoomAndClearsTheTeams()
    {
        EnterPK();
        Play.Do("click " + Students + "#0");
        // Choosing the second class moves to its room and empties the teams built in the first. It
        // also stores index 1, so returning from Start reopens the second class's room.
        Play.Do("choose " + Board + "ClassDropdown 1");
        Play.Until(() => PhotonNetwork.InRoom && PhotonNetwork.CurrentRoom.Name == "t01_Ms Li_Class 2" && Player.Find(Students.TrimEnd('/')).transform.childCount == 3);
        Assert.Equal(0, GameDataManager.Instance.GetStudentCountInGame());
        Assert.Equal(1, DataManager.Instance.ClassIndex);

        Play.Do("click Canvas/UnifiedPanelSingleton/Top/BackButton");
        Play.Until(() => SceneManager.GetActiveScene().name == "Start");
        Play.Do("click Canvas/First/Buttons/pkButton");
        Play.Until(() => SceneManager.GetActiveScene().name == "PKSet" && PhotonNetwork.InRoom);
        Assert.Equal("t01_Ms Li_Class 2", PhotonNetwork.CurrentRoom.Name);
        Assert.Equal("Class 2", Play.Text(Board + "ClassDropdown/Label"));
    }

    [Fact]
    public void HeadShowsTheClassmatesNameAndAvatar()
    {
        StartTests.LogIn(Play.Server);
        var head = Object.Instantiate(Resources.Load<GameObject>("OtherPrefabs/HeadPrefab")).AddComponent<HeadCtrl>();
        head.SetInfo(new LoginData.ClassmateObj { account = "s01", username = "Amy", avatar = "https://assets.example/avatars/s01.png" });
        Assert.Equal("Amy", head.transform.Find("NameText").GetComponent<Text>().text);
        Play.Until(() => head.transform.Find("HeadBg/Head/RawImage").GetComponent<RawImage>().texture != null);
    }

    [Fact]
    public void AtMostTwelveStudentsAreSelected()
    {
        EnterPK();
        // Two clicks on one head leave it unselected.
        Play.Do("click " + Students + "#3", "click " + Students + "#3");
        Assert.False(Play.Shown(Students + "#3/HeadBg/SelectObj"));
        // With #1 already picked, AllButton fills up to the cap of 12 students, so #13 stays
        // unselected.
        Play.Do("click " + Students + "#1", "click " + Board + "Students/BG/AllButton");
        Assert.Equal(12, GameDataManager.Instance.GetStudentCountInGame());
        Assert.False(Play.Shown(Students + "#13/HeadBg/SelectObj"));

        // Deselecting #1 (s02) drops its team and renumbers the later teams. s03 moves to team 2,
        // and the keys run 1 to 11 with no gap.
        Play.Do("click " + Students + "#1");
        Assert.False(GameDataManager.Instance.IsGoup("s02", out _));
        Assert.True(GameDataManager.Instance.IsGoup("s03", out int team));
        Assert.Equal(2, team);
        Assert.Equal(new[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11 }, GameDataManager.Instance.GetTeams().Keys);
    }

    [Fact]
    public void BookDropdownMapsToTypesAndUnitRowsCanBeDeleted()
    {
        EnterPK();
        // Dropdown index 2 gives TK book B, 3 gives TKA book 1 and 1 gives DICTIONARY book 1. Unit
        // rows are zero-based, so row 3 reads "Unit 4".
        AddUnits(2, 1);
        AddUnits(3, 0);
        AddUnits(1, 3);
        Assert.Equal(new[] { "[TK] B Unit 4", "[TKA] 1 Unit 2", "[DICTIONARY] 1 Unit 1" },
            Player.Find(Board + "Practice/BG/Scroll View/Viewport/Content").GetComponentsInChildren<Text>().Select(t => t.text));
        // Deleting the TKA row also drops the TKA book from the selection.
        Play.Do("click " + Board + "Practice/BG/Scroll View/Viewport/Content/#1/DeleteButton");
        Player.Frame();
        Assert.Equal(2, Player.Find(Board + "Practice/BG/Scroll View/Viewport/Content").transform.childCount);
        Assert.Null(GameDataManager.Instance.GetSelectBook(BookType.TKA).FirstOrDefault());
        Play.Do("click " + Board + "Practice/BG/AddButton");
        // The picker reopens with its book dropdown at value 1.
        Assert.Equal(1, Player.Find(Units + "BookDropdown").GetComponent<Dropdown>().value);
    }

    [Fact]
    public void NextNamesWhatIsMissingFirst()
    {
        EnterPK();
        // Next names what is missing in this order: a practice module, then a unit, then a
        // student. The scene stays PKSet throughout.
        Play.Do("click " + Board + "Set/ModelToggles/wordToggle", "click " + Board + "NextStep");
        Assert.False(GameDataManager.Instance.HasWord);
        Assert.Equal("请至少勾选一项【练习模块】", Play.Tip());
        Play.Do("click " + Board + "Set/ModelToggles/SentenceToggle", "click " + Board + "NextStep");
        Assert.Equal("请至少选择一个单元", Play.Tip());
        AddUnits(0, 0);
        Play.Do("click " + Students + "#0", "click " + Students + "#0", "click " + Board + "NextStep");
        Assert.Equal("请至少选择一名学生", Play.Tip());
        Assert.Equal("PKSet", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void ATakenGameRoomNameIsToldAndTheClassRoomEnteredAgain()
    {
        EnterPK();
        Play.Do("click " + Students + "#0");
        AddUnits(0, 0);
        Play.Do("click " + Board + "NextStep");
        Play.Until(() => SceneManager.GetActiveScene().name == "SelectGame" && PhotonNetwork.InRoom);
        // A student client joins the game room before the teacher goes back to PKSet.
        PhotonStudents.Join("s01", "Amy");
        Play.Do("click Canvas/UnifiedPanelSingleton/Top/BackButton");
        Play.Until(() => SceneManager.GetActiveScene().name == "PKSet" && PhotonNetwork.InRoom && Player.Find(Students.TrimEnd('/')).transform.childCount > 0);
        // The second Next fails to create the game room and shows the failure tip. The teacher
        // then ends up back in the class room.
        Play.Do("click " + Board + "NextStep");
        Play.Tip("创建游戏房间失败");
        Play.Until(() => PhotonNetwork.InRoom);
        Assert.Equal("t01_Ms Li_Class 1", PhotonNetwork.CurrentRoom.Name);
    }

    [Fact]
    public void BackDisconnectsToStart()
    {
        EnterPK();
        Play.Do("click Canvas/UnifiedPanelSingleton/Top/BackButton");
        Play.Until(() => SceneManager.GetActiveScene().name == "Start");
        // Back disconnects from Photon altogether, not just from the room.
        Assert.False(PhotonNetwork.IsConnected);
    }
}
