/*
 * Runs the teacher's game-selection scene. Every Button under the scroll view content is a game
 * choice, and its position in that list is the GameID. Clicking one shows a loading tip and builds
 * one TaskData for each selected unit of each selected TK, TKA and DICTIONARY book. It then
 * downloads and loads those books, stores the GameID and tasks in GameRunData and opens OLGame.
 * Photon callbacks link the steps: reaching the master joins the lobby, joining the lobby creates
 * the room named in GameRunData.ClassName, and joining that room loads PKSet.
 */
using Photon.Pun;
using Photon.Realtime;
using System;
using System.Collections;
using System.Collections.Generic;
using WELVEVIO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using ExitGames.Client.Photon;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class SelectGame : BaseCallback
{
    private Button[] gameButtons;

    private string selectGameName;

    private int GameID;

    public void Start()
    {
        Init();
    }

    private void Init()
    {
        gameButtons = GameObject.Find("Canvas/Scroll View/Viewport/Content").GetComponentsInChildren<Button>();
        List<Button> allBtns = new List<Button>();
        allBtns.AddRange(gameButtons);
        if (gameButtons != null && gameButtons.Length != 0)
        {
            foreach (var btn in allBtns)
            {
                btn.onClick.AddListener(() => {
                    selectGameName = btn.name;
                    // Each listener captures its own btn, and the ID is the button's index in
                    // hierarchy order, so reordering the buttons changes which ID each game gets.
                    GameID = allBtns.IndexOf(btn);
                    LoadAssets();

                });
            }
        }
    }

    private void SendNotification(string roomname)
    {
        // This only logs the user ID and nickname of each player that IsGoup accepts.
        Debug.Log("isconnected: "+new_Engine.PhotonEngine.Instance.IsConnected());
        if (new_Engine.PhotonEngine.Instance.IsConnected())
        {
            foreach (var item in new_Engine.PhotonEngine.Instance.GetPlayers())
            {
                int index;
                if (Singleton<GameDataManager>.Instance.IsGoup(item.Value.UserId, out index))
                {
                    Debug.Log(item.Value.UserId + "    " + item.Value.NickName);
                }
            }
        }
    }

    public override void SetBackButtonEvent()
    {
        base.SetBackButtonEvent();
        // Going back calls GameRunData.SetRoomSet before leaving the room.
        WELVEVIO.GameRunData.SetRoomSet();
        new_Engine.PhotonEngine.Instance.LeaveRoom();
    }

    public override void OnConnectedToMaster()
    {
        base.OnConnectedToMaster();
        new_Engine.PhotonEngine.Instance.JoinLobby();
    }

    public override void OnJoinLobby()
    {
        base.OnJoinLobby();
        // The room gets capacity 100 and no student list, under the name that
        // StudentsCtrl.EnterClass writes to GameRunData.ClassName.
        new_Engine.PhotonEngine.Instance.TeacherCreateClassRoom(WELVEVIO.GameRunData.ClassName, 100, null);
    }

    public override void OnJoinedRoom()
    {
        base.OnJoinedRoom();
        SceneManager.LoadScene(Singleton<EnumManager>.Instance.GetSceneName(Scenes.PKSet));
    }

    public override void OnRoomPropertiesUpdate(Hashtable propertiesThatChanged)
    {
        base.OnRoomPropertiesUpdate(propertiesThatChanged);
        foreach (DictionaryEntry item in propertiesThatChanged)
        {
            var tmpCategory = item.Key.ToString();
            if (tmpCategory == Singleton<PropertyKey>.Instance.ROOM_Students)
            {
            }
        }
    }

    public override void MessageOfTeacher(string messageType, string message1, string message2)
    {
        base.MessageOfTeacher(messageType, message1, message2);
    }

    public override void MessageOfStudent(string messageType, string message1, string message2)
    {
        base.MessageOfStudent(messageType, message1, message2);
    }

    /// <summary>
    /// 加载资源
    /// </summary>
    private void LoadAssets()
    {
        UnityUISingleton<TipSingleton>.Instance.Show("提示", "正在加载游戏资源，请稍等...", "", null, false);

        List<TaskData> taskDatas = new List<TaskData>();

        // Each type gets a fixed label as the TaskData book name, and a null selection for a type
        // adds nothing.
        AddToTaskData("TK English", Singleton<GameDataManager>.Instance.GetSelectBook(BookType.TK), ref taskDatas);
        AddToTaskData("TK English Advance", Singleton<GameDataManager>.Instance.GetSelectBook(BookType.TKA), ref taskDatas);
        AddToTaskData("TK Dictionary", Singleton<GameDataManager>.Instance.GetSelectBook(BookType.DICTIONARY), ref taskDatas);
        Debug.Log("共有" + taskDatas.Count + "个任务");

        // Loading the books, storing the run data and changing the scene happen only inside the
        // callback passed to DownBooksData.
        AssetbundleManager.DownBooksData(taskDatas, () =>
        {
            AssetbundleManager.LoadBooksData(taskDatas);
            WELVEVIO.GameRunData.SetData(GameID, taskDatas);
            SceneManager.LoadScene("OLGame");
        });
    }

    private void AddToTaskData(string bookname, List<GameDataManager.BookInfo> bookInfos,ref List<TaskData> taskDatas)
    {
        Debug.Log("添加Task");
        if (bookInfos!=null)
        {
            foreach (var item in bookInfos)
            {
                // Each unit makes one task: a selected book with units 1 and 2 adds two tasks that
                // share the label and book name.
                foreach (var unit in item.units)
                {
                    Debug.Log("添加Task"+bookname);
                    taskDatas.Add(new TaskData(bookname, item.name, unit));
                }
            }
        }
    }
}
