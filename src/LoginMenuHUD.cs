/*
 * Drives the login screen. It covers account sign-in, guest entry, registration, password reset
 * and a server version check, all through form posts to one server base URL. Start resets the
 * sub-panels, prefills saved credentials and runs the version check. Login replies flow from
 * LoginCheck into LoginFailed or LoginSuccess, and LoginSuccess hands over to the main menu panel.
 * Registration and password reset each fetch a captcha first and keep its random token in
 * m_randomParam, which the later submit posts back. One shared popup panel reports results, and
 * its OK button's target method is swapped between ClosePopup and CloseErrorPopup depending on
 * where the user should land.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

public class LoginMenuHUD : MonoBehaviour 
{
    private const string serverUrl = "http://game-server.example/";

	/// <summary>
	/// Index 0 is played on a successful login and index 1 on a failed one, so the array needs at
	/// least two clips.
	/// </summary>
	public AudioClip[] logInSounds;

	/// <summary>
	/// Static, so it keeps the guest name that LogInDemo stores here for code outside this screen
	/// to read.
	/// </summary>
	public static string playerName;
	
	private GameObject mainMenuPanel;
	private HUDScript hudScript;
    private GameObject versionFailedPanel;
    private GameObject basicLoginPanel;
    private GameObject registerPanel;
    private GameObject forgotPasswordPanel;

	private GameObject startPanel;
	private GameManagerScript gameManagerScript;
	
	private GameObject loaderPanel;
	private UILabel playerNameLabel;
	/// <summary>
	/// Remaining login tries. Start sets it to 10 and LoginFailed lowers it by one per rejected
	/// username or password.
	/// </summary>
	private int logInAttempts;

    private UIInput userNameInput;
    private UIInput passInput;

    private UILabel wrongPassLabel;
    private UILabel wrongUserNameLabel;
	private UILabel customMapNotificationLabel;
	private UIInput demoPlayerNameInput;
	private GameAnalyticsSetup gameAnalyticsScript;
    private UIPopupList customMapInputList;
    private MainMenuHUD mainMenuScript;
    private GameObject logOutButton;
    private GameObject guestPlayerNamePopUP;
    private GameObject errorPopupPanel;
    private GameObject backButton;

    /// <summary>
    /// Token returned by the most recent captcha download. RegisterUser and ForgotPassword post it
    /// back with the typed captcha text. Both panels share this one field, so the captcha on screen
    /// must be the last one fetched.
    /// </summary>
    string m_randomParam = string.Empty;
    /// <summary>
    /// Every lookup here is by hierarchy path, some under this object and some under sibling panels
    /// reached through transform.parent. Renaming or moving any of those objects makes the lookup
    /// return null, which then throws here or on first use.
    /// </summary>
    void Awake()
    {
        mainMenuScript = transform.parent.transform.FindChild("MainMenuPanel").GetComponent<MainMenuHUD>();
        mainMenuPanel = mainMenuScript.gameObject;
        versionFailedPanel = transform.parent.transform.FindChild("VersionFailedPanel").gameObject;
        logOutButton = mainMenuPanel.transform.Find("TopRightAnchor/Back_Button").gameObject;
        playerNameLabel = mainMenuPanel.transform.Find("TopLeftPanels/PlayerProgressInfo/Player_Name").GetComponent<UILabel>();
        loaderPanel = transform.parent.FindChild("LoaderPanel").gameObject;
        gameAnalyticsScript = GameObject.Find("GameAnalytics").GetComponent<GameAnalyticsSetup>();
        hudScript = GameObject.Find("MainMenu").GetComponent<HUDScript>();
        gameManagerScript = GameObject.Find("GameManager").GetComponent<GameManagerScript>();
        guestPlayerNamePopUP = transform.Find("CenterAnchor/PlayerName_PopUP").gameObject;
        demoPlayerNameInput = guestPlayerNamePopUP.transform.Find("Input").GetComponent<UIInput>();
        wrongPassLabel = transform.Find("BottomLeftAnchor/BasicLogin_Screen/BG_SpriteWithLabels/PasswordIncorrect").GetComponent<UILabel>();
        wrongUserNameLabel = transform.Find("BottomLeftAnchor/BasicLogin_Screen/BG_SpriteWithLabels/UsernameIncorrect").GetComponent<UILabel>();
        userNameInput = transform.Find("BottomLeftAnchor/BasicLogin_Screen/Name_Input/UsernameInput").GetComponent<UIInput>();
        passInput = transform.Find("BottomLeftAnchor/BasicLogin_Screen/Pass_Input/PassInput").GetComponent<UIInput>();
        customMapInputList = mainMenuPanel.transform.Find("CenterAnchor/Screens/RoomPanel/LeftAnchor/LeftMenu/MapName/CustomMapList").GetComponent<UIPopupList>();
        customMapNotificationLabel = mainMenuPanel.transform.Find("CenterAnchor/Screens/RoomPanel/LeftAnchor/LeftMenu/Labels/NotificationLabel").GetComponent<UILabel>();
        basicLoginPanel = transform.Find("BottomLeftAnchor/BasicLogin_Screen").gameObject;
        registerPanel = transform.Find("CenterAnchor/RegisterScreen").gameObject;
        errorPopupPanel = transform.Find("CenterAnchor/PopupPanel").gameObject;
        backButton = transform.Find("TopRightAnchor/BackBtn").gameObject;
        forgotPasswordPanel = transform.Find("CenterAnchor/ForgotPassPanel").gameObject;

    }

	void Start () 
	{
		// Sets the starting budget, so the first rejection reports "Attempts left: 10" and then
		// drops the count to 9.
		logInAttempts = 10;
        basicLoginPanel.SetActive(true);
        registerPanel.SetActive(false);
        errorPopupPanel.SetActive(false);
        backButton.SetActive(false);
        forgotPasswordPanel.SetActive(false);
		
		// When this static flag is set, the guest name popup opens straight away instead of
		// waiting for a button press.
		if(KongregateScript.isKongrenateLogin)
		{
			OnTryDemo_Click();
		}
		
		// The shared main menu button reads "Logout" for real accounts and "Back" for demo
		// accounts. LoginSuccess later forces it to "Logout".
		if (!PlayerStatistics.instance.demoAccount)
        {
            logOutButton.transform.FindChild("Label").GetComponent<UILabel>().text = "Logout";
        }
        else
        {
            logOutButton.transform.FindChild("Label").GetComponent<UILabel>().text = "Back";
        }

        // Prefills the fields from saved preferences. LoginSuccess saves the username and blanks
        // the saved password, and LoginFailed blanks both.
        if (PlayerPrefs.GetString("Username") != string.Empty)
        {
            userNameInput.value = PlayerPrefs.GetString("Username");
        }
        if (PlayerPrefs.GetString("Pasword") != string.Empty)
        {
            passInput.value = PlayerPrefs.GetString("Pasword");
        }

        // Runs in the background. The login panel stays usable until the reply arrives.
        StartCoroutine(CheckVersion());
	}


    /// <summary>
    /// Polls every frame while the guest popup is open, enabling its OK button only when the name
    /// field is non-empty.
    /// </summary>
    void Update()
    {
        if (guestPlayerNamePopUP.gameObject.activeSelf)
        {
            if (string.IsNullOrEmpty(demoPlayerNameInput.value))
            {
                guestPlayerNamePopUP.transform.Find("OK").GetComponent<UIButton>().isEnabled = false;   
            }        
            else
            {
                guestPlayerNamePopUP.transform.Find("OK").GetComponent<UIButton>().isEnabled = true;
            }
        }
    }

    /// <summary>
    /// Posts the client's network version. Only a reply body of exactly "false" blocks the client.
    /// A network error or any other reply leaves the login screen as it is.
    /// </summary>
    IEnumerator CheckVersion()
    {
        WWWForm form = new WWWForm();
        form.AddField("version", FPSCoordinator.instance.m_currentNetVersion);

        Hashtable postHeader = new Hashtable();
        // The identity encoding header is added only in built players, not in the editor. The
        // language header is sent in both.
        if (!Application.isEditor)
        {
            postHeader.Add("Accept-Encoding", "identity");
        }
        postHeader.Add("Accept-Language", "en-US,en;q=0.8");
        string url = serverUrl + "versioncheck.php";
        WWW w = new WWW(url, form.data, postHeader);
        yield return w;
        if (w.error == null)
        {
            string versionResult = w.text;
            // Hides this whole login object and shows the separate version-failed panel in its
            // place.
            if (versionResult == "false")
            {
                gameObject.SetActive(false);
                versionFailedPanel.SetActive(true);
            }
        }
    }


    public void OnTryDemo_Click()
	{
        LaunchDemoPlayerNamePopUP();
	}



  


    /// <summary>
    /// With attempts left it starts a server check. At exactly zero it only shows the limit
    /// message. A negative count does neither.
    /// </summary>
    public void OnLogIn_Click()
	{
        if (logInAttempts > 0)
		{
            StartCoroutine(LoginCheck(passInput.value));
		}
        else if (logInAttempts == 0)
		{
            wrongPassLabel.text = "Maximum login attempts reached";
            StartCoroutine(PlayFadeInOutAnim(wrongPassLabel.gameObject));
		}
    }

    /// <summary>
    /// Shows the loader, posts the name field and the given password, then reads the reply by
    /// substring. RegisterUser also calls this with the newly registered password.
    /// </summary>
    IEnumerator LoginCheck(string password)
    {
        loaderPanel.SetActive(true);
        WWWForm form = new WWWForm();
        form.AddField("name", userNameInput.value);
        form.AddField("password", password);
        string url = serverUrl + "webplayer/Login.php";
        Debug.Log("link hit : " + url + " name=" + userNameInput.value);
        WWW w = new WWW(url, form);
        yield return w;
		if (w.error != null)
		{
            loaderPanel.SetActive(false);
            wrongUserNameLabel.text = "Problem connecting...";
            StartCoroutine(PlayFadeInOutAnim(wrongUserNameLabel.gameObject));
		}
		else
		{
			string userResult = w.text;
			// These are three independent checks rather than an else chain. A reply containing
			// both "Username" and "Password" runs LoginFailed twice and lowers the count by two. A
			// reply matching none of the three words leaves the loader visible.
			if (userResult.Contains("Username"))
			{
                loaderPanel.SetActive(false);
                LoginFailed(true);
			}
            if (userResult.Contains("Password"))
            {
                loaderPanel.SetActive(false);
                LoginFailed(false);
            }
            // LoginSuccess is started but not awaited, so this coroutine ends as soon as the
            // success coroutine begins.
            if (userResult.Contains("Success"))
            {
                StartCoroutine(LoginSuccess());
            }
        }	
    }

    /// <summary>
    /// Fades the label in over 0.5 s, holds it, and starts fading it out one second after the
    /// fade-in began.
    /// </summary>
    IEnumerator PlayFadeInOutAnim(GameObject go)
    {
        TweenAlpha.Begin(go, 0.5f, 1);
        yield return new WaitForSeconds(1);
        TweenAlpha.Begin(go, 0.5f, 0);
    }
    /// <summary>
    /// Clears both saved credentials and plays the failure clip. The true branch handles a bad
    /// username and the false branch a bad password. Each shows the count before decrementing it
    /// and empties only the field that was wrong.
    /// </summary>
    void LoginFailed(bool user)
    {
        PlayerPrefs.SetString("Username", string.Empty);
        PlayerPrefs.SetString("Pasword", string.Empty);
        NGUITools.PlaySound(logInSounds[1]);
        if (user)
        {
            wrongUserNameLabel.text = "Username incorrect. Attempts left: " + logInAttempts;
            StartCoroutine(PlayFadeInOutAnim(wrongUserNameLabel.gameObject));
            logInAttempts--;
            userNameInput.value = string.Empty;
        }
        else if (!user)
        {
            wrongPassLabel.text = "Password incorrect. Attempts left: " + logInAttempts;
            StartCoroutine(PlayFadeInOutAnim(wrongPassLabel.gameObject));
            logInAttempts--;
            passInput.value = string.Empty;
        }
    }

    /// <summary>
    /// Loader stays visible throughout. It fetches the numeric account id, then registers the
    /// player with PlayerStatistics and loads custom map names, and only then switches to the main
    /// menu.
    /// </summary>
    IEnumerator LoginSuccess()
    {
        NGUITools.PlaySound(logInSounds[0]);

        WWWForm form = new WWWForm();
        form.AddField("name",  userNameInput.value);
        gameAnalyticsScript.SetLoginPlatformEvent("PB");
		
		Hashtable postHeader = new Hashtable();
		postHeader.Add("Accept-Language", "en-US,en;q=0.8");

        string url = serverUrl + "webplayer/getid.php";
		WWW w = new WWW(url, form.data, postHeader);
			
		yield return w;
		string userID = w.text;
        int id;
        // A network error or a reply that is not an integer aborts here and leaves the user on the
        // login panel. By this point the success sound has already played.
        if (w.error != null || !int.TryParse(userID, out id))
        {
            loaderPanel.SetActive(false);
            wrongUserNameLabel.text = "Problem connecting...";
            StartCoroutine(PlayFadeInOutAnim(wrongUserNameLabel.gameObject));
            yield break;
        }
        gameAnalyticsScript.SetUserCustomID("pb:" + id.ToString());
        gameAnalyticsScript.SetLoginPlatformEvent("PB");

        PhotonNetwork.player.name = userNameInput.value;
        // Remembers the username for the next Start but stores an empty saved password.
        PlayerPrefs.SetString("LoginRemember", "true");
        PlayerPrefs.SetString("Username", userNameInput.value);
        PlayerPrefs.SetString("Pasword", string.Empty);

        // Waits for the statistics load to finish before the map names are requested.
        yield return StartCoroutine(PlayerStatistics.instance.LoggedIn(id));

        ArrayList myCustomMapList = new ArrayList();

        // The callback replaces the local list with the one the loader delivers. If the loader
        // never calls it, the empty ArrayList from above is used.
        yield return StartCoroutine(CustomMapEditor.GetMapNames((value) => myCustomMapList = value));

        // Replaces any list left from an earlier login, so it holds only this account's map names,
        // cast to string.
        MainMenuHUD.customMapsList = new List<string>();
        if (myCustomMapList.Count > 0)
        {
            for (int i = 0; i < myCustomMapList.Count; i++)
            {
                MainMenuHUD.customMapsList.Add((string)myCustomMapList[i]);
            }
        }

        customMapNotificationLabel.text = string.Empty;
        loaderPanel.SetActive(false);
        logOutButton.transform.FindChild("Label").GetComponent<UILabel>().text = "Logout";

        PlayerStatistics.instance.SetColor();

        // Hides this login object and shows the main menu before preparing its server screen. The
        // input fields are cleared last so that the fields read above still held the name.
        gameObject.SetActive(false);
        mainMenuPanel.SetActive(true);
        mainMenuScript.PrepareServerScreen();
        userNameInput.value = string.Empty;
        passInput.value = string.Empty;
    }

    /// <summary>
    /// Swaps to the register panel, focuses its username field, blanks every input inside it, and
    /// shows the loader until DownloadCaptcha finishes.
    /// </summary>
    void RegisterClick()
    {
        Debug.Log("in register");
        basicLoginPanel.SetActive(false);
        registerPanel.SetActive(true);
        backButton.SetActive(true);
        forgotPasswordPanel.SetActive(false);
        registerPanel.transform.Find("Username/UsernameInput").GetComponent<UIInput>().isSelected = true;
        foreach (var item in registerPanel.GetComponentsInChildren<UIInput>())
        {
            item.value = string.Empty;
        }
        loaderPanel.SetActive(true);
        StartCoroutine(DownloadCaptcha(registerPanel.transform.Find("Captcha/CaptchaTexture").GetComponent<UITexture>()));
    }
    #region DemoLogin

    /// <summary>
    /// Opens the guest popup and scales it up from zero to full size over 0.1 s.
    /// </summary>
    public void LaunchDemoPlayerNamePopUP()
    {
        guestPlayerNamePopUP.gameObject.SetActive(true);
        TweenScale ts = TweenScale.Begin(guestPlayerNamePopUP.gameObject, 0.1f, new Vector3(1, 1, 1));
        ts.from = Vector3.zero;
    }

    /// <summary>
    /// Shrinks the popup to zero and calls LogInDemo by name when the tween finishes. The actual
    /// login therefore waits for the animation to complete.
    /// </summary>
    void OnGuestNamePopUP_OK()
    {
        TweenScale ts = TweenScale.Begin(guestPlayerNamePopUP.gameObject, 0.1f, Vector3.zero);
        ts.from = (new Vector3(1, 1, 1));
        ts.method = UITweener.Method.EaseOut;
        // The tween finds the callback by method name on eventReceiver, so renaming LogInDemo
        // breaks this link silently.
        ts.callWhenFinished = "LogInDemo";
        ts.eventReceiver = gameObject;
    }

    /// <summary>
    /// Stores the guest name in the static playerName, asks the main menu's MainMenuHUD to run its
    /// demo login, then hides both the popup and this login object.
    /// </summary>
    void LogInDemo()
    {
        playerName = demoPlayerNameInput.text;

        hudScript.mainMenuPanel.GetComponent<MainMenuHUD>().Player_Demo_LogIN();
        guestPlayerNamePopUP.SetActive(false);
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Same shrink animation as OK, but the finish callback only hides the popup.
    /// </summary>
    void OnGuestNamePopUP_Cancel()
    {
        TweenScale ts = TweenScale.Begin(guestPlayerNamePopUP.gameObject, 0.1f, Vector3.zero);
        ts.from = (new Vector3(1, 1, 1));
        ts.method = UITweener.Method.EaseOut;
        ts.callWhenFinished = "CancelLogInDemo";
        ts.eventReceiver = gameObject;
    }

    void CancelLogInDemo()
    {
        guestPlayerNamePopUP.SetActive(false);
    }

    #endregion

    /// <summary>
    /// Fetches a fresh random token and stores it in m_randomParam, then loads the matching image
    /// into tex. On a network error it hides the loader and shows a popup whose OK returns to the
    /// basic login panel.
    /// </summary>
    IEnumerator DownloadCaptcha(UITexture tex)
    {
        WWW w = new WWW(serverUrl + "webplayer/getcaptcharandom.php");
        yield return w;
        if (w.error != null)
        {
            loaderPanel.SetActive(false);
            errorPopupPanel.SetActive(true);
            errorPopupPanel.transform.Find("Label").GetComponent<UILabel>().text = "Error!!";
            errorPopupPanel.transform.Find("OK").GetComponent<UIButtonMessage>().functionName = "CloseErrorPopup";
        }
        else
        {
            Debug.Log(w.text);
            m_randomParam = w.text;
            yield return StartCoroutine(DownloadCaptchaFromRandomParam(m_randomParam, tex));
        }
    }


    /// <summary>
    /// The token is used directly as the image file name under the captcha folder. The loader is
    /// hidden whether or not the image arrived.
    /// </summary>
    IEnumerator DownloadCaptchaFromRandomParam(string captcha, UITexture tex)
    {
        Debug.Log(serverUrl + "captchaimg/" + captcha + ".png");
        WWW image = new WWW(serverUrl + "captchaimg/" + captcha + ".png");
        yield return image;
        loaderPanel.SetActive(false);

        // A missing texture shows the retry popup. A null target texture just skips the
        // assignment.
        if (image.texture != null)
        {
            if (tex != null)
                tex.mainTexture = image.texture;
        }
        else
        {
            errorPopupPanel.SetActive(true);
            errorPopupPanel.transform.Find("Label").GetComponent<UILabel>().text = "Unable To Downlaod Captcha File !! Please Retry";
            errorPopupPanel.transform.Find("OK").GetComponent<UIButtonMessage>().functionName = "CloseErrorPopup";
        }
    }

    /// <summary>
    /// Validates fields in this order: username, password, confirmation, matching passwords, email,
    /// full name and captcha. The first problem found produces the only popup shown. Empty or
    /// space-only values count as missing.
    /// </summary>
    void SubmitClick()
    {
        string username = registerPanel.transform.Find("Username/UsernameInput").GetComponent<UIInput>().value;
        if (!string.IsNullOrEmpty(username) && !ConsistsOfWhiteSpace(username))
        {
            string password = registerPanel.transform.Find("Password/PasswordInput").GetComponent<UIInput>().value;
            if (!string.IsNullOrEmpty(password) && !ConsistsOfWhiteSpace(password))
            {
                string confirmPassword = registerPanel.transform.Find("ConfirmPass/ConfirmPassInput").GetComponent<UIInput>().value;
                if (!string.IsNullOrEmpty(confirmPassword) && !ConsistsOfWhiteSpace(confirmPassword))
                {
                    // Exact string comparison, so case and spaces must match.
                    if (password == confirmPassword)
                    {
                        string email = registerPanel.transform.Find("EmaildID/EmailIDInput").GetComponent<UIInput>().value;
                        if (!string.IsNullOrEmpty(email) && !ConsistsOfWhiteSpace(email))
                        {
                            string fullname = registerPanel.transform.Find("FullName/FullNameInput").GetComponent<UIInput>().value;
                            if (!string.IsNullOrEmpty(fullname) && !ConsistsOfWhiteSpace(fullname))
                            {
                                string captcha = registerPanel.transform.Find("Captcha/CaptchaTextInput").GetComponent<UIInput>().value;
                                if (!string.IsNullOrEmpty(captcha) && !ConsistsOfWhiteSpace(captcha))
                                {
                                    StartCoroutine(RegisterUser(username, password, email, fullname, captcha, m_randomParam));
                                }
                                else
                                {
                                    ShowRegisterPopupError("All fields are required!!");
                                    Debug.Log("Captcha not entered");
                                }
                            }
                            else
                            {
                                ShowRegisterPopupError("All fields are required!!");
                                Debug.Log("FullName not entered");
                            }
                        }
                        else
                        {
                            ShowRegisterPopupError("All fields are required!!");
                            Debug.Log("Email not entered");
                        }
                    }
                    else
                    {
                        ShowRegisterPopupError("Passwords do not match!!");
                        Debug.Log("Password do not match");
                    }
                }
                else
                {
                    ShowRegisterPopupError("All fields are required!!");
                    Debug.Log("Confirm Password not entered");
                }
            }
            else
            {
                ShowRegisterPopupError("All fields are required!!");
                Debug.Log("Password not entered");
            }
        }
        else
        {
            ShowRegisterPopupError("All fields are required!!");
            Debug.Log("Username not entered");
        }
    }

    /// <summary>
    /// Posts the registration with the current captcha token. On a network error or an error reply
    /// it shows the message, fetches a new captcha and clears the typed captcha text, because the
    /// old token is no longer sent again.
    /// </summary>
    IEnumerator RegisterUser(string pb_username, string pb_password, string pb_email, string pb_fullname, string pb_captcha, string randomParam)
    {
        WWWForm form = new WWWForm();
        Debug.Log(pb_username);
        form.AddField("username", pb_username);
        form.AddField("pwd", pb_password);
        Debug.Log(pb_email);
        form.AddField("email", pb_email);
        Debug.Log(pb_fullname);
        form.AddField("name", pb_fullname);
        Debug.Log(pb_captcha);
        form.AddField("captchatext", pb_captcha);
        Debug.Log(randomParam);
        form.AddField("random", randomParam);

        Hashtable postHeader = new Hashtable();
        postHeader.Add("Accept-Language", "en-US,en;q=0.8");
        loaderPanel.SetActive(true);
        WWW w = new WWW(serverUrl + "webplayer/register.php", form.data, postHeader);

        yield return w;
        loaderPanel.SetActive(false);
        if (w.error != null)
        {
            Debug.Log(w.error);
            ShowRegisterPopupError("Register Failed");
            StartCoroutine(DownloadCaptcha(registerPanel.transform.Find("Captcha/CaptchaTexture").GetComponent<UITexture>()));
            registerPanel.transform.Find("Captcha/CaptchaTextInput").GetComponent<UIInput>().value = string.Empty;
        }
        else
        {
            Debug.Log(w.text);
            // Any reply containing "ERROR" counts as a failure. Every other reply counts as
            // success.
            if (w.text.Contains("ERROR"))
            {
                // Drops the first eight characters of the reply and shows the rest. A reply
                // shorter than eight characters throws here.
                string message = w.text.Substring(8);
                Debug.Log(message);
                ShowRegisterPopupError(message);
                StartCoroutine(DownloadCaptcha(registerPanel.transform.Find("Captcha/CaptchaTexture").GetComponent<UITexture>()));
                registerPanel.transform.Find("Captcha/CaptchaTextInput").GetComponent<UIInput>().value = string.Empty;
            }
            else
            {
                // The OK button is hidden so the popup cannot be dismissed while the automatic
                // login runs.
                errorPopupPanel.SetActive(true);
                errorPopupPanel.transform.Find("Label").GetComponent<UILabel>().text = "Registration Successful !!!\n\nPlease Wait...\n\nLogging In..";
                errorPopupPanel.transform.Find("OK").gameObject.SetActive(false);
                userNameInput.value = pb_username;
                // Waits only for the login reply. LoginCheck starts LoginSuccess without awaiting
                // it, so the map loading may still be running afterwards.
                yield return StartCoroutine(LoginCheck(pb_password));
                // Resets to the basic login panel whatever the login result was. Any failure label
                // from LoginFailed appears on that panel.
                CloseErrorPopup();
            }
        }
    }

    /// <summary>
    /// Used for validation and server errors on both the register and forgot panels. It re-enables
    /// the OK button that the registration success path hides. OK is pointed at ClosePopup, so the
    /// user stays on the current form.
    /// </summary>
    void ShowRegisterPopupError(string text)
    {
        errorPopupPanel.SetActive(true);
        errorPopupPanel.transform.Find("OK").gameObject.SetActive(true);
        errorPopupPanel.transform.Find("Label").GetComponent<UILabel>().text = text;
        errorPopupPanel.transform.Find("OK").GetComponent<UIButtonMessage>().functionName = "ClosePopup";
    }

    /// <summary>
    /// True when every character is a plain space, and also true for an empty string. Tabs and
    /// other whitespace count as content.
    /// </summary>
    bool ConsistsOfWhiteSpace(string s)
    {
        foreach (char c in s)
            if (c != ' ')
                return false;
        return true;
    }
    /// <summary>
    /// Target of the shared OK button after a form error. It only hides the popup and keeps the
    /// form open.
    /// </summary>
    void ClosePopup()
    {
        errorPopupPanel.SetActive(false);
    }
    /// <summary>
    /// Target of the shared OK button after success or captcha errors. It returns the layout to the
    /// same state Start sets up.
    /// </summary>
    void CloseErrorPopup() 
    {
        errorPopupPanel.SetActive(false);
        basicLoginPanel.SetActive(true);
        registerPanel.SetActive(false);
        backButton.SetActive(false);
        forgotPasswordPanel.SetActive(false);
    }

    /// <summary>
    /// Expects "Register" or "Forgot". Each fetches a new captcha into that panel and clears its
    /// typed captcha text. The loader is shown before the name is checked.
    /// </summary>
    void ReloadCaptcha(string panelName)
    {
        loaderPanel.SetActive(true);
        if (panelName == "Register")
        {
            StartCoroutine(DownloadCaptcha(registerPanel.transform.Find("Captcha/CaptchaTexture").GetComponent<UITexture>()));
            registerPanel.transform.Find("Captcha/CaptchaTextInput").GetComponent<UIInput>().value = string.Empty;
        }
        else if(panelName == "Forgot")
        {
            StartCoroutine(DownloadCaptcha(forgotPasswordPanel.transform.Find("Captcha/CaptchaTexture").GetComponent<UITexture>()));
            forgotPasswordPanel.transform.Find("Captcha/CaptchaTextInput").GetComponent<UIInput>().value = string.Empty;
        }          
    }

    /// <summary>
    /// Mirror of RegisterClick for the reset panel: it focuses the email field, blanks every input
    /// and shows the loader until the captcha arrives.
    /// </summary>
    void ForgotPasswordClick()
    {
        Debug.Log("in forgot pass");
        basicLoginPanel.SetActive(false);
        registerPanel.SetActive(false);
        backButton.SetActive(true);
        forgotPasswordPanel.SetActive(true);
        forgotPasswordPanel.transform.Find("Email/EmailIDInput").GetComponent<UIInput>().isSelected = true;
        foreach (var item in forgotPasswordPanel.GetComponentsInChildren<UIInput>())
        {
            item.value = string.Empty;
        }
        loaderPanel.SetActive(true);
        StartCoroutine(DownloadCaptcha(forgotPasswordPanel.transform.Find("Captcha/CaptchaTexture").GetComponent<UITexture>()));
    }

    /// <summary>
    /// Checks the captcha first, then the email. Either one empty or space-only shows the shared
    /// "All fields are required!!" popup.
    /// </summary>
    void ForgotPassSubmitClick()
    {
        string captcha = forgotPasswordPanel.transform.Find("Captcha/CaptchaTextInput").GetComponent<UIInput>().value;
        if (!string.IsNullOrEmpty(captcha) && !ConsistsOfWhiteSpace(captcha))
        {
            string email = forgotPasswordPanel.transform.Find("Email/EmailIDInput").GetComponent<UIInput>().value;
            if (!string.IsNullOrEmpty(email) && !ConsistsOfWhiteSpace(email))
            {
                StartCoroutine(ForgotPassword(captcha, email));
            }
            else
            {
                ShowRegisterPopupError("All fields are required!!");
            }
        }
        else
        {
            ShowRegisterPopupError("All fields are required!!");
        }
    }
    /// <summary>
    /// Posts the email with the captcha text and m_randomParam, using the same error handling as
    /// RegisterUser. That includes the eight-character prefix drop and the captcha refresh on
    /// failure.
    /// </summary>
    IEnumerator ForgotPassword(string pb_captcha, string pb_email)
    {
        WWWForm form = new WWWForm();
        Debug.Log(pb_email);
        form.AddField("email", pb_email);
        Debug.Log(pb_captcha);
        form.AddField("captchatext", pb_captcha);
        Debug.Log(m_randomParam);
        form.AddField("random", m_randomParam);

        Hashtable postHeader = new Hashtable();
        postHeader.Add("Accept-Language", "en-US,en;q=0.8");
        loaderPanel.SetActive(true);
        WWW w = new WWW(serverUrl + "webplayer/resetpwd.php", form.data, postHeader);

        yield return w;
        loaderPanel.SetActive(false);
        if (w.error != null)
        {
            Debug.Log(w.error);
            ShowRegisterPopupError("Register Failed");
            StartCoroutine(DownloadCaptcha(forgotPasswordPanel.transform.Find("Captcha/CaptchaTexture").GetComponent<UITexture>()));
            forgotPasswordPanel.transform.Find("Captcha/CaptchaTextInput").GetComponent<UIInput>().value = string.Empty;
        }
        else
        { 
            Debug.Log(w.text);
            if (w.text.Contains("ERROR"))
            {
                string message = w.text.Substring(8);
                Debug.Log(message);
                ShowRegisterPopupError(message);
                StartCoroutine(DownloadCaptcha(forgotPasswordPanel.transform.Find("Captcha/CaptchaTexture").GetComponent<UITexture>()));
                forgotPasswordPanel.transform.Find("Captcha/CaptchaTextInput").GetComponent<UIInput>().value = string.Empty;
            }
            else
            {
                errorPopupPanel.SetActive(true);
                errorPopupPanel.transform.Find("Label").GetComponent<UILabel>().text = "Successfully Created a New Password !!! Please Check Yor Email..";
                // Pointing OK at CloseErrorPopup sends the user back to the basic login panel once
                // they dismiss the success message.
                errorPopupPanel.transform.Find("OK").GetComponent<UIButtonMessage>().functionName = "CloseErrorPopup";
            }
        }

    }
}
