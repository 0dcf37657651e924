/*
 * Drives the online games from the teacher side against student clients. OpenGameList goes through
 * PK setup with the chosen students and TK A unit 1 to the game list; StartGame then opens one
 * game and lets each student client join Photon and send EnterRoom. The tests act for the students
 * by sending their RPCs and check what each client received, and they advance game time with
 * Play.Run in steps of 0.25 s, so 5.25 s is 21 steps, instead of waiting in real time. The last
 * tests set GameRunData directly to check word dealing and the result scene without playing a
 * game.
 */
using System.Collections.Generic;
using System.Linq;
using Photon.Pun;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using WELVEVIO;
using Xunit;

/// <summary>The game list, the picture-choice game, the record game and the results.</summary>
[Collection("Scenes")]
public class GameTests
{
    const string Board = "Canvas/PK/blackboard/";
    const string Pick = "Canvas/SelectGame/";
    const string Record = "Canvas/Record/";

    /// <summary>PK setup with TK A unit 1 and the first students chosen, then the game list.</summary>
    static void OpenGameList(int students)
    {
        // Students are picked by list position from #0 upward; the practice then gets the first
        // unit of the book selection before NextStep leads to the game list.
        PKTests.EnterPK();
        for (int i = 0; i < students; i++)
        {
            Play.Do("click " + Board + "Students/BG/Scroll View/Viewport/Content/#" + i);
        }
        Play.Do("click " + Board + "Practice/BG/AddButton", "click Canvas/PK/SelectBookUnit/BG/UnitSelect");
        Player.Frame();
        Play.Do("click Canvas/PK/SelectBookUnit/BG/UnitsPanel/Viewport/Content/#0", "click Canvas/PK/SelectBookUnit/BG/OkButton", "click " + Board + "NextStep");
        Play.Until(() => SceneManager.GetActiveScene().name == "SelectGame" && GameObject.Find("SelectGame") != null);
        Player.Frame();
    }

    /// <summary>Opens a game of the list and lets the students enter it.</summary>
    static List<StudentClient> StartGame(string game, int students)
    {
        OpenGameList(students);
        Play.Do("click Canvas/Scroll View/Viewport/Content/" + game);
        Play.Until(() => SceneManager.GetActiveScene().name == "OLGame" && OLGame.Instance != null);
        Player.Frame();
        var clients = new List<StudentClient>();
        for (int i = 0; i < students; i++)
        {
            // ToString("00") pads the id to two digits, so the seventh student is s07 with name
            // S7.
            StudentClient client = PhotonStudents.Join("s" + (i + 1).ToString("00"), "S" + (i + 1));
            client.Rpc("EnterRoom", client.ActorNumber.ToString());
            clients.Add(client);
        }
        Player.Frame();
        return clients;
    }

    /// <summary>
    /// Parses the newest GetSelectData message a client got: its first argument is the JSON of an
    /// OLSelectGameData holding the right word and the cover word, each with the id of the card
    /// that shows it.
    /// </summary>
    static OLSelectGameData Question(StudentClient client) => JsonUtility.FromJson<OLSelectGameData>((string)client.Received.Last(r => r.Method == "GetSelectData").Args[0]);

    [Fact]
    public void GameButtonLoadsTheUnitsAndOpensThatGame()
    {
        OpenGameList(2);
        // The Record button first shows the loading tip, then once OLGame loads the book tk_a is
        // on disk, the game id is 1, and only the Record panel shows.
        Play.Do("click Canvas/Scroll View/Viewport/Content/Record");
        Assert.Equal("正在加载游戏资源，请稍等...", Play.Tip());
        Play.Until(() => SceneManager.GetActiveScene().name == "OLGame");
        Assert.True(BookTool.HasBook("tk_a"));
        Assert.Equal(1, GameRunData.GetGameId);
        Player.Frame();
        Assert.True(Play.Shown("Canvas/Record") && !Play.Shown("Canvas/SelectGame"));
    }

    [Fact]
    public void BackFromTheGameListReturnsToTheClassRoom()
    {
        OpenGameList(1);
        Play.Do("click Canvas/UnifiedPanelSingleton/Top/BackButton");
        // Back from the list goes to PKSet and rejoins the class room.
        Play.Until(() => SceneManager.GetActiveScene().name == "PKSet" && PhotonNetwork.InRoom);
        Assert.Equal("t01_Ms Li_Class 1", PhotonNetwork.CurrentRoom.Name);
    }

    [Fact]
    public void PictureChoiceScoresRightAnswersAndEndsWithResults()
    {
        List<StudentClient> students = StartGame("PictureChoice", 2);
        Assert.Equal(2, Player.Find(Pick + "Players").GetComponentsInChildren<SPlayerItem>().Length);
        // BeginBtn sends each student a question; the cards named by its two ids show the right
        // and cover pictures.
        Play.Do("click " + Pick + "BeginBtn");
        OLSelectGameData question = Question(students[0]);
        Assert.Equal(question.RightWord.word, Player.Find(Pick + "GameBar/Card" + question.RightWord.id + "/Icon").GetComponent<Image>().sprite.name);
        Assert.Equal(question.CoverWord.word, Player.Find(Pick + "GameBar/Card" + question.CoverWord.id + "/Icon").GetComponent<Image>().sprite.name);
        students[0].Rpc("SetSelectResult", "s01", question.RightWord.id);
        students[1].Rpc("SetSelectResult", "s02", question.CoverWord.id);
        // After 5.25 s of game time the right answer scores 100 and the wrong one 0; player #1
        // shows NoOne and Right, player #2 shows Wrong.
        Play.Run(5.25f);
        Assert.Equal(100, OLGameManager.Get.GetResult("s01").Score);
        Assert.Equal(0, OLGameManager.Get.GetResult("s02").Score);
        Assert.True(Play.Shown(Pick + "Players/#1/NoOne") && Play.Shown(Pick + "Players/#1/Right"));
        Assert.True(Play.Shown(Pick + "Players/#2/Wrong"));

        // A student who leaves is marked OffLine within one step; rejoining as s02 with the old
        // actor number clears the mark, and two GetSelectData messages are counted for that
        // student.
        students[1].Leave();
        Play.Run(0.25f);
        Assert.True(Play.Shown(Pick + "Players/#2/OffLine"));
        PhotonStudents.Join("s02", "S2").Rpc("EnterRoom", students[1].ActorNumber.ToString());
        Play.Run(0.25f);
        Assert.False(Play.Shown(Pick + "Players/#2/OffLine"));
        Assert.Equal(2, students[1].Received.Count(r => r.Method == "GetSelectData"));

        // Seven more rounds of 6.25 s lead to ResultScene; the first student's last message
        // carries "100" and "1", and the second's last one is OverGame.
        Play.Run(7 * 6.25f);
        Assert.Equal("ResultScene", SceneManager.GetActiveScene().name);
        Assert.Equal(new object[] { "100", "1" }, students[0].Received.Last().Args);
        Assert.Equal("OverGame", students[1].Received.Last().Method);
    }

    [Fact]
    public void AStudentWhoComesInMidRoundIsAskedAndScored()
    {
        OpenGameList(2);
        Play.Do("click Canvas/Scroll View/Viewport/Content/PictureChoice");
        Play.Until(() => SceneManager.GetActiveScene().name == "OLGame" && OLGame.Instance != null);
        Player.Frame();
        StudentClient amy = PhotonStudents.Join("s01", "Amy");
        amy.Rpc("EnterRoom", amy.ActorNumber.ToString());
        Player.Frame();
        Play.Do("click " + Pick + "BeginBtn");
        // One student starts alone; the loop runs whole rounds, at most seven, until the
        // question's right word id is not 0.
        for (int round = 1; round < 8 && Question(amy).RightWord.id == 0; round++)
        {
            Play.Run(6.25f);
        }
        // A second student with an avatar property joins mid-round, is sent the current question
        // on entering, answers right and scores 100.
        StudentClient ben = PhotonStudents.Join("s02", "Ben");
        ben.Player.CustomProperties["avatar"] = "https://assets.example/avatars/none.png";
        ben.Rpc("EnterRoom", ben.ActorNumber.ToString());
        Play.Run(0.25f);
        ben.Rpc("SetSelectResult", "s02", Question(ben).RightWord.id);
        Play.Run(5.25f);
        Assert.Equal(100, OLGameManager.Get.GetResult("s02").Score);
    }

    [Fact]
    public void RecordGameMovesMarkersAndWaitsForEveryOnlineStudent()
    {
        List<StudentClient> students = StartGame("Record", 7);
        // Seven students get the twelve-lane team layout, not the six one; num_Titel set to 2
        // makes the round counter read x/2.
        Assert.True(Play.Shown(Record + "Team_twelve/Lane6") && !Play.Shown(Record + "Team_six"));
        RecordManager.Get.num_Titel = 2;
        float start = Player.Find(Record + "Team_twelve/Lane0").transform.position.y;
        Play.Do("click " + Record + "BeginBtn");
        Assert.Equal("GetRecordWord", students[6].Received.Last().Method);
        Play.Run(1.5f);
        students[0].Rpc("SetRecordScore", students[0].ActorNumber.ToString(), "100");
        Play.Run(2);
        float moved = Player.Find(Record + "Team_twelve/Lane0").transform.position.y;
        // A score of 100 raises that student's marker by 750 / 2 = 375 units, give or take one.
        Assert.Equal(750f / 2, moved - start, 1);

        // After the round the progress image is full and each client gets RecordBoutOver.
        Play.Run(7.5f);
        Assert.Equal(1f, Player.Find(Record + "Planobj/Plan").GetComponent<Image>().fillAmount);
        Assert.Equal("RecordBoutOver", students[0].Received.Last().Method);
        // The next round waits for every online student: with five of seven ready it stays at 1/2,
        // still after the seventh leaves, and once the sixth is ready the counter reads 2/2.
        students.Take(5).ToList().ForEach(s => s.Rpc("OverReady", s.ActorNumber.ToString()));
        Play.Run(3);
        Assert.Equal("1/2", Play.Text(Record + "IconBar/Number"));
        students[6].Leave();
        Play.Run(2);
        Assert.Equal("1/2", Play.Text(Record + "IconBar/Number"));
        students[5].Rpc("OverReady", students[5].ActorNumber.ToString());
        Play.Run(2);
        Assert.Equal("2/2", Play.Text(Record + "IconBar/Number"));
        Assert.Equal(100, OLGameManager.Get.GetResult("s01").Score);

        // The sixth student leaves and rejoins with its old actor number; after the second round,
        // OverReady from all six leads to ResultScene.
        students[5].Leave();
        PhotonStudents.Join("s06", "S6").Rpc("EnterRoom", students[5].ActorNumber.ToString());
        Play.Run(11);
        students.Take(6).ToList().ForEach(s => s.Rpc("OverReady", s.ActorNumber.ToString()));
        Play.Run(2);
        Assert.Equal("ResultScene", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void WordsAreDealtWithoutRepeatsUntilThePoolIsUsed()
    {
        StartTests.LogIn(Play.Server);
        GameRunData.CreatRoomData();
        GameRunData.SetData(0, new List<TaskData> { new TaskData("TK English", "A", "1") });
        // Of 45 words dealt for TK A unit 1, the first five are the unit's five words in some
        // order, and each later group of four, starting at 5, 9 … 41, holds no repeat.
        var dealt = Enumerable.Range(0, 45).Select(i => GameRunData.GetRandomWord()).ToList();
        Assert.Equal(new[] { "apple", "ball", "cat", "dog", "egg" }, dealt.Take(5).OrderBy(w => w));
        for (int i = 5; i < 45; i += 4)
        {
            Assert.Equal(4, dealt.Skip(i).Take(4).Distinct().Count());
        }
    }

    [Fact]
    public void ThePodiumShowsTheHeadsOfTheFirstThree()
    {
        StartTests.LogIn(Play.Server);
        var heads = Enumerable.Range(0, 3).Select(i => new Texture2D(1, 1)).ToList();
        // Each of the three results gets its own head texture, and the third podium place must
        // show that very texture object.
        GameRunData.SetResult(heads.Select((head, i) => new ResultData("P" + i, head)).ToList());
        SceneManager.LoadScene("ResultScene");
        Player.Frame();
        Player.Frame();
        Assert.Same(heads[2], Player.Find("Canvas/Podium/Third/Head/Image").GetComponent<RawImage>().texture);
    }

    [Fact]
    public void ResultsRankAverageAndShowDetails()
    {
        StartTests.LogIn(Play.Server);
        // The first result's 100 + 75 make 175 on card #1; the second has only dog, 20.
        var first = new ResultData("Amy", new List<string> { "cat", "dog" }) { Rank = 1 };
        first.SetScore("cat", 100);
        first.SetScore("dog", 75);
        var second = new ResultData("Ben", new List<string> { "cat", "dog" }) { Rank = 2 };
        second.SetScore("dog", 20);
        GameRunData.SetResult(new List<ResultData> { first, second });
        SceneManager.LoadScene("ResultScene");
        Player.Frame();
        Player.Frame();
        Assert.Equal("Amy", Play.Text("Canvas/Podium/First/Name"));
        // With two results the third podium place is hidden.
        Assert.False(Play.Shown("Canvas/Podium/Third"));
        Assert.Equal("175", Play.Text("Canvas/Cards/#1/Score"));
        Assert.Equal("2", Play.Text("Canvas/Cards/#2/Rank"));

        Play.Do("click Canvas/AllButton");
        Assert.Equal("平均得分", Play.Text("Canvas/AllBar/Rows/#0/Name"));
        // Unset scores count as 0 in the averages: cat (100 + 0) / 2 = 50, dog (75 + 20) / 2 =
        // 47.5, shown as 47.
        Assert.Equal("50", Play.Text("Canvas/AllBar/Rows/#0/Scores/S0/Score"));
        Assert.Equal("47", Play.Text("Canvas/AllBar/Rows/#0/Scores/S1/Score"));
        // A bar for 75 points is 150 wide, and an unset score still gets a width of 1.
        Assert.Equal(150f, Player.Find("Canvas/AllBar/Rows/#1/Scores/S1").GetComponent<RectTransform>().sizeDelta.x);
        Assert.Equal(1f, Player.Find("Canvas/AllBar/Rows/#2/Scores/S0").GetComponent<RectTransform>().sizeDelta.x);
        Assert.Equal("dog", Play.Text("Canvas/AllBar/Words/W1/Text"));
        // Hovering a row shows its word scores, "dog  75" with two spaces; leaving the row hides
        // the detail.
        Play.Do("enter Canvas/AllBar/Rows/#1");
        Assert.Equal("dog  75", Play.Text("Canvas/AllBar/Detail/L1/Text"));
        Play.Do("exit Canvas/AllBar/Rows/#1");
        Assert.False(Play.Shown("Canvas/AllBar/Detail"));

        // Again goes back to OLGame after one frame.
        Play.Do("click Canvas/AgainButton");
        Player.Frame();
        Assert.Equal("OLGame", SceneManager.GetActiveScene().name);
    }
}
