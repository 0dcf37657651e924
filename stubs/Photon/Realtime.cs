// Stand-in for Photon Realtime (Photon.Realtime): players, rooms (shared by every client in them),
// room options, lobbies and the small types the callbacks carry. The server itself is in Server.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace Photon.Realtime
{
    public enum LobbyType : byte
    {
        Default = 0,
        SqlLobby = 2,
        AsyncRandomLobby = 3
    }

    public enum DisconnectCause
    {
        None,
        ExceptionOnConnect,
        ServerTimeout,
        ClientTimeout,
        DisconnectByServerLogic,
        DisconnectByClientLogic
    }

    /// <summary>Connection settings; the in-process server needs none.</summary>
    [Serializable]
    public class AppSettings
    {
    }

    [Serializable]
    public class TypedLobby
    {
        public static readonly TypedLobby Default = new TypedLobby();
        public string Name = "";
        public LobbyType Type;

        public TypedLobby()
        {
        }

        public TypedLobby(string name, LobbyType type)
        {
            Name = name ?? "";
            Type = type;
        }
    }

    public class TypedLobbyInfo : TypedLobby
    {
    }

    public class FriendInfo
    {
    }

    public class RoomOptions
    {
        public byte MaxPlayers;
        public bool IsVisible = true;
        public bool IsOpen = true;
        public bool PublishUserId;
    }

    /// <summary>Region pinging; with one local server it completes at once.</summary>
    public class RegionHandler
    {
        public bool PingMinimumOfRegions(Action<RegionHandler> onCompleteCallback, string previousSummary)
        {
            onCompleteCallback?.Invoke(this);
            return true;
        }
    }

    /// <summary>What a lobby's room list shows of a room.</summary>
    public class RoomInfo
    {
        protected internal string name;
        protected internal bool isOpen = true;
        protected internal byte maxPlayers;
        protected internal Hashtable customProperties = new Hashtable();

        public string Name => name;
        public byte MaxPlayers => maxPlayers;
        public Hashtable CustomProperties => customProperties;
        public virtual int PlayerCount => 0;

        public string ToStringFull() => $"Room: '{name}' {(isOpen ? "open" : "closed")} {PlayerCount}/{maxPlayers} players.\ncustomProps: {customProperties.ToStringFull()}";
    }

    /// <summary>A room on the server; every client in it sees this same object.</summary>
    public class Room : RoomInfo
    {
        internal bool publishUserId;
        internal bool removed;
        internal int lastActor;
        internal int masterId;
        /// <summary>Actor numbers of everyone who was ever in the room, by user id.</summary>
        internal readonly Dictionary<string, int> former = new Dictionary<string, int>();

        public Dictionary<int, Player> Players { get; } = new Dictionary<int, Player>();
        public override int PlayerCount => Players.Count;
        public int MasterClientId => masterId;
        public string[] ExpectedUsers { get; internal set; }

        /// <summary>A closed room lets nobody new in; everyone in it gets the change (key 253).</summary>
        public bool IsOpen
        {
            get => isOpen;
            set
            {
                if (isOpen != value && !removed)
                {
                    isOpen = value;
                    Changed(new Hashtable { { (byte)253, value } });
                }
            }
        }

        public Player GetPlayer(int id) => Players.TryGetValue(id, out Player p) ? p : null;

        /// <summary>Merges the string-keyed properties (null removes one), if the expected ones match.</summary>
        public bool SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedProperties = null)
        {
            if (propertiesToSet == null || removed || expectedProperties?.Keys.Any(k => !Equals(customProperties[k], expectedProperties[k])) == true)
            {
                return false;
            }
            var changed = new Hashtable();
            foreach (DictionaryEntry e in propertiesToSet)
            {
                if (e.Key is string key)
                {
                    changed[key] = customProperties[key] = e.Value;
                    if (e.Value == null)
                    {
                        customProperties.Remove(key);
                    }
                }
            }
            Changed(changed);
            return true;
        }

        void Changed(Hashtable changed)
        {
            foreach (Player p in Players.Values.ToList())
            {
                p.client.Post(cb => cb.OnRoomPropertiesUpdate(changed));
            }
        }
    }

    public class Player
    {
        internal LoadBalancingClient client;
        internal Room room;
        internal string userId;

        public int ActorNumber { get; internal set; } = -1;
        public string NickName { get; set; } = "";
        public Hashtable CustomProperties { get; set; } = new Hashtable();
        public bool IsLocal => !client.remote;
        public bool IsMasterClient => room?.GetPlayer(room.masterId) == this;

        /// <summary>Others' user ids show only in rooms that publish them.</summary>
        public string UserId => IsLocal ? client.UserId : room == null || room.publishUserId ? userId : null;

        /// <summary>The player with that actor number in this player's room, or null.</summary>
        public Player Get(int id) => room?.GetPlayer(id);

        public override string ToString() => $"#{ActorNumber:00} '{NickName}'";
    }

    public static class Extensions
    {
        public static string ToStringFull(this IDictionary origin)
        {
            var parts = new List<string>();
            IDictionaryEnumerator e = origin.GetEnumerator();
            while (e.MoveNext())
            {
                parts.Add(e.Key + "=" + (e.Value ?? "null"));
            }
            return "{" + string.Join(", ", parts) + "}";
        }

        public static string ToStringFull<T>(this List<T> data) => string.Join(", ", data.Select(o => o?.ToString() ?? "null"));

        public static string ToStringFull(this object[] data) => string.Join(", ", data.Select(o => o?.ToString() ?? "null"));
    }
}
