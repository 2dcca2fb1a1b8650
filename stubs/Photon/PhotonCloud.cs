// Stand-in for the Photon Cloud (the server side of PUN) and the other players in it: it keeps the rooms,
// records what the local client sends to the others, and lets the host (a test) act as the other players:
// make rooms, join and leave, send RPCs, set properties, instantiate and stream their objects. Not Photon.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public static class PhotonCloud
{
    public const int MaxViewIds = 1000;

    /// <summary>One message the local client sent to the other players.</summary>
    public class Message
    {
        public string kind, name;
        public PhotonTargets target;
        public PhotonPlayer toPlayer, sender;
        public int viewID;
        public object[] args;
        internal PhotonView view;
        public override string ToString() { return kind + " " + name + " to " + (toPlayer != null ? toPlayer.ToString() : target.ToString()); }
    }

    internal static readonly List<Room> rooms = new List<Room>();
    public static readonly List<Message> Sent = new List<Message>();
    static readonly Dictionary<int, int> s_lastViewId = new Dictionary<int, int>();

    internal static void Reset() { rooms.Clear(); Sent.Clear(); s_lastViewId.Clear(); }

    internal static Room FindRoom(string name) { return rooms.FirstOrDefault(r => r.name == name); }

    internal static int AllocateViewID(int ownerId)
    {
        int last;
        s_lastViewId.TryGetValue(ownerId, out last);
        s_lastViewId[ownerId] = ++last;
        return ownerId * MaxViewIds + last;
    }

    internal static void Record(string kind, string name, PhotonTargets target, int viewID)
    {
        Sent.Add(new Message { kind = kind, name = name, target = target, viewID = viewID, sender = PhotonNetwork.player });
    }

    // A player leaves: the master role passes to the lowest remaining actor, an empty room closes.
    internal static void Remove(Room room, PhotonPlayer player)
    {
        room.players.Remove(player);
        if (room.players.Count == 0) { rooms.Remove(room); return; }
        if (room.masterClientId == player.ID) room.masterClientId = room.players.Min(p => p.ID);
    }

    // ---------------------------------------------------------------- the other players (host side)
    /// <summary>A room made by other players, listed in the lobby; the first name is its master.</summary>
    public static Room CreateRoom(string name, Hashtable properties, string[] lobbyProperties, int maxPlayers, params string[] playerNames)
    {
        var room = new Room(name, properties, lobbyProperties, maxPlayers, true, true);
        foreach (string playerName in playerNames)
        {
            var p = new PhotonPlayer(false, room.NextActorId(), playerName);
            if (room.players.Count == 0) room.masterClientId = p.ID;
            room.players.Add(p);
        }
        rooms.Add(room);
        return room;
    }

    /// <summary>Another player joins the local client's room.</summary>
    public static PhotonPlayer AddPlayer(string name)
    {
        Room room = PhotonNetwork.room;
        var p = new PhotonPlayer(false, room.NextActorId(), name);
        room.players.Add(p);
        PhotonNetwork.SendToAll("OnPhotonPlayerConnected", p);
        return p;
    }

    /// <summary>Another player leaves their room: in the local client's room their objects go, and the master role may pass on.</summary>
    public static void RemovePlayer(PhotonPlayer player)
    {
        Room room = rooms.First(r => r.players.Contains(player));
        if (room != PhotonNetwork.room) { Remove(room, player); return; }
        int master = room.masterClientId;
        PhotonNetwork.DestroyOwned(player);
        Remove(room, player);
        PhotonNetwork.SendToAll("OnPhotonPlayerDisconnected", player);
        if (room.masterClientId != master) PhotonNetwork.SendToAll("OnMasterClientSwitched", PhotonPlayer.Find(room.masterClientId));
    }

    /// <summary>Another player's property change arrives.</summary>
    public static void SetProperties(PhotonPlayer player, Hashtable properties)
    {
        Room.Merge(player.customProperties, properties);
        PhotonNetwork.SendToAll("OnPhotonPlayerPropertiesChanged", new object[] { player, properties });
    }

    /// <summary>Another player's RPC on a view arrives here.</summary>
    public static void RPC(PhotonPlayer sender, PhotonView view, string methodName, params object[] parameters)
    {
        PhotonNetwork.ExecuteRPC(view, methodName, parameters, sender);
    }

    /// <summary>Another player's buffered RPC: kept in the room for later joiners, and run here.</summary>
    public static void BufferedRPC(PhotonPlayer sender, PhotonView view, string methodName, params object[] parameters)
    {
        PhotonNetwork.room.buffer.Add(new Message { kind = "RPC", name = methodName, target = PhotonTargets.AllBuffered, viewID = view.viewID, args = parameters, sender = sender, view = view });
        RPC(sender, view, methodName, parameters);
    }

    /// <summary>The buffered RPCs the local client's room keeps.</summary>
    public static IList<Message> Buffered { get { return PhotonNetwork.room.buffer; } }

    /// <summary>Another player instantiates a network object: its copy appears here, owned by them.</summary>
    public static GameObject Instantiate(PhotonPlayer owner, string prefabName, Vector3 position, Quaternion rotation)
    {
        return PhotonNetwork.InstantiateFor(owner, prefabName, position, rotation, 0);
    }

    /// <summary>The owner's stream for a view arrives: its observed script reads the data.</summary>
    public static void Serialize(PhotonView view, object[] data)
    {
        view.Serialize(new PhotonStream(false, data), new PhotonMessageInfo(view.owner, view));
    }
}
