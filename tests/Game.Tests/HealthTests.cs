/*
 * Runs whole matches against Photon and engine test doubles to check player health, death,
 * scoring, respawn, movement animation, pickups, costumes and the HUD. Every test except the
 * respawn one starts with Match. Match launches a map, lets eleven seconds pass, finds the local
 * player and adds a second remote player with a spawned copy. Incoming RPCs are injected with
 * PhotonCloud.RPC, and outgoing ones are read back from PhotonCloud.Sent. Members that the tests
 * cannot reach directly are read, written or invoked by name through Get, Set and Call. xUnit
 * builds a new instance for each test and disposes it afterwards, so MatchKit.Reset runs after
 * every test.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class HealthTests : Scene, IDisposable
{
    public void Dispose() => MatchKit.Reset();

    /// <summary>
    /// Set by Match from the value Launch returns; the Bar property and the HUD test read the HUD
    /// through it.
    /// </summary>
    PlayerUISetup hud;
    GameObject me, bobsCopy;
    PhotonPlayer bob;

    // A released local player in a running match, and Bob with his copy in view.
    void Match()
    {
        hud = MatchTests.Launch("field1_Day");
        MatchTests.Seconds(11);
        // The local player's object is named after its Photon ID, so looking up that string finds
        // it.
        me = GameObject.Find(PhotonNetwork.player.ID.ToString());
        bob = PhotonCloud.AddPlayer("Bob");
        bobsCopy = PhotonCloud.Instantiate(bob, "AdvancedPlayer", new Vector3(0, 0, 10), Quaternion.identity);
        // The remote player goes through the same per-player preparation as a real joiner, so the
        // counters that the asserts read exist for him.
        PlayerManager.PreparePlayer(bob);
        MatchTests.Seconds(1);
    }

    /// <summary>
    /// Reads the first PhotonView on the object; the animation test needs the second one and
    /// indexes it separately.
    /// </summary>
    PhotonView View(GameObject player) => player.GetComponent<PhotonView>();
    int Health => me.GetComponent<PlayerHealthSetup>().Health;
    /// <summary>
    /// Includes inactive children, and Single fails the test unless exactly one sprite name
    /// contains Health.
    /// </summary>
    float Bar => hud.transform.GetComponentsInChildren<UIFilledSprite>(true).Single(s => s.name.Contains("Health")).fillAmount;

    [Fact]
    public void SevenBodyHitsKillAndTheKillerScoresThenThePlayerRespawnsWhole()
    {
        Match();
        // The 10 set here is the value the asserts later expect as the killer's points and goal
        // score.
        PlayerManager.SetPointToTween(bob, 10);
        PhotonCloud.RPC(bob, View(me), "RecordHit", bob);
        // One body hit takes the health from 100 to 85, and the bar shows that as 0.85, so the bar
        // is health divided by 100.
        Assert.Equal(85, Health);
        Assert.Equal(0.85f, Bar, 3);
        for (int i = 0; i < 6; i++) PhotonCloud.RPC(bob, View(me), "RecordHit", bob);
        // The second of waiting lets the death, the score updates and the respawn run before
        // anything is checked.
        MatchTests.Seconds(1);

        // In order: the killer's kills, points and goal score, then the victim's deaths.
        Assert.Equal(new[] { 1, 10, 10, 1 }, new[] { PlayerManager.GetKillCount(bob), PlayerManager.GetPlayerPoints(bob), PlayerManager.GetGoalScore(bob), PlayerManager.GetDeathCount(PhotonNetwork.player) });
        Assert.Contains(PhotonCloud.Sent, m => m.name == "PlayBoomSound" && m.toPlayer == bob);
        // The kill feed line lists the sender, the verb and the target, with the local player
        // named Ann.
        Assert.Contains(GameObject.FindWithTag("StatisticsPanel").GetComponent<GameStatisticsHandler>().statisticsLine_List,
            l => l.GetComponentsInChildren<UILabel>().Select(x => x.text).SequenceEqual(new[] { "Bob", "killed", "Ann" }));
        // After respawning, the player has full health again and has god mode switched on.
        Assert.Equal(100, Health);
        Assert.NotEqual(0f, me.transform.position.z - 10f);
        Assert.True(PlayerManager.GetPlayerGodMode(PhotonNetwork.player));
    }

    [Fact]
    public void HeadshotAndGrenadeKillAtOnceAndABotKillerScoresInTheBotTable()
    {
        Match();
        // A single headshot RPC is enough for a kill, with no earlier body hits.
        PhotonCloud.RPC(bob, View(me), "KillHeadShotPlayer", bob);
        MatchTests.Seconds(1);
        Assert.Equal(new[] { 1, 1, 1 }, new[] { PlayerManager.GetHeadshots(bob), PlayerManager.GetKillCount(bob), PlayerManager.GetDeathCount(PhotonNetwork.player) });

        MatchTests.Seconds(6);
        // Uses a bot already in the scene when there is one, and otherwise spawns an Agent over
        // the network.
        GameObject bot = UnityEngine.Object.FindObjectOfType<BotEnemyAIScript>()?.gameObject ?? PhotonNetwork.Instantiate("Agent", Vector3.zero, Quaternion.identity, 0);
        BotManager.PreparePlayer(bot.name);
        // Setting the shooter to the bot makes the following DiePlayer credit the kill to the
        // bot's table rather than to a player.
        me.GetComponent<PlayerHealthSetup>().shooter = bot;
        PhotonCloud.RPC(PhotonNetwork.player, View(me), "DiePlayer", PhotonNetwork.player);
        Assert.Equal(1, BotManager.BotGetKillCount(PhotonNetwork.room, bot.name));
        Assert.Equal(10, BotManager.BotGetPlayerPoints(PhotonNetwork.room, bot.name));
        // The death count is 2 because the headshot kill earlier in this test already counted as
        // one death.
        Assert.Equal(2, PlayerManager.GetDeathCount(PhotonNetwork.player));
    }

    [Fact]
    public void RespawnPrefersAPointWithNobodyNearElseTheSafest()
    {
        // Three spawn points sit on the x axis at -60, 0 and 60.
        var points = new[] { -60, 0, 60 }.Select(x => { var r = Make<Respawn>("Point"); r.transform.position = new Vector3(x, 0, 0); return r; }).ToArray();
        // Each registered player goes into the static Respawn.m_players list, which the check
        // measures against; the self player is never registered.
        PlayerCategory Near(float x) { var p = Make<PlayerCategory>("Other"); p.transform.position = new Vector3(x, 0, 0); Respawn.RegisterPlayer(p); return p; }
        PlayerCategory self = Make<PlayerCategory>("Self");
        Near(-55); Near(10);
        // With others at -55 and 10, the point at 60 has no one near it (the closest other is 50
        // away), so it wins.
        Assert.Equal(points[2].transform.position, Respawn.GetSafeRespawnPoint(self));
        // Clears the static list so the next case starts from an empty set of players.
        Respawn.m_players.Clear();
        Near(-55); Near(35); Near(95);
        // Every point now has someone fairly close. Their nearest others are 5, 35 and 25 away, so
        // the middle point at 0 is the safest.
        Assert.Equal(points[1].transform.position, Respawn.GetSafeRespawnPoint(self));
    }

    [Fact]
    public void BodyFollowsTheMovementKeysAndItsStateReachesTheOthers()
    {
        // Red becomes the hex value FF0000, which is checked later in the player's Colour
        // property.
        PlayerStatistics.instance.paintballColor = Color.red;
        Match();
        Animation body = me.transform.Find("MaleSoldier").animation;
        Input.SetAxis("Vertical", 1f);
        MatchTests.Seconds(0.5f);
        // Pressing forward on the vertical axis plays walk_for, and holding left shift on top of
        // it switches the body to sprint.
        Assert.True(body.IsPlaying("walk_for"));
        Input.SetKey(KeyCode.LeftShift, true);
        MatchTests.Seconds(0.5f);
        Assert.True(body.IsPlaying("sprint"));
        Input.SetKey(KeyCode.LeftShift, false);
        Input.SetAxis("Vertical", 0f);
        MatchTests.Seconds(0.5f);
        Assert.False(body.IsPlaying("sprint"));

        // The state enum's type is taken from the runtime value of the private tpsPlayerState
        // field, so its "walkBack" member can be parsed by name. The state then reaches the copy
        // through its second PhotonView.
        PhotonCloud.Serialize(bobsCopy.GetComponents<PhotonView>()[1], new object[] { Enum.Parse(Get<object>(bobsCopy.GetComponent<MovementAnimationSetup>(), "tpsPlayerState").GetType(), "walkBack"), 100, 1 });
        MatchTests.Seconds(0.2f);
        Assert.True(bobsCopy.transform.Find("MaleSoldier").animation.IsPlaying("walk_back"));
        Assert.Equal("FF0000", PhotonNetwork.player.customProperties["Colour"]);
        // Either activation RPC counts, because the player may have sent one or the other.
        Assert.Contains(PhotonCloud.Sent, m => m.name == "ActivatePlayerOnNetwork" || m.name == "DeactivatePlayerOnNetwork");
        PhotonCloud.RPC(bob, View(bobsCopy), "DeactivatePlayerOnNetwork");
        // Deactivating over the network hides the copy's model without removing the copy itself.
        Assert.False(bobsCopy.transform.Find("MaleSoldier").gameObject.activeSelf);
    }

    [Fact]
    public void PickupsAddUpToTheirCapAndTheDeathZoneRespawns()
    {
        Match();
        PlayerShootSetup shoot = me.GetComponent<PlayerShootSetup>();
        // Builds a trigger box tagged CollectableItem 20 units to the player's right. Each caller
        // then moves it onto the player to make the pickup happen.
        CollectableItem Pickup(string name)
        {
            var box = Make<BoxCollider>(name);
            box.isTrigger = true;
            box.tag = "CollectableItem";
            box.transform.position = me.transform.position + Vector3.right * 20;
            return box.gameObject.AddComponent<CollectableItem>();
        }
        Call(shoot, "set_Grenades", 2);
        CollectableItem item = Pickup("grenadeContainer");
        item.gameObject.AddComponent<MeshRenderer>();
        item.transform.position = me.transform.position;
        MatchTests.Seconds(0.2f);
        // Starting from 2 grenades, the pickup adds 1, and its collider is switched off so it
        // cannot be collected again.
        Assert.Equal(3, Call(shoot, "get_Grenades"));
        Assert.False(item.collider.enabled);
        Call(shoot, "set_RifleTubes", 4);
        CollectableItem tubes = Pickup("PaintBallContainer");
        tubes.transform.position = me.transform.position;
        MatchTests.Seconds(0.2f);
        // The count stays at 4 and the container's collider stays on, because at the cap the
        // pickup adds nothing and is left in place.
        Assert.Equal(4, Call(shoot, "get_RifleTubes"));
        Assert.True(tubes.collider.enabled);

        // A trigger tagged Death placed on the player kills them, which counts one death and
        // respawns them with god mode on.
        var death = Make<BoxCollider>("Pit");
        death.isTrigger = true;
        death.tag = "Death";
        death.transform.position = me.transform.position;
        MatchTests.Seconds(0.2f);
        Assert.Equal(1, PlayerManager.GetDeathCount(PhotonNetwork.player));
        Assert.True(PlayerManager.GetPlayerGodMode(PhotonNetwork.player));
    }

    [Fact]
    public void EachPlayersCostumeIsShownOnItsBodyForTheOthers()
    {
        PlayerStatistics.instance.CostumeType = "Costume 2";
        Match();
        // The costume goes to the others as a buffered RPC, so players who join later also receive
        // it.
        Assert.Contains(PhotonCloud.Sent, m => m.name == "SetTpsCostume" && m.target == PhotonTargets.OthersBuffered && (string)m.args[0] == "Costume 2");
        var look = bobsCopy.GetComponent<PlayerCollectionScript>();
        foreach (string part in new[] { "body", "helmet", "mask" })
        {
            // The body and helmet slots point at the model's own parts, and the mask slot gets a
            // new standalone object with a renderer.
            Set(look, "tps_" + part, part == "mask" ? new GameObject("mask", typeof(MeshRenderer)) : bobsCopy.transform.Find("MaleSoldier/tps_" + part).gameObject);
            // Each slot gets four materials named after the part plus an index, from part0 to
            // part3.
            Set(look, "tps_" + part + "Materials", Enumerable.Range(0, 4).Select(i => new Material((Shader)null) { name = part + i }).ToArray());
        }
        PhotonCloud.RPC(bob, bobsCopy.GetComponent<PhotonView>(), "SetTpsCostume", "Costume 1", "Helmet 3", "Mask 0");
        // The number at the end of each costume name picks the material index: "Costume 1" gives
        // body1 and "Helmet 3" gives helmet3.
        Assert.Equal("body1", bobsCopy.transform.Find("MaleSoldier/tps_body").renderer.material.name);
        Assert.Equal("helmet3", bobsCopy.transform.Find("MaleSoldier/tps_helmet").renderer.material.name);
    }

    [Fact]
    public void HudShowsTheAmmoPanelHealthSoundsAndPointsPopup()
    {
        Match();
        Call(hud, "DisplatAmmoInfo", 3);
        GameObject[] panels = Get<GameObject[]>(hud, "ammoDisplays");
        // Given 3, the HUD shows only the middle one of the three ammo panels.
        Assert.Equal(new[] { false, true, false }, panels.Select(p => p.activeSelf));
        Call(hud, "AmooPickUPSound");
        Assert.True(hud.audio.isPlaying);
        hud.PointsTween(20);
        UILabel popup = hud.GetComponentsInChildren<UILabel>(true).First(l => l.text == "+20");
        MatchTests.Seconds(1.1f);
        // The "+20" popup has faded to zero alpha after 1.1 seconds.
        Assert.Equal(0f, popup.alpha);
    }

    [Fact]
    public void DamageReceiverCreditsAHeadshotAndSendsTheHitToTheOwner()
    {
        Match();
        var head = bobsCopy.transform.Find(MatchKit.Head).gameObject.AddComponent<CharDamageReceiver>();
        Set(head, "isHead", true);
        Set(head, "m_damageModifier", 2f);
        // The tenth of a second lets the newly added receiver run its start-up before it is hit.
        MatchTests.Seconds(0.1f);
        head.RecordHit(20f);
        head.GrenadeHit(100f);
        Assert.Equal(1, PlayerManager.GetHeadshots(PhotonNetwork.player));
        // The head's modifier of 2 turns the 20-point hit into 40. The grenade's 100 is sent
        // unchanged, and both hits go to the copy's owner.
        Assert.Equal(new object[] { 40f, 100f }, PhotonCloud.Sent.Where(m => m.name == "TookHit" && m.toPlayer == bob).Select(m => m.args[0]));

        var mine = me.transform.Find(MatchKit.Head).gameObject.AddComponent<CharDamageReceiver>();
        MatchTests.Seconds(0.1f);
        mine.RecordHit(30f);
        // A receiver with no modifier set applies the 30 directly to the local player, leaving 70
        // of 100.
        Assert.Equal(70, Health);
    }
}
