/*
 * Builds the map editor scene by hand (a top-down orthographic camera, a 40 × 40 Grid collider,
 * six bunker prefabs and the popups) and drives the FieldEditor through simulated mouse input and
 * SendMessage calls. Saves, map lists and deletions go to the fake GameServer, where the account's
 * maps are read back. The last test loads a saved map through FPSCoordinator and FieldLoader in a
 * networked room.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using WebServices;
using Xunit;

public class EditorTests : Scene
{
    FieldEditor editor;
    GameServer server;
    Account ann;
    GameObject tools, savePopup, mapsPopup, cantSave;

    // The "fieldeditor" level: a top-down camera over the Grid, the bunker buttons' prefabs, panels and labels.
    void Editor(int savedMaps = 0)
    {
        server = GameServer.Install();
        ann = server.AddAccount("ann", "secret");
        // Saved maps fill the account in advance, for the save limit and map list tests.
        for (int i = 0; i < savedMaps; i++) ann.maps.Add(new CustomMap { name = "Map" + i });
        PlayerStatistics.instance.playerID = ann.id;
        MainMenuHUD.customMapsList = ann.maps.Select(m => m.name).ToList();
        var camera = Make<Camera>("Main Camera");
        camera.tag = "MainCamera";
        camera.orthographic = true;
        camera.orthographicSize = 10;
        camera.transform.position = new Vector3(0, 20, 0);
        camera.transform.rotation = Quaternion.Euler(90, 0, 0);
        var grid = Make<BoxCollider>("Grid");
        grid.tag = "Grid";
        grid.size = new Vector3(40, 0.1f, 40);
        Make<UILabel>("MapNameLabel").text = "Map Name";

        var go = new GameObject("FieldEditor");
        // The object stays inactive while the private fields are set, so the editor does not start
        // until they are ready; it is reactivated and run for one frame at the end.
        go.SetActive(false);
        editor = go.AddComponent<FieldEditor>();
        // Prefab i has type "Bunker" + i, so SelectObject button n yields type n − 1, for example
        // button 3 gives Bunker2.
        GameObject[] bunkers = Enumerable.Range(0, 6).Select(i => EngineHost.Prefab("Bunker", b =>
        {
            b.tag = "Bunker";
            b.transform.position = new Vector3(0, 0.5f, 0);
            b.AddComponent<BoxCollider>();
            b.AddComponent<MeshRenderer>();
            Set(b.AddComponent<ObjectManager>(), "type", "Bunker" + i);
        })).ToArray();
        Set(editor, "bunkers", bunkers);
        Set(editor, "tempBunker", EngineHost.Prefab("Ghost"));
        Set(editor, "targetSpecificUIObjects", new[] { tools = new GameObject("RotateButtons") });
        Set(editor, "rotationSpeed", 60f);
        Set(editor, "gameButtons", new GameObject("GameButtons"));
        Set(editor, "mapsSavePopup", savePopup = new GameObject("SavePopup"));
        Set(editor, "userMapsPopup", mapsPopup = new GameObject("MapsPopup"));
        Set(editor, "notificationText", Make<UILabel>("Notification"));
        Set(editor, "mapNamePrefab", EngineHost.Prefab("MapRow", row => { row.AddComponent<UILabel>(); MenuScene.At<CloseButtonManager>(row, "Close"); }));
        // The CantSave panel is the parent of the label made here, and Text reads that label.
        cantSave = MenuScene.At<UILabel>(new GameObject("CantSave"), "Label").transform.parent.gameObject;
        Set(editor, "cantSaveMapPopupPanel", cantSave);
        Set(editor, "startAWarning", Make<UILabel>("Warning").gameObject);
        go.SetActive(true);
        Frames(1);
    }

    // The mouse over a point of the ground, as the top-down camera sees it.
    static void Mouse(float x, float z)
    {
        Camera c = Camera.main;
        // The screen half-width covers orthographicSize × aspect world units and the half-height
        // orthographicSize, centred on the camera above the origin; x = 0 maps to mid-screen and z
        // = 10 to the top edge.
        Input.mousePosition = new Vector3((x / (c.orthographicSize * c.aspect) + 1) / 2 * Screen.width, (z / c.orthographicSize + 1) / 2 * Screen.height, 0);
    }
    /// <summary>
    /// Unity's Vector3 == compares with a small tolerance, so float rounding in placement does not
    /// fail the check.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual) => Assert.True(expected == actual, expected + " != " + actual);
    static void Button(bool down) { Input.SetMouseButton(0, down); Frames(1); }
    GameObject[] Bunkers() => GameObject.FindGameObjectsWithTag("Bunker");
    string Text(GameObject panel) => panel.GetComponentInChildren<UILabel>().text;

    GameObject Place(int button, float x, float z)
    {
        editor.SendMessage("SelectObject" + button);
        Mouse(0, 0);
        // The press starts at the grid centre, then the ghost follows the mouse at height 1 until
        // the release places the bunker.
        Button(true);
        Mouse(x, z);
        Frames(1);
        // The ghost floats at y = 1, while the placed bunker keeps its prefab height of 0.5.
        Near(new Vector3(x, 1, z), GameObject.Find("Ghost(Clone)").transform.position);
        Button(false);
        return Bunkers().Last();
    }

    [Fact]
    public void BunkerIsPlacedWhereItsGhostIsReleasedOverTheGrid()
    {
        Editor();
        GameObject bunker = Place(3, 4, -2);
        Near(new Vector3(4, 0.5f, -2), bunker.transform.position);
        Assert.Equal("Bunker2", bunker.GetComponent<ObjectManager>().GetBunkerType());
        Assert.Equal(Color.white, bunker.renderer.material.color);
        Assert.Null(GameObject.Find("Ghost(Clone)"));
        Frames(1);
        // The rotate tools appear one frame after placement.
        Assert.True(tools.activeSelf);
    }

    [Fact]
    public void ClickSelectsDragMovesButtonsTurnAndDeleteRemoves()
    {
        Editor();
        GameObject first = Place(1, -5, 0), second = Place(2, 5, 0);
        Mouse(-5, 0);
        Button(true);
        // Pressing over the first bunker selects it; the selected one turns white and the other
        // gray.
        Assert.Equal(Color.gray, second.renderer.material.color);
        Assert.Equal(Color.white, first.renderer.material.color);
        Mouse(-3, 6);
        Frames(1);
        Button(false);
        Near(new Vector3(-3, 0.5f, 6), first.transform.position);

        var rotate = Make<UIRepeatButton>("RotateRight");
        rotate.right = true;
        rotate.objectToRotate = new GameObject("Preview");
        var message = rotate.gameObject.AddComponent<UIButtonMessage>();
        message.target = editor.gameObject;
        message.functionName = "RotateRight";
        rotate.SendMessage("OnPress", true);
        Frames(60);
        rotate.SendMessage("OnPress", false);
        // 60 frames at a rotation speed of 60 at 60 fps give 60 degrees.
        Assert.Equal(60f, first.transform.eulerAngles.y, 0);

        editor.SendMessage("DeleteBunker");
        Frames(2);
        // The deleted bunker is destroyed, and the tools hide along with the selection.
        Assert.False(first);
        Assert.False(tools.activeSelf);
    }

    [Fact]
    public void SavingChecksBunkersTheLimitAndTheNameThenStoresTheMap()
    {
        Editor();
        editor.SendMessage("CheckIfMapCanBeSaved");
        Frames(2);
        Assert.Equal("No Bunkers To Save Map", Get<UILabel>(editor, "notificationText").text);

        Place(2, 1, 2);
        Place(5, -3, 4).transform.Rotate(0, 90, 0);
        editor.SendMessage("CheckIfMapCanBeSaved");
        Frames(3);
        Assert.True(savePopup.activeSelf);
        editor.SendMessage("SaveNow");
        // The default "Map Name" label counts as unnamed and shows the warning instead of saving.
        Assert.True(GameObject.Find("Warning").activeSelf);

        GameObject.Find("MapNameLabel").GetComponent<UILabel>().text = "My Yard!";
        editor.SendMessage("SaveNow");
        Frames(3);
        Assert.Equal("Successfully Saved The Map!!!", Text(cantSave));
        CustomMap map = ann.maps.Single();
        // "My Yard!" is expected to be stored as MyYard, without the space and the exclamation
        // mark.
        Assert.Equal("MyYard", map.name);
        // Positions and rotations are stored as comma-separated x,y,z strings; V parses them back.
        Vector3 V(string xyz) { float[] f = xyz.Split(',').Select(float.Parse).ToArray(); return new Vector3(f[0], f[1], f[2]); }
        Assert.Equal(new[] { "Bunker1", "Bunker4" }, map.bunkers.Select(b => b.type));
        Near(new Vector3(-3, 0.5f, 4), V(map.bunkers[1].position));
        Near(new Vector3(0, 90, 0), V(map.bunkers[1].rotation));
        Assert.Contains("MyYard", MainMenuHUD.customMapsList);

        GameObject.Find("MapNameLabel").GetComponent<UILabel>().text = "MyYard";
        editor.SendMessage("SaveNow");
        Frames(3);
        // A second save under an existing name is refused.
        Assert.Equal("Oops!! Map Name Must Be Uniqe\nTry another name...", Text(cantSave));
        editor.SendMessage("CanelMapSave");
        Assert.False(cantSave.activeSelf || savePopup.activeSelf);

        // A fresh scene with four saved maps hits the limit of 4.
        NewGame();
        Editor(savedMaps: 4);
        Place(1, 0, 0);
        editor.SendMessage("CheckIfMapCanBeSaved");
        Frames(3);
        Assert.Equal("Cannot save more than 4 Maps", Get<UILabel>(editor, "notificationText").text);
        // The save coroutine is called directly with no bunkers so that the request body can be
        // inspected.
        editor.StartCoroutine(CustomMapEditor.SaveCustomMap("Bare", new Vector3[0], new Vector3[0], new string[0], 0, taken => { }));
        Frames(3);
        Assert.Equal("[]", server.Requests.Last().Field("bunkers"));   // a map of no bunkers goes out as an empty list
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void MapListHasARowPerMapAndARowsCloseButtonDeletesIt()
    {
        Editor(savedMaps: 2);
        editor.SendMessage("ShowMyMaps");
        Frames(3);
        Transform[] rows = mapsPopup.transform.Cast<Transform>().ToArray();
        Assert.Equal(new[] { "Map0", "Map1" }, rows.Select(r => r.GetComponent<UILabel>().text));
        // Each row's close button carries the name of its map.
        Assert.Equal("Map1", rows[1].GetComponentInChildren<CloseButtonManager>().MapName);
        int answers = 0;
        // GetMapNames is expected to call back once per request.
        editor.StartCoroutine(CustomMapEditor.GetMapNames(names => answers++));
        Frames(3);
        Assert.Equal(1, answers);

        // Closing a row deletes the map from the account and from the cached list.
        rows[1].Find("Close").SendMessage("OnClick");
        Frames(3);
        Assert.Equal(new[] { "Map0" }, ann.maps.Select(m => m.name));
        Assert.Equal(new[] { "Map0" }, MainMenuHUD.customMapsList);
        editor.SendMessage("CloseMapNames");
        Frames(1);
        // Closing the list destroys its rows and hides the popup.
        Assert.Empty(mapsPopup.transform.Cast<Transform>());
        Assert.False(mapsPopup.activeSelf);
    }

    [Fact]
    public void BackToGameOpensTheStartMenuOnTheLevelMenu()
    {
        // The coordinator is created first, so that BackToGame has one on which to set the menu
        // label.
        FPSCoordinator coordinator = MatchKit.Coordinator();
        Frames(1);
        Editor();
        editor.SendMessage("BackToGame");
        Frames(1);
        Assert.Equal("StartMenuScene", Application.loadedLevelName);
        Assert.Equal("LevelMenu", coordinator.menuLabelName);
        MatchKit.Reset();
    }

    [Fact]
    public void SavedCustomMapIsPlacedOnEveryClientInTheMatch()
    {
        FPSCoordinator coordinator = MatchKit.Coordinator();
        Editor();
        ann.maps.Add(new CustomMap { name = "Yard", bunkers = { new Bunker { type = "Bunker1", position = "1,0.5,2", rotation = "0,90,0" } } });
        JoinNewRoom();
        GameObject[] prefabs = Get<GameObject[]>(editor, "bunkers");
        var field = new GameObject("field1");
        // The loader stays inactive until its bunker prefabs are set.
        field.SetActive(false);
        Set(field.AddComponent<FieldLoader>(), "bunkers", prefabs);
        field.SetActive(true);
        coordinator.CustomMapName = "Yard";
        // SetUpBunkers is reached through Call and run as a coroutine on the coordinator.
        coordinator.StartCoroutine((System.Collections.IEnumerator)Call(coordinator, "SetUpBunkers"));
        Frames(3);

        GameObject bunker = Bunkers().Single();
        Near(new Vector3(1, 0.5f, 2), bunker.transform.position);
        Assert.Equal(90f, bunker.transform.eulerAngles.y, 2);
        Assert.Equal("Bunker1", bunker.GetComponent<ObjectManager>().GetBunkerType());
        // The map data is buffered for all, so players who join later also receive the bunkers.
        Assert.Contains(PhotonCloud.Sent, m => m.name == "MapDataOverNetwotk" && m.target == PhotonTargets.AllBuffered);
        MatchKit.Reset();
    }
}
