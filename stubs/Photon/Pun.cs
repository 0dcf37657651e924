// Stand-in for Photon PUN 2 (Photon.Pun): PhotonNetwork over the in-process server (Server.cs), callback
// targets, PhotonView RPCs and [PunRPC]. Callbacks and RPCs from other clients are queued and run from the
// frame loop (Engine.FrameHooks), each through Engine.Guard; what is queued during a frame runs the next.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Photon.Realtime;
using UnityEngine;

namespace Photon.Pun
{
    [AttributeUsage(AttributeTargets.Method)]
    public class PunRPC : Attribute
    {
    }

    /// <summary>
    /// Only All and Others exist in this stub. PUN's RpcTarget also has MasterClient, buffered and
    /// via-server targets.
    /// </summary>
    public enum RpcTarget
    {
        All,
        Others
    }

    /// <summary>Registers itself for PUN callbacks while enabled; override the ones needed.</summary>
    public class MonoBehaviourPunCallbacks : MonoBehaviour
    {
        public virtual void OnEnable() => PhotonNetwork.AddCallbackTarget(this);
        public virtual void OnDisable() => PhotonNetwork.RemoveCallbackTarget(this);

        public virtual void OnConnected()
        {
        }

        public virtual void OnConnectedToMaster()
        {
        }

        public virtual void OnDisconnected(DisconnectCause cause)
        {
        }

        public virtual void OnCustomAuthenticationResponse(Dictionary<string, object> data)
        {
        }

        public virtual void OnCustomAuthenticationFailed(string debugMessage)
        {
        }

        public virtual void OnRegionListReceived(RegionHandler regionHandler)
        {
        }

        public virtual void OnRoomListUpdate(List<RoomInfo> roomList)
        {
        }

        public virtual void OnLobbyStatisticsUpdate(List<TypedLobbyInfo> lobbyStatistics)
        {
        }

        public virtual void OnJoinedLobby()
        {
        }

        public virtual void OnLeftLobby()
        {
        }

        public virtual void OnFriendListUpdate(List<FriendInfo> friendList)
        {
        }

        public virtual void OnCreatedRoom()
        {
        }

        public virtual void OnCreateRoomFailed(short returnCode, string message)
        {
        }

        public virtual void OnJoinedRoom()
        {
        }

        public virtual void OnJoinRoomFailed(short returnCode, string message)
        {
        }

        public virtual void OnJoinRandomFailed(short returnCode, string message)
        {
        }

        public virtual void OnLeftRoom()
        {
        }

        public virtual void OnPlayerEnteredRoom(Player newPlayer)
        {
        }

        public virtual void OnPlayerLeftRoom(Player otherPlayer)
        {
        }

        public virtual void OnRoomPropertiesUpdate(ExitGames.Client.Photon.Hashtable propertiesThatChanged)
        {
        }

        public virtual void OnPlayerPropertiesUpdate(Player targetPlayer, ExitGames.Client.Photon.Hashtable changedProps)
        {
        }

        public virtual void OnMasterClientSwitched(Player newMasterClient)
        {
        }
    }

    public class PhotonView : MonoBehaviour
    {
        /// <summary>All runs here at once; the other clients in the room get it too.</summary>
        public void RPC(string methodName, RpcTarget target, params object[] parameters)
        {
            if (Sendable(methodName) && target == RpcTarget.All)
            {
                Execute(methodName, parameters);
            }
            foreach (Player p in PhotonNetwork.PlayerList.Where(p => !p.IsLocal))
            {
                p.client.Rpc?.Invoke(methodName, Copy(parameters));
            }
        }

        /// <summary>Runs here at once for the local player, else goes to that player's client if in the room.</summary>
        public void RPC(string methodName, Player targetPlayer, params object[] parameters)
        {
            if (Sendable(methodName) && targetPlayer == PhotonNetwork.LocalPlayer)
            {
                Execute(methodName, parameters);
            }
            else if (targetPlayer != null && PhotonNetwork.CurrentRoom?.GetPlayer(targetPlayer.ActorNumber) == targetPlayer)
            {
                targetPlayer.client.Rpc?.Invoke(methodName, Copy(parameters));
            }
        }

        static object[] Copy(object[] args) => (object[])(args ?? new object[0]).Clone();

        static bool Sendable(string methodName)
        {
            if (!PhotonNetwork.InRoom)
            {
                Debug.LogWarning("RPCs can only be sent in rooms. Call of \"" + methodName + "\" gets executed locally only, if at all.");
            }
            return PhotonNetwork.InRoom;
        }

        void Execute(string method, object[] args)
        {
            if (!Invoke(method, args ?? new object[0]))
            {
                Missing(method, args, name);
            }
        }

        /// <summary>An RPC from another client, run on every local view that has the method.</summary>
        internal static void Receive(string method, object[] args)
        {
            // PUN delivers an RPC only to the PhotonView with the sender's ViewID. This stub
            // instead runs it on every PhotonView in the scene that has a matching [PunRPC]
            // method, and logs an error only when none has one.
            if (!Engine.FindObjectsOfType(typeof(PhotonView)).Cast<PhotonView>().ToList().Aggregate(false, (found, v) => v.Invoke(method, args) | found))
            {
                Missing(method, args, "any PhotonView");
            }
        }

        static void Missing(string method, object[] args, string where) =>
            Debug.LogError($"RPC method '{method}' taking {args?.Length ?? 0} argument(s) not found on {where}. Implement it as non-static and apply [PunRPC].");

        /// <summary>Calls each [PunRPC] method of that name and arity, whatever its access, on this object's scripts.</summary>
        bool Invoke(string method, object[] args)
        {
            bool found = false;
            foreach (MonoBehaviour mb in GetComponents<MonoBehaviour>())
            {
                var seen = new HashSet<MethodInfo>();
                for (Type t = mb.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        ParameterInfo[] ps = m.GetParameters();
                        // Methods match here by name and argument count only, and string arguments
                        // are then parsed to the parameter type. PUN also checks that the argument
                        // types fit, and it does not convert strings.
                        if (m.Name == method && ps.Length == args.Length && Attribute.IsDefined(m, typeof(PunRPC)) && seen.Add(m.GetBaseDefinition()))
                        {
                            found = true;
                            Engine.Guard(() => m.Invoke(mb, args.Select((a, i) => Coerce(a, ps[i].ParameterType)).ToArray()));
                        }
                    }
                }
            }
            return found;
        }

        /// <summary>A string is parsed when the parameter wants another type ("3" to int).</summary>
        static object Coerce(object arg, Type type) => !(arg is string s) || type.IsAssignableFrom(typeof(string)) ? arg
            : type.IsEnum ? Enum.Parse(type, s) : Convert.ChangeType(s, type, CultureInfo.InvariantCulture);
    }

    public static class PhotonNetwork
    {
        static readonly List<object> targets = new List<object>();
        static readonly Queue<Action> queue = new Queue<Action>();

        static PhotonNetwork()
        {
            Reset();
            Engine.FrameHooks += () =>
            {
                for (int n = queue.Count; n > 0 && queue.Count > 0; n--)
                {
                    queue.Dequeue()();
                }
            };
        }

        public static LoadBalancingClient NetworkingClient { get; private set; }
        public static Player LocalPlayer => NetworkingClient.LocalPlayer;
        public static bool IsConnected => NetworkingClient.IsConnected;
        public static bool InLobby => NetworkingClient.InLobby;
        public static bool InRoom => NetworkingClient.InRoom;
        public static TypedLobby CurrentLobby => NetworkingClient.CurrentLobby;
        public static Room CurrentRoom => NetworkingClient.CurrentRoom;
        public static Player MasterClient => CurrentRoom?.GetPlayer(CurrentRoom.MasterClientId);
        public static Player[] PlayerList => CurrentRoom?.Players.Values.OrderBy(p => p.ActorNumber).ToArray() ?? new Player[0];

        public static string NickName
        {
            get => LocalPlayer.NickName;
            set => LocalPlayer.NickName = value;
        }

        public static void AddCallbackTarget(object target)
        {
            if (!targets.Contains(target))
            {
                targets.Add(target);
            }
        }

        public static void RemoveCallbackTarget(object target) => targets.Remove(target);

        /// <summary>Queues a callback for the targets registered when it runs, skipping destroyed ones.</summary>
        static void Post(Action<MonoBehaviourPunCallbacks> callback) => queue.Enqueue(() =>
        {
            foreach (MonoBehaviourPunCallbacks cb in targets.OfType<MonoBehaviourPunCallbacks>().ToList())
            {
                if (cb != null && targets.Contains(cb))
                {
                    Engine.Guard(() => callback(cb));
                }
            }
        });

        public static bool ConnectUsingSettings(AppSettings appSettings)
        {
            if (IsConnected || appSettings == null)
            {
                Debug.LogError(IsConnected ? "ConnectUsingSettings() failed. Can only connect while in state 'Disconnected'." : "ConnectUsingSettings() failed. The appSettings can't be null.");
                return false;
            }
            GameServer.Connect(NetworkingClient);
            Post(cb => cb.OnConnected());
            Post(cb => cb.OnConnectedToMaster());
            return true;
        }

        /// <summary>Leaves the room if in one (OnLeftRoom), then OnDisconnected.</summary>
        public static void Disconnect()
        {
            if (InRoom)
            {
                Post(cb => cb.OnLeftRoom());
            }
            if (IsConnected)
            {
                GameServer.Disconnect(NetworkingClient);
                Post(cb => cb.OnDisconnected(DisconnectCause.DisconnectByClientLogic));
            }
        }

        public static bool JoinLobby(TypedLobby typedLobby)
        {
            if (!IsConnected || InRoom)
            {
                Debug.LogError("JoinLobby() failed. Can only join a lobby when connected to the Master Server.");
                return false;
            }
            NetworkingClient.CurrentLobby = typedLobby ?? TypedLobby.Default;
            NetworkingClient.InLobby = true;
            // No OnRoomListUpdate ever follows in this stub, since rooms are never listed in its
            // lobbies. PUN sends the room list after a default-type lobby is joined.
            Post(cb => cb.OnJoinedLobby());
            return true;
        }

        /// <summary>Matchmaking needs the Master Server, i.e. connected and not in a room.</summary>
        static bool Ready(string operation, string roomName)
        {
            string error = !IsConnected || InRoom ? "Client is not on Master Server or not yet ready to call operations. Wait for callback: OnJoinedLobby or OnConnectedToMaster."
                : roomName == "" ? "A roomname is required." : null;
            if (error != null)
            {
                Debug.LogError(operation + " failed. " + error);
            }
            return error == null;
        }

        static bool Create(string roomName, RoomOptions options, string[] expectedUsers) =>
            GameServer.Create(NetworkingClient, roomName ?? Guid.NewGuid().ToString(), options, expectedUsers);

        public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby, string[] expectedUsers)
        {
            if (!Ready("CreateRoom", roomName))
            {
                return false;
            }
            if (!Create(roomName, roomOptions, expectedUsers))
            {
                Post(cb => cb.OnCreateRoomFailed(32766, "A game with the specified id already exist."));
            }
            return true;
        }

        public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby) =>
            Ready("JoinOrCreateRoom", roomName ?? "") && (Create(roomName, roomOptions, null) || Join(roomName, false));

        public static bool JoinRoom(string roomName) => Ready("JoinRoom", roomName ?? "") && Join(roomName, false);

        /// <summary>Like JoinRoom, but a user who was in the room gets in while it is closed, with its old actor number.</summary>
        public static bool RejoinRoom(string roomName) => Ready("RejoinRoom", roomName ?? "") && Join(roomName, true);

        static bool Join(string roomName, bool rejoin)
        {
            short code = GameServer.Join(NetworkingClient, roomName, rejoin, out string message);
            if (code != 0)
            {
                Post(cb => cb.OnJoinRoomFailed(code, message));
            }
            return true;
        }

        /// <summary>Back on the Master Server, not in a lobby: OnLeftRoom, then OnConnectedToMaster.</summary>
        public static bool LeaveRoom()
        {
            if (!InRoom)
            {
                Debug.LogWarning("PhotonNetwork.CurrentRoom is null. You don't have to call LeaveRoom() when you're not in one.");
                return false;
            }
            GameServer.Leave(NetworkingClient);
            Post(cb => cb.OnLeftRoom());
            Post(cb => cb.OnConnectedToMaster());
            return true;
        }

        /// <summary>A new local client; forgets the callback targets and whatever is queued (tests).</summary>
        internal static void Reset()
        {
            targets.Clear();
            queue.Clear();
            NetworkingClient = new LoadBalancingClient { Events = Post, Rpc = (method, args) => queue.Enqueue(() =>
            {
                if (InRoom)
                {
                    PhotonView.Receive(method, args);
                }
            }) };
        }
    }
}
