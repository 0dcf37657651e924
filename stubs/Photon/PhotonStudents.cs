// Stand-in only, no Photon counterpart: the students' programs, which in reality are other Photon clients.
// Tests and the example host use them to join the teacher's room, leave, rejoin and send RPCs.
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Photon.Realtime;
using UnityEngine;

namespace Photon.Pun
{
    /// <summary>Test/host API of the stand-in: students' clients on the in-process server.</summary>
    public static class PhotonStudents
    {
        static readonly Dictionary<string, StudentClient> students = new Dictionary<string, StudentClient>();

        /// <summary>The student's client (made on first use) joins the teacher's current room.</summary>
        public static StudentClient Join(string account, string name)
        {
            if (!students.TryGetValue(account, out StudentClient s))
            {
                students[account] = s = new StudentClient(account);
            }
            s.Join(PhotonNetwork.CurrentRoom, name);
            return s;
        }

        public static StudentClient Find(string account) => students.TryGetValue(account, out StudentClient s) ? s : null;

        /// <summary>Clears the whole server: rooms, students, the local connection, callback targets and queues.</summary>
        public static void Reset()
        {
            students.Clear();
            GameServer.Rooms.Clear();
            GameServer.Clients.Clear();
            PhotonNetwork.Reset();
        }
    }

    /// <summary>One student's program: its player, its room and the RPCs it got.</summary>
    public sealed class StudentClient
    {
        readonly LoadBalancingClient client = new LoadBalancingClient { remote = true };
        string lastRoom;

        internal StudentClient(string account)
        {
            client.UserId = Account = account;
            client.Rpc = (method, args) =>
            {
                Received.Add((method, args));
                Log("<- " + method + "(" + args.ToStringFull() + ")");
            };
        }

        public string Account { get; }
        public Player Player => client.LocalPlayer;
        public int ActorNumber => Player.ActorNumber;
        public Room Room => client.CurrentRoom;
        public bool InRoom => client.InRoom;
        public List<(string Method, object[] Args)> Received { get; } = new List<(string Method, object[] Args)>();

        void Log(string message) => Debug.Log("[student " + Account + "] " + message);

        /// <summary>Sets the player properties a student's program sets, then joins the room under the join rules.</summary>
        internal void Join(Room room, string name)
        {
            Player.NickName = name;
            Player.CustomProperties = new Hashtable { { "account_type", "student" }, { "avatar", "https://assets.example/avatars/" + Account + ".png" }, { "username", name } };
            if (room == null || room == Room)
            {
                Log(room == null ? "cannot join: the teacher is not in a room" : "is already in " + room.Name);
                return;
            }
            Enter(room.Name, false);
        }

        bool Enter(string roomName, bool rejoin)
        {
            if (!client.IsConnected)
            {
                GameServer.Connect(client);
            }
            Leave();
            short code = GameServer.Join(client, roomName, rejoin, out string message);
            lastRoom = code == 0 ? roomName : lastRoom;
            Log(code == 0 ? (rejoin ? "rejoined " : "joined ") + roomName + " as actor " + ActorNumber : "cannot join " + roomName + ": " + message + " (" + code + ")");
            return code == 0;
        }

        /// <summary>Leaves its room; the others get OnPlayerLeftRoom.</summary>
        public void Leave()
        {
            if (InRoom)
            {
                Log("left " + Room.Name);
                GameServer.Leave(client);
            }
        }

        /// <summary>Goes back into the room it last joined, even a closed one.</summary>
        public bool Rejoin() => lastRoom != null && !InRoom && Enter(lastRoom, true);

        /// <summary>Sends an RPC to the room's master client (the teacher), which runs it from its frame loop.</summary>
        public void Rpc(string method, params object[] args)
        {
            Log("-> " + method + "(" + args.ToStringFull() + ")" + (InRoom ? "" : " not sent: not in a room"));
            Room?.GetPlayer(Room.MasterClientId).client.Rpc?.Invoke(method, (object[])args.Clone());
        }
    }
}
