/*
 * Keeps one persistent HUD controller alive across scene loads. It decides which HUD groups are on
 * screen for the current HUDState, spawns the in-game HUD from a Resources prefab when it is first
 * needed, and feeds that HUD scores, silk counts, multipliers, frenzy timers and banner messages.
 * Update runs the level-start show timer, the per-player silk delta queues, the status message
 * queue, the frenzy text and the debug menu toggles, unless the texture memory profiler flag is
 * set. Status messages wait in a list kept sorted so that its last entry plays next, spaced out by
 * a shared countdown timer. Most members reach the in-game HUD through InGameHUD, which creates it
 * on demand, so members that must not spawn it test m_pInGameHUDManager instead.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[AddComponentMenu("UI Scripts/HUD Manager"), SelectionBase]
public class HUDManager : MonoBehaviour
{
	public Color DarkTextColor;
	/// <summary>
	/// Colour given to the "+N" popup when a spider gains silk.
	/// </summary>
	public Color LightTextColor;
	/// <summary>
	/// Colour given to the negative popup when a spider loses silk.
	/// </summary>
	public Color WarningTextColor;
	public GameObject PlaytestBuildMessageRoot;

	/// <summary>
	/// Created by ActivateInGameHUD and destroyed by ReleaseInGameHUD. Null means no in-game HUD
	/// exists, which is why guards read this field: reading InGameHUD would spawn a HUD.
	/// </summary>
	private InGameHUDManager m_pInGameHUDManager;
	/// <summary>
	/// Player one's spacing timer for silk delta popups. A new popup shows only once this reaches
	/// zero or below, and each popup adds 0.5 s.
	/// </summary>
	private float m_SilkAnimTextTimer = 0.0f;
	/// <summary>
	/// Player one's signed silk deltas waiting to be shown, oldest first. Zero deltas are never
	/// added.
	/// </summary>
	private List<int> m_SilkAnimTextQueue = new List<int>();
	/// <summary>
	/// Player two's spacing timer, used the same way as m_SilkAnimTextTimer.
	/// </summary>
	private float m_P2SilkAnimTextTimer = 0.0f;
	/// <summary>
	/// Player two's pending silk deltas, oldest first.
	/// </summary>
	private List<int> m_P2SilkAnimTextQueue = new List<int>();
	
	public Letterbox m_Letterbox;
	/// <summary>
	/// Fade card drawn above the HUD. FadeToBlack uses it when underHUD is false.
	/// </summary>
	public GameObject m_PFadeCardParent;
	/// <summary>
	/// Fade card drawn beneath the HUD. It is hidden on each level load so a level never starts
	/// covered by it.
	/// </summary>
	public GameObject m_pFadeCardUnderHUDParent;
	/// <summary>
	/// Activated on each load of a scene that has level data.
	/// </summary>
	public GameObject m_FadeFromBlack;
	public GamepadUIButtonLibrary m_GamepadButtonLibrary;
	/// <summary>
	/// Toggled by UpdateDebugMenu and by the Show and Hide debug menu calls. Each of those returns
	/// early when it is null.
	/// </summary>
	public GameObject m_pDebugMenuRoot;

	/// <summary>
	/// The plane whose name banner is handled by ScheduleShowGamePlaneNameMessage.
	/// NotifyGamePlaneChanged sets it and Clear nulls it.
	/// </summary>
	private GamePlane current_game_plane;

	
	private bool m_HUDHidden;
	public bool HUDHidden { get { return m_HUDHidden; } }

	/// <summary>
	/// Counts down by the frame delta while the queue is serviced. When it drops below zero, the
	/// next message is popped, and a message that plays resets it to that message's delayTime.
	/// </summary>
	private float m_StatusMessageCountdownTimer = 0.0f;
	/// <summary>
	/// Gap in seconds after an achievement, an insect banner or any other non-text message.
	/// </summary>
	private const float kTimeBetweenDisplayingAchievements = 5.0f;
	/// <summary>
	/// One pending banner. Its type picks the HUD object that TryPlayStatusMessage shows, and its
	/// timing fields decide when it may play and how long the queue then waits.
	/// </summary>
	internal class StatusMessage
	{
		/// <summary>
		/// NOW_OR_NEVER messages are dropped if they are popped more than 0.1 s after timeStamp.
		/// FORCE_NOW bypasses the queue in the ScheduleStatusMessage overloads.
		/// </summary>
		public StatusMessagePlaytime when;
		public StatusMessageType message_type = StatusMessageType.TEXT_MESSAGE;
		/// <summary>
		/// When non-empty, this pre-localised text wins over textKey in the text message branch.
		/// </summary>
		public string text = string.Empty;
		public string textKey = string.Empty;
		public bool useCustomColor = false;
		public Color customColor;
		public bool capitalizeText = false;
		/// <summary>
		/// Time.time at creation. It drives the NOW_OR_NEVER expiry and, truncated to whole
		/// seconds, the sort order within a type. The achievement and insect notifiers leave it at
		/// 0.
		/// </summary>
		public float timeStamp = 0.0f;
		/// <summary>
		/// QueueStatusMessage overwrites this by type: 1.5 s for text messages,
		/// kTimeBetweenDisplayingAchievements otherwise. It becomes the countdown once the message
		/// plays.
		/// </summary>
		public float delayTime = 1.50f;
	}
	/// <summary>
	/// Sorted by SortStatusMessagesByPriority after every insertion, so the message to play next is
	/// always the last element.
	/// </summary>
	private List<StatusMessage> m_StatusMessages = new List<StatusMessage>();


	// WARNING: hud_state today DOES NOT include InGame or PCUI states!  those are managed by the corresponding ***Manager objects,
	// notably InGameHUDManager and PCUIManager.  hud_state's purpose is to tell the hud manager which of the main control objects
	// should be active on screen at any given time
	private HUDState hud_state;
	/// <summary>
	/// Target of ReturnToPreviousState. SetHUDState updates it only when the requested state
	/// differs from the current one.
	/// </summary>
	private HUDState previous_state;


	/// <summary>
	/// Assigned by the first HUDManager to run Awake; later instances destroy themselves.
	/// </summary>
	private static HUDManager s_pSingleton;
	public static HUDManager Singleton { get { return s_pSingleton; } }

	
	/// <summary>
	/// Only set or cleared here. ClearCurrentGameModeUI leaves it unless the caller passes the UI
	/// currently registered.
	/// </summary>
	private GameModeUI m_CurrentGameModeUI;

	/// <summary>
	/// Counts down only while hud_state is HUD_InGame_Hidden_LevelStart. Below zero, it switches to
	/// the level's default state.
	/// </summary>
	private float m_HUDShowTimer;
	/// <summary>
	/// Seconds a game level stays in the hidden level-start state. Scenes of other types use 0.
	/// </summary>
	private float LevelTimeBeforeHUDDisplayed = 3.0f;


	/// <summary>
	/// False selects the ScoreText (v2) popup path in PlayScoreAnimation.
	/// </summary>
	private bool use_old_score_animation = false;
	/// <summary>
	/// Set through SetTrainingActive. While true it suppresses plane name banners and insect
	/// notifications.
	/// </summary>
	private bool bIsTrainingActive;

	/// <summary>
	/// Every read goes through ActivateInGameHUD, so touching this property spawns the HUD if none
	/// exists.
	/// </summary>
	public InGameHUDManager InGameHUD
	{	
		get
		{
			ActivateInGameHUD();
			return m_pInGameHUDManager;
		}
	}

	/// <summary>
	/// If no HUD is held, it logs an error outside game levels but carries on anyway. It destroys
	/// every InGameHUDManager already in the scene, instantiates the "InGameUIMaster" prefab from
	/// Resources and keeps the clone's component.
	/// </summary>
	public void ActivateInGameHUD()
	{
		if (m_pInGameHUDManager == null)
		{
			if (GameEngine.GetCurrentSceneType() != SceneType.GAME_LEVEL)
				Debug.LogError("Somebody is trying to reference the InGameHUD in a non-game-level situation!  NO BUENO");

			// if there was an existing hud in the scene, destroy it, because our fancy algorithms have spawned a new one
			foreach (InGameHUDManager existing_hud in InGameHUDManager.FindObjectsOfType<InGameHUDManager>())
			{
				Debug.LogWarning("EXISTING HUD IN SCENE WILL BE DESTROYED AND IGNORED! " + existing_hud);
				GameObject.Destroy(existing_hud.gameObject);
			}

			GameObject hud_prefab = (GameObject)Resources.Load("InGameUIMaster", typeof(GameObject));
			GameObject clone = GameObject.Instantiate(hud_prefab) as GameObject;
			m_pInGameHUDManager = clone.GetComponent<InGameHUDManager>();
		}
	}

	/// <summary>
	/// Returns the current HUD without spawning one, so the result may be null.
	/// </summary>
	public InGameHUDManager GetInGameHUDIfAvailable()
	{
		return m_pInGameHUDManager;
	}

	/// <summary>
	/// Unity's overloaded bool test also treats an already-destroyed HUD as absent. The field is
	/// nulled either way, so the next InGameHUD read spawns a fresh HUD.
	/// </summary>
	private void ReleaseInGameHUD()
	{
		if (m_pInGameHUDManager)
		{
			// The HUD drops its references before its GameObject is destroyed.
			m_pInGameHUDManager.ReleaseReferences();
			GameObject.Destroy(m_pInGameHUDManager.gameObject);
		}

		m_pInGameHUDManager = null;
	}

	/// <summary>
	/// Tears down per-level UI: the in-game HUD, the PCUIManager found on the "PCUIMaster" tagged
	/// object when one exists, the current plane and the cached audio source. The sound methods
	/// fetch the audio source again on their next call.
	/// </summary>
	public void Clear()
	{
		ReleaseInGameHUD();

		// tell the pcui manager to clear too
		GameObject puiManager = GameObject.FindGameObjectWithTag("PCUIMaster");
		if (puiManager)
		{
			PCUIManager pui = puiManager.GetComponent<PCUIManager>();
			pui.Clear();
		}

		current_game_plane = null;

		// clear audiosource manually
		m_AudioSource = null;
	}
	
	/// <summary>
	/// Keeps a single instance: a duplicate destroys its whole GameObject at once and returns
	/// before touching the singleton. The first instance is marked to survive scene loads.
	/// </summary>
	private void Awake()
	{
		if (s_pSingleton != null)
		{
			DestroyImmediate(gameObject);
			return;
		}

		Debug.Log(Time.realtimeSinceStartup + "UIMASTER / HUDMANAGER ONLINE");

		DontDestroyOnLoad(gameObject);
		s_pSingleton = this;
	}

	/// <summary>
	/// Runs the per-scene setup for the scene this object starts in, because the scene-load
	/// callback does not fire for it. The -1 argument is not read.
	/// </summary>
	void Start()
	{
		OnLevelWasLoaded(-1);
	}
	
	/// <summary>
	/// Does nothing until GameEngine exists. With level data, it hides the HUD for the level start,
	/// lifts the under-HUD fade card, starts the fade from black and sets the show delay. Every
	/// scene load then empties the message queue and may re-queue the plane name.
	/// </summary>
	void OnLevelWasLoaded(int level)
	{
		if (GameEngine.Singleton == null) return;

		//hide letterbox
		HideLetterboxImmediately();

		if (GameEngine.Singleton.CurrentLevelData != null)
		{
			// UpdateShowHUDTimer watches for this state and later switches to
			// SetDefaultStateForLevel.
			SetHUDState(HUDState.HUD_InGame_Hidden_LevelStart);
			if (m_pFadeCardUnderHUDParent.activeSelf)
			{
				m_pFadeCardUnderHUDParent.SetActive(false);
			}


			SummonGameObject(m_FadeFromBlack);

			// menus and stuff shouldn't wait; defaulting this to 3 seconds
			if (GameEngine.GetCurrentSceneType() != SceneType.GAME_LEVEL)
				m_HUDShowTimer = 0.0f;
			else
				m_HUDShowTimer = LevelTimeBeforeHUDDisplayed;
		}

		// Messages queued in the previous scene are dropped here, whether or not the new scene has
		// level data.
		m_StatusMessages.Clear();

		// update the HUD for show game plane name if we're not in training mode
		ScheduleShowGamePlaneNameMessage();
	}

	/// <summary>
	/// Fetched lazily from this GameObject by the sound methods, and nulled by Clear.
	/// </summary>
	private AudioSource m_AudioSource;

	void Update()
	{
		// skip all HUDManager actions if we're in memory mode
		if (InGameTextureMemoryProfiler.s_bActive)
			return;


		UpdateShowHUDTimer();
		UpdateSilkAnimText();
		UpdateStatusMessages();

		UpdateFrenzyUI();
		UpdateDebugMenu();
	}
	
	/// <summary>
	/// Spawns a floating score popup on the scoring spider. Nothing is spawned in coop spider
	/// select, training or no-score states, for a null spider, or for a base score of zero or less.
	/// </summary>
	public void PlayScoreAnimation(Spider scoring_spider, int base_score, int multiplier, ScoreType score_type)
	{
		if (this.hud_state == HUDState.HUD_CoopSpiderSelect)
			return;

		if (this.hud_state == HUDState.HUD_InGame_Training)
			return;

		if (this.hud_state == HUDState.HUD_InGame_NoScoreZone)
			return;

		if (scoring_spider == null)
			return;

		// don't display a score animation for a web
		if (base_score <= 0)
			return;
	
		// spawn HUD score text element
		if (use_old_score_animation)
		{
			// The old path clones the basic score template, follows the spider, keeps the
			// template's parent and writes the bare base score.
			GameObject hud_text_obj = Instantiate(this.InGameHUD.m_pInGameScoreTextObject) as GameObject;
			UIPositionWithObject pos_obj = hud_text_obj.GetComponent<UIPositionWithObject>();
			pos_obj.position_with_object = scoring_spider.gameObject;
			hud_text_obj.transform.parent = this.InGameHUD.m_pInGameScoreTextObject.transform.parent;

			hud_text_obj.SetActive(true);

			// update the score
			tk2dTextMesh text_object = hud_text_obj.GetComponentInChildren<tk2dTextMesh>();
			text_object.text = base_score.ToString();
		}
		else
		{
			// instantiate a copy of the score object
			GameObject hud_text_obj = Instantiate(this.InGameHUD.m_pInGameScoreTextObject_v2) as GameObject;
			// Passing true also finds inactive children, so every positioning component follows
			// the spider, including ones enabled later by the popup.
			UIPositionWithObject[] pos_obj_array = hud_text_obj.GetComponentsInChildren<UIPositionWithObject>(true);
			foreach (UIPositionWithObject pos_obj in pos_obj_array)
			{
				pos_obj.position_with_object = scoring_spider.gameObject;
			}
			
			ScoreText score_text = hud_text_obj.GetComponent<ScoreText>();
			score_text.MyScoreType = score_type;
			score_text.Multiplier = multiplier;
			score_text.BaseScore = base_score;
			
			// For example, base 50 with multiplier 3 gives a total of 150.
			score_text.TotalScore = base_score * multiplier;
			
			// This path parents the popup under the HUD root's parent, not under the template's
			// parent as the old path does.
			hud_text_obj.transform.parent = this.InGameHUD.transform.parent;
			
			hud_text_obj.SetActive(true);
		}
	}


	/// <summary>
	/// Writes the running score into the HUD, with the same three state gates as
	/// PlayScoreAnimation. Outside coop, player one's text is always used. In coop, the spider
	/// picks the P1 or P2 text, and only in coop is scoring_spider dereferenced.
	/// </summary>
	public void SetHUDScore(Spider scoring_spider, int currentScore)
	{
		if (this.hud_state == HUDState.HUD_CoopSpiderSelect)
			return;

		if (this.hud_state == HUDState.HUD_InGame_Training)
			return;

		if (this.hud_state == HUDState.HUD_InGame_NoScoreZone)
			return;

		LevelData level_data = GameEngine.Singleton.CurrentLevelData;

		if (level_data == null)
			return;

		if (!level_data.IsCoopMode())
		{
			// Set the Hud Score Text
			tk2dTextMesh text_object = this.InGameHUD.m_pScoreTextObject.GetComponent<tk2dTextMesh>();
			text_object.text = currentScore.ToString();
		}
		else if (scoring_spider.IsPlayerOne)
		{
			// Set the Hud Score Text
			tk2dTextMesh text_object = this.InGameHUD.m_pScoreTextObject.GetComponent<tk2dTextMesh>();
			text_object.text = currentScore.ToString();
		}
		else
		{
			// Set the Hud Score Text
			tk2dTextMesh text_object = this.InGameHUD.m_pP2ScoreTextObject.GetComponent<tk2dTextMesh>();
			text_object.text = currentScore.ToString();
		}
	}


	/// <summary>
	/// Does nothing when no HUD exists; otherwise it sets both players' score texts to "0".
	/// </summary>
	public void ResetAllScoreText(GameMode game_mode)
	{
		if (!m_pInGameHUDManager)
			return;

		// p1
		tk2dTextMesh p1_text = this.InGameHUD.m_pScoreTextObject.GetComponent<tk2dTextMesh>();
		p1_text.text = "0";

		// p2
		tk2dTextMesh p2_text = this.InGameHUD.m_pP2ScoreTextObject.GetComponent<tk2dTextMesh>();
		p2_text.text = "0";
	}

	/// <summary>
	/// Frenzy scoring blanks both multiplier texts and Standard scoring resets both multiplier
	/// widgets. Other scoring systems, or no HUD, change nothing.
	/// </summary>
	public void ResetAllScoreMultiplierText(GameMode game_mode)
	{
		if (!m_pInGameHUDManager)
			return;

		switch (game_mode.scoring_system)
		{
		case ScoringSystem.v2_Frenzy:
			{
				tk2dTextMesh p1_text = this.InGameHUD.m_pScoreMultTextObject.GetComponent<tk2dTextMesh>();
				p1_text.text = string.Empty;
				
				tk2dTextMesh p2_text = this.InGameHUD.m_pP2ScoreMultTextObject.GetComponent<tk2dTextMesh>();
				p2_text.text = string.Empty;
			}
			break;

		case ScoringSystem.v3_Standard:
			this.InGameHUD.m_P1MultiplierUI.ResetMultipliers(game_mode);
			this.InGameHUD.m_P2MultiplierUI.ResetMultipliers(game_mode);
			break;
		}
	}

	/// <summary>
	/// Services the queue once per frame. Outside play modes it proceeds only when the next message
	/// is PUZZLE_SOLVED. The queue is frozen while no CameraManager is present or a cinematic
	/// plays, and then the timer does not count down.
	/// </summary>
	protected void UpdateStatusMessages()
	{
		// toolkit's UI clock keeps ticking in pause
		StatusMessage top_of_the_list = m_StatusMessages.Count > 0 ? m_StatusMessages[m_StatusMessages.Count - 1] : null;
		if (!IsInAnyPlayMode())
		{
			bool bSkipStateFilter = false;
			if (top_of_the_list != null)
			{
				if (top_of_the_list.message_type == StatusMessageType.PUZZLE_SOLVED)
					bSkipStateFilter = true;
			}

			if (!bSkipStateFilter)
				return;
		}


		// if a cinematic is playing, skip:
		GameObject maincam_go = GameObject.FindWithTag("MainCamera");
		// The main camera is looked up by tag on every call. If it has no CameraManager, the queue
		// stalls exactly as it does during a cinematic.
		CameraManager cm = maincam_go.GetComponent<CameraManager>();
		if (cm == null || cm.IsPlayingCinematic())
			return;

		// update the count down timer
		m_StatusMessageCountdownTimer -= GetDeltaTimeForStatusMessage(top_of_the_list);


		// now deal with playing the next status message

		// if the current timer has expired, and if there's something to play, play it
		if (m_StatusMessageCountdownTimer < 0.0f
		&& m_StatusMessages.Count > 0)
		{
			// The last element is taken because the sort leaves the next message to play at the
			// end.
			int message_index = m_StatusMessages.Count - 1;
			StatusMessage message = m_StatusMessages[message_index];
			m_StatusMessages.RemoveAt(message_index);

			// A message that declines to play leaves the timer below zero, so the next frame pops
			// another message at once instead of waiting out a gap.
			if (TryPlayStatusMessage(message))
			{
				m_StatusMessageCountdownTimer = message.delayTime;
			}
		}
	}

	/// <summary>
	/// PUZZLE_SOLVED at the head of the queue is timed with tk2dUITime.deltaTime, so it can advance
	/// while the game is paused. Every other case, including an empty queue, uses Time.deltaTime.
	/// </summary>
	private float GetDeltaTimeForStatusMessage(StatusMessage message)
	{
		if (message == null)
			return Time.deltaTime;

		if (message.message_type == StatusMessageType.PUZZLE_SOLVED)
			return tk2dUITime.deltaTime;

		return Time.deltaTime;
	}

	/// <summary>
	/// Only ever lengthens the wait. With the timer at 1.2, a delay of 3 raises it to 3, while a
	/// delay of 0.5 leaves 1.2.
	/// </summary>
	public void DelayStatusMessages(float delay_time)
	{
		m_StatusMessageCountdownTimer = Mathf.Max(delay_time, m_StatusMessageCountdownTimer);
	}

	/// <summary>
	/// Shows one message and reports whether it was shown. False comes only from an expired
	/// NOW_OR_NEVER message, a low-silk message while the first spider has more than five threads,
	/// or a plane name during training. Types with no case still return true.
	/// </summary>
	private bool TryPlayStatusMessage(StatusMessage message)
	{
		if (message.when == StatusMessagePlaytime.NOW_OR_NEVER)
		{
			// For example, a message stamped at 10.00 and popped at 10.25 is 0.25 s old, which
			// exceeds 0.1, so it is discarded.
			float tts = Time.time - message.timeStamp;
			if (tts > 0.1f)
			{
				return false;
			}
		}

		// hack: don't play the LOW_SILK status message if the spider has a lot of silk!
		if (message.message_type == StatusMessageType.TEXT_MESSAGE_SMALL && message.textKey == "HUD_LOW_SILK" && GameEngine.Singleton.CurrentLevelData != null)
		{
			// Only the first spider in AllSpiders is checked. With 6 threads the banner is
			// skipped; with 5 it shows.
			Spider mySpider = GameEngine.Singleton.CurrentLevelData.AllSpiders[0];


			if (mySpider.RemainingSilkThreads > 5)
			{
				return false;
			}

		}


		// what we have is messages now, so do stuff with the messages
		switch (message.message_type)
		{
		case StatusMessageType.ACHIEVEMENT_UNLOCKED:
		case StatusMessageType.INSECT_DISCOVERED:
			PlayAchievementStyleStatusMessage(message);
			break;
			
		case StatusMessageType.LEVEL_CLEAR:
			// These cases only activate a pre-built HUD object. Nothing here deactivates it again.
			InGameHUD.m_pLevelClearObject.SetActive(true);
			break;
			
		case StatusMessageType.PORTAL_OPEN:
			InGameHUD.m_pPortalOpenObject.SetActive(true);
			break;
			
		case StatusMessageType.SECRET_UNLOCKED:
			InGameHUD.m_pSecretFoundObject.SetActive(true);
			break;
			
		case StatusMessageType.CLUE_FOUND:
			InGameHUD.m_pClueFoundObject.SetActive(true);
			break;

		case StatusMessageType.PUZZLE_SOLVED:
			InGameHUD.m_pPuzzleSolvedObject.SetActive(true);
			break;
			
		case StatusMessageType.SHOW_GAME_PLANE_NAME:
			if (bIsTrainingActive)
				return false;

			// mark it as shown, so we don't display it again this level
			if (current_game_plane)
			{
				// The display's text key becomes the plane's name. Flagging the plane stops
				// ScheduleShowGamePlaneNameMessage from queuing the banner again for that plane.
				InGameHUD.m_pGamePlaneNameDisplayObject.GetComponent<tk2dTextMesh>().textKey = current_game_plane.name;
				current_game_plane.bHasShownNameOnUI = true;
			}
			// This is reached even when no plane is set, in which case the display shows whatever
			// key it last held.
			InGameHUD.m_pGamePlaneNameDisplayObject.SetActive(true);
			break;

		case StatusMessageType.TEXT_MESSAGE_SMALL:
		case StatusMessageType.TEXT_MESSAGE:
		{
			// The small or large template is cloned as requested, but both kinds are parented and
			// positioned at the large message object.
			GameObject the_holder = (message.message_type == StatusMessageType.TEXT_MESSAGE_SMALL) ? InGameHUD.m_pMessageObject_Small : InGameHUD.m_pMessageObject;
			GameObject go = Instantiate(the_holder) as GameObject;
			go.transform.parent = InGameHUD.m_pMessageObject.transform.parent;
			go.transform.position = InGameHUD.m_pMessageObject.transform.position; // make the bad boy show up where the original was, because makes alignment stuff way easier
			go.SetActive(true);

			// update the message text
			tk2dTextMesh banner_msg = go.GetComponentInChildren<tk2dTextMesh>();
			// An empty text falls back to the localisation key.
			if (message.text.Length > 0)
				banner_msg.text = message.text;
			else
				banner_msg.textKey = message.textKey;

			// The caps style is set in both directions, so the clone never keeps the template's
			// setting.
			banner_msg.capsStyle = message.capitalizeText ? CapsStyle.AllUpperCase : CapsStyle.None;
			if (message.useCustomColor)
				banner_msg.color = message.customColor;

			break;
		}
		}

		return true;
	}

	/// <summary>
	/// Fills the shared achievement banner. The icon comes from the sprite collection entry named
	/// by textKey, and a lookup result of -1 hides the icon. The title key depends on the type, and
	/// textKey also becomes the body text key.
	/// </summary>
	private void PlayAchievementStyleStatusMessage(StatusMessage message)
	{
		int achievement_sprite_index = this.InGameHUD.m_UnlockedAchievementIcon.Collection.GetSpriteIdByName(message.textKey, -1);
		if (achievement_sprite_index >= 0)
		{
			this.InGameHUD.m_UnlockedAchievementIcon.gameObject.SetActive(true);
			this.InGameHUD.m_UnlockedAchievementIcon.SetSprite(achievement_sprite_index);
		}
		else
		{
			this.InGameHUD.m_UnlockedAchievementIcon.gameObject.SetActive(false);
		}

		if (message.message_type == StatusMessageType.ACHIEVEMENT_UNLOCKED)
		{
			this.InGameHUD.m_UnlockedAchievementTitleText.textKey = "HUD_ACHIEVEMENT_UNLOCKED";
		}
		else if (message.message_type == StatusMessageType.INSECT_DISCOVERED)
		{
			this.InGameHUD.m_UnlockedAchievementTitleText.textKey = "HUD_INSECT_DISCOVERED";
		}
		else
		{
			// Only reached for types other than the two above. The two callers of this method pass
			// only those two.
			this.InGameHUD.m_UnlockedAchievementTitleText.textKey = "???";
		}



		// set the text portion to the achievement's display name
		this.InGameHUD.m_UnlockedAchievementText.textKey = message.textKey;
		
		this.InGameHUD.m_UnlockedAchievementObject.SetActive(true);
	}




	/// <summary>
	/// Refreshes one spider's multiplier display. Frenzy scoring writes text per player, Standard
	/// scoring delegates to that player's multiplier widget, and nothing happens without a HUD.
	/// </summary>
	public void UpdateScoreMultiplierText(Spider S, GameMode game_mode)
	{
		if (!m_pInGameHUDManager)
			return;


		switch(game_mode.scoring_system)
		{
		case ScoringSystem.v2_Frenzy:
		{
			// create multiplier text string
			string multiplier_text = string.Empty;
			// For example, a global multiplier of 2 and a web multiplier of 3 show "x6", while a
			// product of 1 leaves the text blank.
			int current_multiplier = game_mode.GetCurrentGlobalMultiplier(S) * game_mode.GetCurrentWebMultiplier(S);
			if (current_multiplier > 1)
				multiplier_text = "x" + current_multiplier.ToString();
			
			// set hud element
			if (S.IsPlayerOne)
			{
				tk2dTextMesh text_object = this.InGameHUD.m_pScoreMultTextObject.GetComponent<tk2dTextMesh>();
				text_object.text = multiplier_text;
			}
			else
			{
				tk2dTextMesh text_object = this.InGameHUD.m_pP2ScoreMultTextObject.GetComponent<tk2dTextMesh>();
				text_object.text = multiplier_text;
			}
		}
			break;

		case ScoringSystem.v3_Standard:
			if (S.IsPlayerOne)
				this.InGameHUD.m_P1MultiplierUI.UpdateMultipliers(S, game_mode);
			else
				this.InGameHUD.m_P2MultiplierUI.UpdateMultipliers(S, game_mode);
			break;
		}
	}


	/// <summary>
	/// Writes the spider's remaining silk, or blank at zero and below, into its player's count
	/// text. When show_animated_text is true, any nonzero delta is queued for a popup. With no HUD,
	/// nothing happens.
	/// </summary>
	public void NotifySilkCountChanged(Spider spider, int silk_added, bool show_animated_text = true)
	{
		if (this.m_pInGameHUDManager == null)
			return;

		tk2dTextMesh silk_count;
		bool player_one = spider.IsPlayerOne;
		if (player_one)
			silk_count = this.InGameHUD.m_pSilkCountTextObject.GetComponent<tk2dTextMesh>();
		else
			silk_count = this.InGameHUD.m_pP2SilkCountTextObject.GetComponent<tk2dTextMesh>();

		if (spider.RemainingSilkThreads > 0)
			silk_count.text = spider.RemainingSilkThreads.ToString();
		else
			silk_count.text = string.Empty;

		// only show the silk count anim text when picking up silk
		if (show_animated_text)
		{
			// Both branches queue on the same list, so gains and losses share one ordered stream
			// per player and a zero delta is skipped.
			if (silk_added > 0)
			{
				if (player_one)
					this.m_SilkAnimTextQueue.Add(silk_added);
				else
					this.m_P2SilkAnimTextQueue.Add(silk_added);
			}
			else if (silk_added < 0)
			{
				if (player_one)
					this.m_SilkAnimTextQueue.Add(silk_added);
				else
					this.m_P2SilkAnimTextQueue.Add(silk_added);
			}
		}
	}
	
	/// <summary>
	/// Player one and player two queues advance independently, each with its own timer.
	/// </summary>
	void UpdateSilkAnimText()
	{
		if (this.m_pInGameHUDManager == null)
			return;

		UpdateSilkAnimTextForPlayer(ref this.m_SilkAnimTextQueue, ref this.m_SilkAnimTextTimer, this.InGameHUD.m_pSilkCountDeltaTextObject, this.InGameHUD.m_pSilkCountTextObject);
		UpdateSilkAnimTextForPlayer(ref this.m_P2SilkAnimTextQueue, ref this.m_P2SilkAnimTextTimer, this.InGameHUD.m_pP2SilkCountDeltaTextObject, this.InGameHUD.m_pP2SilkCountTextObject);
	}

	/// <summary>
	/// The queue and timer are passed by ref so the per-player fields are updated. An idle timer
	/// returns early, so leftover spacing from the last popup is used up only after the next delta
	/// arrives. Trace with queue [3, -1] and timer 0: "+3" shows and the timer becomes 0.5, it
	/// counts down, then "-1" shows.
	/// </summary>
	void UpdateSilkAnimTextForPlayer(ref List<int> queue, ref float timer, GameObject delta_text_object, GameObject silk_text_object)
	{
		if (queue.Count <= 0)
			return;
		
		int silk_anim = queue[0];
		if (timer > 0.0f)
		{
			timer -= Time.deltaTime;
		}
		else
		{
			// Adding 0.5 instead of assigning it carries the overshoot forward: a timer at -0.02
			// becomes 0.48.
			timer += 0.5f;
			queue.RemoveAt(0);

			//make a instance of the silk count object
			GameObject hud_text_obj = Instantiate(delta_text_object) as GameObject;
			hud_text_obj.transform.parent = silk_text_object.transform.parent;
			hud_text_obj.SetActive(true);
			
			tk2dTextMesh[] delta_text_objects = hud_text_obj.GetComponentsInChildren<tk2dTextMesh>(true);
			if (silk_anim > 0)
			{	//its a positive, adding silk
				// Only the first text mesh of the clone, inactive ones included, is coloured and
				// filled.
				delta_text_objects[0].color = this.LightTextColor;
				delta_text_objects[0].text = "+" + silk_anim.ToString();
			}
			else if (silk_anim < 0)
			{	//its a negative, removing silk
				delta_text_objects[0].color = this.WarningTextColor;
				// The minus sign comes from ToString, so no prefix is added.
				delta_text_objects[0].text = silk_anim.ToString();
			}
		}
	}
	
	/// <summary>
	/// Shows or hides a player's must-feed warning, and returns early when it is already in the
	/// requested state. A spider that is neither player one nor player two changes nothing, and
	/// nothing happens without a HUD.
	/// </summary>
	public void SetMustFeedWarningEnabled(Spider S, bool bEnabled)
	{
		if (m_pInGameHUDManager == null)
			return;

		if (S.IsPlayerOne)
		{
			if (this.InGameHUD.m_MustFeedSilkWarning.activeSelf == bEnabled)
				return;

			this.InGameHUD.m_MustFeedSilkWarning.SetActive(bEnabled);
		}
		else if (S.IsPlayerTwo)
		{
			if (this.InGameHUD.m_P2MustFeedSilkWarning.activeSelf == bEnabled)
				return;

			this.InGameHUD.m_P2MustFeedSilkWarning.SetActive(bEnabled);
		}
	}
	
	/// <summary>
	/// These notifiers queue their banner only inside game levels.
	/// </summary>
	public void NotifySecretUnlocked()
	{
		if (GameEngine.GetCurrentSceneType() != SceneType.GAME_LEVEL)
			return;


		ScheduleStatusMessage(StatusMessageType.SECRET_UNLOCKED, string.Empty, StatusMessagePlaytime.WHENEVER);
	}
	
	public void NotifyClueFound()
	{
		if (GameEngine.GetCurrentSceneType() != SceneType.GAME_LEVEL)
			return;

		ScheduleStatusMessage(StatusMessageType.CLUE_FOUND, string.Empty, StatusMessagePlaytime.WHENEVER);
	}

	public void NotifyPuzzleSolved()
	{
		if (GameEngine.GetCurrentSceneType() != SceneType.GAME_LEVEL)
			return;

		ScheduleStatusMessage(StatusMessageType.PUZZLE_SOLVED, string.Empty, StatusMessagePlaytime.WHENEVER);
	}

	/// <summary>
	/// Queues the level clear banner only in a game level with level data, once LevelTime reaches 5
	/// seconds, and only while the level is not yet complete.
	/// </summary>
	public void DisplayLevelClearMessage()
	{
		if (GameEngine.GetCurrentSceneType() != SceneType.GAME_LEVEL)
			return;

		if (GameEngine.Singleton.CurrentLevelData == null)
			return;

		if (GameEngine.Singleton.CurrentLevelData.LevelTime < 5.0f)
			return;

		if (GameEngine.Singleton.CurrentLevelData.IsLevelComplete())
			return;
		
		ScheduleStatusMessage(StatusMessageType.LEVEL_CLEAR, string.Empty, StatusMessagePlaytime.WHENEVER);
	}

	/// <summary>
	/// Unlike the notifiers above, this has no scene type check.
	/// </summary>
	public void NotifyPortalOpen()
	{
		ScheduleStatusMessage(StatusMessageType.PORTAL_OPEN, string.Empty, StatusMessagePlaytime.WHENEVER);
	}

	/// <summary>
	/// Points the portal indicator at the portal, spawning the HUD if none exists.
	/// </summary>
	public void SetCurrentLevelPortal(GameObject portal)
	{
		this.InGameHUD.m_PortalIndicator.GetComponent<UILevelObjectPathIndicator>().objectToFind = portal;
	}

	public void NotifyGamePlaneChanged( GamePlane new_plane)
	{
		current_game_plane = new_plane;
		
		ScheduleShowGamePlaneNameMessage();
	}
	
	/// <summary>
	/// Re-arms the plane name banner. It needs a plane that wants its name shown, in a game level.
	/// Any queued plane-name message is removed and a visible display is hidden first. A new
	/// message is queued only if this plane has not shown its name and no training state or flag is
	/// set.
	/// </summary>
	void ScheduleShowGamePlaneNameMessage()
	{
		if (current_game_plane == null)
			return;
		
		if (!current_game_plane.show_game_plane_name)
			return;

		if (GameEngine.GetCurrentSceneType() != SceneType.GAME_LEVEL)
			return;

		// clean out any pending duplicates, StatusMessagePlaytime.WHENEVER ensures that we won't get old, expired messages showing up late
		RemoveFromStatusMessageQueue(StatusMessageType.SHOW_GAME_PLANE_NAME);

		// make sure the plane name display is off, in the event that it was still on when the plane changed 
		if (this.InGameHUD.m_pGamePlaneNameDisplayObject.activeSelf)
			this.InGameHUD.m_pGamePlaneNameDisplayObject.SetActive(false);
		
		
		// re-evaluate the current hud state before scheduling another one for fire
		if (current_game_plane.bHasShownNameOnUI)
			return;

		if (hud_state == HUDState.HUD_InGame_Training || hud_state == HUDState.HUD_InGame_Training_NoHUD)
			return;

		if (bIsTrainingActive)
			return;
		
		ScheduleStatusMessage(StatusMessageType.SHOW_GAME_PLANE_NAME, string.Empty, StatusMessagePlaytime.WHENEVER);
		// An idle queue has a negative timer. For example, -2.0 becomes 0.10, so the banner is
		// popped after about a tenth of a second. A positive timer is left as it is.
		if (m_StatusMessageCountdownTimer < 0.0f)
			m_StatusMessageCountdownTimer = 0.10f; // need to avoid the race condition of this happening during the handling of the message queue, where it would get popped off the queue and shown WAY too late
	}
	
	/// <summary>
	/// Read by TryPlayStatusMessage, ScheduleShowGamePlaneNameMessage and NotifyInsectDiscovered.
	/// </summary>
	public void SetTrainingActive(bool bActive)
	{
		bIsTrainingActive = bActive;
	}
	public bool IsTrainingActive()
	{
		return bIsTrainingActive;
	}

	// standard call, adds a message by its localization text key
	public void ScheduleStatusMessage(StatusMessageType message_type, string message_text_key = "", StatusMessagePlaytime playtime = StatusMessagePlaytime.WHENEVER, bool capitalizeText = false)
	{
		StatusMessage msg = new StatusMessage();
		msg.timeStamp = Time.time;
		msg.message_type = message_type;
		msg.textKey = message_text_key;
		msg.capitalizeText = capitalizeText;
		msg.when = playtime;
		msg.useCustomColor = false;

		// FORCE_NOW shows the message at once. It ignores the returned result and leaves both the
		// queue and the countdown untouched.
		if (playtime == StatusMessagePlaytime.FORCE_NOW)
		{
			TryPlayStatusMessage(msg);
			return;
		}

		QueueStatusMessage(msg);
	}

	// use a pre-localized text string
	public void ScheduleStatusMessageLocalized(string message_text, StatusMessageType msg_type = StatusMessageType.TEXT_MESSAGE, StatusMessagePlaytime playtime = StatusMessagePlaytime.WHENEVER, bool capitalizeText = false)
	{
		StatusMessage msg = new StatusMessage();
		msg.timeStamp = Time.time;
		msg.message_type = msg_type;
		msg.text = message_text;
		msg.capitalizeText = capitalizeText;
		msg.useCustomColor = false;
		// This overload has no FORCE_NOW branch, so such a message is queued and plays in normal
		// order.
		msg.when = playtime;
		
		QueueStatusMessage(msg);
	}

	/// <summary>
	/// Matches are collected first and removed afterwards, because removing from m_StatusMessages
	/// while iterating it would throw.
	/// </summary>
	void RemoveFromStatusMessageQueue( StatusMessageType type_to_remove)
	{
		List<StatusMessage> list_to_remove = new List<StatusMessage>();
		foreach (StatusMessage message in m_StatusMessages)
		{
			if (message.message_type == type_to_remove)
				list_to_remove.Add(message);
		}
		while (list_to_remove.Count > 0)
		{
			StatusMessage msg = list_to_remove[list_to_remove.Count - 1];
			list_to_remove.RemoveAt(list_to_remove.Count - 1);
			m_StatusMessages.Remove(msg);
		}
	}
	
	/// <summary>
	/// Sets the type's gap and keeps the list in play order after the insertion.
	/// </summary>
	void QueueStatusMessage(StatusMessage message)
	{
		// use the item's type to calculate delay time
		switch (message.message_type)
		{
		case StatusMessageType.TEXT_MESSAGE_SMALL:
		case StatusMessageType.TEXT_MESSAGE:
			message.delayTime = 1.50f;
			break;

		case StatusMessageType.ACHIEVEMENT_UNLOCKED:
		case StatusMessageType.INSECT_DISCOVERED:
			message.delayTime = kTimeBetweenDisplayingAchievements;
			break;

		default:
			message.delayTime = kTimeBetweenDisplayingAchievements;
			break;
		}

		m_StatusMessages.Add(message);
		SortStatusMessagesByPriority();
	}

	/// <summary>
	/// Logs the queue from last to first, which is the order it will play.
	/// </summary>
	void DebugPrintStatusMessages()
	{
		string debug_str = "**** DebugPrintStatusMessages **** \n";
		debug_str += "       queue in order of execution (back to front) : \n";
		for (int i = m_StatusMessages.Count - 1; i >= 0; i--)
		{
			StatusMessage message = m_StatusMessages[i];
			debug_str += "       - " + message.message_type + " / " + message.text + " / " + message.textKey + " / " + message.timeStamp + "\n";
		}

		Debug.Log(debug_str);
	}

	/// <summary>
	/// Sorts by ascending enum value of message_type, so the type with the highest value sits last
	/// and plays first. Within a type, larger whole-second stamps sort earlier. For stamps of 12.3
	/// and 14.8, the 12 stamp ends up last and plays first. Stamps within the same second compare
	/// equal, and List.Sort is not stable, so their order is not fixed.
	/// </summary>
	void SortStatusMessagesByPriority()
	{
		m_StatusMessages.Sort(delegate(StatusMessage lhs, StatusMessage rhs)
		{
			// order by message type first
			if (lhs.message_type != rhs.message_type)
			{
				if (lhs.message_type < rhs.message_type)
					return -1;
				if (lhs.message_type > rhs.message_type)
					return 1;
			}

			// then newer messages (by whole seconds) first
			if ((int)lhs.timeStamp > (int)rhs.timeStamp)
				return -1;
			if ((int)lhs.timeStamp < (int)rhs.timeStamp)
				return 1;

			return 0;
		});
	}


	// allow color
	public void ScheduleStatusMessage(StatusMessageType message_type, string message_text_key, Color customColor, StatusMessagePlaytime when = StatusMessagePlaytime.WHENEVER)
	{
		// Same as the key overload but with a custom colour. capitalizeText keeps its default of
		// false.
		StatusMessage msg = new StatusMessage();
		msg.timeStamp = Time.time;
		msg.message_type = message_type;
		msg.textKey = message_text_key;
		msg.useCustomColor = true;
		msg.customColor = customColor;
		msg.when = when;

		if (when == StatusMessagePlaytime.FORCE_NOW)
		{
			TryPlayStatusMessage(msg);
			return;
		}
		
		QueueStatusMessage(msg);
	}

	/// <summary>
	/// Bypasses the queue and floats the localised key above the spider at once. The message's type
	/// and timing fields are not used.
	/// </summary>
	public void PlaySpiderStatusMessage(Spider spider, string message_text_key, bool capitalizeText = false)
	{
		StatusMessage msg = new StatusMessage();
		msg.timeStamp = Time.time;
		msg.textKey = message_text_key;
		msg.capitalizeText = capitalizeText;
		msg.useCustomColor = false;

		PlaySpiderStatusMessage_Helper(spider, msg);
	}

	/// <summary>
	/// Clones the basic score popup, pins it straight above the spider with no random direction,
	/// and parents it beside the template. Caps, colour and text key are then copied from the
	/// message.
	/// </summary>
	void PlaySpiderStatusMessage_Helper(Spider spider, StatusMessage message)
	{
		GameObject hud_text_obj = Instantiate(this.InGameHUD.m_pInGameScoreTextObject) as GameObject;
		UIPositionWithObject pos_obj = hud_text_obj.GetComponent<UIPositionWithObject>();
		pos_obj.offset_direction = Vector2.up;
		pos_obj.select_random_cardinal_direction = false;
		pos_obj.position_with_object = spider.gameObject;
		hud_text_obj.transform.parent = this.InGameHUD.m_pInGameScoreTextObject.transform.parent;
		
		hud_text_obj.SetActive(true);
		
		// update the score
		tk2dTextMesh text_object = hud_text_obj.GetComponentInChildren<tk2dTextMesh>();
		text_object.capsStyle = message.capitalizeText ? CapsStyle.AllUpperCase : CapsStyle.None;
		if (message.useCustomColor)
			text_object.color = message.customColor;
		text_object.textKey = message.textKey;
	}

	/// <summary>
	/// Records the state being left when the new state differs; bOverridePrevious records the new
	/// state instead. A switch from Dying to MainMenu is refused. Every case sets the input
	/// context. Hidden, main menu and dying check the HUD field before touching it; the other play
	/// states use InGameHUD and so spawn the HUD if none exists.
	/// </summary>
	public void SetHUDState(HUDState new_state, bool bDismissImmediate = false, bool bOverridePrevious = false)
	{
		print(Time.time + " / SetHUDState: " + new_state);

		if (new_state != hud_state)
		{
			// prev state is used on return from pause (i.e. lights on), or sometimes stomping to hidden then back to whatever (eg after loading).
			if (bOverridePrevious)
				previous_state = new_state;
			else 
				previous_state = hud_state;
		}

		// do not clobber the hud if we're already dying or whatever
		if ((hud_state == HUDState.HUD_InGame_Dying) && (new_state == HUDState.HUD_MainMenu))
			return;

		// States with no case below only update hud_state.
		hud_state = new_state;
		switch (hud_state)
		{
		case HUDState.HUD_InGame_Hidden:
		case HUDState.HUD_InGame_Hidden_LevelStart:
		case HUDState.HUD_InGame_Training_NoHUD:
		case HUDState.HUD_LetterboxedCinematic:
			SpiderInputManager.Singleton.SetKeyInputContext(KeyInputContext.IN_GAME);
			if (m_pInGameHUDManager)
			{
				DismissGameObject(this.InGameHUD.m_pSilkCountParent, bDismissImmediate);
				DismissGameObject(this.InGameHUD.m_pScoreParent, bDismissImmediate);
				DismissGameObject(this.InGameHUD.m_pMainMenuButton, bDismissImmediate);
				DismissGameObject(this.InGameHUD.m_pP1FrenzyIconObject, bDismissImmediate);
				DismissGameObject(this.InGameHUD.m_pP1FrenzyTextObject, bDismissImmediate);
				DismissGameObject(this.InGameHUD.m_pDisclaimerParent, bDismissImmediate);

				DismissGameObject(this.InGameHUD.m_pP2FrenzyIconObject, bDismissImmediate);
				DismissGameObject(this.InGameHUD.m_pP2FrenzyTextObject, bDismissImmediate);
				DismissGameObject(this.InGameHUD.m_pP2MainMenuButton, bDismissImmediate);
				DismissGameObject(this.InGameHUD.m_pP2SilkCountParent, bDismissImmediate);
				DismissGameObject(this.InGameHUD.m_pP2ScoreParent, bDismissImmediate);
			}
			break;
			
		case HUDState.HUD_MainMenu:
			SpiderInputManager.Singleton.SetKeyInputContext(KeyInputContext.IN_METAGAME);
			MainMenuManager.Singleton.ShowMainMenu();
			if (m_pInGameHUDManager)
			{
				DismissGameObject(this.InGameHUD.m_pSilkCountParent, bDismissImmediate);
				DismissGameObject(this.InGameHUD.m_pScoreParent, bDismissImmediate);
				DismissGameObject(this.InGameHUD.m_pMainMenuButton, bDismissImmediate);
				DismissGameObject(this.InGameHUD.m_pP1FrenzyIconObject, bDismissImmediate);
				DismissGameObject(this.InGameHUD.m_pP1FrenzyTextObject, bDismissImmediate);
				DismissGameObject(this.InGameHUD.m_pDisclaimerParent, bDismissImmediate);

				DismissGameObject(this.InGameHUD.m_pP2FrenzyIconObject, bDismissImmediate);
				DismissGameObject(this.InGameHUD.m_pP2FrenzyTextObject, bDismissImmediate);
				DismissGameObject(this.InGameHUD.m_pP2MainMenuButton, bDismissImmediate);
				DismissGameObject(this.InGameHUD.m_pP2SilkCountParent, bDismissImmediate);
				DismissGameObject(this.InGameHUD.m_pP2ScoreParent, bDismissImmediate);
			}
			break;
			
		case HUDState.HUD_InGame_Dying:
			SpiderInputManager.Singleton.SetKeyInputContext(KeyInputContext.IN_METAGAME);
			if (m_pInGameHUDManager)
			{
				DismissGameObject(this.InGameHUD.m_pSilkCountParent, bDismissImmediate);
				DismissGameObject(this.InGameHUD.m_pScoreParent, bDismissImmediate);
				DismissGameObject(this.InGameHUD.m_pMainMenuButton, bDismissImmediate);
				DismissGameObject(this.InGameHUD.m_pP1FrenzyIconObject, bDismissImmediate);
				DismissGameObject(this.InGameHUD.m_pP1FrenzyTextObject, bDismissImmediate);
				DismissGameObject(this.InGameHUD.m_pDisclaimerParent, bDismissImmediate);

				DismissGameObject(this.InGameHUD.m_pP2FrenzyIconObject, bDismissImmediate);
				DismissGameObject(this.InGameHUD.m_pP2FrenzyTextObject, bDismissImmediate);
				DismissGameObject(this.InGameHUD.m_pP2MainMenuButton, bDismissImmediate);
				DismissGameObject(this.InGameHUD.m_pP2SilkCountParent, bDismissImmediate);
				DismissGameObject(this.InGameHUD.m_pP2ScoreParent, bDismissImmediate);
			}
			break;
			
		case HUDState.HUD_InGame_LevelComplete:
			SpiderInputManager.Singleton.SetKeyInputContext(KeyInputContext.IN_METAGAME);
			DismissGameObject(this.InGameHUD.m_pSilkCountParent, bDismissImmediate);
			DismissGameObject(this.InGameHUD.m_pScoreParent, bDismissImmediate);
			DismissGameObject(this.InGameHUD.m_pMainMenuButton, bDismissImmediate);
			DismissGameObject(this.InGameHUD.m_pP1FrenzyIconObject, bDismissImmediate);
			DismissGameObject(this.InGameHUD.m_pP1FrenzyTextObject, bDismissImmediate);
			DismissGameObject(this.InGameHUD.m_pDisclaimerParent, bDismissImmediate);

			DismissGameObject(this.InGameHUD.m_pP2FrenzyIconObject, bDismissImmediate);
			DismissGameObject(this.InGameHUD.m_pP2FrenzyTextObject, bDismissImmediate);
			DismissGameObject(this.InGameHUD.m_pP2MainMenuButton, bDismissImmediate);
			DismissGameObject(this.InGameHUD.m_pP2SilkCountParent, bDismissImmediate);
			DismissGameObject(this.InGameHUD.m_pP2ScoreParent, bDismissImmediate);
			// The level complete window is activated before its camera preview starts.
			SummonGameObject(this.InGameHUD.m_pUILevelCompleteWindow.gameObject);
			InGameHUD.m_pUILevelCompleteWindow.DisplayEndGameCameraPreview();
			break;
			
		case HUDState.HUD_InGame_Training:
			SpiderInputManager.Singleton.SetKeyInputContext(KeyInputContext.IN_GAME);
			DismissGameObject(this.InGameHUD.m_pSilkCountParent, bDismissImmediate);
			DismissGameObject(this.InGameHUD.m_pScoreParent, bDismissImmediate);
			DismissGameObject(this.InGameHUD.m_pP1FrenzyIconObject, bDismissImmediate);
			DismissGameObject(this.InGameHUD.m_pP1FrenzyTextObject, bDismissImmediate);
			DismissGameObject(this.InGameHUD.m_pDisclaimerParent, bDismissImmediate);

			DismissGameObject(this.InGameHUD.m_pP2FrenzyIconObject, bDismissImmediate);
			DismissGameObject(this.InGameHUD.m_pP2FrenzyTextObject, bDismissImmediate);
			DismissGameObject(this.InGameHUD.m_pP2MainMenuButton, bDismissImmediate);
			DismissGameObject(this.InGameHUD.m_pP2SilkCountParent, bDismissImmediate);
			DismissGameObject(this.InGameHUD.m_pP2ScoreParent, bDismissImmediate);
			// The main menu button is dismissed with the others above, so training shows only that
			// button.
			SummonGameObject(this.InGameHUD.m_pMainMenuButton);
			break;
			
		case HUDState.HUD_InGame_Standard:
			SpiderInputManager.Singleton.SetKeyInputContext(KeyInputContext.IN_GAME);
			SummonGameObject(this.InGameHUD.m_pSilkCountParent);
			SummonGameObject(this.InGameHUD.m_pScoreParent);
			SummonGameObject(this.InGameHUD.m_pMainMenuButton);
			DismissGameObject(this.InGameHUD.m_pDisclaimerParent, bDismissImmediate);

			// The player-two groups always get the "Dismiss" message here, even when
			// bDismissImmediate is true.
			DismissGameObject(this.InGameHUD.m_pP2MainMenuButton);
			DismissGameObject(this.InGameHUD.m_pP2SilkCountParent);
			DismissGameObject(this.InGameHUD.m_pP2ScoreParent);
			break;	
			
		case HUDState.HUD_InGame_NoScoreZone:
			SpiderInputManager.Singleton.SetKeyInputContext(KeyInputContext.IN_GAME);
			SummonGameObject(this.InGameHUD.m_pSilkCountParent);
			DismissGameObject(this.InGameHUD.m_pMainMenuButton);
			DismissGameObject(this.InGameHUD.m_pScoreParent);
			DismissGameObject(this.InGameHUD.m_pDisclaimerParent, bDismissImmediate);

			DismissGameObject(this.InGameHUD.m_pP2MainMenuButton);
			DismissGameObject(this.InGameHUD.m_pP2SilkCountParent);
			DismissGameObject(this.InGameHUD.m_pP2ScoreParent);
			break;	

		case HUDState.HUD_InGame_CoopMode:
			SpiderInputManager.Singleton.SetKeyInputContext(KeyInputContext.IN_GAME);
			SummonGameObject(this.InGameHUD.m_pSilkCountParent);
			SummonGameObject(this.InGameHUD.m_pScoreParent);
			SummonGameObject(this.InGameHUD.m_pP2SilkCountParent);
			SummonGameObject(this.InGameHUD.m_pP2ScoreParent);
			SummonGameObject(this.InGameHUD.m_pP2MainMenuButton);
			// The single-player menu button is always dismissed by message in coop, even when
			// immediate dismissal is requested.
			DismissGameObject(this.InGameHUD.m_pMainMenuButton, false);
			DismissGameObject(this.InGameHUD.m_pDisclaimerParent, bDismissImmediate);
			break;
		case HUDState.HUD_LoadingScreen:
			// Leaving play destroys the in-game HUD, and the next InGameHUD read builds a fresh
			// one.
			ReleaseInGameHUD(); //so previous HUD elements dont bleed into the main menu/loading screen
			SpiderInputManager.Singleton.SetKeyInputContext(KeyInputContext.IN_METAGAME);
			break;

		case HUDState.HUD_WorldMap:
			ReleaseInGameHUD(); //so previous HUD elements dont bleed into the main menu/loading screen
			SpiderInputManager.Singleton.SetKeyInputContext(KeyInputContext.IN_METAGAME);
			break;

		case HUDState.HUD_CoopSpiderSelect:
			SpiderInputManager.Singleton.SetKeyInputContext(KeyInputContext.IN_GAME);
			break;
		}
	}
	
	/// <summary>
	/// SetHUDState records the state being left, so two calls in a row flip back and forth. For
	/// example, Standard then Hidden leaves previous at Standard, and returning sets previous to
	/// Hidden.
	/// </summary>
	public void ReturnToPreviousState()
	{
		SetHUDState(previous_state);
	}
	
	/// <summary>
	/// Acts only in game levels. If the previous state was Training, that state is restored.
	/// Otherwise the level's own HUD state is used, with Standard upgraded to CoopMode in coop
	/// levels.
	/// </summary>
	public void SetDefaultStateForLevel()
	{
		if (GameEngine.GetCurrentSceneType() != SceneType.GAME_LEVEL)
			return;

		if (previous_state == HUDState.HUD_InGame_Training)
		{
			SetHUDState(previous_state);
			return;
		}


		HUDState level_hud_state = GameEngine.Singleton.CurrentLevelData.HUDStateForLevel;

		// HACK: always show cooperative UI during coop mode
		if (GameEngine.Singleton.CurrentLevelData.IsCoopMode() && (level_hud_state == HUDState.HUD_InGame_Standard))
			level_hud_state = HUDState.HUD_InGame_CoopMode;

		SetHUDState(level_hud_state);
	}	
	
	/// <summary>
	/// True while either fade card's GameObject is active.
	/// </summary>
	public bool IsFadeCardActive()
	{
		return this.m_pFadeCardUnderHUDParent.activeSelf || this.m_PFadeCardParent.activeSelf;
	}

	/// <summary>
	/// Hiding goes through HUD_InGame_Hidden, which records the current state for FadeFromBlack to
	/// restore.
	/// </summary>
	public void FadeToBlack(bool hideHUD = true, bool underHUD = false)
	{
		if (hideHUD)
			SetHUDState(HUDState.HUD_InGame_Hidden);

		if (underHUD)
			this.m_pFadeCardUnderHUDParent.SetActive(true);
		else
			this.m_PFadeCardParent.SetActive(true);
	}
	
	/// <summary>
	/// SendMessage with no options requires a receiver, so Unity logs an error if the chosen card
	/// has no Dismiss handler.
	/// </summary>
	public void FadeFromBlack(bool showHUD = true, bool underHUD = false)
	{
		if (showHUD)
			ReturnToPreviousState();

		if (underHUD)
			this.m_pFadeCardUnderHUDParent.SendMessage("Dismiss");
		else
			this.m_PFadeCardParent.SendMessage("Dismiss");
	}

	/// <summary>
	/// Deactivates both cards at once, skipping any that are already inactive.
	/// </summary>
	public void FadeFromBlackImmediate()
	{
		if (this.m_PFadeCardParent.activeSelf)
			this.m_PFadeCardParent.SetActive(false);
		
		if (this.m_pFadeCardUnderHUDParent.activeSelf)
			this.m_pFadeCardUnderHUDParent.SetActive(false);
	}

	/// <summary>
	/// Skipped when the social platform reports that it does not want a local banner. With no
	/// GameEngine or no platform, the banner is queued. timeStamp stays 0.
	/// </summary>
	public void NotifyAchievementUnlocked(string achievementID)
	{
		if (GameEngine.Singleton != null && GameEngine.Singleton.CurrentSocialPlatform != null)
		{
			if (!GameEngine.Singleton.CurrentSocialPlatform.ShowLocalAchievementBanner())
			{
				return;
			}
		}

		StatusMessage msg = new StatusMessage();
		msg.textKey = achievementID;
		msg.message_type = StatusMessageType.ACHIEVEMENT_UNLOCKED;

		QueueStatusMessage(msg);
	}

	/// <summary>
	/// Queued like an achievement banner, using the insect ID as its key.
	/// </summary>
	public void NotifyInsectDiscovered(string insectID)
	{
		// no notification during training mode
		if (bIsTrainingActive)
			return;

		StatusMessage msg = new StatusMessage();
		msg.textKey = insectID;
		msg.message_type = StatusMessageType.INSECT_DISCOVERED;
		
		QueueStatusMessage(msg);
	}

	public void SetCurrentGameModeUI(GameModeUI currentGameModeUI)
	{
		this.m_CurrentGameModeUI = currentGameModeUI;
	}

	/// <summary>
	/// Clears only when the caller still owns the registered UI, so a stale unregister cannot wipe
	/// a newer registration.
	/// </summary>
	public void ClearCurrentGameModeUI(GameModeUI currentGameModeUI)
	{
		if (this.m_CurrentGameModeUI == currentGameModeUI)
			this.m_CurrentGameModeUI = null;
	}

	/// <summary>
	/// Works only in standard play. A bonus of 250 appends " +250" to the localised text. The small
	/// message is NOW_OR_NEVER, so it is dropped unless the queue reaches it within 0.1 s.
	/// </summary>
	public void NotifyStrongWebCreated(SpiderWeb web, int bonus_score)
	{
		if (!IsInStandardPlayMode()) return;

		// schedule a status message "STRONG WEB MADE +X"
		string message_text = LocalizationHelper.Lookup("HUD_STRONG_WEB_MADE");
		if (bonus_score > 0)
			message_text += " +" + bonus_score;
		
		ScheduleStatusMessageLocalized(message_text, StatusMessageType.TEXT_MESSAGE_SMALL, StatusMessagePlaytime.NOW_OR_NEVER);
	}

	public void OpenEndGameScreen(Portal currentPortal, bool bSkipPostLevelReview = false)
	{
		// The portal is set before the state change because entering LevelComplete activates this
		// window and starts its camera preview.
		this.InGameHUD.m_pUILevelCompleteWindow.currentPortal = currentPortal;
		SetHUDState(HUDState.HUD_InGame_LevelComplete);

		if (bSkipPostLevelReview)
		{
			//show the medal/score results immediately without the 'post-level-review' spideysense-powered camera sweep
			Singleton.InGameHUD.m_pUILevelCompleteWindow.EndCameraPreview();
		}

		// On PC, Mac and Linux the mouse pointer is turned on for the end screen, when a
		// "PCUIMaster" object exists.
		if (SwitchOnPlatform.GetCurrentPlatform() == SpiderPlatform.PCMacLinux)
		{
			GameObject puiManager = GameObject.FindGameObjectWithTag("PCUIMaster");
			if (puiManager)
			{
				PCUIManager pui = puiManager.GetComponent<PCUIManager>();
				pui.UIState = MouseUIState.SHOW_MOUSE_POINTER;
			}
		}
	}
	
	/// <summary>
	/// In a game level that is not yet complete, it logs an error but still loads. It hands off to
	/// LoadScreenManager, then enters LoadingScreen, which releases the in-game HUD.
	/// </summary>
	public void TransitionAndLoadLevel(string levelToLoad)
	{
		if (GameEngine.GetCurrentSceneType() == SceneType.GAME_LEVEL)
		{
			bool bLevelComplete = GameEngine.Singleton.CurrentLevelData.IsLevelComplete();
			if (!bLevelComplete)
				Debug.LogError("Calling TransitionAndLoadLevel WITHOUT first calling GameEngine.NotifyLevelComplete or NotifyLevelAborted!  Don't do that!");
		}

		LoadScreenManager.Singleton.TransitionAndLoadLevel(levelToLoad);
		SetHUDState(HUDState.HUD_LoadingScreen);
	}
	
	public void NotifyMainMenuFinished()
	{
		GameObject puiManager = GameObject.FindGameObjectWithTag("PCUIMaster");
		if (puiManager)
		{
			PCUIManager pui = puiManager.GetComponent<PCUIManager>();
			pui.NotifyMainMenuFinished();
		}
	}

	/// <summary>
	/// For example, the 3.0 s delay at 60 fps runs for about 180 frames before the level's default
	/// state is applied.
	/// </summary>
	public void UpdateShowHUDTimer()
	{
		if (hud_state == HUDState.HUD_InGame_Hidden_LevelStart)
		{
			m_HUDShowTimer -= Time.deltaTime;
			if (m_HUDShowTimer < 0.0f)
				SetDefaultStateForLevel();
		}
	}

	/// <summary>
	/// Immediate dismissal deactivates the object. Otherwise "Dismiss" goes to the object's own
	/// components, or with bBroadcast to its whole hierarchy. No receiver is required, so an object
	/// without a handler simply stays as it is.
	/// </summary>
	public void DismissGameObject(GameObject GO, bool bDismissImmediate = false, bool bBroadcast = false)
	{
		if (bDismissImmediate)
			GO.SetActive(false);
		else if (bBroadcast)
			GO.BroadcastMessage("Dismiss", SendMessageOptions.DontRequireReceiver);
		else
			GO.SendMessage("Dismiss", SendMessageOptions.DontRequireReceiver);
	}

	public void SummonGameObject(GameObject GO)
	{
		GO.SetActive(true);
	}

	/// <summary>
	/// Standard or coop play only. This gates strong-web banners, multiplier and rank popups, and
	/// multiplier sounds.
	/// </summary>
	public bool IsInStandardPlayMode()
	{
		return this.hud_state == HUDState.HUD_InGame_Standard || this.hud_state == HUDState.HUD_InGame_CoopMode;
	}

	/// <summary>
	/// Wider than standard play: it also covers training and the hidden level start, but not the
	/// no-score zone. The status queue pauses outside these states.
	/// </summary>
	public bool IsInAnyPlayMode()
	{
		return this.hud_state == HUDState.HUD_InGame_Standard 
			|| this.hud_state == HUDState.HUD_InGame_CoopMode 
			|| this.hud_state == HUDState.HUD_InGame_Training 
			|| this.hud_state == HUDState.HUD_InGame_Training_NoHUD
			|| this.hud_state == HUDState.HUD_InGame_Hidden_LevelStart
			;
	}

	public bool IsScoreDisabled()
	{
		return this.hud_state == HUDState.HUD_InGame_NoScoreZone;
	}

	public bool IsInLevelCompleteMode()
	{
		// The loading screen also counts as level complete.
		return this.hud_state == HUDState.HUD_InGame_LevelComplete || this.hud_state == HUDState.HUD_LoadingScreen;
	}

	public void PlayDamageFlash(Spider S)
	{
		if (m_pInGameHUDManager)
		{
			// Only activates the flash object. The spider argument is not read.
			this.m_pInGameHUDManager.m_DamageScreenFlash.SetActive(true);
		}
	}

	/// <summary>
	/// Shift held plus 7 released toggles the menu. On a gamepad, holding both triggers and D-pad
	/// up toggles it once per hold. The latch resets as soon as any of the three is released.
	/// </summary>
	void UpdateDebugMenu()
	{
		if (!GameEngine.DEBUG_MENU_ACTIVE)
			return;

		if (SpiderInputManager.Singleton == null)
			return;


		if (m_pDebugMenuRoot == null)
			return;


		if(Input.GetKey (KeyCode.LeftShift) && Input.GetKeyUp (KeyCode.Alpha7)) 
			m_pDebugMenuRoot.SetActive (!m_pDebugMenuRoot.activeSelf);
		
		if (SpiderInputManager.Singleton.IsActiveDeviceGamepad())
		{
			if (SpiderInputManager.Singleton.IsAnyGamepadButtonPressed(ButtonID.LEFT_TRIGGER) > 0 
			    && SpiderInputManager.Singleton.IsAnyGamepadButtonPressed(ButtonID.RIGHT_TRIGGER) > 0 
			    && SpiderInputManager.Singleton.IsAnyGamepadButtonPressed(ButtonID.DPAD_UP) > 0)
			{
				if (!bGamepadJustTriggeredMenu)
				{
					bGamepadJustTriggeredMenu = true;
					m_pDebugMenuRoot.SetActive (!m_pDebugMenuRoot.activeSelf);
				}
			}
			else
			{
				bGamepadJustTriggeredMenu = false;
			}
		}
	}
	/// <summary>
	/// Needs both the debug menu flag and a debug build.
	/// </summary>
	public void ShowDebugMenu()
	{
		if (!GameEngine.DEBUG_MENU_ACTIVE)
			return;

		if (m_pDebugMenuRoot == null)
			return;

		if (Constants.IS_DEBUG_BUILD)
			m_pDebugMenuRoot.SetActive(true);
	}
	public void HideDebugMenu()
	{
		if (m_pDebugMenuRoot == null)
			return;

		if (m_pDebugMenuRoot.activeSelf)
			m_pDebugMenuRoot.SetActive(false);
	}
	public void ShowPlaytestMessage()
	{
	}
	public void HidePlaytestMessage()
	{
	}

	/// <summary>
	/// Latch for the gamepad combo, so a held combo toggles the debug menu only once.
	/// </summary>
	private bool bGamepadJustTriggeredMenu = false;


	/// <summary>
	/// For each spider with frenzy active, it makes sure the frenzy icon and text are shown and
	/// writes the time left rounded up. For example, 2.3 s shows 3 and 2.0 s shows 2. Nothing is
	/// hidden here; CancelFrenzyUI and state changes do that.
	/// </summary>
	void UpdateFrenzyUI()
	{
		if (Singleton.m_pInGameHUDManager == null)
			return;

		foreach (Spider S in GameEngine.Singleton.CurrentLevelData.AllSpiders)
		{
			GameMode game_mode = GameEngine.Singleton.CurrentLevelData.CurrentGameMode;
			GameObject frenzyicon_go;
			GameObject frenzytext_go;
			if (S.IsPlayerOne)
			{
				frenzyicon_go = InGameHUD.m_pP1FrenzyIconObject;
				frenzytext_go = InGameHUD.m_pP1FrenzyTextObject;
			}
			else
			{
				frenzyicon_go = InGameHUD.m_pP2FrenzyIconObject;
				frenzytext_go = InGameHUD.m_pP2FrenzyTextObject;
			}

			if (game_mode.IsFrenzyActive(S))
			{
				if (!frenzyicon_go.activeSelf)
					frenzyicon_go.SetActive(true);
				
				if (!frenzytext_go.activeSelf)
					frenzytext_go.SetActive(true);
				
				tk2dTextMesh text_object = frenzytext_go.GetComponent<tk2dTextMesh>();
				float frenzy_time_left = game_mode.GetFrenzyTime(S);
				text_object.text = "FRENZY! " + ((int)(frenzy_time_left + 0.999f)).ToString();

				// automatically refresh drop shadow for this guy:
				MakeDropShadow drop_shadow = text_object.GetComponent<MakeDropShadow>();
				if (drop_shadow)
					drop_shadow.TryUpdateShadowTextMesh();
			}
		}
	}

	/// <summary>
	/// Shows the player's frenzy icon and text, then shows the activation popup.
	/// </summary>
	public void SummonFrenzyUI(Spider S)
	{
		if (S.IsPlayerOne)
		{
			InGameHUD.m_pP1FrenzyIconObject.SetActive(true);
			InGameHUD.m_pP1FrenzyTextObject.SetActive(true);
		}
		else
		{
			InGameHUD.m_pP2FrenzyIconObject.SetActive(true);
			InGameHUD.m_pP2FrenzyTextObject.SetActive(true);
		}
		
		TriggerInGameScoreMessage(S, LocalizationHelper.Lookup("HUD_FRENZY_ACTIVATED"));
	}
	
	/// <summary>
	/// The dismissal is broadcast so every component in both hierarchies receives it.
	/// </summary>
	public void CancelFrenzyUI(Spider S)
	{
		if (S.IsPlayerOne)
		{
			InGameHUD.m_pP1FrenzyIconObject.BroadcastMessage("Dismiss", SendMessageOptions.DontRequireReceiver);
			InGameHUD.m_pP1FrenzyTextObject.BroadcastMessage("Dismiss", SendMessageOptions.DontRequireReceiver);
		}
		else
		{
			InGameHUD.m_pP2FrenzyIconObject.BroadcastMessage("Dismiss", SendMessageOptions.DontRequireReceiver);
			InGameHUD.m_pP2FrenzyTextObject.BroadcastMessage("Dismiss", SendMessageOptions.DontRequireReceiver);
		}

		TriggerInGameScoreMessage(S, LocalizationHelper.Lookup("HUD_FRENZY_EXPIRED"));
	}

	public void NotifyMaxWebMultiplier(Spider S)
	{
		if (!Singleton.IsInStandardPlayMode()) return;

		// Uses the same standard play gate and popup as the other multiplier notices.
		string text_optional = LocalizationHelper.Lookup("HUD_MULTIPLIER_MAX");
		TriggerInGameScoreMessage(S, text_optional);
	}

	public void NotifyResetWebMultiplier(Spider S)
	{
		if (!Singleton.IsInStandardPlayMode()) return;

		string text_optional = LocalizationHelper.Lookup("HUD_MULTIPLIER_RESET");
		TriggerInGameScoreMessage(S, text_optional);
	}

	public void NotifyRankLevelUp(Spider S, SocietyRank rank)
	{
		if (!Singleton.IsInStandardPlayMode()) return;

		string stringRank = RankConditions.GetStringTagForRank(rank);

		// create string here
		string text_optional = LocalizationHelper.Lookup("HUD_RANK_LEVEL_UP") + " " + LocalizationHelper.Lookup(stringRank);
		TriggerInGameScoreMessage(S, text_optional);
	}

	/// <summary>
	/// Writes a per-player score banner. While the banner is still active, a new text is dropped
	/// rather than queued.
	/// </summary>
	void TriggerInGameScoreMessage(Spider S, string text_message)
	{
		if (this.hud_state == HUDState.HUD_InGame_NoScoreZone)
			return;
		
		GameObject go = S.IsPlayerOne ? this.InGameHUD.m_pP1_InGameScoreMessageObject : this.InGameHUD.m_pP2_InGameScoreMessageObject;
		if (go.activeSelf)
			return;
		
		tk2dTextMesh banner_msg = go.GetComponent<tk2dTextMesh>();
		banner_msg.text = text_message;

		go.SetActive(true);
	}

	/// <summary>
	/// Plays at most one cue per call. Tackle changes are checked first, so a web cue plays only
	/// when no tackle cue matched. A rung plays when it is reached from below, while 5 plays
	/// whenever the current value is 5. For example, a tackle jump from 1 to 3 plays only the 3x
	/// cue.
	/// </summary>
	public void PlaySoundsForMultiplierChanges(int prev_web_multiplier, int prev_tackle_multiplier, int current_web_multiplier, int current_tackle_multiplier)
	{
		// don't play sounds outside of standard play
		if (!Singleton.IsInStandardPlayMode()) return;
		// Fetched again after Clear nulls the cached source.
		if (m_AudioSource == null)
			m_AudioSource = base.gameObject.GetComponent<AudioSource>();


		// attacker/tackle multiplier cues
		if (current_tackle_multiplier == 2 && prev_tackle_multiplier < 2)
		{
			InGameHUD.SFX_TackleMultiplier_2x.Play(m_AudioSource);
		}
		else if (current_tackle_multiplier == 3 && prev_tackle_multiplier < 3)
		{
			InGameHUD.SFX_TackleMultiplier_3x.Play(m_AudioSource);
		}
		else if (current_tackle_multiplier == 4 && prev_tackle_multiplier < 4)
		{
			InGameHUD.SFX_TackleMultiplier_4x.Play(m_AudioSource);
		}
		else if (current_tackle_multiplier == 5)
		{
			InGameHUD.SFX_TackleMultiplier_5x.Play(m_AudioSource);
		}
		else if (prev_tackle_multiplier > 1 && current_tackle_multiplier == 1)
		{
			InGameHUD.SFX_TackleMultiplierEnds.Play(m_AudioSource);
		}
		// web builder multiplier cues
		else if (prev_web_multiplier < 2 && current_web_multiplier == 2)
		{
			InGameHUD.SFX_WebMultiplier_2x.Play(m_AudioSource);
		}
		else if (prev_web_multiplier < 3 && current_web_multiplier == 3)
		{
			InGameHUD.SFX_WebMultiplier_3x.Play(m_AudioSource);
		}
		else if (prev_web_multiplier < 4 && current_web_multiplier == 4)
		{
			InGameHUD.SFX_WebMultiplier_4x.Play(m_AudioSource);
		}
		else if (current_web_multiplier == 5)
		{
			InGameHUD.SFX_WebMultiplier_5x.Play(m_AudioSource);
		}
		else if (prev_web_multiplier > 1 && current_web_multiplier == 1)
		{
			InGameHUD.SFX_WebMultiplierEnds.Play(m_AudioSource);
		}
	}

	public void PlayTimedMultiplierAboutToExpireSound()
	{
		// don't play sounds outside of standard play
		if (!Singleton.IsInStandardPlayMode()) return;
		if (m_AudioSource == null)
			m_AudioSource = base.gameObject.GetComponent<AudioSource>();

		// Gated and sourced like the multiplier cues above.
		InGameHUD.SFX_TackleMultiplierAboutToEnd.Play(m_AudioSource);
	}

	/// <summary>
	/// Entering the letterboxed state hides the HUD groups and records the state to return to.
	/// </summary>
	public void ShowLetterbox()
	{
		m_Letterbox.gameObject.SetActive(true);
		SetHUDState(HUDState.HUD_LetterboxedCinematic);
	}

	public void HideLetterbox()
	{
		// BroadcastMessage without options requires a receiver, so Unity logs an error if nothing
		// in the letterbox handles Dismiss.
		m_Letterbox.gameObject.BroadcastMessage("Dismiss");
		ReturnToPreviousState();
	}

	public void HideLetterboxImmediately()
	{
		// Safe to call before the letterbox is assigned, and when the letterbox is already hidden.
		if (m_Letterbox != null && m_Letterbox.gameObject.activeSelf)
			m_Letterbox.gameObject.SetActive(false);
	}

	public bool IsLetterboxActive()
	{
		// False while the letterbox is still active but already dismissed, for example during its
		// exit animation.
		return m_Letterbox.gameObject.activeSelf && !m_Letterbox.bDismissed;
	}
}
