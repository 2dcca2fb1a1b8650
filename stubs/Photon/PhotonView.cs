// Stand-in for Photon PUN's PhotonView, Photon.MonoBehaviour, PhotonStream, PhotonMessageInfo, PhotonPlayer,
// RoomInfo/Room, ExitGames.Client.Photon.Hashtable and the GetPhotonView() extension. Not Photon.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace ExitGames.Client.Photon
{
    /// <summary>
    /// Built on System.Collections.Hashtable here, whereas the Photon Hashtable derives from
    /// Dictionary&lt;object, object&gt;. In both, reading a key that is not present gives null.
    /// </summary>
    public class Hashtable : System.Collections.Hashtable { }
}

namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        public PhotonView photonView { get { return PhotonView.Get(this); } }
    }
}

public class PhotonView : Photon.MonoBehaviour
{
    [SerializeField] int viewIdField;
    public int ownerId;
    public int group;
    public Component observed;
    [SerializeField] internal bool instantiated;
    /// <summary>Not PUN API: what this view's observed script wrote last, for the host to hand to a remote copy.</summary>
    public object[] lastSerialized;

    public int viewID { get { return viewIdField; } set { viewIdField = value; } }
    public PhotonPlayer owner { get { return PhotonPlayer.Find(ownerId); } }
    public bool isMine
    {
        get { return (ownerId != 0 && ownerId == PhotonNetwork.player.ID) || (ownerId == 0 && PhotonNetwork.isMasterClient); }
    }

    public static PhotonView Get(Component component) { return component.GetComponent<PhotonView>(); }
    public static PhotonView Get(GameObject gameObj) { return gameObj.GetComponent<PhotonView>(); }
    public static PhotonView Find(int viewID) { return All().FirstOrDefault(v => v.viewID == viewID); }
    internal static IEnumerable<PhotonView> All()
    {
        return UnityEngine.Object.FindObjectsOfType(typeof(PhotonView)).Cast<PhotonView>();
    }

    public void RPC(string methodName, PhotonTargets target, params object[] parameters) { PhotonNetwork.RPC(this, methodName, target, parameters); }
    public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters) { PhotonNetwork.RPC(this, methodName, targetPlayer, parameters); }

    internal void Serialize(PhotonStream stream, PhotonMessageInfo info)
    {
        if (observed is UnityEngine.MonoBehaviour)
            EngineHost.Guard(() =>
            {
                observed.GetType().GetMethod("OnPhotonSerializeView", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic)
                    .Invoke(observed, new object[] { stream, info });
                return null;
            });
    }
}

public static class PhotonViewExtensions
{
    public static PhotonView GetPhotonView(this GameObject go) { return go.GetComponent<PhotonView>(); }
}

public class PhotonStream
{
    readonly bool m_write;
    readonly List<object> m_data;
    int m_index;

    public PhotonStream(bool write, object[] incomingData)
    {
        m_write = write;
        m_data = incomingData == null ? new List<object>() : incomingData.ToList();
    }
    public bool isWriting { get { return m_write; } }
    public bool isReading { get { return !m_write; } }
    public int Count { get { return m_data.Count; } }
    public object[] ToArray() { return m_data.ToArray(); }

    public void SendNext(object obj)
    {
        if (m_write) m_data.Add(obj); else Debug.LogError("Error: you cannot write/send to this stream as it is reading.");
    }
    public object ReceiveNext()
    {
        if (m_write) { Debug.LogError("Error: you cannot read this stream as it is writing."); return null; }
        return m_data[m_index++];
    }
    public void Serialize(ref Vector3 obj)
    {
        // Reading past the last item throws here, whereas PUN's Serialize leaves obj unchanged
        // when the stream has no more items.
        if (m_write) m_data.Add(obj); else obj = (Vector3)m_data[m_index++];
    }
}

public class PhotonMessageInfo
{
    public PhotonMessageInfo(PhotonPlayer player, PhotonView view)
    {
        sender = player;
        photonView = view;
        // This is the local Time.time when the info is made, whereas PUN takes it from the server
        // timestamp of the received message.
        timestamp = Time.time;
    }
    public PhotonPlayer sender { get; private set; }
    public PhotonView photonView { get; private set; }
    public double timestamp { get; private set; }
}

public class PhotonPlayer
{
    public readonly bool isLocal;
    string m_name;

    public PhotonPlayer(bool isLocal, int actorID, string name)
    {
        this.isLocal = isLocal;
        ID = actorID;
        m_name = name;
        customProperties = new Hashtable();
    }

    public int ID { get; internal set; }
    public Hashtable customProperties { get; private set; }
    public bool isMasterClient { get { return PhotonNetwork.room != null && PhotonNetwork.room.masterClientId == ID; } }
    public string name
    {
        get { return m_name; }
        set
        {
            m_name = value;
            if (isLocal && PhotonNetwork.room != null) PhotonCloud.Record("SetName", value, PhotonTargets.Others, ID);
        }
    }

    // Changes apply at once here and go to everyone in the room (a null value removes the key).
    public void SetCustomProperties(Hashtable propertiesToSet)
    {
        Room.Merge(customProperties, propertiesToSet);
        if (PhotonNetwork.room == null) return;
        if (isLocal || PhotonNetwork.room.players.Contains(this)) PhotonCloud.Record("SetPlayerProperties", m_name, PhotonTargets.Others, ID);
        PhotonNetwork.Later(() => PhotonNetwork.SendToAll("OnPhotonPlayerPropertiesChanged", new object[] { this, propertiesToSet }));
    }

    public static PhotonPlayer Find(int ID)
    {
        if (PhotonNetwork.room == null) return ID == PhotonNetwork.player.ID ? PhotonNetwork.player : null;
        return PhotonNetwork.room.players.FirstOrDefault(p => p.ID == ID);
    }

    public override string ToString() { return "#" + ID.ToString("00") + " '" + m_name + "'"; }
}

public class RoomInfo
{
    internal RoomInfo(string name, Hashtable properties, int maxPlayers, bool visible, bool open)
    {
        this.name = name;
        this.maxPlayers = maxPlayers;
        this.visible = visible;
        this.open = open;
        customProperties = new Hashtable();
        Room.Merge(customProperties, properties);
    }

    internal int listedPlayerCount;
    public string name { get; private set; }
    public int maxPlayers { get; internal set; }
    public bool visible { get; internal set; }
    public bool open { get; internal set; }
    public Hashtable customProperties { get; private set; }
    public virtual int playerCount { get { return listedPlayerCount; } }
}

public class Room : RoomInfo
{
    internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
    internal readonly List<PhotonCloud.Message> buffer = new List<PhotonCloud.Message>();
    internal int masterClientId;
    int m_lastActorId;

    internal Room(string name, Hashtable properties, string[] lobbyProperties, int maxPlayers, bool visible, bool open)
        : base(name, properties, maxPlayers, visible, open)
    {
        propertiesListedInLobby = lobbyProperties ?? new string[0];
    }

    public string[] propertiesListedInLobby { get; private set; }
    public override int playerCount { get { return players.Count; } }
    internal int NextActorId() { return ++m_lastActorId; }

    public void SetCustomProperties(Hashtable propertiesToSet)
    {
        Merge(customProperties, propertiesToSet);
        PhotonCloud.Record("SetRoomProperties", name, PhotonTargets.Others, 0);
        PhotonNetwork.Later(() => PhotonNetwork.SendToAll("OnPhotonCustomRoomPropertiesChanged", propertiesToSet));
    }

    // What the lobby sees: only the properties listed for it.
    internal RoomInfo LobbyInfo()
    {
        var listed = new Hashtable();
        foreach (string key in propertiesListedInLobby) if (customProperties.ContainsKey(key)) listed[key] = customProperties[key];
        return new RoomInfo(name, listed, maxPlayers, visible, open) { listedPlayerCount = players.Count };
    }

    internal static void Merge(Hashtable target, System.Collections.Hashtable changes)
    {
        if (changes == null) return;
        foreach (System.Collections.DictionaryEntry e in changes)
        {
            if (e.Value == null) target.Remove(e.Key); else target[e.Key] = e.Value;
        }
    }
}
