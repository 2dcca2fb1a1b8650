/*
 * Runs a custom-map match through MatchTests and the PhotonCloud fake and checks how bots pick
 * targets, chase, shoot, take damage, score, respawn, sync their animation and show on the
 * scoreboard. Match launches the level, spreads the bots far apart and can wait out the countdown.
 * Join and Stand place a second player's networked copy where his serialized stream puts it. Shoot
 * and Hit feed a bot the RPCs that a paintball or grenade produces, and assertions read
 * PhotonCloud.Sent and Buffered to see what went over the network.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using State = BotEnemyMovementSetup.PlayerState;

public class BotTests : Scene, IDisposable
{
    /// <summary>
    /// The assert runs inside try so that MatchKit is reset even when engine exceptions make it
    /// fail, keeping later tests independent.
    /// </summary>
    public void Dispose() { try { Assert.Empty(EngineHost.Exceptions); } finally { MatchKit.Reset(); } }

    PlayerUISetup hud;
    GameObject me;
    BotEnemyAIScript[] bots;
    static PhotonPlayer Ann => PhotonNetwork.player;

    // Ann in a custom-map match; the master's bots 3000 apart, out of reach (a target counts to 1000 units) till a test
    // places them. Released: Ann's countdown is over and she is a target.
    void Match(string level, bool released = true)
    {
        hud = MatchTests.Launch(level);
        me = hud.myPlayer;
        bots = Object.FindObjectsOfType<BotEnemyAIScript>();
        // Bot i goes to x = 3000(i+1), z = -3000: bot 0 at 3000, bot 1 at 6000, and so on.
        for (int i = 0; i < bots.Length; i++) bots[i].transform.position = new Vector3(3000 * i + 3000, 0, -3000);
        if (released) MatchTests.Seconds(11);
    }
    Vector3 Near(float x, float z) => me.transform.position + new Vector3(x, 0, z);
    static T Of<T>(Component bot) where T : Component => bot.GetComponent<T>();
    // Bob joins, or moves: his copy stands where his stream puts it.
    static GameObject Join(Vector3 at) => Stand(PhotonCloud.Instantiate(PhotonCloud.AddPlayer("Bob"), "AdvancedPlayer", at, Quaternion.identity), at);
    /// <summary>
    /// The assignment inside the array both moves the transform and supplies the same position as
    /// the streamed value, so the copy and its stream agree.
    /// </summary>
    static GameObject Stand(GameObject bob, Vector3 at) { PhotonCloud.Serialize(bob.GetPhotonView(), new object[] { bob.transform.position = at, Quaternion.identity }); return bob; }
    // The paintball the shooter's client launches as firing does, 2 units short of the bot's body: it hits next frame.
    static void Shoot(GameObject shooter, BotEnemyAIScript bot) { PhotonView v = shooter.GetPhotonView(); PhotonCloud.RPC(v.owner, v, "LaunchBulletOnNetwork", bot.transform.position + new Vector3(0, 0.6f, -2), Quaternion.identity, false, Vector3.zero); Frames(1); }
    // A hit as a paintball or grenade on the master sends it to the bot's owner; then the feed's time for a line.
    static void Hit(BotEnemyAIScript bot, string rpc, GameObject shooter) { Of<BotHealthSetup>(bot).shooter = shooter; bot.photonView.RPC(rpc, bot.photonView.owner, Ann); MatchTests.Seconds(0.1f); }
    /// <summary>
    /// Counts every shot message sent from this bot's view since the match began, so callers
    /// compare counts rather than clearing the log.
    /// </summary>
    static IEnumerable<PhotonCloud.Message> Fired(BotEnemyAIScript bot) => PhotonCloud.Sent.Where(m => m.name == "LaunchBulletOnNetwork" && m.viewID == bot.photonView.viewID);
    // The gaps between the bot's shots in a second of 1/60 s frames.
    static float[] Gaps(BotEnemyAIScript bot)
    {
        var times = new List<float>();
        // A shot is noticed in the frame its count rises, and Time.time is recorded then.
        for (int i = 0, shots = 0; i < 60; i++, Frames(1)) if (Fired(bot).Count() > shots) { shots = Fired(bot).Count(); times.Add(Time.time); }
        // Pairs from Skip(1) and Skip(2) give t2−t1, t3−t2 and so on, so the first recorded shot
        // is left out of the gaps.
        return times.Skip(1).Zip(times.Skip(2), (a, b) => b - a).ToArray();
    }
    /// <summary>
    /// Kills, deaths and points read from the room for one bot name, for example "1 2 10".
    /// </summary>
    static string Stats(string bot) { Room r = PhotonNetwork.room; return $"{BotManager.BotGetKillCount(r, bot)} {BotManager.BotGetDeathCount(r, bot)} {BotManager.BotGetPlayerPoints(r, bot)}"; }
    /// <summary>
    /// Reads the five labels by child name, giving a row such as "name 1 0 1.00 20".
    /// </summary>
    static string Row(Transform line) => string.Join(" ", "Name Hits Out Ratio PP".Split(' ').Select(l => line.Find(l).GetComponent<UILabel>().text));

    [Fact]
    public void SpawnedBotIsATargetWithFreshStatsAndItsNameToAllAndIsOnASecondLater()
    {
        Match("Custom Map 1", released: false);
        string[] names = bots.Select(b => b.name).OrderBy(n => n).ToArray();
        BotManager.BotIncreaseKillCount(names[0], 3);
        // A bot counts as on only when every MonoBehaviour on it is enabled.
        Func<BotEnemyAIScript, bool> on = b => b.GetComponents<MonoBehaviour>().All(m => m.enabled);
        Assert.DoesNotContain(bots, b => on(b));
        MatchTests.Seconds(1.1f);
        // After 1.1 s every bot is on and shows its second third-person gun.
        Assert.All(bots, b => Assert.True(on(b) && Of<BotEnemyMovementSetup>(b).tpsGuns[1].activeSelf));
        Assert.Equal(names, BotEnemyAIScript.targets.Select(t => t.name).OrderBy(n => n));
        Assert.All(names, n => Assert.Equal("0 0 0", Stats(n)));
        // RenameBot is buffered for all, so players who join later still receive each bot's name.
        Assert.Equal(names, PhotonCloud.Buffered.Where(m => m.name == "RenameBot" && m.target == PhotonTargets.AllBuffered).Select(m => (string)m.args[0]).OrderBy(n => n));
        // One SwitchTPSGun with its second argument true is expected per bot.
        Assert.Equal(bots.Length, PhotonCloud.Sent.Count(m => m.name == "SwitchTPSGun" && m.target == PhotonTargets.All && (bool)m.args[1]));
        // A bot spawned later keeps the others as targets; a bot that goes leaves the room's count.
        PhotonNetwork.room.SetCustomProperties(new ExitGames.Client.Photon.Hashtable { { "BotCount", bots.Length } });
        PhotonNetwork.Instantiate("Agent", Vector3.zero, Quaternion.identity, 0);
        PhotonNetwork.Destroy(bots[0].gameObject);
        MatchTests.Seconds(1.1f);
        Assert.Equal(bots.Length, BotEnemyAIScript.targets.Count(t => t != null));
        Assert.Equal(bots.Length - 1, RoomManager.Get_FakeRoomBotCount(PhotonNetwork.room));
    }

    [Fact]
    public void BotPicksTheNearestTargetFrom3To1000TurnsOnItsShooterFor15sSkipsGodMode()
    {
        Match("Custom Map 1", released: false);
        BotEnemyAIScript a = bots[0], b = bots[1], c = bots[2], d = bots[3];
        // a and b are 2 units apart with c 30 from a; d stands 10 units from where the joined
        // player is placed.
        a.transform.position = Near(-400, 0); b.transform.position = Near(-398, 0); c.transform.position = Near(-400, -30);
        var bob = Join(Near(0, -400));
        d.transform.position = Near(0, -390);
        // Bob's paintball turns the bot on him and adds him to the targets; then he waits in god mode.
        Shoot(bob, d);
        Assert.True(d.Target == bob.transform && BotEnemyAIScript.targets.Contains(bob));
        PhotonCloud.SetProperties(bob.GetPhotonView().owner, new ExitGames.Client.Photon.Hashtable { { "GodMode", true } });
        MatchTests.Seconds(1.1f);
        Assert.True(a.Target == c.transform && b.Target == c.transform); // b is within 3 units of a, d over 1000 away
        // The hit was about 1.1 + 13.7 = 14.8 s ago and d still holds him; 4.4 s more passes 15 s,
        // and d must then pick someone other than him or itself.
        MatchTests.Seconds(13.7f);
        Assert.Same(bob.transform, d.Target);
        MatchTests.Seconds(4.4f);
        Assert.True(d.Target != bob.transform && d.Target != d.transform);
    }

    [Fact]
    public void BotChasesItsTargetFasterFromFarRunningOrWalkingAsItMoves()
    {
        Match("Custom Map 3");
        BotEnemyAIScript bot = bots[0];
        var agent = Of<NavMeshAgent>(bot);
        bot.transform.position = Near(0, 80);
        Shoot(me, bot);
        BoxCollider wall = Make<BoxCollider>("Bunker"); // keeps Ann out of its sight
        wall.size = new Vector3(20, 20, 1);
        wall.transform.position = Near(0, 2);
        MatchTests.Seconds(0.1f);
        var far = new List<float>(); var near = new List<float>();
        // At most 400 steps of 0.05 s (20 s), or until the bot is within 6 units.
        for (int i = 0; i < 400 && Vector3.Distance(bot.transform.position, me.transform.position) > 6; i++)
        {
            MatchTests.Seconds(0.05f);
            float v = bot.bot_Velocity; // the agent's speed the state follows
            // The state is expected to follow the agent speed: above 6 runs, above 1 walks,
            // otherwise idle; a speed of 0 is not checked.
            Assert.True(agent.destination == me.transform.position && (v == 0 || Of<BotEnemyMovementSetup>(bot).tpsPlayerState == (v > 6 ? State.runFor : v > 1 ? State.walkFor : State.idle)));
            (bot.targetDistance >= 30 ? far : bot.targetDistance <= 12 ? near : new List<float>()).Add(agent.speed);
        }
        Assert.True(far.Count > 0 && near.Count > 0 && far.All(s => s >= 10 && s <= 18) && near.All(s => s <= 9));
    }

    [Fact]
    public void BotWithItsTargetInSightUnder20StandsFacesItAndFiresToAll()
    {
        Match("Custom Map 3");
        BotEnemyAIScript bot = bots[0];
        var gun = Of<BotShootSetup>(bot);
        var body = Of<BotEnemyMovementSetup>(bot);
        var bob = Join(Near(10, 0));
        bot.transform.position = Near(10, 15);
        // With one bullet left the first shot empties the gun, so the reload back to 200 and its
        // animation can be checked.
        gun.rifleBullets = 1;
        Shoot(bob, bot);
        Frames(5);
        // Within 15 units, in sight, the bot is expected to stop, stand idle and shoot.
        Assert.True(gun.BotShoot && Of<NavMeshAgent>(bot).velocity == Vector3.zero && body.tpsPlayerState == State.idle);
        Assert.InRange(Vector3.Angle(bot.transform.forward, bob.transform.position - bot.transform.position), 0, 1);
        Assert.True(gun.rifleBullets == 200 && body.AnimWithGunIndex == 8 && body.transform.Find("MaleSoldier").animation.IsPlaying("rifle_reload"));
        MatchTests.Seconds(1);
        // At 60 fps the gaps are whole frames, so 0.149–0.171 admits 9 or 10 frames (0.150 or
        // 0.167 s) and the next range 18 or 19 (0.300 or 0.317 s).
        Assert.All(Gaps(bot), g => Assert.InRange(g, 0.149f, 0.171f));
        body.GunIndex = 1;
        Assert.All(Gaps(bot), g => Assert.InRange(g, 0.299f, 0.321f));
        Assert.All(Fired(bot), m => Assert.Equal(PhotonTargets.All, m.target));
        // The bullet names the bot as its shooter but the local player, its owner, as the owner.
        Assert.Contains(Object.FindObjectsOfType<PaintBall_BulletScript>(), p => p.myPlayer == bot.gameObject && p.m_owner == Ann && p.shotByBot);
        Assert.Contains(PhotonCloud.Sent, m => m.name == "RecordHit" && m.toPlayer == bob.GetPhotonView().owner);
        // 30 units puts him past the 20-unit firing range, so the bot stops firing and walks
        // toward negative z.
        Stand(bob, Near(10, -30)); // out of range: the bot goes after him again
        MatchTests.Seconds(0.2f);
        Assert.True(!gun.BotShoot && Of<NavMeshAgent>(bot).velocity.z < 0);
    }

    [Fact]
    public void BodyHitsCost15AHeadshotOrGrenadeKillsAndTheKillerScores()
    {
        Match("Custom Map 3");
        BotEnemyAIScript x = bots[0], y = bots[1];
        var bob = Join(Near(5, 0)).GetPhotonView().owner;
        var popup = Get<GameObject>(hud, "scoreLabelGO").GetComponent<UILabel>();
        y.transform.position = Near(0, 10);
        Shoot(me, y);
        // One body hit leaves 85 of 100; the seventh brings 105 of damage and kills, showing +10.
        Assert.Equal(85, Of<BotHealthSetup>(y).Health);
        for (int i = 0; i < 6; i++) Shoot(me, y);
        MatchTests.Seconds(0.1f);
        Assert.Equal("+10", popup.text);
        Hit(x, "KillHeadShotPlayer", me);
        Assert.Equal("+20", popup.text);
        // Seven hits credited to bot y kill x, so y scores, and the local HUD still plays the boom
        // clip.
        for (int i = 0; i < 7; i++) Hit(x, "RecordHit", y.gameObject);
        Assert.Equal("hud 5", hud.audio.clip.name); // a bot's kill booms for Ann too
        Hit(y, "DiePlayer", me);
        // Three kills (y by paintballs, x by headshot, y by grenade), one headshot and 10 + 20 +
        // 10 = 40 points.
        Assert.Equal(new[] { 3, 1, 40, 10 }, new[] { PlayerManager.GetKillCount(Ann), PlayerManager.GetHeadshots(Ann), PlayerManager.GetPlayerPoints(Ann), PlayerManager.GetGoalScore(Ann) });
        // x died twice with no kills; y killed x once for 10 points and died twice.
        Assert.Equal(new[] { "0 2 0", "1 2 10" }, new[] { Stats(x.name), Stats(y.name) });
        Assert.Equal(new[] { "Ann killed " + y.name, "Ann killed " + x.name, y.name + " killed " + x.name }, Object.FindObjectOfType<GameStatisticsHandler>()
            .statisticsLine_List.Select(l => string.Join(" ", l.GetComponentsInChildren<UILabel>().Select(u => u.text))).Where(l => l.Contains("killed"))); // none for the grenade
        // Each of the four kills sends PlayBoomSound to the joined player.
        Assert.Equal(4, PhotonCloud.Sent.Count(m => m.name == "PlayBoomSound" && m.toPlayer == bob));
    }

    [Fact]
    public void APlayerOnAnotherClientKillsABotWithABodyHitAHeadshotOrAGrenade()
    {
        Match("Custom Map 3");
        BotEnemyAIScript x = bots[0], y = bots[1];
        GameObject bobs = Join(Near(5, 0));
        PhotonPlayer bob = bobs.GetPhotonView().owner;
        PhotonCloud.SetProperties(Ann, new ExitGames.Client.Photon.Hashtable { { "GodMode", true } }); // bots respawned near Ann leave her be
        BotEnemyAIScript theirs = Of<BotEnemyAIScript>(PhotonCloud.Instantiate(bob, "Agent", Near(0, 10), Quaternion.identity).transform);
        MatchTests.Seconds(1.1f);
        Stand(theirs.gameObject, Near(0, 10));
        Shoot(me, theirs);   // a hit on a bot of another client's names its shooter there first
        // On the other client's bot view, BotShooter naming the local player has to go out before
        // RecordHit.
        Assert.Equal(new object[] { "BotShooter", me, "RecordHit" }, PhotonCloud.Sent.Where(m => m.viewID == theirs.photonView.viewID && m.toPlayer == bob).SelectMany(m => m.name == "BotShooter" ? new[] { m.name, m.args[0] } : new object[] { m.name }));
        // Bob's client does the same for the bots here; a bot hit x before him.
        Of<BotHealthSetup>(x).shooter = y.gameObject;
        // Names the joined player as shooter, sends the hit as him, then waits 1.1 s so a killed
        // bot is back on before the next call.
        void FromBob(BotEnemyAIScript bot, string rpc) { PhotonCloud.RPC(bob, bot.photonView, "BotShooter", bobs); PhotonCloud.RPC(bob, bot.photonView, rpc, bob); MatchTests.Seconds(1.1f); }
        for (int i = 0; i < 7; i++) FromBob(x, "RecordHit");
        FromBob(y, "KillHeadShotPlayer");
        FromBob(x, "DiePlayer");
        // The joined player kills x by hits, y by headshot and x by grenade: 3 kills and 10 + 20 +
        // 10 points.
        Assert.Equal(new[] { 3, 40 }, new[] { PlayerManager.GetKillCount(bob), PlayerManager.GetPlayerPoints(bob) });
        // y's earlier hit on x earns it nothing, because the joined player's BotShooter replaced
        // it.
        Assert.Equal(new[] { "0 2 0", "0 1 0" }, new[] { Stats(x.name), Stats(y.name) });
        Assert.Equal(new[] { "Bob killed " + x.name, "Bob killed " + y.name }, Object.FindObjectOfType<GameStatisticsHandler>()
            .statisticsLine_List.Select(l => string.Join(" ", l.GetComponentsInChildren<UILabel>().Select(u => u.text))).Where(l => l.Contains("killed")));
        Assert.Equal("hud 5", hud.audio.clip.name);
        Assert.True(x.enabled && y.enabled && x.transform.Find("MaleSoldier").gameObject.activeSelf);
    }

    [Fact]
    public void KilledBotRespawnsCleanAtASafePointAndIsOnASecondLater()
    {
        Match("Custom Map 3");
        BotEnemyAIScript bot = bots[0];
        var body = bot.transform.Find("MaleSoldier");
        // PhotonView is left out, so only the bot's own scripts are checked while it is turned off
        // and back on.
        var parts = bot.GetComponents<MonoBehaviour>().Where(p => !(p is PhotonView)).ToArray(); // the bot's scripts
        bot.transform.position = Near(0, 10);
        for (int i = 0; i < 6; i++) Shoot(me, bot);
        // Each body hit leaves a splat under tps_body, so six hits leave six.
        Assert.Equal(6, body.Find("tps_body").childCount);
        Shoot(me, bot);
        Assert.DoesNotContain(parts, p => p.enabled);
        Assert.True(body.Find("tps_body").childCount == 0 && Of<BotHealthSetup>(bot).Health == 100 && bot.Target == me.transform);
        // A spawn offset of ±5 in x and z puts the bot at most √50 ≈ 7.07 from a Respawn point,
        // hence 7.1.
        Assert.Contains(Object.FindObjectsOfType<Respawn>(), r => Vector3.Distance(r.transform.position, bot.transform.position) < 7.1f); // ±5 in x and z
        MatchTests.Seconds(1);
        Assert.All(parts, p => Assert.True(p.enabled));
        Hit(bot, "DiePlayer", me); // a grenade hides the body too, for all
        Assert.False(body.gameObject.activeSelf);
        MatchTests.Seconds(1);
        Assert.True(body.gameObject.activeSelf && parts.All(p => p.enabled) && Of<NavMeshAgent>(bot).enabled);
        // Expected buffered order on the bot's view: the paintball death buffers splat removal
        // then activation; the grenade death adds a deactivation, then both again.
        Assert.Equal("RemoveSplatsOnRespawn ActivatePlayerOnNetwork DeactivatePlayerOnNetwork RemoveSplatsOnRespawn ActivatePlayerOnNetwork",
            string.Join(" ", PhotonCloud.Buffered.Where(m => m.viewID == bot.photonView.viewID && m.name != "RenameBot").Select(m => m.name)));
    }

    [Fact]
    public void BotBodyPlaysItsStateWhichTheOthersSeeWithItsGun()
    {
        Match("Custom Map 3", released: false);
        var bob = PhotonCloud.AddPlayer("Bob");
        var copy = Of<BotEnemyMovementSetup>(PhotonCloud.Instantiate(bob, "Agent", Near(0, -20), Quaternion.identity).transform); // Bob's bot here
        MatchTests.Seconds(11);
        BotEnemyAIScript bot = bots[0];
        bot.transform.position = Near(0, 15);
        Shoot(me, bot);
        MatchTests.Seconds(0.5f);
        Animation mine = bot.transform.Find("MaleSoldier").animation, copied = copy.transform.Find("MaleSoldier").animation;
        Assert.True(mine.IsPlaying("rifle_hip_idle") && mine.IsPlaying("rifle_hip_fire"));
        // The second PhotonView streams the movement state followed by two numbers; the reload
        // case below feeds 8 as the first of them.
        var sent = bot.GetComponents<PhotonView>()[1].lastSerialized;
        Assert.Equal(new object[] { State.idle, 4, 2 }, sent);
        // Feeds one serialized frame to the copy's second view and returns its animation one frame
        // later.
        Func<object[], Animation> read = data => { PhotonCloud.Serialize(copy.GetComponents<PhotonView>()[1], data); Frames(1); return copied; };
        Assert.True(read(sent).IsPlaying("rifle_hip_idle") && copied.IsPlaying("rifle_hip_fire"));
        Assert.True(read(new object[] { State.runFor, 8, 2 }).IsPlaying("sprint") && copied.IsPlaying("rifle_reload"));
        // Gun 0 shown and gun 1 hidden, as the copy's owner would send them.
        PhotonCloud.RPC(bob, copy.photonView, "SwitchTPSGun", 0, true);
        PhotonCloud.RPC(bob, copy.photonView, "SwitchTPSGun", 1, false);
        Frames(2);
        Assert.True(copy.tpsGuns[0].activeSelf && !copy.tpsGuns[1].activeSelf);
    }

    [Fact]
    public void ScoreboardListsTheBotsStatsAmongThePlayers()
    {
        Match("Custom Map 3");
        BotEnemyAIScript x = bots[0], y = bots[1];
        // x's headshot kills y, and then the local player's headshot kills x.
        Hit(y, "KillHeadShotPlayer", x.gameObject);
        Hit(x, "KillHeadShotPlayer", me);
        Input.SetButton("Scorecard", true);
        Frames(2);
        // Only active rows count, and they are expected in the order of points 20, 10, 0.
        Assert.Equal(new[] { "Ann 1 0 1.00 20", x.name + " 1 1 1.00 10", y.name + " 0 1 0.00 0" }, hud.playerGameLine_InfoList.Where(r => r.activeSelf).Select(r => Row(r.transform)));
        // The score panel's TopList children must list the names in the same order.
        Assert.Equal(new[] { "Ann", x.name, y.name }, hud.scorePanel.transform.Cast<Transform>().Where(t => t.tag == "TopList").Select(t => Row(t).Split(' ')[0]));
    }
}
