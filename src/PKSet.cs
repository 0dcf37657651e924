/*
 * Drives the teacher's screen for picking practice modules, book units and students before a team
 * match. Start attaches and initialises the three panel controllers found under the blackboard.
 * The next button checks the choices, records the student list and room name, and leaves the class
 * room. From then on IsNext steers the Photon callbacks: once the lobby is joined the game room is
 * created, and joining it loads the game selection scene; without IsNext the same callbacks
 * re-enter and refresh the class room instead.
 */
using System.Collections.Generic;
using Photon.Pun;
using Photon.Realtime;
using WELVEVIO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// 教师端选择学生和学习课程界面逻辑
/// </summary>
public class PKSet : BaseCallback
{
    #region 变量控制
    //学生板块控制脚本
    private StudentsCtrl studentsCtrl;
    //练习单元控制脚本
    private PracticeBookUnitCtrl bookUnitCtrl;
    //练习模块控制脚本
    private PracticeSetCtrl setCtrl;
    //下一步按钮
    private Button nextButton = default;
    //房间名
    private string roomName;
    //是否点击了click按钮
    private bool IsNext = false;
    #endregion

    #region Untiy Methods
    private void Start()
    {
        Init();
    }

    private void Update()
    {

    }
#endregion

#region BaseCallback
    public override void InitUnifiedPanel()
    {
        base.InitUnifiedPanel();
    }

    public override void SetBackButtonEvent()
    {
        base.SetBackButtonEvent();
        // After the base back handling, the Photon connection is dropped; OnDisconnected then
        // loads the Start scene.
        new_Engine.PhotonEngine.Instance.DisConnected();
    }
    #endregion
    
/// <summary>
/// 初始化
/// </summary>
private void Init()
    {
        // Components are added only when missing, so a repeated Init reuses them and registers the
        // next button's listener only once.
        if (studentsCtrl == null)
        {
            studentsCtrl = GameObject.Find("Canvas/PK/blackboard/Students").AddComponent<StudentsCtrl>();
        }
        if (bookUnitCtrl == null)
        {
            bookUnitCtrl = GameObject.Find("Canvas/PK/blackboard/Practice").AddComponent<PracticeBookUnitCtrl>();
        }
        if (setCtrl == null)
        {
            setCtrl = GameObject.Find("Canvas/PK/blackboard/Set").AddComponent<PracticeSetCtrl>();
        }
        if (nextButton == null)
        {
            nextButton = GameObject.Find("Canvas/PK/blackboard/NextStep").GetComponent<Button>();
            nextButton.onClick.AddListener(OnNextButtonClicked);
        }

        studentsCtrl.Init();
        bookUnitCtrl.Init();
        setCtrl.Init();


        // Clearing IsNext makes the lobby and room callbacks treat the next join as the class
        // room.
        IsNext = false;
    }

    /// <summary>
    /// 选择完成then 开始进入开始游戏界面
    /// </summary>
    private void OnNextButtonClicked()
    {
        // Checks run in order: modules, then units, then students; the first missing choice shows
        // its tip and stops.
        if (!setCtrl.HasSelectModel())
        {
            UnityUISingleton<TipSingleton>.Instance.Show("提示", "请至少勾选一项【练习模块】", "好的", null, true, true);
            return;
        }
        if (!bookUnitCtrl.HasSelectBookUnit())
        {
            UnityUISingleton<TipSingleton>.Instance.Show("提示", "请至少选择一个单元", "好的", null, true, true);
            return;
        }
        if (!studentsCtrl.HasSelectStudent())
        {
            UnityUISingleton<TipSingleton>.Instance.Show("提示", "请至少选择一名学生", "好的", null, true, true);
            return;
        }
        IsNext = true;

        // The room name joins account, username, class name and actor number with underscores; for
        // example, "acc", "name", "cls" and actor 2 give "acc_name_cls_2".
        roomName = Singleton<DataManager>.Instance.LoginData.data.account + "_" + Singleton<DataManager>.Instance.LoginData.data.username + "_" + Singleton<DataManager>.Instance.GetClassObj.classname + "_" + PhotonNetwork.LocalPlayer.ActorNumber;
        SetGameStudents();
        GameRunData.SetRoomSelect(roomName);
        // Leaving the class room starts the rest of the flow in the callbacks below, which now see
        // IsNext as true.
        new_Engine.PhotonEngine.Instance.LeaveRoom();
    }

    /// <summary>
    /// 设置游戏学生名单
    /// </summary>
    /// <returns></returns>
    private string[] SetGameStudents()
    {
        // Flattens all teams into one list, keeping first-seen order and dropping repeats: teams
        // {1: [a, b], 2: [b, c]} give [a, b, c].
        List<string> students = new List<string>();
        Dictionary<int, List<string>> teamDic = Singleton<GameDataManager>.Instance.GetTeams();
        foreach (var teams in teamDic)
        {
            foreach (var member in teams.Value)
            {
                if (!students.Contains(member))
                    students.Add(member);
            }
        }
        GameRunData.SetStudents(students);
        return students.ToArray();
    }

    /// <summary>
    /// 创建一个房间 因为课程可能有新游戏尚未开发 所以房间属性先传部分数据 进入选择游戏界面后重新设置Customvalue
    /// </summary>
    private void EnterGame()
    {
        // The student list is rebuilt here from the current teams, and the teams themselves are
        // passed along to the new room.
        new_Engine.PhotonEngine.Instance.TeacherCreateGameRoom(roomName, GameRunData.PlayerCount, SetGameStudents(), Singleton<GameDataManager>.Instance.GetTeams());
    }
    #region PUNCallBacks
    public override void OnDisconnected(DisconnectCause cause)
    {
        base.OnDisconnected(cause);
        SceneManager.LoadScene(Singleton<EnumManager>.Instance.GetSceneName(Scenes.Start));
    }
    public override void OnConnectedToMaster()
    {
        base.OnConnectedToMaster();
        new_Engine.PhotonEngine.Instance.JoinLobby();
    }

    public override void OnJoinLobby()
    {
        base.OnJoinLobby();
        // With IsNext set, the lobby is only a step toward creating the game room; otherwise the
        // teacher re-enters the class.
        if(IsNext)
            EnterGame();
        else
        {
            Debug.Log("pkset/OnJoinLobby");
            studentsCtrl?.EnterClass();
        }
    }

    public override void OnJoinedRoom()
    {
        base.OnJoinedRoom();
        if (IsNext)
        {
            SceneManager.LoadScene(Singleton<EnumManager>.Instance.GetSceneName(Scenes.SelectGame));
        }
        else
        {
            Debug.Log("pkset/OnJoinedRoom");
            studentsCtrl?.RefreshStudents();
            GameRunData.SetRoomSet();
        }
    }
    public override void OnCreatedRoom()
    {
        base.OnCreatedRoom();
        Debug.Log("pkset/OnCreatedRoom");
    }
    public override void OnJoinRoomFailed(short returnCode, string message)
    {
        base.OnJoinRoomFailed(returnCode, message);
        Debug.Log("pkset/OnJoinRoomFailed: " + returnCode + "    " + message);
    }
    public override void OnCreateRoomFailed(short returnCode, string message)
    {
        base.OnCreateRoomFailed(returnCode, message);
        Debug.Log("pkset/OnCreateRoomFailed");
        // The game room could not be made (e.g. its name is taken): the teacher is told and goes
        // back into the class room.
        UnityUISingleton<TipSingleton>.Instance.Show("提示", "创建游戏房间失败：" + message, "好的", null, true, true);
        IsNext = false;
        studentsCtrl?.EnterClass();
    }
    public override void OnLeftRoom()
    {
        base.OnLeftRoom();
        Debug.Log("pkset/OnLeftRoom");
    }
    public override void OnPlayerEnteredRoom(Player newPlayer)
    {
        base.OnPlayerEnteredRoom(newPlayer);
        Debug.Log("学生进来：" + newPlayer.UserId + "   " + newPlayer.NickName);
        // Requires studentsCtrl, which Init sets in Start, before any player enters or leaves.
        studentsCtrl.EnterStudent(newPlayer);
    }
    public override void OnPlayerLeftRoom(Player otherPlayer)
    {
        base.OnPlayerLeftRoom(otherPlayer);
        studentsCtrl.LeftStudent(otherPlayer);
    }
    #endregion
 }
