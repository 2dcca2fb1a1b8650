/*
 * Runs the local player's HUD and match flow in a Photon room. Start switches on the player's
 * controller and input, sets the layers of the camera, model and RTT objects, and pulls the room
 * clock into gameTime once a second. PreparePlayer starts each spawn. Before the game starts it
 * runs a ten-step countdown through DecreaseTimer; after that it runs a five-second respawn
 * coroutine. Both paths end in ActivatePlayerComponents, which sets playerGameStarted. From then
 * on Update handles Escape pausing, the held Scorecard button, the on-screen clock and point
 * pop-ups. These are gated by playerGameStarted, m_matchOver and respawnWait. ShowScoreboard
 * merges Photon players and NavMeshAgent bots into one table sorted by points; the internal
 * methods update ammo, health and sounds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// MonoBehaviour on the player's UI root; every Find path below is taken relative to this object's
/// transform.
/// </summary>
public class PlayerUISetup : MonoBehaviour
{
    // variables
    public GameObject[] ammoDisplays, 
                        tubesSprites, 
                        usedTubesSprites;

    /// <summary>
    /// Clips are read by index: 0 on Start, 1 hit, 2 yeah, 3 headshot, 4 ammo pickup, 5 boom, so
    /// the array needs at least six entries.
    /// </summary>
    public AudioClip[] playerAudioClips;

    /// <summary>
    /// Hidden from the Inspector, so it must be assigned in code before Start runs; Start
    /// dereferences it with no null check.
    /// </summary>
    [HideInInspector]
    public GameObject myPlayer;
    public UILabel countDownLabel, 
                   bulletInfoLabel, 
                   grenadeInfoLabel, 
                   smokeGrenadeInfoLabel, 
                   reloadLabel;
    public GameObject escapePanel, 
                      hudSingleton, 
                      scorePanel;
    /// <summary>
    /// Seconds left in the match as this client sees it: CheckTime overwrites it from the room
    /// every second and DrawTime subtracts frame time in between.
    /// </summary>
    private float gameTime;
    /// <summary>
    /// Starting value of the first-spawn countdown; DecreaseTimer counts it down and nothing resets
    /// it, so it is used only for the first spawn.
    /// </summary>
    private int countDownTimer = 10;

    // create a list with game objects to indicate all the players created in the game scene
    List<GameObject> createdPlayers = new List<GameObject>();
    private List<GameObject> sortedPlayers = new List<GameObject>();
    private List<GameObject> botPlayers = new List<GameObject>();
    private List<GameObject> botPlayerLine = new List<GameObject>();
    private MovementAnimationSetup movementAnimationScript;
    private PlayerHealthSetup playerHealthScript;

    // panels
    public GameObject timeOverPanel;
    /// <summary>
    /// Filled only through SetPlayerHealth.
    /// </summary>
    public UIFilledSprite playerHealthBar;
    public UILabel gameTimerLabel;

    // boolean mode switches
    private bool playerGameStarted;

    /// <summary>
    /// Toggled by Escape in Update; while true, DecreaseTimer skips its steps, so the first
    /// countdown freezes.
    /// </summary>
    [HideInInspector]
    public bool playerPauseMode;

    /// <summary>
    /// True while the first countdown is running. The pause toggle uses it to decide whether to
    /// hide and restore the countdown label or the HUD.
    /// </summary>
    private bool playerInTimerMode;

    /// <summary>
    /// Serialized, but Start replaces it with the ScoreLabel found under HUDSingleton.
    /// </summary>
    [SerializeField]
    private GameObject scoreLabelGO;

    /// <summary>
    /// Set only by the master client in DrawTime, once the room time reaches zero.
    /// </summary>
    [HideInInspector]
    public bool gameOver;

    /// <summary>
    /// Its child transforms are the scoreboard rows; Start collects them once into
    /// playerGameLine_InfoList.
    /// </summary>
    public GameObject m_grid;
    /// <summary>
    /// True only while Scorecard is held and the game is not paused; Escape clears it.
    /// </summary>
    private bool m_showScoreboard;
    public GameObject m_roomPlayersInfo;
    /// <summary>
    /// Templates for places one to three; ShowScoreboard indexes up to 2, so at least three are
    /// needed.
    /// </summary>
    public GameObject[] m_topListInfo;
    /// <summary>
    /// Template for the local player's stats panel, cloned once in Start into currentPlayerStats.
    /// </summary>
    public GameObject m_playerInfo;

    // IsMatchOver
    // boolean indicating whether match is over or not
    private bool m_matchOver;
    /// <summary>
    /// Once true, Update stops drawing the clock and handling pause and scoreboard input.
    /// </summary>
    public bool IsMatchOver
    {
        get 
        { 
            return m_matchOver;
        }
        set
        {
            m_matchOver = value;
        }
    }

    public bool showScoreboard
    {
        get { return m_showScoreboard; }
        set { m_showScoreboard = value; }
    }

    /// <summary>
    /// Hidden in Start and shown only when the first countdown ends.
    /// </summary>
    private GameObject playerRTT;
    /// <summary>
    /// Rebuilt in Start from m_grid's children, in hierarchy order; its count caps how many
    /// scoreboard rows can be shown.
    /// </summary>
    public List<GameObject> playerGameLine_InfoList;

    private bool doOnce;

    /// <summary>
    /// The clone of m_playerInfo, parented to scorePanel so it shows and hides with the panel.
    /// </summary>
    private GameObject currentPlayerStats;

    [HideInInspector]
    public bool hasHitHead;

    /// <summary>
    /// True from a respawn-path PreparePlayer call until PreparePlayerAfterYield finishes. While
    /// true, Update skips the clock and Escape but still handles the scoreboard.
    /// </summary>
    private bool respawnWait;

    private PhotonPlayer[] lastList;
    private GameObject playerInfo;
    private int lastPoints;

    public bool RespawnWait
    {
        get { return respawnWait; }
    }

    // Start is called once before the first update
    void Start()
    {
        // first setup player
        movementAnimationScript = myPlayer.GetComponent<MovementAnimationSetup>();
        // Movement, input, footsteps, damage handling and the simple HUD go on here. Weapon,
        // shooting, crosshair and gun animation wait for ActivatePlayerComponents.
        myPlayer.GetComponent<vp_FPController>().enabled = true;
        myPlayer.GetComponent<vp_FPInput>().enabled = true;
        // Gives the input script a reference back to this component.
        myPlayer.GetComponent<vp_FPInput>().playerUISetupScript = GetComponent<PlayerUISetup>();
        myPlayer.GetComponent<PlayerFootStepSoundManager>().enabled = true;
        myPlayer.GetComponent<vp_PlayerDamageHandler>().enabled = true;
        myPlayer.GetComponent<vp_SimpleHUD>().enabled = true;

        playerHealthScript = myPlayer.GetComponent<PlayerHealthSetup>();
        // The health script gets its reference to this component before RespawnPlayer is called on
        // it.
        playerHealthScript.playerUISetup = GetComponent<PlayerUISetup>();
        playerHealthScript.RespawnPlayer();

        // Each call sets the layer of the named child and its whole subtree. All three children
        // must exist, because FindChild returns null and .gameObject would then throw.
        SetLayerRecursively(myPlayer.transform.FindChild("FPSCamera").gameObject, 9);
        SetLayerRecursively(myPlayer.transform.FindChild("MaleSoldier").gameObject, 8);
        SetLayerRecursively(myPlayer.transform.FindChild("RTTTriangle").gameObject, 17);

        // Found by path under this object's camera anchor; Start fails here if the hierarchy
        // differs.
        playerRTT = transform.Find("Camera/Anchor/TopLeftAnchor/RTT").gameObject;
        playerRTT.gameObject.SetActive(false);

        // mouse lock
        Screen.lockCursor = true;

        // timer: the master's start is the room's clock for everyone
        if (PhotonNetwork.isMasterClient)
        {
            // Only the master writes the start time; every client, master included, then reads it
            // back through CheckTime.
            RoomManager.SetRoomStartTime();
        }
        // The first call is immediate, so gameTime holds the room value before the first DrawTime.
        InvokeRepeating("CheckTime", 0.0f, 1.0f);

        // sound
        audio.clip = playerAudioClips[0];
        // Clip 0 plays once when the player UI starts.
        audio.Play();

        // The scoreboard starts hidden and appears only while Scorecard is held.
        CloseScoreboard();

        ////////////////////////////
        ////////// UI  /////////////
        ////////////////////////////
        scoreLabelGO = transform.Find("Camera/Anchor/HUDSingleton/ScoreLabel").gameObject;

        // match is over?
        m_matchOver = false;

        // doOnce is set here and nowhere else below.
        doOnce = false;

        // Cloned at the template's position and then reparented. ShowScoreboard sets its local
        // transform again on every call.
        currentPlayerStats = (GameObject)Instantiate(m_playerInfo, m_playerInfo.transform.position, Quaternion.identity);
        playerInfo = currentPlayerStats;
        currentPlayerStats.transform.parent = scorePanel.transform;

        // A fresh list, so rows found in the grid before Start are not doubled.
        playerGameLine_InfoList = new List<GameObject>();

        foreach (Transform child in m_grid.transform)
        {
            playerGameLine_InfoList.Add(child.gameObject);
        }

        // Asks the UIGrid to lay out its children on its next update rather than at once.
        m_grid.GetComponent<UIGrid>().repositionNow = true;
    }

    /// <summary>
    /// Called at the end of PreparePlayer. Before the game starts it shows the countdown and hides
    /// the escape panel; on every call it hides the HUD and score panel until a countdown ends.
    /// </summary>
    private void SetUpPanels()
    {
        if (!playerGameStarted)
        {
            countDownLabel.gameObject.SetActive(true);
            escapePanel.SetActive(false);
        }
        hudSingleton.SetActive(false);
        scorePanel.SetActive(false);
    }

    /// <summary>
    /// Invoked every second, starting at once, by PreparePlayer. From 10, the first call shows
    /// "9...", and the tenth call, about nine seconds later, reaches 0 and ends the countdown.
    /// While paused, calls return without counting, so the countdown holds.
    /// </summary>
    private void DecreaseTimer()
    {
        if (!playerPauseMode)
        {
            // Set again on each call while the count is positive, so the pause toggle knows a
            // countdown is on screen.
            if (countDownTimer > 0)
                playerInTimerMode = true;

            countDownTimer -= 1;
            countDownLabel.text = countDownTimer.ToString() + "...";
            if (countDownTimer <= 0)
            {
                // Stops the repeating invoke so no further steps run after zero.
                CancelInvoke("DecreaseTimer");

                // Moves the label to (0, 250, 0); the respawn countdown later reuses this label at
                // that position.
                countDownLabel.transform.localPosition = new Vector3(0, 250, 0);
                playerRTT.gameObject.SetActive(true);
                countDownLabel.gameObject.SetActive(false);
                hudSingleton.SetActive(true);
                playerInTimerMode = false;

                // Sets playerGameStarted, so every later PreparePlayer call takes the respawn
                // path.
                ActivatePlayerComponents();
            }
        }
    }

    /// <summary>
    /// Leaves the room, removes this client's networked objects, then loads StartMenuScene.
    /// </summary>
    private void LoadMenu()
    {
        PhotonNetwork.LeaveRoom();
        PhotonNetwork.DestroyPlayerObjects(PhotonNetwork.player);
        PhotonNetwork.LoadLevel("StartMenuScene");
    }

    /// <summary>
    /// Nothing in the input block runs before the first countdown finishes or after the match ends;
    /// the pause cursor rule and point pop-up below run every frame.
    /// </summary>
    private void Update()
    {
        if (playerGameStarted)
        {
            if (!m_matchOver)
            {
                if (!respawnWait)
                {
                    // Runs only while not respawning, so the clock freezes during the respawn
                    // countdown.
                    DrawTime();
                    if (Input.GetKeyDown(KeyCode.Escape))
                    {
                        // Pausing hides the HUD and scoreboard, opens the escape panel and frees
                        // the cursor. Resuming restores either the HUD or the countdown label,
                        // depending on playerInTimerMode.
                        if (!playerPauseMode) // pausing the game
                        {
                            hudSingleton.SetActive(false);
                            scorePanel.SetActive(false);
                            ActivateEscapePanel();
                            playerPauseMode = true;
                            Screen.lockCursor = false;
                            Screen.showCursor = true;

                            if (playerInTimerMode)
                                countDownLabel.gameObject.SetActive(false);

                            // Only the master client calls RoomManager.SetMasterClient here: an
                            // empty string on pause and a fixed name on resume.
                            if (PhotonNetwork.isMasterClient)
                                RoomManager.SetMasterClient(string.Empty);
                        }
                        else // game continues
                        {
                            if (!playerInTimerMode)
                                hudSingleton.SetActive(true);

                            if (playerInTimerMode)
                                countDownLabel.gameObject.SetActive(true);

                            Screen.lockCursor = true;

                            escapePanel.SetActive(false);

                            playerPauseMode = false;

                            if (PhotonNetwork.isMasterClient)
                                RoomManager.SetMasterClient("SomeName");
                        }

                        // Escape in either direction clears the scoreboard flag, so a held
                        // Scorecard button stops showing it.
                        m_showScoreboard = false;
                    }
                }
                // Checked even during respawnWait, so the scoreboard still opens while waiting to
                // respawn.
                if (Input.GetButtonDown("Scorecard"))
                {
                    // Pressing Scorecard while paused does not open the scoreboard.
                    if (!playerPauseMode)
                        m_showScoreboard = true;
                }

                else if (Input.GetButtonUp("Scorecard"))
                {
                    
                    m_showScoreboard = false;
                }

                // While the flag is set, ShowScoreboard rebuilds the whole table every frame.
                if (m_showScoreboard)
                {
                    m_grid.GetComponent<UIGrid>().Reposition();
                    ShowScoreboard();
                }
                else if (!m_showScoreboard)
                    CloseScoreboard();
            }
        }

        // Kept every frame so the cursor stays free for as long as the game is paused.
        if(playerPauseMode)
            Screen.lockCursor = false;

        // A pending pop-up flag from PlayerManager shows the points once and is then cleared. It
        // is skipped in god mode, which DeactivatePlayerComponents turns on during a respawn.
        if (PlayerManager.GetPointTween(PhotonNetwork.player) && !PlayerManager.GetPlayerGodMode(PhotonNetwork.player))
        {
            Debug.Log("HERE");
            PointsTween(PlayerManager.GetPointToTween(PhotonNetwork.player));
            PlayerManager.SetPointTween(PhotonNetwork.player, false);
        }
    }

    /// <summary>
    /// Replaces the locally decremented clock with the room's value, so drift from DrawTime's frame
    /// subtraction lasts at most one second.
    /// </summary>
    private void CheckTime()
    {
        gameTime = RoomManager.GetRoomTime();
    }

    /// <summary>
    /// The panel grows from zero to scale 2 in 0.1 seconds with ease-in, and the audio source on
    /// Camera/Anchor plays.
    /// </summary>
    private void ActivateEscapePanel()
    {
        escapePanel.gameObject.SetActive(true);
        TweenScale escapePanelScaleTo = TweenScale.Begin(escapePanel.gameObject, 0.1f, new Vector3(2, 2, 2));
        escapePanelScaleTo.method = UITweener.Method.EaseIn;
        escapePanelScaleTo.from = Vector3.zero;
        transform.Find("Camera/Anchor").audio.Play();
    }

    // activate player movement etc from the beginning
    private void ActivatePlayerComponents()
    {
        // Does nothing when myPlayer is null, and playerGameStarted then stays false.
        if (myPlayer)
        {
            myPlayer.GetComponent<PlayerHealthSetup>().enabled = true;
            myPlayer.GetComponent<vp_FPWeaponHandler>().enabled = true;
            myPlayer.GetComponent<vp_FPPlayerEventHandler>().enabled = true;
            myPlayer.GetComponent<vp_SimpleCrosshair>().enabled = true;
            myPlayer.GetComponent<GunAnimationSetup>().enabled = true;
            myPlayer.GetComponent<PlayerShootSetup>().enabled = true;
            myPlayer.GetComponent<PlayerCollectionScript>().enabled = true;
            // The equipped weapon and the ammo display both follow
            // MovementAnimationSetup.GunIndex, so they stay in step after each spawn.
            myPlayer.GetComponent<vp_FPWeaponHandler>().SetWeapon(myPlayer.GetComponent<MovementAnimationSetup>().GunIndex);
            myPlayer.GetComponent<PlayerShootSetup>().PlayerDisplayAmmoInfo(myPlayer.GetComponent<MovementAnimationSetup>().GunIndex);
            myPlayer.GetComponent<PlayerHealthSetup>().enabled = true;
            myPlayer.GetComponent<PlayerHealthSetup>().playerReady = true;

            myPlayer.transform.FindChild("MaleSoldier/Bip01/Bip01 Pelvis/Bip01 Spine/Bip01 Spine1").GetComponent<CharacterBodyModifier>().enabled = true;

            myPlayer.transform.FindChild("MaleSoldier").gameObject.SetActive(true);

            // Runs only on the first activation, and only in scenes whose loaded name contains
            // "Custom Map"; respawns skip it.
            if (!playerGameStarted && Application.loadedLevelName.Contains("Custom Map"))
            {
                // Register this player as a target for the bot AI.
                BotEnemyMovementSetup botEnemyAI = FindObjectOfType<BotEnemyMovementSetup>();
                if (botEnemyAI)
                {
                    BotEnemyAIScript.targets.Add(myPlayer);
                }

                // Lower slope limit for the player controller in custom maps.
                myPlayer.GetComponent<CharacterController>().slopeLimit = 10;
            }

            // Turns god mode off and drops any pending point pop-up left from before the spawn.
            PlayerManager.SetPlayerGodMode(PhotonNetwork.player, false);
            PlayerManager.SetPointTween(PhotonNetwork.player, false);
            movementAnimationScript.ActivateMaleSoldier();
            // From here on Update handles input and PreparePlayer treats each call as a respawn.
            playerGameStarted = true;
        }
    }

    /// <summary>
    /// Mirrors ActivatePlayerComponents: god mode goes on, gameplay components go off, and the
    /// weapon and ammo display are set to index 0. playerGameStarted stays true.
    /// </summary>
    private void DeactivatePlayerComponents()
    {
        if (myPlayer)
        {
            PlayerManager.SetPlayerGodMode(PhotonNetwork.player, true);
            PlayerManager.SetPointTween(PhotonNetwork.player, false);
            myPlayer.GetComponent<PlayerHealthSetup>().enabled = false;
            myPlayer.GetComponent<vp_FPWeaponHandler>().enabled = false;
            myPlayer.GetComponent<vp_FPPlayerEventHandler>().enabled = false;
            myPlayer.GetComponent<vp_SimpleCrosshair>().enabled = false;
            myPlayer.GetComponent<GunAnimationSetup>().enabled = false;
            myPlayer.GetComponent<PlayerShootSetup>().enabled = false;
            myPlayer.GetComponent<PlayerCollectionScript>().enabled = false;
            myPlayer.GetComponent<vp_FPWeaponHandler>().SetWeapon(0);
            myPlayer.GetComponent<PlayerShootSetup>().PlayerDisplayAmmoInfo(0);
            myPlayer.GetComponent<PlayerHealthSetup>().enabled = false;
            myPlayer.GetComponent<PlayerHealthSetup>().playerReady = false;
            movementAnimationScript.DeactivateMaleSoldier();
        }
    }

    // set layer through player GO and children GOs
    private void SetLayerRecursively(GameObject child, int layer)
    {
        child.gameObject.layer = layer;

        if (child == null)
        {
            return;
        }

        foreach (Transform grandChild in child.transform)
        {
            grandChild.gameObject.layer = layer;
            SetLayerRecursively(grandChild.gameObject, layer);
        }
    }

    /// <summary>
    /// Example: gameTime 125.4 gives Floor(2.09) = 2 and Floor(5.4) = 5, so the label reads
    /// "02:05". The value then shrinks by Time.deltaTime each frame until CheckTime refreshes it.
    /// </summary>
    private void DrawTime()
    {
        if (!m_matchOver)
        {
            string minutes = Mathf.Floor(gameTime / 60).ToString("00");
            string seconds = Mathf.Floor(gameTime % 60).ToString("00");

            gameTimerLabel.text = minutes + ":" + seconds;
            gameTime -= (1 * Time.deltaTime);

            // Below zero, Floor gives a negative minute such as "-01", so the label is forced to
            // "00:00".
            if (gameTime <= 0.0f)
            {
                gameTimerLabel.text = "00:00";
            }
        }
           
        // The master checks the room's clock rather than the local gameTime, so the end of the
        // match depends on the shared value.
        if (PhotonNetwork.isMasterClient)
        {
            // Only the master client ends the match on time, when the room's clock runs out.
            if (RoomManager.GetRoomTime() <= 0f)
            {
                Debug.Log("Time limit reached, match over!");
                gameTimerLabel.text = "00:00";
                gameOver = true;
                // DrawTime runs only while the match is not over, so this call stops after
                // VictoryConditionMet sets m_matchOver.
                VictoryConditionMet();
            }
        }
    }

    /// <summary>
    /// Runs its body only once. It stops the room clock polling, calls
    /// FPSCoordinator.GameOverScoreBoard and frees the cursor for the end screen.
    /// </summary>
    private void VictoryConditionMet()
    {
        if (!m_matchOver)
        {
            m_matchOver = true;

            // Only call this if match is over.
            CancelInvoke("CheckTime");

            FPSCoordinator.GameOverScoreBoard();

            Screen.showCursor = true;
            Screen.lockCursor = false;
        }
    }

    /// <summary>
    /// Guns 1 and 2 share display 0, gun 3 uses display 1 and gun 4 uses display 2. Any other index
    /// leaves all three as they were; ammoDisplays needs at least three entries.
    /// </summary>
    internal void DisplatAmmoInfo(int gunIndex)
    {
        if (gunIndex == 1 || gunIndex == 2)
        {
            ammoDisplays[0].SetActive(true);
            ammoDisplays[1].SetActive(false);
            ammoDisplays[2].SetActive(false);
        }
        else if (gunIndex == 3)
        {
            ammoDisplays[0].SetActive(false);
            ammoDisplays[1].SetActive(true);
            ammoDisplays[2].SetActive(false);
        }
        else if (gunIndex == 4)
        {
            ammoDisplays[0].SetActive(false);
            ammoDisplays[1].SetActive(false);
            ammoDisplays[2].SetActive(true);
        }
    }

    /// <summary>
    /// Guns 1 and 2 show "bullets/30" and "bullets/200" and turn on the reload prompt at zero or
    /// below. Guns 3 and 4 show a plain count and hide the prompt. Other indexes change nothing.
    /// </summary>
    internal void UpdateBulletInfo(int gunIndex, int bullets, int bulletTubes)
    {
        if (gunIndex == 1)
        {
            bulletInfoLabel.gameObject.SetActive(true);
            grenadeInfoLabel.gameObject.SetActive(false);
            smokeGrenadeInfoLabel.gameObject.SetActive(false);
            bulletInfoLabel.text = bullets.ToString() + "/30";
            if (bullets <= 0)
            {
                reloadLabel.gameObject.SetActive(true);
            }
            else
            {
                reloadLabel.gameObject.SetActive(false);
            }
        }
        else if (gunIndex == 2)
        {
            bulletInfoLabel.gameObject.SetActive(true);
            grenadeInfoLabel.gameObject.SetActive(false);
            smokeGrenadeInfoLabel.gameObject.SetActive(false);
            bulletInfoLabel.text = bullets.ToString() + "/200";
            if (bullets <= 0)
            {
                reloadLabel.gameObject.SetActive(true);
            }
            else
            {
                reloadLabel.gameObject.SetActive(false);
            }
        }

        if (gunIndex == 3)
        {
            bulletInfoLabel.gameObject.SetActive(false);
            grenadeInfoLabel.gameObject.SetActive(true);
            smokeGrenadeInfoLabel.gameObject.SetActive(false);
            grenadeInfoLabel.text = bullets.ToString() + "";
            reloadLabel.gameObject.SetActive(false);
        }
        if (gunIndex == 4)
        {
            bulletInfoLabel.gameObject.SetActive(false);
            grenadeInfoLabel.gameObject.SetActive(false);
            smokeGrenadeInfoLabel.gameObject.SetActive(true);
            smokeGrenadeInfoLabel.text = bullets.ToString();
            reloadLabel.gameObject.SetActive(false);
        }

        // Example: with four used-tube sprites and bulletTubes 2, tubes 0 and 1 show full and
        // tubes 2 and 3 show used. tubesSprites must be at least as long as usedTubesSprites.
        if (gunIndex == 1 || gunIndex == 2)
        {
            // loop through the tubes and set according tube sprites
            for (int i = 0; i < usedTubesSprites.Length; i++)
            {
                if (i < bulletTubes)
                {
                    tubesSprites[i].SetActive(true);
                    usedTubesSprites[i].SetActive(false);
                }
                else
                {
                    tubesSprites[i].SetActive(false);
                    usedTubesSprites[i].SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// The value is passed straight to the health bar's fill amount without scaling or clamping.
    /// </summary>
    internal void SetPlayerHealth(float healthVal)
    {
        playerHealthBar.fillAmount = healthVal;
    }

    /// <summary>
    /// The first call resets the FPS camera and starts the ten-step DecreaseTimer countdown. Later
    /// calls set respawnWait, turn the player's gameplay components off and start the five-second
    /// respawn coroutine.
    /// </summary>
    internal void PreparePlayer()
    {
        if (!playerGameStarted)
        {
            myPlayer.transform.FindChild("FPSCamera").gameObject.SetActive(true);
            myPlayer.transform.FindChild("FPSCamera").localPosition = Vector3.zero;
            if (!myPlayer.GetComponent<vp_FPWeaponHandler>().enabled)
                myPlayer.GetComponent<vp_FPWeaponHandler>().enabled = true;
            InvokeRepeating("DecreaseTimer", 0.0f, 1.0f);
        }
        else
        {
            respawnWait = true;
            if (!myPlayer.GetComponent<vp_FPWeaponHandler>().enabled)
                myPlayer.GetComponent<vp_FPWeaponHandler>().enabled = false;

            DeactivatePlayerComponents();

            StartCoroutine(PreparePlayerAfterYield(5));
        }
        // On both paths the event handler, health, crosshair, gun animation and shooting stay off
        // until ActivatePlayerComponents turns them back on.
        myPlayer.GetComponent<vp_FPPlayerEventHandler>().enabled = false;
        myPlayer.GetComponent<PlayerHealthSetup>().enabled = false;
        myPlayer.GetComponent<vp_SimpleCrosshair>().enabled = false;
        myPlayer.GetComponent<GunAnimationSetup>().enabled = false;
        myPlayer.GetComponent<PlayerShootSetup>().enabled = false;

        SetUpPanels();
    }

    /// <summary>
    /// With timer 5, it shows "Re-spawning in 5 seconds...", waits one second, and repeats down to
    /// 1. At i = 0 it reactivates the player without waiting, so the delay is about five seconds.
    /// </summary>
    private IEnumerator PreparePlayerAfterYield(int timer)
    {
        countDownLabel.gameObject.SetActive(true);

        for (int i = timer; i >= 0; i--)
        {
            if (i == 0)
            {
                countDownLabel.gameObject.SetActive(false);
                hudSingleton.SetActive(true);

                if (!myPlayer.GetComponent<vp_FPWeaponHandler>().enabled)
                    myPlayer.GetComponent<vp_FPWeaponHandler>().enabled = true;

                Screen.showCursor = false;
                // The cursor is locked again because the player regains control on the next line.
                Screen.lockCursor = true;

                ActivatePlayerComponents();

                // Cleared last, so Update resumes the clock and Escape handling only after the
                // player is active.
                respawnWait = false;
            }
            else
            {
                countDownLabel.text = "Re-spawning in " + i.ToString() + " seconds...";
                yield return new WaitForSeconds(1);
            }
            
        }
    }

    // used to see if player is in timer, using to make sure ability access doesn't happen during countdown
    // like shooting during respawn time
    internal bool PlayerInTimerMode
    {
        get {return playerInTimerMode; }
        set {playerInTimerMode = value;}
    }

    /// <summary>
    /// Runs every frame while Scorecard is held. Each entry is keyed by Photon player ID as a
    /// string or by bot GameObject name, sorted by points, and written into the grid rows, up to
    /// three top-place clones and the local player's panel.
    /// </summary>
    public void ShowScoreboard()
    {
        escapePanel.SetActive(false);
        scorePanel.SetActive(true);

        /************************
         * Get bot players data *
         ***********************/
        NavMeshAgent[] botPlayers = FindObjectsOfType<NavMeshAgent>();

        /***********************
         *  Get player data    *
         ***********************/
        PhotonPlayer[] players = PhotonNetwork.playerList;

        /*****************************************
         *  Will hold player data                *
         *  Key   - Id or bot name               *
         *  Value - Player points                *
         ****************************************/
        Dictionary<string, int> dict =
            new Dictionary<string, int>();

        Dictionary<string, PhotonPlayer> playerDict =
            new Dictionary<string, PhotonPlayer>();

        Dictionary<string, NavMeshAgent> botDict =
            new Dictionary<string, NavMeshAgent>();

        // Will hold cloned gameobject references
        List<GameObject> goList = new List<GameObject>();
        // Will hold all the gameobjects with 'TopList' tag for removal
        // before creating new 3 players.
        List<GameObject> goToDestroy = new List<GameObject>();

        // Have to destroy all the gameobjects with tag topList attached to the scoreboard,
        // before adding the newly created objects
        foreach (Transform child in scorePanel.transform)
        {
            // Children tagged TopList are destroyed before this call adds new clones.
            if (child.tag == "TopList")
            {
                goToDestroy.Add(child.gameObject);
            }
        }

        // Destroy all the gameobjects with tag 'TopList' in the scorepanel
        goToDestroy.ForEach(child => { Destroy(child); }  );

        // Fill the dictionaries
        foreach (PhotonPlayer player in players)
        {
            // Keys must be unique because Dictionary.Add throws on a repeat, for example two bots
            // with the same GameObject name.
            dict.Add(
               player.ID.ToString(),
               PlayerManager.GetPlayerPoints(player));

            playerDict.Add(
               player.ID.ToString(),
               player);
        }

        // Every NavMeshAgent in the scene is counted as a bot, and its points are read from
        // BotManager under the current room.
        foreach (NavMeshAgent bot in botPlayers)
        {
            dict.Add(
               bot.gameObject.name,
               BotManager.BotGetPlayerPoints(
               PhotonNetwork.room, bot.gameObject.name));

            botDict.Add(
               bot.gameObject.name,
               bot);
        }

        /******************************
         * Sort dictionary            *
         * Outputs list of key values *
         ******************************/
        Dictionary<string, int> sorted =
            dict
            .OrderByDescending(item => item.Value)
            .ToDictionary(
                item => item.Key,
                x => x.Value);

        // Only update the number in the scoreboard
        // from the rooms we have available (players + bot)
        for (int i = 0; i < playerGameLine_InfoList.Count; ++i)
        {
            // Rows past the number of entries are hidden. For example, six rows with two players
            // and one bot fill rows 0 to 2 and hide rows 3 to 5.
            if (i < sorted.Count)
            {
                var myItem =
                    sorted
                    .ElementAt(i);

                playerGameLine_InfoList[i].gameObject.SetActive(true);

                int result;
                // A key that parses as an integer is read as a Photon player ID; any other key is
                // looked up as a bot.
                if (int.TryParse(myItem.Key, out result))
                {
                    playerGameLine_InfoList[i].transform
                        .FindChild("Name").GetComponent<UILabel>().text =
                        playerDict[myItem.Key].name;

                    playerGameLine_InfoList[i].transform
                        .FindChild("Hits").GetComponent<UILabel>().text =
                        PlayerManager.GetKillCount(playerDict[myItem.Key]).ToString();

                    playerGameLine_InfoList[i].transform
                        .FindChild("Out").GetComponent<UILabel>().text =
                        PlayerManager.GetDeathCount(playerDict[myItem.Key]).ToString();

                    playerGameLine_InfoList[i].transform
                        .FindChild("Ratio").GetComponent<UILabel>().text =
                        PlayerManager.GetKillDeathRatio(playerDict[myItem.Key]).ToString();

                    playerGameLine_InfoList[i].transform
                        .FindChild("PP").GetComponent<UILabel>().text =
                        PlayerManager.GetPlayerPoints(playerDict[myItem.Key]).ToString();
                }
                else
                {
                    playerGameLine_InfoList[i].transform
                        .FindChild("Name").GetComponent<UILabel>().text =
                        botDict[myItem.Key].gameObject.name;

                    playerGameLine_InfoList[i].transform
                        .FindChild("Hits").GetComponent<UILabel>().text =
                        BotManager.BotGetKillCount(
                        PhotonNetwork.room, botDict[myItem.Key].gameObject.name).ToString();

                    playerGameLine_InfoList[i].transform
                        .FindChild("Out").GetComponent<UILabel>().text =
                        BotManager.BotGetDeathCount(
                        PhotonNetwork.room, botDict[myItem.Key].gameObject.name).ToString();

                    playerGameLine_InfoList[i].transform
                        .FindChild("Ratio").GetComponent<UILabel>().text =
                        BotManager.BotGetKillDeathRatio(
                        PhotonNetwork.room, botDict[myItem.Key].gameObject.name).ToString();

                    playerGameLine_InfoList[i].transform
                        .FindChild("PP").GetComponent<UILabel>().text =
                        BotManager.BotGetPlayerPoints(
                        PhotonNetwork.room, botDict[myItem.Key].gameObject.name).ToString();
                }
            }
            else
            {
                playerGameLine_InfoList[i].gameObject.SetActive(false);
            }
        }

        int howMany;

        // Caps the top list at three places, or fewer when there are fewer entries.
        if (sorted.Count > 3)
        {
            howMany = 3;
        }
        else
        {
            howMany = sorted.Count;
        }

        // Get the first three elements in dictionary if requested
        for (int i = 0; i < howMany; ++i)
        {
            var myItem =
                sorted
                .ElementAt(i);

            // One clone is made per place from that place's template. It is parented to
            // scorePanel, and its local position is taken from the template's world position.
            GameObject topListClone = (GameObject)Instantiate(
                m_topListInfo[i], m_topListInfo[i].transform.localPosition, Quaternion.identity);

            // Position the top list and put it as a child of the scoreboard
            topListClone.transform.parent = scorePanel.transform;
            topListClone.transform.localScale = new Vector3(1, 1, 1);
            topListClone.transform.localPosition = m_topListInfo[i].transform.position;
            topListClone.transform.localRotation = Quaternion.identity;

            // Add the info to the three children of the playerTopList(3 first players)
            int result;
            if (int.TryParse(myItem.Key, out result))
            {
                topListClone.transform
                    .FindChild("Name").GetComponent<UILabel>().text =
                    playerDict[myItem.Key].name;

                topListClone.transform
                    .FindChild("Hits").GetComponent<UILabel>().text =
                    PlayerManager.GetKillCount(playerDict[myItem.Key]).ToString();

                topListClone.transform
                    .FindChild("Out").GetComponent<UILabel>().text =
                    PlayerManager.GetDeathCount(playerDict[myItem.Key]).ToString();

                topListClone.transform
                    .FindChild("Ratio").GetComponent<UILabel>().text =
                    PlayerManager.GetKillDeathRatio(playerDict[myItem.Key]).ToString();

                topListClone.transform
                    .FindChild("PP").GetComponent<UILabel>().text =
                    PlayerManager.GetPlayerPoints(playerDict[myItem.Key]).ToString();
            }
            else
            {
                topListClone.transform
                    .FindChild("Name").GetComponent<UILabel>().text =
                    botDict[myItem.Key].gameObject.name;

                topListClone.transform
                    .FindChild("Hits").GetComponent<UILabel>().text =
                    BotManager.BotGetKillCount(
                    PhotonNetwork.room, botDict[myItem.Key].gameObject.name).ToString();

                topListClone.transform
                    .FindChild("Out").GetComponent<UILabel>().text =
                    BotManager.BotGetDeathCount(
                    PhotonNetwork.room, botDict[myItem.Key].gameObject.name).ToString();

                topListClone.transform
                    .FindChild("Ratio").GetComponent<UILabel>().text =
                    BotManager.BotGetKillDeathRatio(
                    PhotonNetwork.room, botDict[myItem.Key].gameObject.name).ToString();

                topListClone.transform
                    .FindChild("PP").GetComponent<UILabel>().text =
                    BotManager.BotGetPlayerPoints(
                    PhotonNetwork.room, botDict[myItem.Key].gameObject.name).ToString();
            }
        }

        // Set on every call: the local player's panel is placed at the template's world position,
        // used as a local offset, and scaled to 0.6.
        currentPlayerStats.transform.localPosition = m_playerInfo.transform.position;
        currentPlayerStats.transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
        currentPlayerStats.transform.localRotation = Quaternion.identity;

        currentPlayerStats.transform.FindChild("Name").GetComponent<UILabel>().text = PhotonNetwork.player.name;
        currentPlayerStats.transform.FindChild("Hits").GetComponent<UILabel>().text = PlayerManager.GetKillCount(PhotonNetwork.player).ToString();
        currentPlayerStats.transform.FindChild("Out").GetComponent<UILabel>().text = PlayerManager.GetDeathCount(PhotonNetwork.player).ToString();
        currentPlayerStats.transform.FindChild("Ratio").GetComponent<UILabel>().text = PlayerManager.GetKillDeathRatio(PhotonNetwork.player);
        // Points appear here as "+N PP", unlike the plain number in the rows.
        currentPlayerStats.transform.FindChild("PP").GetComponent<UILabel>().text = "+" + PlayerManager.GetPlayerPoints(PhotonNetwork.player).ToString() + "PP";
        
        currentPlayerStats.transform.FindChild("Shootsfired").GetComponent<UILabel>().text = PlayerManager.GetShotsFired(PhotonNetwork.player).ToString();
        currentPlayerStats.transform.FindChild("HeadShots").GetComponent<UILabel>().text = PlayerManager.GetHeadshots(PhotonNetwork.player).ToString();

        // Rows may have been turned on or off above, so the grid lays them out again.
        m_grid.GetComponent<UIGrid>().Reposition();
    }

    /// <summary>
    /// Waits one second, then lays out the grid rows again.
    /// </summary>
    private IEnumerator StartRepositionAfterYield()
    {
        yield return new WaitForSeconds(1.0f);
        m_grid.GetComponent<UIGrid>().Reposition();
    }

    /// <summary>
    /// Called every frame while the scoreboard flag is off.
    /// </summary>
    public void CloseScoreboard()
    {
        scorePanel.SetActive(false);
    }

    /// <summary>
    /// Play is called only when the source is idle, so a sound already playing is not restarted.
    /// </summary>
    internal void PlayerHitSound()
    {
        audio.clip = playerAudioClips[1];
        if(!audio.isPlaying)
            audio.Play();
    }

    internal void PlayerYeahSound()
    {
        audio.clip = playerAudioClips[2];
        if (!audio.isPlaying)
            audio.Play();
    }

    internal void PlayerBoomSound()
    {
        audio.clip = playerAudioClips[5];
        if (!audio.isPlaying) 
            audio.Play();
    }

    /// <summary>
    /// PlayOneShot plays over whatever is playing. After that, hasHitHead blocks the sound until
    /// the public flag is set back to false.
    /// </summary>
    internal void PlayerHeadShotSound()
    {
        if (!hasHitHead)
        {
            audio.clip = playerAudioClips[3];
            audio.PlayOneShot(playerAudioClips[3]);
            hasHitHead = true;
        }
    }

    internal void AmooPickUPSound()
    {
        audio.clip = playerAudioClips[4];
        if (!audio.isPlaying)
            audio.Play();
    }

    /// <summary>
    /// Over one second the label moves from zero to (0, 60, 0) and fades from alpha 1 to 0, so
    /// "+score" rises and disappears.
    /// </summary>
    public void PointsTween(int score)
    {
        scoreLabelGO.GetComponent<UILabel>().text = "+" + score;

        TweenPosition scorePositionTween = TweenPosition.Begin(scoreLabelGO.gameObject, 1.0f, new Vector3(0.0f, 60, 0.0f));
        scorePositionTween.from = Vector3.zero;

        TweenAlpha scoreAlphaTween = TweenAlpha.Begin(scoreLabelGO.gameObject, 1.0f, 0.0f);
        scoreAlphaTween.from = 1.0f;
    }
}
