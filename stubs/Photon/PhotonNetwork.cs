// Stand-in for the Photon PUN client (PhotonNetwork) together with the Photon Cloud, in process: one local
// client, rooms kept by PhotonCloud, operations answered on the next frame by a hidden "PhotonMono" object
// (as PUN's handler does), callbacks sent to every live script, RPCs run by reflection on [RPC] methods,
// OnPhotonSerializeView of the local player's observed scripts called at the send rate. Not Photon.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>
/// Runs the PUN client calls against PhotonCloud in process, with operation answers one frame late.
/// Connect, CreateRoom, JoinRoom, JoinRandomRoom, LeaveRoom and Disconnect change s_state at once
/// and queue their answer with Later. Later creates the PhotonHandler on first use, and its Update
/// runs Service before serializing. Service copies the queue and clears it before running each
/// answer, so an answer queued during a run waits for the next frame. After that, every
/// 1/sendRateOnSerialize seconds, SerializeOwnViews writes the local player's observed views into
/// PhotonCloud.Sent, where outgoing RPCs and Destroy calls are also recorded. EngineHost.Resetting
/// triggers Reset, which clears all this static state and the cloud's.
/// </summary>
public enum PeerState { PeerCreated, Connecting, JoinedLobby, Joining, Joined, Leaving, Disconnected }

public enum PhotonTargets { All, Others, MasterClient, AllBuffered, OthersBuffered }

public class ServerSettings
{
    public string AppID = "";
    public string ServerAddress = "";
    public int ServerPort = 5055;
}

public static class PhotonNetwork
{
    internal static PhotonPlayer s_player = new PhotonPlayer(true, -1, "");
    internal static Room s_room;
    static PeerState s_state = PeerState.PeerCreated;
    static readonly List<Action> s_pending = new List<Action>();
    static PhotonHandler s_handler;

    public static ServerSettings PhotonServerSettings = new ServerSettings();
    public static int sendRateOnSerialize = 10;

    static PhotonNetwork() { EngineHost.Resetting += Reset; }

    static void Reset()
    {
        s_player = new PhotonPlayer(true, -1, "");
        s_room = null;
        s_state = PeerState.PeerCreated;
        s_pending.Clear();
        s_handler = null;
        PhotonServerSettings = new ServerSettings();
        PhotonCloud.Reset();
    }

    public static PhotonPlayer player { get { return s_player; } }
    public static string playerName { get { return s_player.name; } set { s_player.name = value; } }
    public static Room room { get { return s_room; } }
    public static PeerState connectionStateDetailed { get { return s_state; } }
    public static bool connected { get { return s_state != PeerState.PeerCreated && s_state != PeerState.Disconnected && s_state != PeerState.Connecting; } }
    public static bool inRoom { get { return s_room != null; } }
    public static bool isMasterClient { get { return s_room != null && s_room.masterClientId == s_player.ID; } }
    public static PhotonPlayer masterClient { get { return s_room == null ? null : PhotonPlayer.Find(s_room.masterClientId); } }
    public static PhotonPlayer[] playerList { get { return s_room == null ? new[] { s_player } : s_room.players.ToArray(); } }
    /// <summary>The server's clock, the same for every client: here the engine's game time.</summary>
    public static double time { get { return Time.time; } }

    // ---------------------------------------------------------------- connection and rooms
    public static bool ConnectUsingSettings(string gameVersion)
    {
        return Connect(PhotonServerSettings.ServerAddress, PhotonServerSettings.ServerPort, PhotonServerSettings.AppID, gameVersion);
    }

    public static bool Connect(string serverAddress, int port, string appID, string gameVersion)
    {
        if (s_state != PeerState.PeerCreated && s_state != PeerState.Disconnected)
        {
            Debug.LogWarning("Connect() only works when disconnected. Current state: " + s_state);
            return false;
        }
        s_state = PeerState.Connecting;
        Later(() =>
        {
            s_state = PeerState.JoinedLobby;
            SendToAll("OnConnectedToPhoton", null);
            SendToAll("OnJoinedLobby", null);
        });
        return true;
    }

    public static void Disconnect()
    {
        if (s_room != null) LeaveNow();
        s_state = PeerState.Disconnected;
        Later(() => SendToAll("OnDisconnectedFromPhoton", null));
    }

    public static RoomInfo[] GetRoomList()
    {
        return PhotonCloud.rooms.Where(r => r.visible && r.players.Count > 0).Select(r => r.LobbyInfo()).ToArray();
    }

    public static bool CreateRoom(string roomName) { return CreateRoom(roomName, true, true, 0, null, null); }
    public static bool CreateRoom(string roomName, bool isVisible, bool isOpen, int maxPlayers)
    {
        return CreateRoom(roomName, isVisible, isOpen, maxPlayers, null, null);
    }
    public static bool CreateRoom(string roomName, bool isVisible, bool isOpen, int maxPlayers, Hashtable customRoomProperties, string[] propsToListInLobby)
    {
        if (!ReadyForOperation("CreateRoom")) return false;
        string name = roomName ?? Guid.NewGuid().ToString();
        s_state = PeerState.Joining;
        Later(() =>
        {
            if (PhotonCloud.FindRoom(name) != null)
            {
                s_state = PeerState.JoinedLobby;
                SendToAll("OnPhotonCreateRoomFailed", null);
                return;
            }
            var created = new Room(name, customRoomProperties, propsToListInLobby, maxPlayers, isVisible, isOpen);
            PhotonCloud.rooms.Add(created);
            Enter(created);
            SendToAll("OnCreatedRoom", null);
            SendToAll("OnJoinedRoom", null);
        });
        return true;
    }

    public static bool JoinRoom(string roomName)
    {
        if (!ReadyForOperation("JoinRoom")) return false;
        s_state = PeerState.Joining;
        Later(() => Join(PhotonCloud.FindRoom(roomName), "OnPhotonJoinRoomFailed"));
        return true;
    }

    public static bool JoinRandomRoom()
    {
        if (!ReadyForOperation("JoinRandomRoom")) return false;
        s_state = PeerState.Joining;
        Later(() => Join(PhotonCloud.rooms.FirstOrDefault(r => r.visible && CanEnter(r)), "OnPhotonRandomJoinFailed"));
        return true;
    }

    public static bool LeaveRoom()
    {
        if (s_room == null) return false;
        LeaveNow();
        s_state = PeerState.Leaving;
        Later(() =>
        {
            s_state = PeerState.JoinedLobby;
            SendToAll("OnLeftRoom", null);
            SendToAll("OnJoinedLobby", null);
        });
        return true;
    }

    public static void LoadLevel(string levelName) { Application.LoadLevel(levelName); }

    static bool ReadyForOperation(string operation)
    {
        if (s_state == PeerState.JoinedLobby) return true;
        Debug.LogError(operation + "() failed. Client is not on Master Server or not yet ready to call operations. Current state: " + s_state);
        return false;
    }

    static bool CanEnter(Room r) { return r != null && r.open && (r.maxPlayers == 0 || r.players.Count < r.maxPlayers); }

    static void Join(Room target, string failure)
    {
        if (!CanEnter(target))
        {
            s_state = PeerState.JoinedLobby;
            SendToAll(failure, null);
            return;
        }
        Enter(target);
        SendToAll("OnJoinedRoom", null);
    }

    static void Enter(Room target)
    {
        s_player.ID = target.NextActorId();
        target.players.Add(s_player);
        if (target.players.Count == 1) target.masterClientId = s_player.ID;
        s_room = target;
        s_state = PeerState.Joined;
    }

    // Leaving cleans up the local player's network objects and hands the master role on.
    static void LeaveNow()
    {
        DestroyOwned(s_player);
        PhotonCloud.Remove(s_room, s_player);
        s_room = null;
        s_player.ID = -1;
    }

    // ---------------------------------------------------------------- network objects
    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group)
    {
        return Instantiate(prefabName, position, rotation, group, null);
    }
    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group, object[] data)
    {
        if (s_room == null)
        {
            Debug.LogError("PhotonNetwork error: Could not Instantiate the prefab [" + prefabName + "]. Client should be in a room. Current connectionStateDetailed: " + s_state);
            return null;
        }
        GameObject go = InstantiateFor(s_player, prefabName, position, rotation, group);
        if (go != null) PhotonCloud.Record("Instantiate", prefabName, PhotonTargets.Others, go.GetComponentInChildren<PhotonView>().viewID);
        return go;
    }

    // The views get their ids on the prefab before the copy is made, so the copy's Awake already sees them.
    internal static GameObject InstantiateFor(PhotonPlayer owner, string prefabName, Vector3 position, Quaternion rotation, int group)
    {
        GameObject prefab = Resources.Load(prefabName) as GameObject;
        if (prefab == null)
        {
            Debug.LogError("PhotonNetwork error: Could not Instantiate the prefab [" + prefabName + "]. Please verify you have this gameobject in a Resources folder.");
            return null;
        }
        PhotonView[] views = prefab.GetComponentsInChildren<PhotonView>(true);
        foreach (PhotonView v in views)
        {
            v.viewID = PhotonCloud.AllocateViewID(owner.ID);
            v.ownerId = owner.ID;
            v.group = group;
            v.instantiated = true;
        }
        GameObject go = (GameObject)UnityEngine.Object.Instantiate(prefab, position, rotation);
        foreach (PhotonView v in views) { v.viewID = 0; v.ownerId = 0; v.instantiated = false; }
        if (views.Length > 0)
            go.SendMessage("OnPhotonInstantiate", new PhotonMessageInfo(owner, go.GetComponentInChildren<PhotonView>()), SendMessageOptions.DontRequireReceiver);
        return go;
    }

    public static void Destroy(PhotonView targetView) { Destroy(targetView.gameObject); }
    public static void Destroy(GameObject targetGo)
    {
        PhotonView view = targetGo.GetPhotonView();
        if (view == null || !(view.isMine || isMasterClient))
        {
            Debug.LogError("Failed to Destroy " + targetGo.name + ": only its owner or the master client may.");
            return;
        }
        PhotonCloud.Record("Destroy", targetGo.name, PhotonTargets.Others, view.viewID);
        UnityEngine.Object.Destroy(targetGo);
    }

    public static void DestroyPlayerObjects(PhotonPlayer targetPlayer)
    {
        if (!targetPlayer.isLocal && !isMasterClient)
        {
            Debug.LogError("DestroyPlayerObjects() failed: only the master client may destroy another player's objects.");
            return;
        }
        PhotonCloud.Record("DestroyPlayerObjects", targetPlayer.name, PhotonTargets.Others, targetPlayer.ID);
        DestroyOwned(targetPlayer);
    }

    public static void DestroyAll()
    {
        if (!isMasterClient)
        {
            Debug.LogError("Couldn't call DestroyAll() as only the master client is allowed to call this.");
            return;
        }
        PhotonCloud.Record("DestroyAll", "", PhotonTargets.Others, 0);
        foreach (PhotonView v in PhotonView.All().Where(v => v.instantiated)) UnityEngine.Object.Destroy(v.transform.root.gameObject);
    }

    internal static void DestroyOwned(PhotonPlayer owner)
    {
        foreach (PhotonView v in PhotonView.All().Where(v => v.instantiated && v.ownerId == owner.ID))
            UnityEngine.Object.Destroy(v.transform.root.gameObject);
    }

    public static void RemoveRPCs(PhotonPlayer targetPlayer)
    {
        if (s_room != null) s_room.buffer.RemoveAll(m => m.sender == targetPlayer);
    }

    public static void RemoveRPCsInGroup(int targetGroup)
    {
        if (s_room != null) s_room.buffer.RemoveAll(m => m.view.group == targetGroup);
    }

    // ---------------------------------------------------------------- RPCs and callbacks
    internal static void RPC(PhotonView view, string methodName, PhotonTargets target, object[] parameters)
    {
        if (s_room == null)
        {
            Debug.LogError("PhotonView.RPC(" + methodName + ") failed: the client is not in a room.");
            return;
        }
        var message = new PhotonCloud.Message { kind = "RPC", name = methodName, target = target, viewID = view.viewID, args = parameters, sender = s_player, view = view };
        if (target == PhotonTargets.AllBuffered || target == PhotonTargets.OthersBuffered) s_room.buffer.Add(message);
        if (target != PhotonTargets.MasterClient || !isMasterClient) PhotonCloud.Sent.Add(message);
        if (target == PhotonTargets.All || target == PhotonTargets.AllBuffered || (target == PhotonTargets.MasterClient && isMasterClient))
            ExecuteRPC(view, methodName, parameters, s_player);
    }

    internal static void RPC(PhotonView view, string methodName, PhotonPlayer targetPlayer, object[] parameters)
    {
        if (s_room == null)
        {
            Debug.LogError("PhotonView.RPC(" + methodName + ") failed: the client is not in a room.");
            return;
        }
        if (targetPlayer == s_player) ExecuteRPC(view, methodName, parameters, s_player);
        else PhotonCloud.Sent.Add(new PhotonCloud.Message { kind = "RPC", name = methodName, toPlayer = targetPlayer, viewID = view.viewID, args = parameters, sender = s_player, view = view });
    }

    // Runs the [RPC] methods of that name on the view's object; a trailing PhotonMessageInfo is filled in.
    internal static void ExecuteRPC(PhotonView view, string methodName, object[] parameters, PhotonPlayer sender)
    {
        parameters = parameters ?? new object[0];
        bool found = false;
        foreach (UnityEngine.MonoBehaviour script in view.GetComponents<UnityEngine.MonoBehaviour>())
        {
            for (Type t = script.GetType(); t != null && t.Namespace != "UnityEngine"; t = t.BaseType)
                foreach (var m in t.GetMethods(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
                {
                    if (m.Name != methodName || !m.IsDefined(typeof(RPC), false)) continue;
                    var ps = m.GetParameters();
                    object[] args = parameters;
                    if (ps.Length == parameters.Length + 1 && ps[ps.Length - 1].ParameterType == typeof(PhotonMessageInfo))
                        args = parameters.Concat(new object[] { new PhotonMessageInfo(sender, view) }).ToArray();
                    else if (ps.Length != parameters.Length) continue;
                    found = true;
                    object result = EngineHost.Guard(() => m.Invoke(script, args));
                    if (result is System.Collections.IEnumerator) script.StartCoroutine((System.Collections.IEnumerator)result);
                }
        }
        if (!found)
            Debug.LogError("PhotonView with ID " + view.viewID + " has no method \"" + methodName + "\" marked with the [RPC](C#) property! Args: " + string.Join(", ", parameters.Select(p => p == null ? "null" : p.GetType().Name)));
    }

    /// <summary>Sends a Photon callback to every active object, as PUN does.</summary>
    internal static void SendToAll(string methodName, object parameter)
    {
        foreach (GameObject go in UnityEngine.Object.FindObjectsOfType(typeof(GameObject)).Cast<GameObject>())
            if (go) go.SendMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
    }

    // An operation's answer from the server arrives on a later frame.
    internal static void Later(Action answer)
    {
        s_pending.Add(answer);
        if (!s_handler)
        {
            var go = new GameObject("PhotonMono");
            UnityEngine.Object.DontDestroyOnLoad(go);
            s_handler = go.AddComponent<PhotonHandler>();
        }
    }

    internal static void Service()
    {
        List<Action> due = s_pending.ToList();
        s_pending.Clear();
        foreach (Action a in due) a();
    }

    // The local player's observed scripts write their state; the data goes to the other players.
    internal static void SerializeOwnViews()
    {
        if (s_room == null) return;
        foreach (PhotonView v in PhotonView.All().Where(v => v.isMine && v.observed != null))
        {
            var stream = new PhotonStream(true, null);
            v.Serialize(stream, new PhotonMessageInfo(s_player, v));
            v.lastSerialized = stream.ToArray();
            PhotonCloud.Sent.Add(new PhotonCloud.Message { kind = "Serialize", name = v.name, target = PhotonTargets.Others, viewID = v.viewID, args = v.lastSerialized, sender = s_player, view = v });
        }
    }
}

/// <summary>PUN's hidden handler object: answers pending operations and serializes views at the send rate.</summary>
public class PhotonHandler : UnityEngine.MonoBehaviour
{
    float m_nextSerialize;

    void Update()
    {
        PhotonNetwork.Service();
        if (Time.time < m_nextSerialize) return;
        m_nextSerialize = Time.time + 1f / PhotonNetwork.sendRateOnSerialize;
        PhotonNetwork.SerializeOwnViews();
    }
}
