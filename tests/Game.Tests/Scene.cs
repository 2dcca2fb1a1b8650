// Test helpers: a fresh stand-in engine for each test (the engine's state is global, so tests run one
// at a time), frames of game time, and reflection for the scripts' private members.
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class Scene
{
    const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

    protected Scene() { NewGame(); }

    /// <summary>A fresh engine, and fresh game state that otherwise outlives a scene.</summary>
    protected static void NewGame()
    {
        EngineHost.Reset();
        HUDScript.PlayerLoggedIn = false;
        MainMenuHUD.customMapsList = null;
        LoginMenuHUD.playerName = null;
        KongregateScript.isKongrenateLogin = false;
        KongregateScript.kongregateUserName = KongregateScript.kongregateUserID = null;
    }

    protected static void Frames(int count, float deltaTime = 1f / 60f) { for (int i = 0; i < count; i++) EngineHost.Frame(deltaTime); }

    protected static T Get<T>(object target, string field) { return (T)target.GetType().GetField(field, Any).GetValue(target); }
    protected static void Set(object target, string field, object value) { target.GetType().GetField(field, Any).SetValue(target, value); }
    protected static object Call(object target, string method, params object[] args) { return target.GetType().GetMethod(method, Any).Invoke(target, args); }

    /// <summary>Connects to the Photon stand-in and creates a room, as the menu does.</summary>
    protected static Room JoinNewRoom(ExitGames.Client.Photon.Hashtable properties = null, params string[] lobbyProperties)
    {
        PhotonNetwork.ConnectUsingSettings("1");
        EngineHost.Frame();
        PhotonNetwork.CreateRoom("Room", true, true, 8, properties, lobbyProperties);
        EngineHost.Frame();
        return PhotonNetwork.room;
    }

    protected static T Make<T>(string name = "Object") where T : Component { return new GameObject(name).AddComponent<T>(); }
}
