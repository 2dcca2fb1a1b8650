/*
 * Tracks one player's health, deaths and kill credit, and moves the player back to a respawn
 * point. Damage arrives through RecordHit, TookHit, KillHeadShotPlayer, DiePlayer and FallDamage.
 * Each one lowers or zeroes health, then SaveMatch decides who gets credit and PlayerKilled
 * updates the PlayerManager or BotManager counters. RespawnPlayer resets health on the owner,
 * moves the player via Respawn.GetSafeRespawnPoint and has every client strip attachments from
 * this player's model. The component registers in the shared Respawn list in Awake, unregisters on
 * destroy or quit, and needs PlayerHUDScript to set playerUISetup before Update runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class PlayerHealthSetup : Photon.MonoBehaviour
{

    /// <summary>
    /// The hit paths keep this between 0 and 100; FallDamage and the Health setter do not clamp it.
    /// </summary>
    private int health = 100;
    public AudioClip[] playerJumpSounds;
    public AudioClip[] playerJumpHitSounds;
	[HideInInspector]
    public PlayerUISetup playerUISetup;
    public GameObject shooter;
    public GameObject flashBangSmoke;
	[HideInInspector]
    public bool playerReady = true;
    public List<Transform> respawnPoints;
    private Transform respawnPoints_GO;
    PlayerNetworkScript playerNetworkScript;
    public AudioClip[] highFallSounds;
    bool playerOnGround;
    CharacterController controller;
    public List<GameObject> playerSplats;
    bool playerJumped;
    bool fallDamage;
    PlayerShootSetup playerShootScript;
	[HideInInspector]
    public bool playerHeadShotDead = false;
    public bool playPointsTween = false;
    GameObject maleBody;
    MovementAnimationSetup movementAnimationScript;
    Transform myHelmet;
    FPSCoordinator fps_CordinatorScript;
    void Awake()
    {
        myHelmet = transform.FindChild("MaleSoldier/tps_helmet");
        playerSplats = new List<GameObject>();
        respawnPoints = new List<Transform>();
        movementAnimationScript = GetComponent<MovementAnimationSetup>();
        playerNetworkScript = GetComponent<PlayerNetworkScript>();

        playerShootScript = GetComponent<PlayerShootSetup>();
        controller = GetComponent<CharacterController>();
        maleBody = transform.FindChild("MaleSoldier").gameObject;
        // Needs a scene object named FPSCoordinator; Start likewise needs one named
        // Respawn_Points_GO.
        fps_CordinatorScript = GameObject.Find("FPSCoordinator").GetComponent<FPSCoordinator>();
        Respawn.RegisterPlayer(GetComponent<PlayerCategory>());
    }

    void Start()
    {
        respawnPoints_GO = GameObject.Find("Respawn_Points_GO").transform;
        respawnPoints_GO.transform.position = Vector3.zero;
        // Only direct children named exactly RespawnPoint are collected, after the parent is moved
        // to the origin so that its position adds no offset.
        foreach (Transform respawnPoint in respawnPoints_GO)
        {
            if (respawnPoint.name.Equals("RespawnPoint"))
            {
                respawnPoints.Add(respawnPoint.transform);
            }
        }
        // Only the owner's copy tints its RTTTriangle marker green.
        if (photonView.isMine)
            transform.gameObject.transform.Find("RTTTriangle").renderer.material.color = Color.green;
    }

    void OnDestroy()
    {
        Respawn.UnRegisterPlayer(GetComponent<PlayerCategory>());
    }

    void OnApplicationQuit()
    {
        Respawn.UnRegisterPlayer(GetComponent<PlayerCategory>());
    }
    void Update()
    {
        if (!playerUISetup.playerPauseMode && !playerUISetup.PlayerInTimerMode && !playerShootScript.isChatActive)
        {
            // The landing sound plays on the first grounded frame after Space was pressed, unless
            // FallDamage set fallDamage in between, in which case its hit sound is heard instead.
            if((controller.collisionFlags & CollisionFlags.Below) != 0 && playerJumped && !fallDamage)
            {
                audio.clip = playerJumpSounds[UnityEngine.Random.Range(0, playerJumpSounds.Length)];
                audio.Play();
                playerJumped = false;
            }
            if (Input.GetKeyDown(KeyCode.Space))
            {
                playerJumped = true;
                fallDamage = false;
            }
        }
    }
    [RPC]
    public void RecordHit(PhotonPlayer sender)
    {
        // Each hit costs 15 health: starting from 100, the seventh hit gives -5, which is clamped
        // to 0 and takes the death branch.
        if (health > 0)
            health -= 15;
        // The hurt sound plays on the owner's client, whichever client ran this RPC.
        photonView.RPC("PlayerHurt", photonView.owner);
        health = Mathf.Clamp(health, 0, 100);
        if (photonView.isMine && health >= 0)
        {
            playerUISetup.SetPlayerHealth(health / 100F);
        }
        // Helmet attachments are removed on every hit, not only on death.
        foreach (Transform child in myHelmet)
        {
            Destroy(child.gameObject);
        }
        if (health <= 0)
        {
            playerReady = false;
            SaveMatch(sender);
            RespawnPlayer();
            // If the sender is another client, its point tween is flagged and the kill is
            // announced under its name; otherwise the shooter object's name is announced.
            if (PhotonNetwork.player != sender)
            {
                PlayerManager.SetPointTween(sender, true);
                fps_CordinatorScript.NotifyAboutDynamicGameStatistics(sender.name, "killed", PhotonNetwork.player.name);
            }
            else
            {
                fps_CordinatorScript.NotifyAboutDynamicGameStatistics(shooter.name, "killed", PhotonNetwork.player.name);
            }
            // Each player gets PlayBoomSound on its owner's client, except players owned by this
            // client.
            foreach (PlayerCategory player in Respawn.m_players)
            {
                if (player.gameObject.GetPhotonView().photonView.owner != PhotonNetwork.player)
                {
                    player.gameObject.GetComponent<PlayerHealthSetup>().photonView.RPC("PlayBoomSound", player.gameObject.GetComponent<PlayerHealthSetup>().photonView.owner);
                }
            }
        }
    }
    /// <summary>
    /// Damage a CharDamageReceiver sends to the owner; at no health the sender gets the kill.
    /// </summary>
    [RPC]
    void TookHit(float damage, PhotonMessageInfo info)
    {
        // Damage is rounded before it is subtracted: 100 health and 12.6 damage gives 87, and the
        // kill credit goes to the client that sent the RPC.
        health = Mathf.Clamp(health - Mathf.RoundToInt(damage), 0, 100);
        playerUISetup.SetPlayerHealth(health / 100F);
        if (health <= 0)
        {
            SaveMatch(info.sender);
            RespawnPlayer();
        }
    }

    [RPC]
    void PlayBoomSound()
    {
        if (photonView.isMine)
        {
            playerUISetup.PlayerBoomSound();
        }
    }
    [RPC]
    internal void KillHeadShotPlayer(PhotonPlayer sender)
    {
        Debug.Log("sender " + sender);
        // Stops the same headshot kill from being counted twice; RespawnPlayer clears the flag.
        if (playerHeadShotDead)
        {

            return;
        }
        foreach (Transform child in myHelmet)
        {
            Destroy(child.gameObject);
        }
        playerReady = false;
        playerHeadShotDead = true;
        // The headshot count goes up before SaveMatch adds the kill itself.
        PlayerManager.SetHeadshots(sender, PlayerManager.GetHeadshots(sender) + 1);
        SaveMatch(sender);
        // Respawn runs by RPC on the owner's client, so the owner's copy is the one that gets
        // healed and moved.
        photonView.RPC("RespawnPlayer", photonView.owner);
        photonView.RPC("PlayerHurt", photonView.owner);
        if (PhotonNetwork.player != sender)
        {
            fps_CordinatorScript.NotifyAboutDynamicGameStatistics(sender.name, "killed", PhotonNetwork.player.name);
            PlayerManager.SetPointTween(sender, true);
        }
        else
        {
            fps_CordinatorScript.NotifyAboutDynamicGameStatistics(shooter.name, "killed", PhotonNetwork.player.name);
        }
        foreach (PlayerCategory player in Respawn.m_players)
        {
            if (player.gameObject.GetPhotonView().photonView.owner != PhotonNetwork.player)
            {
                player.gameObject.GetComponent<PlayerHealthSetup>().photonView.RPC("PlayBoomSound", player.gameObject.GetComponent<PlayerHealthSetup>().photonView.owner);
            }
        }
    }
    [RPC]
    internal void DiePlayer(PhotonPlayer sender)
    {
        // Unlike the headshot path, this path makes no headshot count and no kill announcement.
        playerReady = false;
        SaveMatch(sender);
        foreach (Transform child in myHelmet)
        {
            Destroy(child.gameObject);
        }
        photonView.RPC("RespawnPlayer", photonView.owner);
        photonView.RPC("PlayerHurt", photonView.owner);
        if (PhotonNetwork.player != sender)
        {
            PlayerManager.SetPointTween(sender, true);
        }
        foreach (PlayerCategory player in Respawn.m_players)
        {
            if (player.gameObject.GetPhotonView().photonView.owner != PhotonNetwork.player)
            {
                player.gameObject.GetComponent<PlayerHealthSetup>().photonView.RPC("PlayBoomSound", player.gameObject.GetComponent<PlayerHealthSetup>().photonView.owner);
            }
        }
    }

    /// <summary>
    /// The setter writes health directly, with no clamp and no HUD update.
    /// </summary>
    public int Health
    {
        get { return health; }

        set
        {
            health = value;
        }
    }
    [RPC]
    internal void RespawnPlayer()
    {
        // RemoveSplatsOnRespawn does nothing on the owner's copy; the owner instead destroys its
        // Decal children below.
        RemoveSplatsOnRespawn();
        if (playerHeadShotDead)
        {
            playerHeadShotDead = false;
        }
        transform.FindChild("MaleSoldier/Bip01/Bip01 Pelvis/Bip01 Spine/Bip01 Spine1/Bip01 Spine2/Bip01 Spine3/Bip01 Neck/Bip01 Head/HeadCollider").collider.enabled = true;


        Vector3 respawnPos = Respawn.GetSafeRespawnPoint(GetComponent<PlayerCategory>());
        transform.position = respawnPos;

        // Clears the point tween flag of the local client's player.
        PlayerManager.SetPointTween(PhotonNetwork.player, false);
        playerReady = true;


        // Health, the HUD and Decal children are reset only on the owner; other copies keep their
        // old health value.
        if (photonView.isMine)
        {
            health = 100;
            playerUISetup.SetPlayerHealth(health / 100F);
            playerUISetup.PreparePlayer();
            foreach (Transform child in transform)
            {
                if (child.name.Equals("Decal"))
                {
                    Destroy(child.gameObject);
                }
            }
        }
        photonView.RPC("RemoveSplatsOnRespawn", PhotonTargets.All);
        StartCoroutine("RespawnAfterYield");

    }
    IEnumerator RespawnAfterYield()
    {
        yield return new WaitForSeconds(1f);
    }
    internal void ImplementFlashBangEffect(Vector3 flashBangPos)
    {
        if (photonView.isMine)
        {
            GameObject tweenFade = playerUISetup.transform.Find("Camera/Anchor/HUDSingleton/CenterAnchor/White_BG").gameObject;
            tweenFade.SetActive(true);
            // Alpha jumps to fully white at once, then a second tween fades it to clear over 8
            // seconds.
            TweenAlpha.Begin(tweenFade.gameObject, 0f, 1f);

            TweenAlpha.Begin(tweenFade.gameObject, 8f, 0f);

            // FadeEffect waits the same 8 seconds, sets alpha back to 1 for the next flash and
            // hides the overlay.
            StartCoroutine("FadeEffect", tweenFade.gameObject);
            GameObject flashBang = Instantiate(flashBangSmoke.gameObject, flashBangPos, Quaternion.identity) as GameObject;
            // The smoke object is created only on the owner's client and is given DestroySmoke at
            // once.
            flashBang.GetComponent<GrenadeSmokeScript>().DestroySmoke();
        }
    }
    IEnumerator FadeEffect(GameObject flashBangEffect)
    {
        yield return new WaitForSeconds(8f);
        TweenAlpha.Begin(flashBangEffect.gameObject, 0f, 1f);
        flashBangEffect.gameObject.SetActive(false);
    }
    [RPC]
    internal void PlayerHurt()
    {
        playerUISetup.PlayerHitSound();
    }
    internal void RecordPlayerSplats(GameObject newSplat)
    {
        playerSplats.Add(newSplat.gameObject);
    }
    [RPC]
    internal void RemoveObject(GameObject splatObject)
    {
        Destroy(splatObject.gameObject);
    }
    [RPC]
    internal void RemoveSplatsOnRespawn()
    {
        if (!photonView.isMine)
        {
            // Only remote copies get here: the children of tps_helmet and tps_body are gathered
            // into lists, then destroyed, and the splat list is emptied.
            GameObject helmet = transform.FindChild("MaleSoldier").transform.FindChild("tps_helmet").gameObject;
            GameObject body = transform.FindChild("MaleSoldier").transform.FindChild("tps_body").gameObject;
            List<GameObject> helmetChildren = new List<GameObject>();
            foreach (Transform child in helmet.transform)
            {
                helmetChildren.Add(child.gameObject);
            }
            helmetChildren.ForEach(child => Destroy(child));
            List<GameObject> bodyChildren = new List<GameObject>();
            foreach (Transform child in body.transform)
            {
                bodyChildren.Add(child.gameObject);
            }
            bodyChildren.ForEach(child => Destroy(child));
            playerSplats.Clear();
        }
    }

    internal void FallDamage()
    {
        // Levels whose name contains "Custom Map" take no fall damage and play no hit sound.
        if (!Application.loadedLevelName.Contains("Custom Map"))
        {
            // Health is not clamped here: a fall at 5 health leaves -5, and the HUD is sent -0.05.
            health -= 10;
            fallDamage = true;
            audio.clip = playerJumpHitSounds[UnityEngine.Random.Range(0, playerJumpHitSounds.Length)];
            audio.Play();
            if (photonView.isMine)
            {
                playerUISetup.SetPlayerHealth(health / 100F);
                if (health <= 0)
                {
                    SaveMatch(PhotonNetwork.player);
                    RespawnPlayer();
                    fps_CordinatorScript.NotifyAboutDynamicGameStatistics(PhotonNetwork.player.name, "jumped from height and died!!", string.Empty);
                    // Besides the RPC loop below, a networked BoomSound object is spawned at the
                    // origin.
                    PhotonNetwork.Instantiate("BoomSound", Vector3.zero, Quaternion.identity, 0);
                    foreach (PlayerCategory player in Respawn.m_players)
                    {
                        // This loop skips only this player's own object, while the hit paths skip
                        // every player owned by this client.
                        if (!player.gameObject.Equals(gameObject))
                        {
                            player.gameObject.GetComponent<PlayerHealthSetup>().photonView.RPC("PlayBoomSound", player.gameObject.GetComponent<PlayerHealthSetup>().photonView.owner);
                        }
                    }
                }
            }
        }
    }
    public void SaveMatch(PhotonPlayer sender)
    {
        // When the local player is the sender, the shooter field gets the credit, and PlayerKilled
        // treats it as a bot because there is no killer; otherwise the remote sender is the killer
        // and no shooter object is passed.
        if (sender == PhotonNetwork.player)
        {
            PlayerKilled(sender, null, shooter);
            return;
        }
        PlayerKilled(PhotonNetwork.player, sender, null);
    }
	
	/// <summary>
	/// With a killer, a human shooter or no shooter gives the killer one kill and adds the pending
	/// tween points to both points and goal score, while a non-human shooter gives that bot 1 kill
	/// and 10 points. With no killer, any shooter still gets the bot credit. In every case the dead
	/// player's death count goes up by one.
	/// </summary>
	public void PlayerKilled(PhotonPlayer dead, PhotonPlayer killer, GameObject shooter)
	{
		Debug.Log ("killer = " + killer);
		Debug.Log ("shooter = " + shooter);
		
		if (killer != null)
		{
			if (shooter != null)
			{
				if (shooter.GetComponent<PlayerCategory>().playerType == PlayerCategory.PlayerType.Human)
				{
					PlayerManager.SetKillCount(killer, PlayerManager.GetKillCount(killer) + 1);
					PlayerManager.SetPlayerPoints(killer, PlayerManager.GetPlayerPoints(killer) + PlayerManager.GetPointToTween(killer));
					PlayerManager.SetGoalScore(killer, PlayerManager.GetGoalScore(killer) + PlayerManager.GetPointToTween(killer));
				}
				else
				{
					BotManager.BotIncreaseKillCount(shooter.gameObject.name, 1);
					BotManager.BotIncreasePlayerPoints(shooter.gameObject.name, 10);
				}
			}
			else
			{
				Debug.Log ("pointsToTween "+PlayerManager.GetPointToTween(killer));
				PlayerManager.SetKillCount(killer, PlayerManager.GetKillCount(killer) + 1);
				PlayerManager.SetPlayerPoints(killer, PlayerManager.GetPlayerPoints(killer) + PlayerManager.GetPointToTween(killer));
				PlayerManager.SetGoalScore(killer, PlayerManager.GetGoalScore(killer) + PlayerManager.GetPointToTween(killer));
			}
			PlayerManager.SetDeathCount(dead, PlayerManager.GetDeathCount(dead) + 1);
		}
		else
		{
			if (shooter != null)
			{
				BotManager.BotIncreaseKillCount(shooter.gameObject.name, 1);
				BotManager.BotIncreasePlayerPoints(shooter.gameObject.name, 10);
			}
			PlayerManager.SetDeathCount(dead, PlayerManager.GetDeathCount(dead) + 1);
		}
	}
	
    /// <summary>
    /// Only shows the score tween on the HUD; no stored points change here.
    /// </summary>
    internal void KillBonus(int score)
    {
        Debug.Log("score" + score);
        playerUISetup.PointsTween(score);
    }
}
