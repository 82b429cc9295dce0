// Stand-in for the Monobit network engine's connection and rooms (the game's server cannot be had):
// connecting succeeds at once; rooms live in memory (create, join by name and password, leave, the
// room list, open/close, custom parameters of rooms and players, the players and their host). A
// room that another player makes or joins is stood in only by JoinAsOtherPlayer, called by the
// host's script or a test.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace MonobitEngineBase
{
    public partial class MonobitNetwork
    {
        static readonly List<MonobitEngine.Room> rooms = new List<MonobitEngine.Room>();
        static int lastPlayerId;
        static string localName = string.Empty;

        static MonobitNetwork()
        {
            UnityEngine.PlayerLoop.Resetting += () =>
            {
                rooms.Clear();
                lastPlayerId = 0;
                localName = string.Empty;
                room = null;
                player = null;
                isConnect = isHost = false;
            };
        }

        /// <summary>The local player's name, sent with the player when it connects.</summary>
        public static string playerName
        {
            get { return localName; }
            set { localName = value ?? string.Empty; if (player != null) player.name = localName; }
        }

        /// <summary>The local player while connected; null offline.</summary>
        public static MonobitEngine.MonobitPlayer player { get; private set; }

        /// <summary>The room the local player is in; null outside a room.</summary>
        public static MonobitEngine.Room room { get; private set; }

        public static bool inRoom => room != null;

        public static MonobitEngine.MonobitPlayer host => room?.host;

        public static MonobitEngine.MonobitPlayer[] playerList => room?.players.ToArray() ?? new MonobitEngine.MonobitPlayer[0];

        public static MonobitEngine.MonobitPlayer[] otherPlayersList => playerList.Where(p => p != player).ToArray();

        /// <summary>Connects at once (the server is in this process); true once connected.</summary>
        public static bool ConnectServer()
        {
            if (!isConnect)
            {
                player = new MonobitEngine.MonobitPlayer(++lastPlayerId, localName);
                isConnect = true;
            }
            return true;
        }

        /// <summary>Leaves the room, if any, and drops the connection.</summary>
        public static void DisconnectServer()
        {
            LeaveRoom();
            player = null;
            isConnect = false;
        }

        /// <summary>Every room on the server, as the lobby lists them.</summary>
        public static MonobitEngine.RoomData[] GetRoomData() => rooms.Select(r => new MonobitEngine.RoomData(r)).ToArray();

        /// <summary>Makes a room and enters it as its host; fails offline, inside a room, or when the name is taken.</summary>
        public static bool CreateRoom(string roomName, string password, int maxPlayers)
        {
            if (!isConnect || inRoom || string.IsNullOrEmpty(roomName) || Find(roomName) != null)
            {
                return false;
            }
            rooms.Add(new MonobitEngine.Room(roomName, password, maxPlayers));
            return Enter(Find(roomName), player, password);
        }

        /// <summary>Enters the room of that name; fails offline, inside a room, or when the room is missing, closed, full or has another password.</summary>
        public static bool JoinRoom(string roomName, string password)
        {
            return isConnect && !inRoom && Enter(Find(roomName), player, password);
        }

        /// <summary>Leaves the room; the next player hosts it, and the last one out removes it.</summary>
        public static void LeaveRoom()
        {
            if (room == null)
            {
                return;
            }
            room.players.Remove(player);
            if (room.players.Count == 0)
            {
                rooms.Remove(room);
            }
            room = null;
            isHost = false;
        }

        public static void SetPlayerCustomParameters(Hashtable parameters)
        {
            foreach (DictionaryEntry e in parameters) player.customParameters[e.Key] = e.Value;
        }

        /// <summary>
        /// Another player joins the room of that name, or makes it and hosts it when there is none.
        /// Returns that player (whose custom parameters the caller may set), or null when the room
        /// is closed, full or has another password.
        /// </summary>
        public static MonobitEngine.MonobitPlayer JoinAsOtherPlayer(string roomName, string password, string name)
        {
            if (Find(roomName) == null)
            {
                rooms.Add(new MonobitEngine.Room(roomName, password, 0));
            }
            var other = new MonobitEngine.MonobitPlayer(++lastPlayerId, name);
            return Enter(Find(roomName), other, password) ? other : null;
        }

        static MonobitEngine.Room Find(string roomName) => rooms.FirstOrDefault(r => r.name == roomName);

        static bool Enter(MonobitEngine.Room target, MonobitEngine.MonobitPlayer who, string password)
        {
            if (target == null || !target.open || target.password != (password ?? string.Empty)
                || (target.maxPlayers > 0 && target.playerCount >= target.maxPlayers))
            {
                return false;
            }
            target.players.Add(who);
            if (who == player)
            {
                room = target;
            }
            isHost = room != null && room.host == player;
            return true;
        }
    }
}

namespace MonobitEngine
{
    public class MonobitNetwork : MonobitEngineBase.MonobitNetwork
    {
        MonobitNetwork() { }
    }

    public class MonobitPlayer
    {
        public readonly int ID;
        public string name;
        public readonly Hashtable customParameters = new Hashtable();

        public MonobitPlayer(int id, string name)
        {
            ID = id;
            this.name = name;
        }
    }

    public class Room
    {
        public readonly string name;
        internal readonly string password;
        public readonly int maxPlayers;
        /// <summary>A closed room takes no one in; the game closes it to start the race.</summary>
        public bool open = true;
        public readonly Hashtable customParameters = new Hashtable();
        internal readonly List<MonobitPlayer> players = new List<MonobitPlayer>();

        internal Room(string name, string password, int maxPlayers)
        {
            this.name = name;
            this.password = password ?? string.Empty;
            this.maxPlayers = maxPlayers;
        }

        public int playerCount => players.Count;

        /// <summary>The first player in the room hosts it; when the host leaves, the next one does.</summary>
        public MonobitPlayer host => players.FirstOrDefault();

        public void SetCustomParameters(Hashtable parameters)
        {
            foreach (DictionaryEntry e in parameters) customParameters[e.Key] = e.Value;
        }
    }

    /// <summary>A room as the lobby lists it.</summary>
    public class RoomData
    {
        public readonly string name;
        public readonly bool open;
        public readonly int playerCount;
        /// <summary>0 means no limit.</summary>
        public readonly int maxPlayers;

        internal RoomData(Room room)
        {
            name = room.name;
            open = room.open;
            playerCount = room.playerCount;
            maxPlayers = room.maxPlayers;
        }
    }
}
