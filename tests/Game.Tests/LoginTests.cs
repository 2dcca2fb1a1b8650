/*
 * Drives the newer login menu (MenuScene) through its login, registration, password reset, guest
 * and Kongregate paths, and tests PlayerStatistics on its own. Most tests build a menu against the
 * fake GameServer and advance frames so coroutines and web replies can finish. They then check
 * panels, labels, PlayerPrefs, PhotonNetwork, PlayerStatistics and the GA_Queue. Static flags such
 * as HUDScript.PlayerLoggedIn and MainMenuHUD.customMapsList outlive a test, so tests that log in
 * set them back before they finish.
 */
using System.Linq;
using UnityEngine;
using WebServices;
using Xunit;

public class LoginTests : Scene
{
    /// <summary>
    /// Path of the basic login screen. Input lookups take it as it stands, while Text lookups put
    /// "LoginMenuPanel/" in front of it.
    /// </summary>
    const string Basic = "BottomLeftAnchor/BasicLogin_Screen/";

    [Fact]
    public void OutdatedVersionShowsTheVersionPanelInsteadOfTheLogin()
    {
        // A menu built against an up-to-date server shows the login form once five frames have
        // run.
        MenuScene current = MenuScene.Build();
        current.Frames(5);
        Assert.True(current.login.gameObject.activeSelf);

        NewGame();
        // A latest version of "2.00" makes the game outdated, so a second build keeps the login
        // hidden and shows the VersionFailedPanel instead.
        MenuScene outdated = MenuScene.Build(s => s.server.LatestVersion = "2.00");
        outdated.Frames(5);
        Assert.False(outdated.login.gameObject.activeSelf);
        Assert.True(outdated.anchor.transform.Find("VersionFailedPanel").gameObject.activeSelf);
        // The versioncheck.php request carries the game's own version, ".01", as its "version"
        // field.
        Assert.Equal(".01", outdated.server.Requests.First(r => r.path.EndsWith("versioncheck.php")).Field("version"));
    }

    [Fact]
    public void LoginLoadsTheProfileAndMapsThenShowsTheMainMenu()
    {
        // Sets up an account with 750 profile points and one custom map, so the test can check the
        // level and map list loaded after login.
        MenuScene scene = MenuScene.Build(s =>
        {
            Account ann = s.server.AddAccount("ann", "secret");
            ann.profile["total_pp"] = "750";
            ann.maps.Add(new CustomMap { name = "Arena" });
        });
        // The id is read before logging in so that PlayerStatistics and the analytics user id can
        // be compared with it.
        int id = scene.server.FindAccount("ann").id;
        scene.LogIn("ann", "secret");

        Assert.False(scene.login.gameObject.activeSelf);
        Assert.True(scene.mainMenu.gameObject.activeSelf);
        Assert.Equal("ann", scene.Text("MainMenuPanel/TopLeftPanels/PlayerProgressInfo/Player_Name"));
        Assert.Equal("ann", PhotonNetwork.player.name);
        Assert.Equal(id, PlayerStatistics.instance.playerID);
        // With total_pp at 750, the loaded profile is expected to be at level 3.
        Assert.Equal(3, PlayerStatistics.instance.level);
        Assert.Equal(new[] { "Arena" }, MainMenuHUD.customMapsList);
        // A login with name and password is queued as the "PB" platform event, with the user id
        // "pb:" followed by the account id.
        Assert.Contains(GA_Queue.Items, i => (string)i.Parameters["event_id"] == "LogInPlatform:PB" && i.UserID == "pb:" + id);
        Assert.True(scene.anchor.transform.Find("MainMenuPanel/CenterAnchor/Screens/RoomPanel").gameObject.activeSelf);
        // These statics survive the test, so they are cleared here to stop later menus from
        // starting logged in or with Ann's maps.
        MainMenuHUD.customMapsList = null;
        HUDScript.PlayerLoggedIn = false;
    }

    [Fact]
    public void WrongPasswordAndUnknownNameShowTheirLabelWithAttemptsLeft()
    {
        MenuScene scene = MenuScene.Build(s => s.server.AddAccount("ann", "secret"));
        scene.Frames(2);
        // The first wrong password reports 10 attempts left. The unknown name that follows reports
        // 9, so both kinds of failure count down the same counter.
        scene.LogIn("ann", "wrong");
        Assert.Equal("Password incorrect. Attempts left: 10", scene.Text("LoginMenuPanel/" + Basic + "BG_SpriteWithLabels/PasswordIncorrect"));
        scene.LogIn("bob", "secret");
        Assert.Equal("Username incorrect. Attempts left: 9", scene.Text("LoginMenuPanel/" + Basic + "BG_SpriteWithLabels/UsernameIncorrect"));
        Assert.True(scene.login.gameObject.activeSelf);

        // Replaces the web handler so that only getid.php fails with a 503. Every other request
        // still reaches the fake server.
        EngineHost.Web = r => r.path.EndsWith("getid.php") ? WebReply.Fail("503 Service Unavailable") : scene.server.Handle(r);
        scene.LogIn("ann", "secret");
        // The connection failure is shown in the username label, and the loader panel is not left
        // showing.
        Assert.Equal("Problem connecting...", scene.Text("LoginMenuPanel/" + Basic + "BG_SpriteWithLabels/UsernameIncorrect"));
        Assert.False(scene.Go("LoaderPanel").activeSelf);
    }

    [Fact]
    public void SuccessfulLoginIsRememberedForTheNextMenu()
    {
        // A name with a space and a password with '&' check how both are encoded. LogIn returns
        // the scene, so the call can be chained.
        MenuScene scene = MenuScene.Build(s => s.server.AddAccount("ann lee", "se&cret")).LogIn("ann lee", "se&cret");
        // After a successful login, PlayerPrefs keeps the name and "true" under LoginRemember. The
        // assertion expects the "Pasword" key to stay empty.
        Assert.Equal(new[] { "ann lee", "", "true" }, new[] { "Username", "Pasword", "LoginRemember" }.Select(k => PlayerPrefs.GetString(k)));
        Assert.Equal("ann lee", PhotonNetwork.player.name);
        // "cret" survives any URL escaping of the '&', so this check catches the password in a URL
        // whether it is raw or escaped.
        Assert.DoesNotContain(scene.server.Requests, r => r.url.Contains("cret"));
        HUDScript.PlayerLoggedIn = false;

        // A fresh menu reads the remembered prefs. It fills in the name but leaves the password
        // input empty.
        MenuScene next = MenuScene.Build();
        next.Frames(3);
        Assert.Equal("ann lee", next.Input(Basic + "Name_Input/UsernameInput").value);
        Assert.Equal("", next.Input(Basic + "Pass_Input/PassInput").value);
    }

    /// <summary>
    /// values[i] goes into fields[i]. Password and confirmation always get the same "pw1", so only
    /// the name, email and captcha answer differ between calls.
    /// </summary>
    static void FillRegister(MenuScene scene, string name, string email, string captcha)
    {
        string[] values = { name, "pw1", "pw1", email, "Ann Example", captcha };
        string[] fields = { "Username/UsernameInput", "Password/PasswordInput", "ConfirmPass/ConfirmPassInput", "EmaildID/EmailIDInput", "FullName/FullNameInput", "Captcha/CaptchaTextInput" };
        for (int i = 0; i < fields.Length; i++) scene.Input("CenterAnchor/RegisterScreen/" + fields[i]).value = values[i];
    }

    [Fact]
    public void RegisteringWithTheCaptchaCreatesTheAccountAndLogsIn()
    {
        MenuScene scene = MenuScene.Build(s => s.server.AddAccount("taken", "x", "taken@example.com"));
        scene.Frames(2);
        scene.login.SendMessage("RegisterClick");
        scene.Frames(5);
        Assert.NotNull(scene.anchor.transform.Find("LoginMenuPanel/CenterAnchor/RegisterScreen/Captcha/CaptchaTexture").GetComponent<UITexture>().mainTexture);

        // The fake server turns the login's m_randomParam into the right captcha answer. With a
        // valid captcha, the rejection below is caused by the taken name alone.
        FillRegister(scene, "taken", "ann@example.com", scene.server.CaptchaCode(Get<string>(scene.login, "m_randomParam")));
        scene.login.SendMessage("SubmitClick");
        scene.Frames(10);
        Assert.Equal("The username taken is already taken", scene.Text("LoginMenuPanel/CenterAnchor/PopupPanel/Label"));
        // A failed submit clears the captcha answer, so it must be typed again.
        Assert.Equal("", scene.Input("CenterAnchor/RegisterScreen/Captcha/CaptchaTextInput").value);

        // A reloaded captcha gets a new m_randomParam, so the answer is worked out again from it
        // before the second submit.
        scene.login.SendMessage("ReloadCaptcha", "Register");
        scene.Frames(5);
        FillRegister(scene, "ann", "ann@example.com", scene.server.CaptchaCode(Get<string>(scene.login, "m_randomParam")));
        scene.login.SendMessage("SubmitClick");
        // Forty frames cover the registration request and the login that follows it.
        scene.Frames(40);
        Assert.NotNull(scene.server.FindAccount("ann"));
        Assert.True(scene.mainMenu.gameObject.activeSelf);
        Assert.Equal("ann", PhotonNetwork.player.name);
        Assert.False(scene.Go("LoginMenuPanel/CenterAnchor/PopupPanel").activeSelf);
        HUDScript.PlayerLoggedIn = false;
        MainMenuHUD.customMapsList = null;
    }

    [Fact]
    public void ForgottenPasswordIsResetWithTheCaptcha()
    {
        MenuScene scene = MenuScene.Build(s => s.server.AddAccount("ann", "old", "ann@example.com"));
        scene.Frames(2);
        scene.login.SendMessage("ForgotPasswordClick");
        scene.Frames(5);
        scene.Input("CenterAnchor/ForgotPassPanel/Email/EmailIDInput").value = "ann@example.com";
        // The reset form takes its captcha answer the same way the registration form does.
        scene.Input("CenterAnchor/ForgotPassPanel/Captcha/CaptchaTextInput").value = scene.server.CaptchaCode(Get<string>(scene.login, "m_randomParam"));
        scene.login.SendMessage("ForgotPassSubmitClick");
        scene.Frames(5);

        Assert.Equal("Successfully Created a New Password !!! Please Check Yor Email..", scene.Text("LoginMenuPanel/CenterAnchor/PopupPanel/Label"));
        // The server account now holds a new password in place of "old".
        Assert.NotEqual("old", scene.server.FindAccount("ann").password);
    }

    [Fact]
    public void GuestPicksANameAndGoesToTheRoomsOrCancels()
    {
        MenuScene scene = MenuScene.Build();
        scene.Frames(2);
        scene.login.SendMessage("OnTryDemo_Click");
        scene.Frames(10);
        GameObject popup = scene.anchor.transform.Find("LoginMenuPanel/CenterAnchor/PlayerName_PopUP").gameObject;
        popup.transform.Find("OK").SendMessage("OnClick");
        scene.Frames(10);
        // Pressing OK with an empty name leaves the name popup open.
        Assert.True(popup.activeSelf);

        scene.Input("CenterAnchor/PlayerName_PopUP/Input").value = "Zed";
        scene.Frames(1);
        popup.transform.Find("OK").SendMessage("OnClick");
        scene.Frames(10);
        // The finally block clears the guest name and the logged-in flag even when an assertion
        // fails, so the second build below starts logged out.
        try
        {
            Assert.Equal("Zed", PhotonNetwork.player.name);
            Assert.True(PlayerStatistics.instance.demoAccount);
            Assert.Equal("Costume 0", PlayerStatistics.instance.CostumeType);
            Assert.Equal("EB920E", PlayerStatistics.instance.RGBToHex(PlayerStatistics.instance.paintballColor));
            Assert.True(scene.mainMenu.gameObject.activeSelf && !scene.login.gameObject.activeSelf);
            Assert.Equal("Back", scene.Text("MainMenuPanel/TopRightAnchor/Back_Button/Label"));
            // Guests are queued as the "Guest" platform with a user id that begins with "dm:".
            Assert.Contains(GA_Queue.Items, i => (string)i.Parameters["event_id"] == "LogInPlatform:Guest" && i.UserID.StartsWith("dm:"));
        }
        finally { HUDScript.PlayerLoggedIn = false; LoginMenuHUD.playerName = null; }

        NewGame();
        scene = MenuScene.Build();
        scene.Frames(2);
        scene.login.SendMessage("OnTryDemo_Click");
        // The cancel is sent in the same frame as the guest click. The popup ends closed and the
        // login form stays visible.
        scene.login.SendMessage("OnGuestNamePopUP_Cancel");
        scene.Frames(10);
        Assert.False(scene.anchor.transform.Find("LoginMenuPanel/CenterAnchor/PlayerName_PopUP").gameObject.activeSelf);
        Assert.True(scene.login.gameObject.activeSelf);
    }

    [Fact]
    public void KongregatePlayerTakesTheGuestPathAtOnce()
    {
        // The flags are set before the build, so the menu opens the guest name popup by itself,
        // and OK takes the Kongregate name without any typing.
        KongregateScript.isKongrenateLogin = true;
        KongregateScript.kongregateUserName = "kong_ann";
        try
        {
            MenuScene scene = MenuScene.Build();
            scene.Frames(10);
            Assert.True(scene.anchor.transform.Find("LoginMenuPanel/CenterAnchor/PlayerName_PopUP").gameObject.activeSelf);
            scene.login.SendMessage("OnGuestNamePopUP_OK");
            scene.Frames(10);
            Assert.Equal("kong_ann", PhotonNetwork.player.name);
            Assert.Contains(GA_Queue.Items, i => (string)i.Parameters["event_id"] == "LogInPlatform:Kongregate");
        }
        finally
        {
            // Restores the Kongregate statics so later tests see a normal, non-Kongregate start.
            KongregateScript.isKongrenateLogin = false;
            KongregateScript.kongregateUserName = null;
            HUDScript.PlayerLoggedIn = false;
        }
    }

    [Fact]
    public void ProfileLoadsSavesAndClears()
    {
        // No menu is built here. The LoggedIn coroutine is started directly against the fake
        // server for Ann's id.
        GameServer server = GameServer.Install();
        Account ann = server.AddAccount("ann", "secret");
        // Each entry is split on ':' into column and value, so the values here must not contain a
        // colon.
        foreach (var column in new[] { "total_pp:2500", "motto:Paint it", "total_pc:40", "paintball_color:1A2B3C", "Kills:9", "Deaths:3", "CostumeType:Costume 2", "HelmetType:Helmet 1", "MaskType:Mask 3" })
            ann.profile[column.Split(':')[0]] = column.Split(':')[1];
        PlayerStatistics stats = PlayerStatistics.instance;
        stats.StartCoroutine(stats.LoggedIn(ann.id));
        Frames(30);

        // 2500 points are expected to give level 5, and a K/D ratio of 9 kills over 3 deaths gives
        // 3.
        Assert.Equal(new object[] { "ann", 2500, 5, "Paint it", 40, 9, 3, 3f, "Costume 2", "Helmet 1", "Mask 3" },
            new object[] { stats.playerName, stats.pPoints, stats.level, stats.motto, stats.cPoints, stats.kills, stats.deaths, stats.kDRatio, stats.CostumeType, stats.HelmetType, stats.MaskType });
        Assert.Equal("Paintball Player", stats.levelTag);
        // At 2500 points the player is expected to be halfway through level 5, checked to three
        // decimals.
        Assert.Equal(0.5f, stats.currentLevelPercentage, 3);
        Assert.Equal("1A2B3C", stats.RGBToHex(stats.paintballColor));
        // The computed level is written back to the server profile as current_level.
        Assert.Equal("5", ann.profile["current_level"]);
        ann.profile["Deaths"] = "0";
        // Only Deaths is reloaded. With deaths at 0, the ratio becomes the kill count, 9, rather
        // than a division by zero.
        stats.StartCoroutine(stats.GetOrReloadData("Deaths"));
        Frames(5);
        Assert.Equal(9f, stats.kDRatio);

        // SendData with true updates both the server column and the local motto.
        stats.StartCoroutine(stats.SendData("motto", "Splat!", true));
        Frames(10);
        Assert.Equal("Splat!", ann.profile["motto"]);
        Assert.Equal("Splat!", stats.motto);

        // LoggedOut resets the name, id, points, level and motto to their empty values.
        stats.LoggedOut();
        Assert.Equal(new object[] { "", 0, 0, 0, "" }, new object[] { stats.playerName, stats.playerID, stats.pPoints, stats.level, stats.motto });
    }
}
