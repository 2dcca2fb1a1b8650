/*
 * Match tests of weapons over the network. Armed launches field1_Day, waits out the countdown and
 * places a wall ahead. Helpers spawn Bob's copy, send his RPCs, press keys, hold fire while
 * counting LaunchBulletOnNetwork messages, and summarise guns, HUD and visibility as compact
 * strings, e.g. "22 100 0100 100 200/200". MatchKit is reset after each test, and most tests end
 * by requiring that no engine exceptions occurred.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class WeaponTests : Scene, IDisposable
{
    /// <summary>
    /// xUnit creates an instance per test and disposes it afterwards, so MatchKit's shared state is
    /// reset between tests.
    /// </summary>
    public void Dispose() => MatchKit.Reset();

    PlayerUISetup hud;
    GameObject me, bob;
    MovementAnimationSetup body;
    PhotonPlayer Ann => PhotonNetwork.player;
    /// <summary>
    /// Bob's owner is only available once Join has set bob.
    /// </summary>
    PhotonPlayer Bob => bob.GetPhotonView().owner;

    // A player released from the countdown, rifle in hand, the mouse at the screen's centre where the PlayerUI
    // camera's ray meets the HUD's click detector, and a wall 30 ahead.
    BoxCollider Armed()
    {
        hud = MatchTests.Launch("field1_Day");
        MatchTests.Seconds(10);
        me = hud.myPlayer;
        body = me.GetComponent<MovementAnimationSetup>();
        // The screen centre is where the aim ray meets the HUD's click detector.
        Input.mousePosition = new Vector3(Screen.width / 2f, Screen.height / 2f);
        return Wall(30);
    }
    /// <summary>
    /// A 20 by 20 by 1 box along world forward from the player; a negative distance puts it behind.
    /// </summary>
    BoxCollider Wall(float ahead)
    {
        BoxCollider wall = Make<BoxCollider>("Bunker");
        wall.size = new Vector3(20, 20, 1);
        wall.transform.position = me.transform.position + ahead * Vector3.forward;
        return wall;
    }

    // Bob joins; his copy stands at the offset from this player, where his stream puts it.
    void Join(Vector3 offset) => Stand(bob = PhotonCloud.Instantiate(PhotonCloud.AddPlayer("Bob"), "AdvancedPlayer", Vector3.zero, Quaternion.identity), offset);
    /// <summary>
    /// Sets the copy's position and serialises that same position, with an identity rotation,
    /// through its view, so the stream agrees with the placement.
    /// </summary>
    void Stand(GameObject copy, Vector3 offset) => PhotonCloud.Serialize(copy.GetPhotonView(), new object[] { copy.transform.position = me.transform.position + offset, Quaternion.identity });
    void FromBob(string rpc, params object[] args) => PhotonCloud.RPC(Bob, bob.GetPhotonView(), rpc, args);

    /// <summary>
    /// Key down for one frame, up for the next: two frames in all.
    /// </summary>
    static void Press(KeyCode key) { Input.SetKey(key, true); Frames(1); Input.SetKey(key, false); Frames(1); }
    static int Sent(string rpc) => PhotonCloud.Sent.Count(m => m.name == rpc);
    static int ToAll(string rpc) => PhotonCloud.Sent.Count(m => m.name == rpc && m.target == PhotonTargets.All);
    /// <summary>
    /// Compares the first argument by reference (object ==), which matches when the same
    /// PhotonPlayer instance is passed.
    /// </summary>
    static bool SentTo(string rpc, PhotonPlayer to, object arg) => PhotonCloud.Sent.Any(m => m.name == rpc && m.toPlayer == to && m.args[0] == arg);
    /// <summary>
    /// One digit per object, e.g. "0100" when only the second of four is active.
    /// </summary>
    static string Shown(IEnumerable<GameObject> objects) => string.Concat(objects.Select(o => o.activeSelf ? 1 : 0));
    static T[] All<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectsOfType<T>();
    T OnHud<T>(string path) => hud.transform.Find("Camera/Anchor/HUDSingleton/" + path).GetComponent<T>();
    static string Children(Transform t) => string.Join(" ", t.Cast<Transform>().Select(c => c.name));
    Transform Part(GameObject player, string part) => player.transform.Find("MaleSoldier/" + part);
    Animation Tps => me.transform.Find("MaleSoldier").animation;
    /// <summary>
    /// Guns are numbered from 1.
    /// </summary>
    GameObject Fps(int gun) => me.GetComponent<vp_FPWeaponHandler>().weapons[gun - 1].transform.GetChild(0).GetChild(0).gameObject; // ".../fps"

    // Holds mouse button 0 (or LeftControl) for the seconds in 0.02 s frames; returns the shot count, then the gaps.
    static float[] Fire(float seconds, bool control = false)
    {
        var times = new List<float>();
        if (control) Input.SetKey(KeyCode.LeftControl, true); else Input.SetMouseButton(0, true);
        // One second is 50 frames of 0.02 s. A frame counts as a shot when the sent message count
        // has grown, and its level time is recorded.
        for (int i = 0; i < seconds * 50; i++)
        {
            int shots = Sent("LaunchBulletOnNetwork");
            Frames(1, 0.02f);
            if (Sent("LaunchBulletOnNetwork") > shots) times.Add(Time.timeSinceLevelLoad);
        }
        Input.SetKey(KeyCode.LeftControl, false); Input.SetMouseButton(0, false); Frames(1, 0.02f);
        // Gaps between consecutive shots, with the shot count first: e.g. three shots at 0.16,
        // 0.32 and 0.48 give [3, 0.16, 0.16].
        return times.Zip(times.Skip(1), (a, b) => b - a).Prepend(times.Count).ToArray();
    }
    /// <summary>
    /// One frame of fire, then half a second for the ball to land.
    /// </summary>
    static void Shoot() { Fire(0.02f); MatchTests.Seconds(0.5f); }

    [Fact]
    public void FireShootsThePistolEvery03sFrom30AndTheRifleEvery015sFrom200OnEveryClient()
    {
        Armed();
        float[] rifle = Fire(1, control: true);
        // One second with LeftControl fires 7 rifle shots, taking the clip from 200 to 193.
        Assert.True(rifle[0] == 7 && hud.bulletInfoLabel.text == "193/200");
        // Gaps land near 0.16 s, the nearest whole number of 0.02 s frames at or above the 0.15 s
        // cycle.
        Assert.All(rifle.Skip(1), gap => Assert.InRange(gap, 0.149f, 0.171f));
        PaintBall_BulletScript ball = All<PaintBall_BulletScript>().Last();
        Assert.True(ball.myPlayer == me && ball.m_owner == Ann);
        Press(KeyCode.Alpha1);
        Assert.Equal("30/30", hud.bulletInfoLabel.text);
        float[] pistol = Fire(10);
        Assert.All(pistol.Skip(1), gap => Assert.InRange(gap, 0.299f, 0.321f));
        // Ten seconds empty the 30-round pistol, and the reload prompt appears.
        Assert.True(pistol[0] == 30 && hud.bulletInfoLabel.text == "0/30" && hud.reloadLabel.gameObject.activeSelf);
        // 7 + 30 = 37: the shots-fired statistic and the messages sent to all agree.
        Assert.Equal(new[] { 37, 37 }, new[] { PlayerManager.GetShotsFired(Ann), ToAll("LaunchBulletOnNetwork") });
        // Bob's shot reaches this client, which launches his paintball too.
        Join(5 * Vector3.right);
        FromBob("LaunchBulletOnNetwork", bob.transform.position, Quaternion.identity, false, Vector3.zero);
        ball = All<PaintBall_BulletScript>().Single(b => b.myPlayer == bob && b.m_owner == Bob);
        Frames(6);
        // Six 1/60 s frames (0.1 s) carry Bob's ball 10 units, i.e. 100 units a second.
        Assert.Equal(10f, Vector3.Distance(bob.transform.position, ball.transform.position), 3);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void PaintballSplatsTheWorldOrAPlayerScoringTheShooter10ForTheBody20ForTheHeadNoneInGodMode()
    {
        BoxCollider wall = Armed();
        Fire(0.02f);
        PaintBall_BulletScript ball = All<PaintBall_BulletScript>().Single();
        AudioSource sound = ball.audio;
        MatchTests.Seconds(0.5f);
        // The ball is destroyed on impact after playing "splat" through its audio source, and a
        // decal is left on the wall.
        Assert.True(!ball && sound.lastOneShot.name == "splat");
        Assert.Equal("Decal", Children(wall.transform));
        // Bob in the line of fire: the shooter's client sends his owner the hit and scores.
        Join(10 * Vector3.forward);
        Shoot();
        // The body takes a decal, and the shot that first hit the wall left the other.
        Assert.Equal("Decal Decal", Children(Part(bob, "tps_body")) + " " + Children(wall.transform));
        // A body hit sends RecordHit to Bob naming Ann and queues 10 points.
        Assert.True(SentTo("RecordHit", Bob, Ann) && PlayerManager.GetPointToTween(Ann) == 10 && hud.audio.clip.name == "hud 2");
        // Lowering Bob by 1.7 puts his helmet in the line of fire.
        Stand(bob, new Vector3(0, -1.7f, 10));
        Shoot();
        Assert.Equal("Decal", Children(Part(bob, "tps_helmet")));
        Assert.True(SentTo("KillHeadShotPlayer", Bob, Ann) && PlayerManager.GetPointToTween(Ann) == 20 && me.audio.lastOneShot.name == "headshot");
        // After a headshot, the head collider is disabled.
        Assert.False(bob.transform.Find(MatchKit.Head).collider.enabled);
        // Bob's client takes the kill and flags the shooter's points, which pop up on the HUD.
        PhotonCloud.SetProperties(Ann, new Hashtable { { "PointTween", true } });
        Frames(1);
        Assert.Equal("+20", OnHud<UILabel>("ScoreLabel").text);
        // In god mode Bob is painted but takes no hit.
        PhotonCloud.SetProperties(Bob, new Hashtable { { "GodMode", true } });
        Stand(bob, 10 * Vector3.forward);
        Shoot();
        Assert.Equal("Decal Decal", Children(Part(bob, "tps_body")));
        // In god mode Bob is painted a second time, but both hit counts stay at one.
        Assert.Equal(new[] { 1, 1 }, new[] { Sent("RecordHit"), Sent("KillHeadShotPlayer") });
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void ReloadClipsEventRefillsThePistolTo30AndTheRifleTo200UsingATube()
    {
        Armed();
        // One second of mouse fire uses some of the 200 rifle rounds so that a reload has
        // something to do.
        Fire(1);
        GameObject container = Fps(2).GetComponent<RifleAnimationEvent>().container;
        Press(KeyCode.R);
        Assert.True(Fps(2).animation.IsPlaying("rifle_reload") && Tps.IsPlaying("rifle_reload"));
        // The reload shows the tube container and plays its sound through the player's audio.
        Assert.True(me.audio.isPlaying && me.audio.clip.name == "rifle reload" && container.activeSelf);
        Fps(2).SendMessage("RefillRifle");
        // The refill event restores 200 rounds and uses one of the four tubes: "1110" remaining,
        // "0001" used.
        Assert.Equal("200/200 1110 0001", hud.bulletInfoLabel.text + " " + Shown(hud.tubesSprites) + " " + Shown(hud.usedTubesSprites));
        MatchTests.Seconds(0.5f);
        Assert.False(container.activeSelf);
        Press(KeyCode.Alpha1);
        Fire(10);
        Assert.True(hud.bulletInfoLabel.text == "0/30" && hud.reloadLabel.gameObject.activeSelf);
        Press(KeyCode.R);
        Assert.True(Fps(1).animation.IsPlaying("pistol_reload") && me.audio.clip.name == "pistol reload");
        Fps(1).SendMessage("RefillPistol");
        // The pistol refill restores 30 rounds without using a tube, and hides the reload prompt.
        Assert.Equal("30/30 1110 False", hud.bulletInfoLabel.text + " " + Shown(hud.tubesSprites) + " " + hud.reloadLabel.gameObject.activeSelf);
        Assert.Empty(EngineHost.Exceptions);
    }

    // Gun and wielded weapon, action (0-2 pull-outs), third-person guns, ammo panels and the panel's count.
    string Wielded()
    {
        Transform panel = hud.ammoDisplays.First(d => d.activeSelf).transform;
        return body.GunIndex + "" + me.GetComponent<vp_FPWeaponHandler>().CurrentWeaponID + " " + body.AnimWithGunIndex + " " + Shown(me.GetComponent<GunAnimationSetup>().tpsGuns)
            + " " + Shown(hud.ammoDisplays) + " " + panel.GetComponentsInChildren<UILabel>().Single().text;
    }
    /// <summary>
    /// Turns the wheel for one frame and rests it for the next.
    /// </summary>
    static void Wheel(float turn) { Input.SetAxis("Mouse ScrollWheel", turn); Frames(1); Input.SetAxis("Mouse ScrollWheel", 0); Frames(1); }

    [Fact]
    public void KeysAndWheelSwitchWeaponsShowingTheGunToAllAndTheWeaponSprintsAndZooms()
    {
        Armed();
        Assert.Equal("22 100 0100 100 200/200", Wielded());
        // Cleared so that only the switch's own messages are inspected.
        PhotonCloud.Sent.Clear();
        Press(KeyCode.Alpha1);
        Assert.Equal("11 0 1000 100 30/30", Wielded());
        Assert.True(Tps.IsPlaying("pistol_pull_out") && Fps(1).activeInHierarchy && !Fps(2).activeInHierarchy);
        // A switch sends one buffered SwitchTPSGun per gun to all, true only for the new gun, so
        // later joiners also see it.
        Assert.Equal(new[] { "0 True", "1 False", "2 False", "3 False" }, PhotonCloud.Sent.Where(m => m.name == "SwitchTPSGun" && m.target == PhotonTargets.AllBuffered).Select(m => m.args[0] + " " + m.args[1]));
        Press(KeyCode.Alpha3);
        Assert.Equal("33 2 0010 010 5", Wielded());
        // The wheel steps on from 4 to 1 and back from 1 to 4.
        Assert.Equal(new[] { "44 2 0001 001 5", "11 0 1000 100 30/30", "44 2 0001 001 5" }, new[] { 0.1f, 0.1f, -0.1f }.Select(turn => { Wheel(turn); return Wielded(); }));
        Press(KeyCode.Alpha2);
        MatchTests.Seconds(0.5f);
        Assert.Equal("22 100 0100 100 200/200", Wielded());
        Join(5 * Vector3.right);
        // Bob's switch to his third gun shows on his copy here.
        FromBob("SwitchTPSGun", 2, true);
        Assert.True(bob.GetComponent<GunAnimationSetup>().tpsGuns[2].activeSelf);
        // The rifle's states Rifle_Run, Pistol_Run, Rifle_Zoom and the action (6 scoped) as Sprint, then the right button, go down and up.
        vp_FPPlayerEventHandler handler = me.GetComponent<vp_FPPlayerEventHandler>();
        Func<string> states = () => string.Concat(new[] { "Rifle_Run", "Pistol_Run", "Rifle_Zoom" }.Select(n => handler.IsStateEnabled(n) ? 1 : 0)) + " " + body.AnimWithGunIndex;
        Action<bool> sprint = down => Input.SetButton("Sprint", down), aim = down => Input.SetMouseButton(1, down);
        // Calls alternate down and up: sprint turns Rifle_Run on and off, and the right button
        // turns Rifle_Zoom on with action 6, then back to 100.
        Assert.Equal(new[] { "100 100", "000 100", "001 6", "000 100" }, new[] { sprint, sprint, aim, aim }.Select((input, i) => { input(i % 2 == 0); Frames(1); return states(); }));
        UIInput chat = OnHud<UIInput>("BottomLeftAnchor/ChatPanel/Chat Input");
        Vector3 at = me.transform.position;
        chat.isSelected = true;
        Input.SetAxis("Vertical", 1);
        // While chat has focus, movement and weapon keys are ignored: the rifle stays in hand and
        // the player doesn't move.
        Press(KeyCode.Alpha1);
        Input.SetAxis("Vertical", 0);
        Assert.Equal("22 100 0100 100 200/200 " + at, Wielded() + " " + me.transform.position);
        chat.value = "gg";
        chat.Submit();
        // After the message is submitted, the keys work again.
        Press(KeyCode.Alpha1);
        Assert.Equal("11", Wielded().Substring(0, 2));
        Assert.Empty(EngineHost.Exceptions);
    }

    // This player's body and guns on another client's copy, after the RPCs it got: those sent since it joined, or the room's buffer.
    string SeenOnACopy(IEnumerable<PhotonCloud.Message> got)
    {
        // Adds a new player Cy each call and replays to its copy, as RPCs from Ann, only the RPCs
        // aimed at this player's view.
        GameObject copy = PhotonCloud.Instantiate(PhotonCloud.AddPlayer("Cy"), "AdvancedPlayer", Vector3.zero, Quaternion.identity);
        foreach (PhotonCloud.Message m in got.Where(m => m.kind == "RPC" && m.viewID == me.GetPhotonView().viewID).ToList()) PhotonCloud.RPC(Ann, copy.GetPhotonView(), m.name, m.args);
        return copy.transform.Find("MaleSoldier").gameObject.activeSelf + " " + Shown(copy.GetComponent<GunAnimationSetup>().tpsGuns);
    }

    [Fact]
    public void OthersAndLaterJoinersSeeOnlyTheHeldGunAndNoBodyWhileDead()
    {
        Armed();
        Press(KeyCode.Alpha1);
        Join(5 * Vector3.right);
        PhotonCloud.RPC(Bob, me.GetPhotonView(), "KillHeadShotPlayer", Bob);
        MatchTests.Seconds(1);
        // One second after being killed, a copy shows no body and only the pistol.
        Assert.Equal("False 1000", SeenOnACopy(PhotonCloud.Sent));
        MatchTests.Seconds(6);
        // After respawning, copies built from the live messages and from the room's buffer both
        // match this player's own guns.
        string held = "True " + Shown(me.GetComponent<GunAnimationSetup>().tpsGuns);
        Assert.Equal(new[] { held, held }, new[] { SeenOnACopy(PhotonCloud.Sent), SeenOnACopy(PhotonCloud.Buffered) });
    }

    // Cooks the grenade in hand for the seconds (at least a frame), throws it and follows it for 1.5 s; returns it.
    static T Throw<T>(float seconds) where T : Component
    {
        // At 60 frames a second, with at least one frame so that a zero-second cook still holds
        // the button.
        Input.SetMouseButton(0, true); Frames(Math.Max(1, (int)(seconds * 60)));
        Input.SetMouseButton(0, false); Frames(1);
        T grenade = All<T>().Last();
        // 90 frames (1.5 s) let the grenade land before it is returned.
        Frames(90);
        return grenade;
    }

    [Fact]
    public void GrenadeCookedFrom6To10IsThrownOnEveryClientAndKillsAPlayerAtOnceOrSplatsTheWorld()
    {
        BoxCollider wall = Armed();
        Join(6 * Vector3.forward);
        Press(KeyCode.Alpha3);
        // Per unit of cook at a 60 Hz frame rate: one second of cook gives 8 push and three
        // seconds give 10.
        float push = 10000 * Time.fixedDeltaTime / 60; // speed thrown per unit cooked, at 60 frames a second
        Rigidbody grenade = Throw<Rigidbody>(1);
        Assert.Equal(8 * push, grenade.velocity.z, 3);
        Assert.Equal("Decal", Children(Part(bob, "tps_body")));
        // The grenade is gone on impact, and DiePlayer goes to Bob naming Ann: a kill at once.
        Assert.True(!grenade && SentTo("DiePlayer", Bob, Ann) && hud.audio.clip.name == "hud 2");
        Stand(bob, new Vector3(0, -1.7f, 6));
        Assert.Equal(10 * push, Throw<Rigidbody>(3).velocity.z, 3);
        Assert.Equal("Decal", Children(Part(bob, "tps_helmet")));
        // The lowered head takes the second grenade: two DiePlayer messages and a headshot sound.
        Assert.Equal("2 headshot", Sent("DiePlayer") + " " + me.audio.lastOneShot?.name);
        Stand(bob, 5 * Vector3.right);
        Throw<Rigidbody>(3);
        // With Bob aside, the grenade splats the wall. Three throws leave 2 of the 5 grenades
        // shown when they were first selected.
        Assert.Equal("Decal 2", Children(wall.transform) + " " + hud.grenadeInfoLabel.text);
        Assert.Equal(3, ToAll("ThrowGrenadeOnNetwork"));
        FromBob("ThrowGrenadeOnNetwork", bob.transform.position, Vector3.back);
        // Bob's throw creates a grenade owned by Bob; this player's grenades are already gone.
        Assert.Same(Bob, All<GrenadeEventController>().Single().m_owner);
        // A copy that never cooked, at another frame rate, throws this player's last (fully cooked) grenade as hard.
        object[] thrown = PhotonCloud.Sent.Last(m => m.name == "ThrowGrenadeOnNetwork").args;
        var before = All<Rigidbody>();
        Frames(1, 1f / 30);
        FromBob("ThrowGrenadeOnNetwork", thrown);
        Frames(1);
        // Replaying Ann's last throw at 30 frames a second still gives 10 push, so the sent
        // arguments set the speed rather than local cooking or frame rate.
        Assert.Equal(10 * push, All<Rigidbody>().Except(before).Single().velocity.z, 3);
        Assert.DoesNotContain(EngineHost.Logs, l => l.StartsWith("Error"));
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void SmokeGrenadeFlashesWhoSeesItWhiteFadingOverEightSecondsWithSmoke()
    {
        Armed();
        Wall(-10);
        UISprite white = OnHud<UISprite>("CenterAnchor/White_BG");
        // Bob's flash-bang goes off behind this player: no flash here.
        Join(5 * Vector3.back);
        // Bob, behind this player, throws further back, toward the wall 10 behind: the smoke goes
        // off, but no white flash appears here.
        FromBob("ThrowSmokeGrenadeOnNetwork", bob.transform.position + Vector3.back, Vector3.back);
        Frames(60);
        Assert.True(All<SmokeGrenadeEventController>().Single().audio.lastOneShot.name == "smoke release" && !white.gameObject.activeSelf);
        Press(KeyCode.Alpha4);
        SmokeGrenadeEventController smoke = Throw<SmokeGrenadeEventController>(0);
        // A zero-cook throw still releases smoke, and the count drops to 4.
        Assert.True(smoke.myPlayer == me && smoke.audio.lastOneShot.name == "smoke release" && hud.smokeGrenadeInfoLabel.text == "4");
        Assert.Equal(1, ToAll("ThrowSmokeGrenadeOnNetwork"));
        Assert.True(white.gameObject.activeSelf && GameObject.Find("FlashBangSmoke(Clone)"));
        Assert.InRange(white.alpha, 0.98f, 1f);
        MatchTests.Seconds(4);
        // The white overlay fades from about 1 to about 0.5 in four seconds and is gone by eight.
        Assert.InRange(white.alpha, 0.48f, 0.51f);
        MatchTests.Seconds(4);
        Assert.False(white.gameObject.activeSelf);
        MatchTests.Seconds(1);
        // The smoke effect has cleared by nine seconds, and the controller itself by twelve.
        Assert.False(GameObject.Find("FlashBangSmoke(Clone)"));
        MatchTests.Seconds(3);
        Assert.False(smoke);
        Assert.Empty(EngineHost.Exceptions);
    }
}
