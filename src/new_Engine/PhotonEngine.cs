/*
 * Wraps Photon PUN in one scene-persistent component that connects with the logged-in user's data
 * and puts teacher and student clients into rooms inside a school-specific lobby. Connect replaces
 * the lobby field with that school lobby, and JoinLobby and the room-creation methods then pass it
 * to Photon. Photon callbacks go to the settable BaseCallback when one is assigned. OnJoinedRoom
 * also reaches RPCTool, and OnPlayerLeftRoom also reaches OLGame. LoginOut hooks application quit
 * so that a logout request is posted before the app closes.
 */
using ExitGames.Client.Photon;
using LitJson;
using Photon.Pun;
using Photon.Realtime;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;


namespace new_Engine
{
    public class PhotonEngine : MonoBehaviourPunCallbacks
    {
        [SerializeField]
        private AppSettings appSettings = new AppSettings();

        [SerializeField]
        private TypedLobby lobby;

        /// <summary>
        /// Set by the first Awake or by the Instance getter's scene search. Later instances leave
        /// it unchanged.
        /// </summary>
        protected static PhotonEngine _instance;

        /// <summary>
        /// Receiver for the forwarded Photon events. While it is null, those events are dropped.
        /// </summary>
        private BaseCallback callback;

        /// <summary>
        /// Set only after the logout request succeeds, so the next quit attempt in LoginOut passes
        /// straight through.
        /// </summary>
        private bool isQuit;

        public static PhotonEngine Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = (FindObjectOfType(typeof(PhotonEngine)) as PhotonEngine);
                    if (_instance == null)
                    {
                        // The loaded object's reference is only renamed here. _instance gets set
                        // only if this prefab carries a PhotonEngine whose Awake runs during
                        // Instantiate.
                        GameObject gameObject = Instantiate(Resources.Load<GameObject>("SingletonPrefabs/PhotonEngine"));
                        gameObject.name = "PhotonEngine";
                    }
                }
                return _instance;
            }
        }

        public BaseCallback Callback
        {
            get
            {
                return callback;
            }
            set
            {
                callback = value;
            }
        }

        #region Unity回调

        public virtual void Awake()
        {
            // Registered on every instance, so each one can veto quitting through LoginOut.
            Application.wantsToQuit += LoginOut;
            DontDestroyOnLoad(gameObject);
            // The first instance to wake keeps the singleton slot. A later instance still persists
            // across scenes but does not replace it.
            if (_instance == null)
            {
                _instance = this;
            }
        }

        public void Start()
        {

        }

        public void Update()
        {

        }

        #endregion
        public void Connect()
        {
            // All users of one school share one lobby, for example school "12" gives
            // "TalkyDesk_12".
            lobby = new TypedLobby("TalkyDesk_" + DataManager.Instance.LoginData.data.school, LobbyType.Default);

            PhotonNetwork.NickName = DataManager.Instance.LoginData.data.username;
            // The account is the Photon UserId, which RejoinRoom, expected users in CreateRoom and
            // IsExistStudent all match against.
            PhotonNetwork.NetworkingClient.UserId = DataManager.Instance.LoginData.data.account;
            // Must be set before ConnectUsingSettings so the connection uses this serialization
            // protocol.
            PhotonNetwork.NetworkingClient.SerializationProtocol = SerializationProtocol.GpBinaryV16;


            //设置本地玩家自定义属性
            Player localPlayer = PhotonNetwork.LocalPlayer;
            // Set before connecting so these properties travel with the player when it joins a
            // room. Others read type, avatar and username from them.
            Hashtable hashtable = new Hashtable();
            hashtable.Add(PropertyKey.Instance.Account_Type, DataManager.Instance.LoginData.data.type);
            hashtable.Add(PropertyKey.Instance.Avatar, DataManager.Instance.LoginData.data.avatar);
            hashtable.Add(PropertyKey.Instance.Username, DataManager.Instance.LoginData.data.username);
            localPlayer.CustomProperties = hashtable;
            // A false return means the connect call could not be started. It is only logged, and
            // no callback reports it.
            if (!PhotonNetwork.ConnectUsingSettings(appSettings))
            {
                Debug.LogError("Error while connecting");
            }
        }

        public void JoinLobby()
        {
            PhotonNetwork.JoinLobby(lobby);
        }

        //创建班级房间
        public void TeacherCreateClassRoom(string className, int studentCount, string[] studentsAccount)
        {
            Debug.Log("classname: " + className);

            // One extra slot for the teacher. The byte cast truncates, so 300 students gives 301,
            // which becomes 45. PublishUserId exposes accounts so IsExistStudent can match them.
            RoomOptions roomOptions = new RoomOptions
            {
                MaxPlayers = (byte)(studentCount + 1),
                PublishUserId = true
            };

            // Joins the room if a room with this name already exists, otherwise creates it in the
            // school lobby.
            PhotonNetwork.JoinOrCreateRoom(className, roomOptions, lobby);
        }
        //学生进入班级房间
        public void StudentEnterClassRoom()
        {
            PhotonNetwork.JoinRoom("老师的账号_班级的名称");
        }


        //创建游戏房间
        public void TeacherCreateGameRoom(string roomName, int studentCount, string[] studentsAccount, Dictionary<int, List<string>> teams)
        {
            RoomOptions roomOptions = new RoomOptions
            {
                MaxPlayers = (byte)(studentCount + 1),
                PublishUserId = true,
                IsVisible = true
            };
            // The student accounts are passed as expected users, which reserves slots for those
            // UserIds. IsVisible lets the room show up in the lobby's room list.
            PhotonNetwork.CreateRoom(roomName, roomOptions, lobby, studentsAccount);
        }

        //学生进入游戏房间
        public void StudentJoinGameRoom(string roomName)
        {
            PhotonNetwork.JoinRoom(roomName);
        }

        /// <summary>
        /// ReJoin a room, return to a game you were already active in, using your userID.
        /// </summary>
        /// <param name="roomName"></param>
        public void StudentRejoinGameRoom(string roomName)
        {
            PhotonNetwork.RejoinRoom(roomName);
        }

        public bool IsConnected()
        {
            return PhotonNetwork.IsConnected;
        }

        public bool InRoom()
        {
            return PhotonNetwork.InRoom;
        }

        public void LeaveRoom()
        {
            // Closes the room before leaving so no one else can join it. This needs an active
            // room, because CurrentRoom is dereferenced.
            PhotonNetwork.CurrentRoom.IsOpen = false;
            var bl = PhotonNetwork.LeaveRoom();
            Debug.Log("离开房间：" + bl);
        }

        public bool InLobby()
        {
            return PhotonNetwork.InLobby;
        }

        public string GetCurrentLobby()
        {
            return PhotonNetwork.CurrentLobby.Name;
        }

        /// <summary>
        /// Keyed by actor number, not by account.
        /// </summary>
        public Dictionary<int, Player> GetPlayers()
        {
            Debug.Log($"player count: {PhotonNetwork.CurrentRoom.PlayerCount}");
            return PhotonNetwork.CurrentRoom.Players;
        }

        public string GetCurrentRoom()
        {
            return PhotonNetwork.CurrentRoom.Name;
        }

        public void DisConnected()
        {
            PhotonNetwork.Disconnect();
        }

        public bool IsExistStudent(string userid)
        {
            List<Player> players = new List<Player>(PhotonNetwork.CurrentRoom.Players.Values);
            // Linear scan by UserId. It only finds other players because the rooms are created
            // with PublishUserId.
            return players.Find(p => p.UserId == userid) != null;
        }

        public void UpdateRoomProperties(string key, object value)
        {
            Hashtable properties = new Hashtable();
            properties.Add(key, value);
            // Passing null expected properties makes this an unconditional write of the single
            // key. Every client then gets OnRoomPropertiesUpdate.
            PhotonNetwork.CurrentRoom.SetCustomProperties(properties, null);
        }

        #region 回调

        public override void OnConnected()
        {
            base.OnConnected();
            // Unlike the other overrides, this one also calls the base implementation before
            // forwarding.
            if (Callback != null)
                Callback.OnConnected();
        }

        public override void OnConnectedToMaster()
        {
            Debug.Log("OnConnectedToMaster");

            if (Callback != null)
                Callback.OnConnectedToMaster();
        }

        public override void OnDisconnected(DisconnectCause cause)
        {
            if (Callback != null)
            {
                Callback.OnDisconnected(cause);
            }
            Debug.Log("OnDisconnected(" + cause + ")");
        }

        public override void OnCustomAuthenticationResponse(Dictionary<string, object> data)
        {
        }

        public override void OnCustomAuthenticationFailed(string debugMessage)
        {
        }

        public override void OnRegionListReceived(RegionHandler regionHandler)
        {
            Debug.Log("OnRegionListReceived");
            // Pings the regions to find the lowest-latency one. The completion handler does
            // nothing with the result.
            regionHandler.PingMinimumOfRegions(OnRegionPingCompleted, null);
        }

        public override void OnRoomListUpdate(List<RoomInfo> roomList)
        {
            foreach (var item in roomList)
            {
                Debug.Log(item.ToStringFull());
            }
        }

        public override void OnLobbyStatisticsUpdate(List<TypedLobbyInfo> lobbyStatistics)
        {
        }

        public override void OnJoinedLobby()
        {
            Debug.Log("当前大厅：" + PhotonNetwork.CurrentLobby.Name);
            // Forwarded only after logging the lobby name, which is the school lobby built by
            // Connect.
            if (Callback != null)
                Callback.OnJoinLobby();
        }

        public override void OnLeftLobby()
        {

        }

        public override void OnFriendListUpdate(List<FriendInfo> friendList)
        {

        }

        public override void OnCreatedRoom()
        {
            if (Callback != null)
                Callback.OnCreatedRoom();
            Debug.Log("创建了房间");
        }

        public override void OnCreateRoomFailed(short returnCode, string message)
        {
            if (Callback != null)
                Callback.OnCreateRoomFailed(returnCode, message);
        }

        public override void OnJoinedRoom()
        {
            Debug.Log("OnJoinedRoom: " + PhotonNetwork.CurrentRoom.Name);
            if (Callback != null)
                Callback.OnJoinedRoom();

            // Runs after the BaseCallback has been notified, so any handler code runs before the
            // player setup.
            RPCTool.Get.SetPlayer();

            // Every client that joins writes Room_State 0, including a student joining a room
            // already in use.
            UpdateRoomProperties(PropertyKey.Instance.Room_State, 0);
        }

        public override void OnJoinRoomFailed(short returnCode, string message)
        {
            if (Callback != null)
                Callback.OnJoinRoomFailed(returnCode, message);
        }

        public override void OnJoinRandomFailed(short returnCode, string message)
        {
            Debug.Log("OnJoinRandomFailed");
        }

        public override void OnLeftRoom()
        {
            if (Callback != null)
            {
                Callback.OnLeftRoom();
            }
        }

        void OnRegionPingCompleted(RegionHandler regionHandler)
        {
        }

        #endregion

        #region 回调

        public override void OnPlayerEnteredRoom(Photon.Realtime.Player newPlayer)
        {
            if (Callback != null)
                Callback.OnPlayerEnteredRoom(newPlayer);

        }

        public override void OnPlayerLeftRoom(Photon.Realtime.Player otherPlayer)
        {
            if (Callback != null)
                Callback.OnPlayerLeftRoom(otherPlayer);

            // OLGame is notified separately from the BaseCallback, and only when an OLGame
            // instance exists.
            if (OLGame.Instance != null)
                OLGame.Instance.PlayerLeftRoom(otherPlayer);
        }

        public override void OnRoomPropertiesUpdate(Hashtable propertiesThatChanged)
        {
            if (Callback != null)
                Callback.OnRoomPropertiesUpdate(propertiesThatChanged);
        }

        public override void OnPlayerPropertiesUpdate(Player targetPlayer, Hashtable changedProps)
        {
        }

        public override void OnMasterClientSwitched(Photon.Realtime.Player newMasterClient)
        {
        }

        #endregion

        private void OnDestroy()
        {
            // Unregisters from Photon first, so the disconnect below raises no callback into this
            // destroyed component.
            PhotonNetwork.RemoveCallbackTarget(this);
            //离开游戏时退出photon
            if (PhotonNetwork.IsConnected)
            {
                PhotonNetwork.Disconnect();
            }
        }

        private void OnApplicationQuit()
        {

        }

        /// <summary>
        /// Handler for Application.wantsToQuit, where returning false cancels the quit. With no
        /// login data it returns true and the app quits at once.
        /// </summary>
        private bool LoginOut()
        {
            bool check = true;
            if (DataManager.Instance.LoginData != null)
            {
                // This is the second pass after a successful logout, so the quit is allowed.
                if (isQuit)
                {
                    return check;
                }
                // Shows a confirmation dialog and cancels this quit attempt. The actual quit
                // happens only from the confirm action below.
                UnityUISingleton<TipSingleton>.Instance.Show("提示", "是否确认退出？", "确定", delegate
                {
                    UnityUISingleton<TipSingleton>.Instance.Show("提示", "正在为您退出程序，请稍等...", "", delegate { }, false, true);
                    //退出登录，记录退出时间
                    string timeStamp = ToolFunManager.Instance.GetTimeStamp(true);
                    // The request is signed with an MD5 of the secret id joined with the current
                    // timestamp, and the timestamp is sent along so the server can verify it.
                    string safekey = ToolFunManager.Instance.UserMd5(URLManager.Instance.secretid + timeStamp);
                    WWWForm form = UnityWebRequestMgr.Instance.GetForm(new string[] { "safekey", "timestamp", "account", "deviceid" },
                        new string[] { safekey, timeStamp, DataManager.Instance.LoginData.data.account, SystemInfo.deviceUniqueIdentifier });
                    // The UnityWebRequest error is empty on success. On failure the error is
                    // logged and the app stays open until the user tries again.
                    UnityWebRequestMgr.Instance.Post(URLManager.Instance.loginOutURL, form, delegate (UnityWebRequest uwr)
                    {
                        if (string.IsNullOrEmpty(uwr.error))
                        {
                            isQuit = true;
                            // Unsubscribes before calling Application.Quit so this handler does
                            // not show the dialog again during that quit.
                            Application.wantsToQuit -= LoginOut;
                            Application.Quit();
                        }
                        else
                        {
                            Debug.Log("退出失败：" + uwr.error);
                        }
                    });
                }, true, true);
                check = false;
            }

            return check;
        }

    }
}
