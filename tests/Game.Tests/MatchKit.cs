// Test helper: the match's assets as the game's Resources hold them ("AdvancedPlayer" with its HUD prefab "PlayerUI",
// the bot "Agent", "RTTCamera", "RTTPlane", "BoomSound", the paintball), with the objects, components and inspector
// references the scripts find by path or read; the persistent FPSCoordinator; and the levels a match uses.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Test helper that builds the match prefabs, the persistent coordinator and the levels, and clears
/// the static state that one match leaves for the next.
/// </summary>
public static class MatchKit
{
    /// <summary>
    /// Bone paths under the soldier model; Neck extends Spine, and Head and TpsGuns extend Neck.
    /// </summary>
    public const string Spine = "MaleSoldier/Bip01/Bip01 Pelvis/Bip01 Spine/Bip01 Spine1", Neck = Spine + "/Bip01 Spine2/Bip01 Spine3/Bip01 Neck";
    /// <summary>
    /// TpsGuns ends in a slash so that a gun name can be appended directly.
    /// </summary>
    public const string Head = Neck + "/Bip01 Head/HeadCollider", TpsGuns = Neck + "/Bip01 R Clavicle/Bip01 R UpperArm/Bip01 R Forearm/Bip01 R Hand/TPSGuns/";
    /// <summary>
    /// BotNames is one name per line and becomes the coordinator's bot names file; Row lists the
    /// label names that each scoreboard line gets.
    /// </summary>
    public const string BotNames = "Rex\nMax\nAce\nJet\nZed", Row = "Name Hits Out Ratio PP";
    /// <summary>
    /// Each name becomes a one-second clip on the body's Animation.
    /// </summary>
    const string BodyClips = "rifle_scope_idle rifle_hip_idle grenade_idle walk_for walk_back walk_left walk_right sprint run_back run_left run_right pistol_pull_out grenade_pull_out pistol_hip_fire rifle_hip_fire pistol_reload rifle_reload grenade_prep grenade_throw pistol_scope_fire rifle_scope_fire";
    /// <summary>
    /// Lets Set and Reset reach private and static members as well as public ones.
    /// </summary>
    const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

    /// <summary>
    /// The builders call this on brand-new objects, so every object and component on the paths
    /// below is put in place through it.
    /// </summary>
    static T At<T>(GameObject root, string path) where T : Component => MenuScene.At<T>(root, path);
    static GameObject Go(GameObject root, string path) => At<Transform>(root, path).gameObject;
    /// <summary>
    /// Disables the behaviour and returns it, so that a field can be set in the same expression.
    /// </summary>
    static T Off<T>(T behaviour) where T : Behaviour { behaviour.enabled = false; return behaviour; }
    /// <summary>
    /// Writes a field by name through reflection; if no such field exists, GetField returns null
    /// and the call throws.
    /// </summary>
    static void Set(object target, string field, object value) => target.GetType().GetField(field, Any).SetValue(target, value);
    /// <summary>
    /// Puts a UILabel child under the line for each space-separated name.
    /// </summary>
    static void Labels(GameObject line, string names) { foreach (string name in names.Split(' ')) At<UILabel>(line, name); }
    /// <summary>
    /// Gives the arm bone chain for side "R" or "L", ending in a slash so the hand's children can
    /// follow.
    /// </summary>
    static string Arm(string s) => "Bip02/Bip02 Pelvis/Bip02 Spine/Bip02 Spine1/Bip02 Spine2/Bip02 Spine3/Bip02 Neck/Bip02 " + s + " Clavicle/Bip02 " + s + " UpperArm/Bip02 " + s + " Forearm/Bip02 " + s + " Hand/";
    /// <summary>
    /// Makes 4410 mono samples at 44100 Hz, a 0.1-second clip.
    /// </summary>
    public static AudioClip Clip(string name) => AudioClip.Create(name, 4410, 1, 44100, false, false);
    /// <summary>
    /// Adds a one-second clip under each name and returns the animation's object, so callers can
    /// keep walking paths from it.
    /// </summary>
    static GameObject Clips(Animation animation, string names) { foreach (string name in names.Split(' ')) animation.AddClip(new AnimationClip { name = name, length = 1f }, name); return animation.gameObject; }
    /// <summary>
    /// The button calls the method with its own name on the target; callers may overwrite
    /// functionName afterwards.
    /// </summary>
    static UIButtonMessage Button(GameObject parent, string name, GameObject target) { UIButtonMessage b = At<UIButtonMessage>(parent, name); b.target = target; b.functionName = name; return b; }

    /// <summary>Static game state a match leaves behind: spawn registries, bot targets, room state, level, cursor.</summary>
    public static void Reset()
    {
        Respawn.m_players.Clear();
        // ClearRespawnList is non-public and static, hence the reflective call with a null target.
        typeof(Respawn).GetMethod("ClearRespawnList", Any).Invoke(null, null);
        // Writes the backing field rather than the state property, which inside a room also
        // changes the room's GameState.
        typeof(RoomManager).GetField("m_state", Any).SetValue(null, NetRoomState.InReadyRoom);
        ReadyRoomScript.newLevelToLoad = ReadyRoomScript.newLevelName = null;
        // Clearing the coordinator instance lets the next Coordinator call install a new one.
        BotEnemyAIScript.targets = null; FPSCoordinator.instance = null;
        Screen.lockCursor = false; Screen.showCursor = true;
    }

    /// <summary>Builds the match prefabs and registers them for Resources.Load and PhotonNetwork.Instantiate.</summary>
    public static void Prefabs()
    {
        // Names layer 18 so that code looking the layer up by name finds the scoreboard layer.
        LayerMask.layerNames[18] = "ScoreBoard";
        GameObject paintball = EngineHost.Prefab("PaintBall", b =>
        {
            PaintBall_BulletScript bullet = b.AddComponent<PaintBall_BulletScript>();
            b.AddComponent<AudioSource>();
            At<MeshRenderer>(b, "Sphere");
            bullet.bulletSounds = new[] { Clip("shot"), Clip("splat") };
            // Materials with no shader, one for each of the two particle systems.
            bullet.particleMaterials = new[] { new Material((Shader)null), new Material((Shader)null) };
            bullet.m_splatPrefab = new[] { new DecalType { i_material = new Material((Shader)null) } };
            // The splash prefab has two particle renderers, and the grenade builder reuses it.
            bullet.m_particleEffect = EngineHost.Prefab("PaintSplash", p => { At<MeshRenderer>(p, "Particle System_1"); At<MeshRenderer>(p, "Particle System_2"); });
        });
        // The player prefab gets the HUD prefab and the paintball fired for remote players.
        EngineHost.Resources["AdvancedPlayer"] = AdvancedPlayer(PlayerUI(), paintball);
        EngineHost.Resources["Agent"] = Agent(paintball);
        EngineHost.Resources["RTTCamera"] = EngineHost.Prefab("RTTCamera", c => c.AddComponent<Camera>().gameObject.AddComponent<OrthoSmoothFollow>());
        EngineHost.Resources["RTTPlane"] = EngineHost.Prefab("RTTPlane", p => p.AddComponent<MeshRenderer>());
        EngineHost.Resources["BoomSound"] = EngineHost.Prefab("BoomSound", b => b.AddComponent<PhotonView>().gameObject.AddComponent<BoomSoundDestroyer>());
    }

    /// <summary>Reset, Prefabs, the levels (match levels hold respawn points, the start menu "GameAnalytics"), the first
    /// scene's persistent coordinator, then the start menu loaded, as before any match.</summary>
    public static FPSCoordinator Coordinator()
    {
        // Order matters: static state is cleared first, then prefabs and levels are registered
        // before the coordinator starts.
        Reset();
        Prefabs();
        EngineHost.RegisterLevel("StartMenuScene", () => new GameObject("GameAnalytics").AddComponent<GameAnalyticsSetup>());
        EngineHost.RegisterLevel("ReadyRoom");
        // Each match level, including the day, sunset and night variants that the coordinator's
        // subScenes refer to, builds its own respawn points.
        foreach (string level in new[] { "field1_Day", "field1_Sunset", "field1_Night", "Custom Map 1", "Custom Map 2", "Custom Map 3" })
            EngineHost.RegisterLevel(level, () =>
            {
                var points = new GameObject("Respawn_Points_GO");
                // Three points at x = -60, 0 and 60, all at z = 60 (i = 0 gives 60 * 0 - 60 =
                // -60).
                for (int i = 0; i < 3; i++) At<Respawn>(points, "Point" + i).transform.position = new Vector3(60 * i - 60, 0, 60);
                // Distinct names are needed so At creates three separate children; only afterwards
                // do all of them get the same name.
                foreach (Transform point in points.transform) point.name = "RespawnPoint";
            });
        var go = new GameObject("FPSCoordinator");
        // Kept inactive so that the coordinator's Awake and OnEnable run only when it is
        // activated, after every field below has been set.
        go.SetActive(false);
        go.AddComponent<PhotonView>().viewID = 1;
        go.AddComponent<AudioSource>();
        FPSCoordinator coordinator = go.AddComponent<FPSCoordinator>();
        Set(coordinator, "botsNamesFile", new TextAsset(BotNames));
        // Each audio field gets a clip with the same name as the field.
        foreach (string clip in new[] { "endgameAudio", "playerJoinedAudio", "playerDeadBoomAudio" }) Set(coordinator, clip, Clip(clip));
        // Maps the level head name field1 to its day, sunset and night scenes.
        coordinator.subScenes = new[] { new FPSCoordinator.SubScenes { headName = "field1", daySceneName = "field1_Day", sunsetSceneName = "field1_Sunset", nightSceneName = "field1_Night" } };
        go.SetActive(true);
        Application.LoadLevel("StartMenuScene");
        // One frame lets the start menu load complete before the coordinator is returned.
        EngineHost.Frame();
        return coordinator;
    }

    /// <summary>The properties of a room whose match is on.</summary>
    public static ExitGames.Client.Photon.Hashtable Room(string level, float timeLimit) =>
        new ExitGames.Client.Photon.Hashtable { { "LevelName", level }, { "GameState", (int)NetRoomState.InMatch }, { "TimeLimit", timeLimit }, { "RoomLevelName", "Scotla Field" } };

    // The third-person body: animations, helmet and body, head collider, and the guns in the right hand.
    static GameObject[] Body(GameObject root, params string[] guns)
    {
        // The root and the head collider both carry the Player tag.
        root.tag = At<SphereCollider>(root, Head).tag = "Player";
        root.transform.Find(Head).localPosition = new Vector3(0, 1.7f, 0);
        At<Transform>(root, TpsGuns).localPosition = new Vector3(0.3f, 1.3f, 0.3f);
        Clips(At<Animation>(root, "MaleSoldier"), BodyClips);
        foreach (string part in new[] { "tps_helmet", "tps_body" }) At<SkinnedMeshRenderer>(root, "MaleSoldier/" + part);
        // Each gun is the parent of its BulletSpawnPoint, so building the spawn-point path creates
        // the gun; the guns are returned in argument order.
        return guns.Select(g => Go(root, TpsGuns + g + "/BulletSpawnPoint").transform.parent.gameObject).ToArray();
    }

    static GameObject AdvancedPlayer(GameObject ui, GameObject paintball) => EngineHost.Prefab("AdvancedPlayer", p =>
    {
        // Two PhotonViews, each observing one script, so network and movement state have separate
        // streams.
        p.AddComponent<PhotonView>().observed = p.AddComponent<PlayerNetworkScript>();
        p.AddComponent<PhotonView>().observed = p.AddComponent<MovementAnimationSetup>();
        foreach (Type t in new[] { typeof(PlayerCategory), typeof(CharacterController), typeof(AudioSource) }) p.AddComponent(t);
        // Switched on for the local player only: by the match set-up, the HUD or the test scene's NetworkManager.
        foreach (Type t in new[] { typeof(PlayerHUDScript), typeof(PlayerShootSetup), typeof(PlayerHealthSetup), typeof(GunAnimationSetup), typeof(PlayerCollectionScript),
            typeof(vp_FPController), typeof(vp_FPInput), typeof(vp_FPWeaponHandler), typeof(vp_FPPlayerEventHandler), typeof(vp_PlayerDamageHandler),
            typeof(vp_SimpleInventory), typeof(vp_SimpleHUD), typeof(vp_SimpleCrosshair), typeof(PlayerFootStepSoundManager), typeof(AudioListener) })
            Off((Behaviour)p.AddComponent(t));
        p.GetComponent<PlayerHUDScript>().playerUIPrefab = ui;
        PlayerShootSetup shoot = p.GetComponent<PlayerShootSetup>();
        shoot.paintBallPrefab_Remote = paintball;
        shoot.headShotSound = Clip("headshot");
        shoot.reloadGunSounds = new[] { Clip("pistol reload"), Clip("rifle reload") };
        // The thrown grenades: the paint grenade finds its hits by its own rays, the smoke (flash-bang) one by its collider.
        GrenadeEventController frag = (shoot.grenade_Prefab = EngineHost.Prefab("Grenade", g => g.AddComponent<Rigidbody>().gameObject.AddComponent<AudioSource>())).AddComponent<GrenadeEventController>();
        frag.bulletSounds = new[] { Clip("throw"), Clip("grenade splat") };
        frag.m_splatPrefab = new[] { new DecalType { i_material = new Material((Shader)null) } };
        // The grenade shares the paintball's splash prefab.
        frag.m_particleEffect = paintball.GetComponent<PaintBall_BulletScript>().m_particleEffect;
        shoot.smoke_grenade_prefab = EngineHost.Prefab("SmokeGrenade", g => g.AddComponent<Rigidbody>().gameObject.AddComponent<AudioSource>().gameObject.AddComponent<SphereCollider>().radius = 0.1f);
        // smokeReleaseSound is set through reflection.
        Set(shoot.smoke_grenade_prefab.AddComponent<SmokeGrenadeEventController>(), "smokeReleaseSound", Clip("smoke release"));
        p.GetComponent<PlayerHealthSetup>().flashBangSmoke = EngineHost.Prefab("FlashBangSmoke", s => s.AddComponent<GrenadeSmokeScript>());
        p.GetComponent<PlayerHealthSetup>().playerJumpSounds = p.GetComponent<PlayerHealthSetup>().playerJumpHitSounds = new[] { Clip("jump") };
        p.GetComponent<PlayerFootStepSoundManager>().m_footStepClips = new[] { Clip("step 1"), Clip("step 2") };
        // The third-person guns in slot order: pistol, rifle, grenade, smoke grenade.
        p.GetComponent<GunAnimationSetup>().tpsGuns = Body(p, "1Pistol", "2Rifle", "3Grenade", "4SmokeGrenade");
        p.GetComponent<MovementAnimationSetup>().spineTransform = p.transform.Find(Spine);
        // The spine modifier starts disabled and reports through its own PhotonView.
        CharacterBodyModifier body = Off(At<CharacterBodyModifier>(p, Spine));
        body.gameObject.AddComponent<PhotonView>().observed = body;
        At<MeshRenderer>(p, "RTTTriangle");
        // First-person weapons: "FPSCamera/0FPS_PistolTransform/0FPS_Pistol/FPS_Pistol(Clone)/fps" and so on, each with
        // its animations and the hand bones holding the spawn point, magazine or grenade.
        At<Camera>(p, "FPSCamera/WeaponCamera");
        Go(p, "FPSCamera/Grenade_Spawn_Point").transform.localPosition = Vector3.forward; // in front, clear of the body
        // Per weapon index, the path under the right hand that the first-person model must
        // contain.
        string[] names = { "Pistol", "Rifle", "Grenade", "SmokeGrenade" }, held = { "Pistol/BulletSpawnPoint", "2Rifle/BulletSpawnPoint", "New_Guns/3Grenade", "New_Guns/SmokeGrenade" };
        // There are only three clip sets; Math.Min(i, 2) gives the smoke grenade (i = 3) the
        // grenade clips.
        string[] clips = { "pistol_fire pistol_reload", "rifle_fire rifle_reload", "FPS_Grenade_Prepare FPS_Grenade_Throw FPS_Grenade_Pullout3" };
        for (int i = 0; i < 4; i++)
        {
            // For i = 1 this gives "FPSCamera/1FPS_RifleTransform/1FPS_Rifle".
            string gun = "FPSCamera/" + i + "FPS_" + names[i] + "Transform/" + i + "FPS_" + names[i];
            GameObject fps = Clips(At<Animation>(p, gun + "/FPS_" + names[i] + "(Clone)/fps"), clips[Math.Min(i, 2)]);
            Go(fps, Arm("R") + held[i]);
            // The weapon handler's list follows the same 0 to 3 order.
            p.GetComponent<vp_FPWeaponHandler>().weapons.Add(Go(p, gun));
            // Only the pistol and the rifle get a gun state linked to the player's event handler.
            if (i < 2) At<GunStateSetup>(p, gun).playerEventHandle = p.GetComponent<vp_FPPlayerEventHandler>();
            if (i == 0) Off(fps.AddComponent<PistolAnimationEvent>());
            // The rifle's reload event gets the left hand's Container_06.
            if (i == 1) Off(fps.AddComponent<RifleAnimationEvent>()).container = Go(fps, Arm("L") + "Container_06");
        }
        // The first-person camera object is left inactive.
        Go(p, "FPSCamera").AddComponent<Camera>().gameObject.SetActive(false);
    });

    static GameObject Agent(GameObject paintball) => EngineHost.Prefab("Agent", a =>
    {
        a.AddComponent<PhotonView>().observed = a.AddComponent<BotNetworkScript>();
        Off(a.AddComponent<BotEnemyAIScript>());
        BotEnemyMovementSetup movement = a.AddComponent<BotEnemyMovementSetup>();
        a.AddComponent<PhotonView>().observed = movement; // the body's state stream, as the player's MovementAnimationSetup has
        Off(a.AddComponent<BotShootSetup>()).paintBallPrefab_Remote = paintball;
        Off(a.AddComponent<BotHealthSetup>());
        // Marks the agent as a robot.
        Off(a.AddComponent<PlayerCategory>()).playerType = PlayerCategory.PlayerType.Robot;
        a.AddComponent<NavMeshAgent>();
        // Raises the collider's centre one unit, to the body's middle.
        a.AddComponent<CapsuleCollider>().center = Vector3.up;
        a.AddComponent<AudioSource>();
        // Bots carry only the pistol and the rifle.
        movement.tpsGuns = Body(a, "1Pistol", "2Rifle");
        movement.spineTransform = a.transform.Find(Spine);
    });

    // The HUD: camera and anchor, countdown, HUD singleton (clock, health, ammo, score label, chat, click detector,
    // flash), notification list, kill feed, pause panel with its buttons, and the scoreboard with its line prefabs.
    static GameObject PlayerUI() => EngineHost.Prefab("PlayerUI", ui =>
    {
        // The HUD setup starts disabled, like the player's local-only scripts.
        PlayerUISetup setup = Off(ui.AddComponent<PlayerUISetup>());
        ui.AddComponent<AudioSource>();
        At<UICamera>(ui, "Camera").gameObject.AddComponent<Camera>();
        GameObject anchor = At<AudioSource>(ui, "Camera/Anchor").gameObject;
        const string hud = "HUDSingleton/", ammo = hud + "BottomRightAnchor/";
        setup.hudSingleton = Go(anchor, "HUDSingleton");
        // Each entry holds a setup field name, a space, then a label path under the anchor.
        foreach (string label in new[] { "countDownLabel CountDownLabel", "gameTimerLabel " + hud + "GameTimer", "bulletInfoLabel " + ammo + "PaintballAmmo/BulletInfo",
            "grenadeInfoLabel " + ammo + "GrenadeAmmo/GrenadeInfo", "smokeGrenadeInfoLabel " + ammo + "SmokeAmmo/SmokeGrenadeInfo", "reloadLabel " + ammo + "ReloadLabel" })
            Set(setup, label.Split(' ')[0], At<UILabel>(anchor, label.Substring(label.IndexOf(' ') + 1)));
        setup.playerHealthBar = At<UIFilledSprite>(anchor, hud + "HealthBar");
        setup.ammoDisplays = new[] { "PaintballAmmo", "GrenadeAmmo", "SmokeAmmo" }.Select(d => Go(anchor, ammo + d)).ToArray();
        // Four full and four used tube sprites, Tube0 to Tube3 and UsedTube0 to UsedTube3.
        setup.tubesSprites = Enumerable.Range(0, 4).Select(i => At<UISprite>(anchor, ammo + "PaintballAmmo/Tube" + i).gameObject).ToArray();
        setup.usedTubesSprites = Enumerable.Range(0, 4).Select(i => At<UISprite>(anchor, ammo + "PaintballAmmo/UsedTube" + i).gameObject).ToArray();
        // Six HUD sounds, "hud 0" to "hud 5".
        setup.playerAudioClips = Enumerable.Range(0, 6).Select(i => Clip("hud " + i)).ToArray();
        Labels(anchor, hud + "ScoreLabel");
        Go(anchor, "TopLeftAnchor/RTT");
        BoxCollider click = At<BoxCollider>(anchor, hud + "CenterAnchor/ClickDetector");
        // The click detector sits at z 5 and covers 100 by 100.
        click.transform.localPosition = new Vector3(0, 0, 5);
        click.size = new Vector3(100, 100, 1);
        At<UISprite>(anchor, hud + "CenterAnchor/White_BG").gameObject.SetActive(false);
        UITextList list = At<UITextList>(anchor, "NotificationPanel/Text List");
        // The text list's own label starts inactive.
        list.gameObject.AddComponent<UILabel>().gameObject.SetActive(false);
        At<GameStatisticsInput>(anchor, "NotificationPanel/Notifier");
        ChatInput chat = At<ChatInput>(anchor, hud + "BottomLeftAnchor/ChatPanel/Chat Input");
        chat.transform.parent.gameObject.AddComponent<ChatMethodManager>();
        chat.gameObject.AddComponent<UIInput>().tag = "ChatManager";
        chat.textList = list;
        GameStatisticsHandler feed = At<GameStatisticsHandler>(anchor, "StatisticsPanel");
        feed.tag = "StatisticsPanel";
        // DeadEnd sits at y -30; the lower and upper limits sit at y -100.
        foreach (string limit in new[] { "LowerLimit", "UpperLimit", "DeadEnd" }) Go(feed.gameObject, "Panel_Limits/" + limit).transform.localPosition = new Vector3(0, limit == "DeadEnd" ? -30 : -100, 0);
        Go(feed.gameObject, "GameStatistics_Labels");
        // Each kill-feed line carries sender, message and target labels.
        feed.statisticsLine_Prefab = EngineHost.Prefab("GameStatisticsLine", l => Labels(l.AddComponent<GameStatisticsLineScript>().gameObject, "Sender_Label Message_Label Target_Label"));
        Escape pause = At<Escape>(anchor, "EscapePanel");
        pause.escapePannel = setup.escapePanel = pause.gameObject;
        pause.gameObject.AddComponent<AudioSource>();
        pause.hudPanel = setup.hudSingleton;
        pause.clicksound = Clip("click");
        // Each of the six buttons calls the pause panel's method of the same name.
        foreach (string function in new[] { "NoButton", "YesButton", "LoadMenu", "InviteUser", "Share", "LikeFbPage" }) Button(pause.gameObject, function, pause.gameObject);
        pause.gameObject.SetActive(false);
        setup.scorePanel = Go(anchor, "ScoreboardPanel");
        setup.m_grid = At<UIGrid>(setup.scorePanel, "Grid").gameObject;
        // Six scoreboard rows, each with the Row labels.
        for (int i = 0; i < 6; i++) Labels(Go(setup.m_grid, "Row" + i), Row);
        // This button targets the UI root and calls LoadMenu instead of its own name.
        Button(setup.scorePanel, "MainMenuBtn", ui).functionName = "LoadMenu";
        // Background and label colours are white with alpha 0, so both are invisible.
        At<UISprite>(setup.scorePanel, "MainMenuBtn/MainMenuBtnBG").color = At<UILabel>(setup.scorePanel, "MainMenuBtn/MainMenuBtnLabel").color = new Color(1, 1, 1, 0);
        setup.m_topListInfo = Enumerable.Range(0, 3).Select(i => EngineHost.Prefab("TopList" + i, t =>
        {
            t.tag = "TopList";
            // Three top-list entries at x = -200, 0 and 200, all at y = 150.
            t.transform.position = new Vector3(200 * i - 200, 150, 0);
            Labels(t, Row);
        })).ToArray();
        // A player's own line adds shots fired and headshot labels to the Row labels.
        setup.m_playerInfo = EngineHost.Prefab("PlayerInfo", t => Labels(t, Row + " Shootsfired HeadShots"));
    });
}
