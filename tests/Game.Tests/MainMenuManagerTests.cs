using System;
using System.Linq;
using UnityEngine;
using WebServices;
using Xunit;

// The login paths of the older all-in-one menu (MainMenuManager), driven as the UI and the page drive them.
public class MainMenuManagerTests : Scene, IDisposable
{
    const string User = "LoginMenuPanel/UsernameInput", Pass = "LoginMenuPanel/PassInput";
    readonly MainMenuManagerScene s;

    public MainMenuManagerTests() { s = MainMenuManagerScene.Build(); }

    public void Dispose()
    {
        typeof(PlayerStatistics).GetField("m_instance", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, null);
        FPSCoordinator.instance = null;
    }

    void LogIn(string name, string password)
    {
        s.Field(User).value = name;
        s.Field(Pass).value = password;
        s.manager.SendMessage("LoginClick");
        Frames(60);
    }

    string[] Events() { return GA_Queue.Items.Select(i => (string)i.Parameters["event_id"]).ToArray(); }

    [Theory]
    [InlineData(".01", true)]
    [InlineData(".02", false)]
    public void VersionCheckShowsTheVersionFailedPanelForAnOldVersion(string latest, bool loginOpen)
    {
        s.server.LatestVersion = latest;
        Frames(10);
        Assert.Equal(loginOpen, s.Go("LoginMenuPanel").activeSelf);
        Assert.Equal(!loginOpen, s.Go("VersionFailedPanel").activeSelf);
    }

    [Fact]
    public void LoginWithNameAndPasswordLoadsTheProfileAndMapsThenOpensTheRooms()
    {
        s.server.AddAccount("cy", "x");
        Account ann = s.server.AddAccount("ann", "secret");
        ann.profile["total_pp"] = "800";
        ann.profile["motto"] = "Splat";
        ann.maps.Add(new CustomMap { name = "Yard" });
        Frames(2);

        LogIn("ann", "wrong");
        Assert.Equal("Password incorrect. Attempts left: 10", s.Label("LoginMenuPanel/PasswordIncorrect"));
        s.Field(User).value = "nobody";
        s.Field(Pass).value = "secret";
        s.Field(Pass).Submit();
        Frames(60);
        Assert.Equal("Username incorrect. Attempts left: 9", s.Label("LoginMenuPanel/UsernameIncorrect"));

        s.Field(User).value = "ann";
        s.Field(Pass).Submit();
        Frames(60);
        Assert.Equal("pb:2", GA.SettingsGA.CustomUserID);
        Assert.Equal("LogInPlatform:PB", Events().Last());
        Assert.Equal(new object[] { 2, "ann", "Splat", 3 }, new object[] { PlayerStatistics.instance.playerID, PlayerStatistics.instance.playerName, PlayerStatistics.instance.motto, PlayerStatistics.instance.level });
        Assert.Equal("Yard", s.At<UIPopupList>("MainMenuPanel/RoomPanel/CustomMapList").selection);
        Assert.False(s.Go("LoginMenuPanel").activeSelf);
        Assert.True(s.Go("MainMenuPanel/RoomPanel").activeInHierarchy);
        Assert.Equal(new[] { "LogOut", "Splat", "Level : 3 - Beginner" },
            new[] { "MainMenuPanel/TopRightAnchor/LogOut/Label", "MainMenuPanel/TopLeftAnchor/MottoLabel", "MainMenuPanel/TopLeftAnchor/PlayerLevelLabel" }.Select(s.Label));
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void SuccessfulLoginIsRememberedAndFillsTheInputsOnTheNextOpening()
    {
        s.server.AddAccount("ann", "secret");
        Frames(2);
        LogIn("ann", "secret");
        Assert.Equal(new[] { "ann", "secret", "true" }, new[] { "Username", "Pasword", "LoginRemember" }.Select(k => PlayerPrefs.GetString(k)));
        Assert.Equal("", s.Field(User).value);

        s.manager.SendMessage("LogOutClick");
        Frames(2);
        Assert.Equal(new[] { "ann", "secret" }, new[] { s.Field(User).value, s.Field(Pass).value });
        Assert.True(s.Go("LoginMenuPanel").activeSelf);
    }

    [Fact]
    public void RegisterDownloadsACaptchaAndCreatesTheAccount()
    {
        Frames(2);
        s.manager.SendMessage("RegisterClick");
        Frames(10);
        const string form = "LoginMenuPanel/RegisterPanel/CenterAnchor/";
        Assert.True(s.Go("LoginMenuPanel/RegisterPanel").activeSelf);
        Assert.Equal(240, s.At<UITexture>(form + "CaptchaTexture").mainTexture.width);

        string[] values = { "cy", "pw", "cy@example.com", "Cy Young", s.server.CaptchaCode(Get<string>(s.manager, "m_randomParam")) };
        string[] inputs = { "UsernameRegisterInput", "PassRegisterInput", "EmailIDInput", "FullNameInput", "CaptchaTextInput" };
        for (int i = 0; i < inputs.Length; i++) s.Field(form + inputs[i]).value = values[i];
        s.manager.SendMessage("SubmitClick");
        Frames(10);
        Account cy = s.server.FindAccount("cy");
        Assert.Equal(new[] { "pw", "cy@example.com", "Cy Young" }, new[] { cy.password, cy.email, cy.fullName });
        Assert.Contains("Registration successful: welcome cy", EngineHost.Logs);
    }

    [Fact]
    public void ForgotPasswordOpensTheResetPageFromTheWebPlayer()
    {
        EngineHost.Platform = RuntimePlatform.WindowsWebPlayer;
        Frames(2);
        s.manager.SendMessage("ForgotPasswordClick");
        Assert.Equal("eval:window.open('http://www.arena-site.example/my-account?view=reset', 'Forgot Password')", EngineHost.ExternalCalls.Single());
    }

    [Fact]
    public void TryDemoLogsInAGuestWithTheDefaultLookAndOpensTheRooms()
    {
        Frames(2);
        s.manager.SendMessage("TryDemoClick");
        Frames(2);
        PlayerStatistics stats = PlayerStatistics.instance;
        Assert.StartsWith("Guest", PhotonNetwork.player.name);
        Assert.Equal(PhotonNetwork.player.name, s.Label("MainMenuPanel/TopLeftAnchor/Player Name"));
        Assert.True(stats.demoAccount);
        Assert.Equal("EB920E", stats.RGBToHex(stats.paintballColor));
        Assert.Equal(new[] { "Costume 0", "Helmet 0", "Mask 0" }, new[] { stats.CostumeType, stats.HelmetType, stats.MaskType });
        Assert.Equal("dm:" + PlayerPrefs.GetString("UUID"), GA.SettingsGA.CustomUserID);
        Assert.Equal("LogInPlatform:Demo", Events().Last());
        Assert.True(s.Go("MainMenuPanel/RoomPanel").activeInHierarchy);
        Assert.Equal(new[] { "Back", "Level : 0 - DEMO PLAYER" }, new[] { "MainMenuPanel/TopRightAnchor/LogOut/Label", "MainMenuPanel/TopLeftAnchor/PlayerLevelLabel" }.Select(s.Label));
    }

    [Fact]
    public void FacebookLoginThroughThePageNamesANewUserLoadsTheProfileAndSharesInvitesAndLikes()
    {
        s.server.AddAccount("ann", "secret");
        s.server.AddFacebookUser("42", "Ann Fb", "token-42");
        Frames(2);
        s.manager.SendMessage("GetIDAfterCheckingLoginStatus", "42");
        Assert.Equal("42", Get<string>(s.manager, "userID"));
        s.manager.SendMessage("DefineToken", "token-42");
        Frames(10);
        Assert.True(s.Go("UsernamePopup").activeSelf);

        s.Field("UsernamePopup/UserNameInput").value = "ann";
        s.manager.SendMessage("GoToServerMenuPanel");
        Frames(30);
        Assert.True(s.Go("UsernamePopup").activeSelf);
        Assert.True(s.At<UILabel>("UsernamePopup/UsernameInUse").alpha > 0f);

        s.Field("UsernamePopup/UserNameInput").value = "annie";
        s.manager.SendMessage("GoToServerMenuPanel");
        Frames(60);
        Assert.False(s.Go("UsernamePopup").activeSelf);
        Assert.Equal(new object[] { 2, "annie" }, new object[] { PlayerStatistics.instance.playerID, PlayerStatistics.instance.playerName });
        Assert.False(s.Go("LoginMenuPanel").activeSelf);
        Assert.True(s.Go("MainMenuPanel/RoomPanel").activeInHierarchy);
        Assert.Equal(Color.white, s.At<UISprite>("EuropeCheckmark").color);
        Assert.Equal("NO MAP CREATED", s.At<UIPopupList>("MainMenuPanel/RoomPanel/CustomMapList").selection);

        PlayerStatistics.instance.LoggedOut();
        s.manager.SendMessage("DefineToken", "token-42");
        Frames(60);
        Assert.Equal("annie", PlayerStatistics.instance.playerName);
        Assert.False(s.Go("UsernamePopup").activeSelf);

        EngineHost.ExternalCalls.Clear();
        foreach (string click in new[] { "FBShare", "FBLike", "FBInvite" }) s.manager.SendMessage(click);
        Assert.Equal(new[] { "postFeedOnMyWall(I've scored 10 in Paintball game. Can you beat it??,,http://www.google.com)", "uiAppRequest(message,Lets Play Paintball Game)" }, EngineHost.ExternalCalls);
        Assert.Equal("https://www.facebook.com/ExampleArenaPage", EngineHost.OpenedURLs.Single());
        s.manager.SendMessage("OnUIAppRequestResponse", "{\"request\":\"1\",\"to\":[\"43\",\"44\"]}");
        s.manager.SendMessage("FacebookAppRequestFailed", "denied");
        s.manager.SendMessage("OnPostFeedResponse", "{\"id\":\"9\"}");
        s.manager.SendMessage("OnPostFeedFailed", "offline");
        Assert.Equal(new[] { "Invitation Sent to 2 users", "Request Failed. denied", "Post Feed Succesful", "Post Feed Failed : offline" },
            EngineHost.Logs.Where(l => l.StartsWith("Invit") || l.StartsWith("Request") || l.StartsWith("Post Feed")));
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void RegisterLoginAndTryDemoAreTracked()
    {
        s.server.AddAccount("ann", "secret");
        Frames(2);
        s.manager.SendMessage("RegisterClick");
        LogIn("ann", "secret");
        s.manager.SendMessage("TryDemoClick");
        Frames(5);
        Assert.Equal(new[] { "Register", "loginUser:ann", "TryDemo" }, s.server.Tracked);
    }
}
