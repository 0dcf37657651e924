// Stand-in for the Photon server and Photon Realtime's client (Photon.Realtime): one in-process server holds
// the rooms by name (unique across lobbies, not listed in lobbies) and the clients, the app's and students'.
// An operation takes effect at once on the server and in the caller's state; clients hear of it through
// their Events (PUN queues the local client's for the next frame) and their RPC hook.
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using Photon.Pun;

namespace Photon.Realtime
{
    /// <summary>A client's connection state; PhotonNetwork.NetworkingClient is the local one.</summary>
    public class LoadBalancingClient
    {
        /// <summary>Set for the students' clients (other programs in reality).</summary>
        internal bool remote;
        internal Action<Action<MonoBehaviourPunCallbacks>> Events;
        internal Action<string, object[]> Rpc;

        public LoadBalancingClient()
        {
            LocalPlayer = new Player { client = this };
        }

        public string UserId { get; set; }
        public SerializationProtocol SerializationProtocol { get; set; } = SerializationProtocol.GpBinaryV18;
        public Player LocalPlayer { get; internal set; }
        public bool IsConnected { get; internal set; }
        public bool InLobby { get; internal set; }
        public TypedLobby CurrentLobby { get; internal set; }
        public Room CurrentRoom { get; internal set; }
        public bool InRoom => CurrentRoom != null;

        internal void Post(Action<MonoBehaviourPunCallbacks> callback) => Events?.Invoke(callback);
    }

    /// <summary>The server: rooms, join rules, and who hears of what.</summary>
    internal static class GameServer
    {
        internal static readonly Dictionary<string, Room> Rooms = new Dictionary<string, Room>();
        internal static readonly List<LoadBalancingClient> Clients = new List<LoadBalancingClient>();

        internal static void Connect(LoadBalancingClient c)
        {
            c.UserId = string.IsNullOrEmpty(c.UserId) ? Guid.NewGuid().ToString() : c.UserId;
            c.IsConnected = true;
            Clients.Add(c);
        }

        internal static void Disconnect(LoadBalancingClient c)
        {
            if (c.InRoom)
            {
                Leave(c);
            }
            c.IsConnected = c.InLobby = false;
            Clients.Remove(c);
        }

        /// <summary>Creates the room and enters it; false when the name is taken.</summary>
        internal static bool Create(LoadBalancingClient c, string name, RoomOptions o, string[] expectedUsers)
        {
            if (Rooms.ContainsKey(name))
            {
                return false;
            }
            o = o ?? new RoomOptions();
            Rooms[name] = new Room
            {
                name = name, maxPlayers = o.MaxPlayers, isOpen = o.IsOpen, publishUserId = o.PublishUserId,
                ExpectedUsers = expectedUsers?.Where(u => !string.IsNullOrEmpty(u)).Distinct().ToArray()
            };
            Enter(c, Rooms[name], true, 0);
            return true;
        }

        /// <summary>Enters an existing room if the rules allow; returns 0 or Photon's error code.</summary>
        internal static short Join(LoadBalancingClient c, string name, bool rejoin, out string message)
        {
            string uid = c.UserId;
            int actor = 0;
            bool returning = Rooms.TryGetValue(name, out Room room) && room.former.TryGetValue(uid, out actor);
            // Expected users who are not in the room keep their seats.
            int reserved = room?.ExpectedUsers?.Count(u => u != uid && room.Players.Values.All(p => p.userId != u)) ?? 0;
            (short code, message) = room == null ? ((short)32758, "Game does not exist")
                : room.Players.Values.Any(p => p.userId == uid) ? ((short)32746, "Join failed: a player with the same UserId is already in the game")
                : !room.IsOpen && !(rejoin && returning) ? ((short)32764, "Game closed")
                : room.MaxPlayers > 0 && room.PlayerCount + reserved >= room.MaxPlayers ? ((short)32765, "Game full")
                : ((short)0, null);
            if (code == 0)
            {
                Enter(c, room, false, rejoin ? actor : 0);
            }
            return code;
        }

        /// <summary>A rejoining user gets back its old actor number, others the next one.</summary>
        static void Enter(LoadBalancingClient c, Room room, bool created, int actor)
        {
            Player p = c.LocalPlayer;
            p.room = room;
            p.userId = c.UserId;
            p.ActorNumber = actor > 0 ? actor : ++room.lastActor;
            room.Players[p.ActorNumber] = p;
            room.former[c.UserId] = p.ActorNumber;
            room.masterId = room.GetPlayer(room.masterId) == null ? p.ActorNumber : room.masterId;
            c.CurrentRoom = room;
            c.InLobby = false;
            if (created)
            {
                c.Post(cb => cb.OnCreatedRoom());
            }
            c.Post(cb => cb.OnJoinedRoom());
            foreach (Player other in room.Players.Values.Where(o => o != p).ToList())
            {
                other.client.Post(cb => cb.OnPlayerEnteredRoom(p));
            }
        }

        /// <summary>An empty room is removed; else, if the master left, the lowest actor becomes master.</summary>
        internal static void Leave(LoadBalancingClient c)
        {
            Room room = c.CurrentRoom;
            Player p = c.LocalPlayer;
            room.Players.Remove(p.ActorNumber);
            c.CurrentRoom = null;
            Player master = room.masterId == p.ActorNumber && room.PlayerCount > 0 ? room.GetPlayer(room.masterId = room.Players.Keys.Min()) : null;
            if (c.remote)
            {
                // The others keep the old Player as it was; the student's program starts a new one.
                c.LocalPlayer = new Player { client = c, NickName = p.NickName, CustomProperties = p.CustomProperties };
            }
            else
            {
                p.ActorNumber = -1;
                p.room = null;
            }
            if (room.PlayerCount == 0)
            {
                room.removed = Rooms.Remove(room.Name);
            }
            foreach (Player other in room.Players.Values.ToList())
            {
                if (master != null)
                {
                    other.client.Post(cb => cb.OnMasterClientSwitched(master));
                }
                other.client.Post(cb => cb.OnPlayerLeftRoom(p));
            }
        }

    }
}
