/*
 * Runs scoring, silk warnings, rank, achievements and the end-of-level flow for one or two player
 * spiders in a level. Each frame, Update dispatches on a small state machine. During play it ticks
 * the frenzy or tackle multiplier timer and the silk warnings. After GameOver it waits in real
 * time for a dying spider to settle, then reloads the level and destroys its own object. Gameplay
 * reports eaten insects and new webs through NotifyInsectEaten and NotifyWebsCreated, which
 * multiply a base score by per-player multipliers, add it to that player's running score, refresh
 * the HUD and re-evaluate rank and achievements. InitLevelData has to run before the first Update,
 * because the per-frame rules read m_pLevelData.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Subclasses supply the silk limits and may override the per-frame rules, web scoring, the
/// end-of-game step and whether the instance lives through scene loads.
/// </summary>
public abstract class GameMode : MonoBehaviour
{
	//---- INNER TYPES ----//
	[System.Serializable]
	public class TimeLeftToKey
	{
		/// <summary>
		/// One countdown warning: when the remaining time comes within a second of timeLeft, the
		/// message key is scheduled once, and not again until Displayed is cleared.
		/// </summary>
		public int timeLeft;
		public string key;
		public bool useCustomColor;
		/// <summary>
		/// Used only when useCustomColor is set; otherwise the ScheduleStatusMessage overload
		/// without a colour is called.
		/// </summary>
		public Color customColor = new Color(244.0f / 255.0f, 213.0f / 255.0f, 75.0f / 255.0f, 1.0f);
		
		/// <summary>
		/// Set once the message is scheduled so each threshold fires once; as a private field it is
		/// not serialized with the public ones.
		/// </summary>
		private bool m_Displayed;
		
		public TimeLeftToKey(int timeLeft, string key)
		{
			this.timeLeft = timeLeft;
			this.key = key;
		}
		
		public bool Displayed
		{
			get { return m_Displayed; }
			set { m_Displayed = value; }
		}
	}
	
	/// <summary>
	/// Selects what Update does each frame; LevelComplete has no case there, so entering it stops
	/// all per-frame rules.
	/// </summary>
	protected internal enum GameModeState
	{
		Update,
		PreGameOverUI,
		GameOverUI,
		LevelComplete
	}
	
	//---- SCORE DATA ----//
	public ScoringSystem scoring_system = ScoringSystem.v3_Standard;
	
	/// <summary>
	/// Rank of the combined current score, reset to the first rank by InitLevelData and changed
	/// only by UpdateRank.
	/// </summary>
	private SocietyRank m_SocietyRank = SocietyRank.RANK_1_SEARCHER;
	protected LevelData m_pLevelData = null;
	
	// The order in which these variables are calculated is THE FOLLOWING:
	// [CurrentScore] -> [BaseLevelScore] -> [FinalLevelScore]
	public int m_CurrentScore_P1 = 0;
	public int m_CurrentScore_P2 = 0;
	/// <summary>
	/// Base and final copies are filled only by CalculateFinalLevelScore, while the current scores
	/// grow with every insect and web through AddScoreForSpider.
	/// </summary>
	public int m_BaseLevelScore_P1 = 0;
	public int m_BaseLevelScore_P2 = 0;
	public int m_FinalLevelScore_P1 = 0;
	public int m_FinalLevelScore_P2 = 0;
	
	/// <summary>
	/// Overwritten by CalculateFinalLevelScore with GetTimeBonusMultiplier, which yields 1.0, so
	/// final scores equal base scores.
	/// </summary>
	public float m_TimeBonusMultiplier = 1.0f;
	
	protected bool m_HasBeenInitialized = false;
	/// <summary>
	/// Time.timeScale applied by GameOver; it holds until RestartCurrentLevel sets it back to 1.
	/// </summary>
	public float death_slow_down_time = 0.4f;
	/// <summary>
	/// Counted with Time.realtimeSinceStartup, so the slowed timeScale during death does not
	/// stretch the wait.
	/// </summary>
	public float reset_level_realtime = 3.0f;
	protected float reset_level_at_time;
	/// <summary>
	/// Upper bound on waiting for a settle, counted from GameOver; a death at realtime 100 with the
	/// default 15 forces the reset once realtime reaches 115.
	/// </summary>
	public float max_time_wait_settle = 15.0f;
	protected float reset_level_max_time;
	/// <summary>
	/// Latches true once a dying spider's position settles; from then on, UpdatePreGameOverUI only
	/// waits for reset_level_at_time.
	/// </summary>
	protected bool spider_at_rest = false;
	
	/// <summary>
	/// Frenzy state is used only by v2_Frenzy: while active, the player's global multiplier is
	/// kFrenzyMultiplier and the timer counts down by scaled Time.deltaTime.
	/// </summary>
	private bool P1_is_frenzy_active = false;
	private float P1_frenzy_timer = 0.0f;
	/// <summary>
	/// Seconds left before a v3_Standard tackle multiplier above 1 falls back to 1; each non-web
	/// insect refills it to tackle_multiplier_timer_max.
	/// </summary>
	private float P1_tackle_multiplier_timer = 0.0f;

	private bool P2_is_frenzy_active = false;
	private float P2_frenzy_timer = 0.0f;
	private float P2_tackle_multiplier_timer = 0.0f;

	//Time-based Multiplier
	public float tackle_multiplier_timer_max = 10.0f;
	/// <summary>
	/// Cap for the tackle multiplier; with the defaults it climbs 1, 2, 3, 4, 5 over four non-web
	/// insects, each refilling the 10-second timer.
	/// </summary>
	public int tackle_multiplier_max = 5;

	/// <summary>
	/// Set to Update by InitLevelData, to PreGameOverUI by GameOver, to GameOverUI once settling
	/// ends, and to LevelComplete by NotifyLevelComplete.
	/// </summary>
	private GameModeState currentState = GameModeState.Update;
	
	//these determine if the player has been logged about low and out of silk for this level so we don't spam and say out of silk multiple times
	private bool P1_didDisplayLowSilk = false;
	private bool P2_didDisplayLowSilk = false;
	/// <summary>
	/// Out-of-silk flags clear again as soon as silk rises above zero, so the warning repeats after
	/// each refill.
	/// </summary>
	private bool P1_didDisplayOutOfSilk = false;
	private bool P2_didDisplayOutOfSilk = false;
	
	//level state info
	protected bool levelResetting = false;
	
	//---- ACHIEVEMENT TRACKINGS ----//
	private List<InsectScoreRecord> insect_score_history = new List<InsectScoreRecord>();
	
	//---- Achievements ----//
	private bool achievements_checked = false;

	// Score Calculations based on Mode.
	public int MaxWebCrawlScoreMultiplier = 5;
		
	// insect count and multipliers used to apply bonus per round
	//Multipliers are shared across the whole game so that game modes can override the value as they see fit.

	// Web Crawl Related variables - so that bonus score can be applied one insect is done being consumed
	private int P1_current_web_multiplier = 1;
	/// <summary>
	/// Tackle multiplier starts at 1, rises with each non-web insect under v3_Standard, and returns
	/// to 1 through the timer, ResetTackleMultiplier or CancelTackleMultiplier; InitLevelData
	/// leaves these multipliers as they are.
	/// </summary>
	private int P1_current_tackle_multiplier = 1;

	private int P2_current_web_multiplier = 1;
	private int P2_current_tackle_multiplier = 1;
	
	/// <summary>
	/// Highest single insect score in this level; a tie keeps the first insect, because the
	/// comparison is strict.
	/// </summary>
	private int max_insect_score_for_level = 0;
	/// <summary>
	/// Makes CalculateFinalLevelScore run once per instance; FinalLevelScore logs an error when it
	/// is read before that.
	/// </summary>
	private bool bFinalLevelScoreCalculated = false;
	
	// Score Calculations based on Mode.	
	private int kFrenzyMultiplier = 2;
	
	/// <summary>
	/// A frenzy starts at 10 s, each insect eaten while it is already active adds 3 s, and the
	/// timer is capped at 99 s.
	/// </summary>
	private float kInitialFrenzyTime = 10.0f;
	private float kFrenzyTimePerInsect = 3.0f;
	private float kMaxFrenzyTimer = 99.0f;
	
	/// <summary>
	/// Returned as-is by GetMultiplierWeb; nothing in this class changes it, though subclasses can,
	/// since it is protected.
	/// </summary>
	protected int RO_web_crawl_multiplier = 1;

	/// <summary>
	/// Public, so Unity serializes it and it can be edited on the component; InitLevelData sorts it
	/// ascending by timeLeft, which DisplayStatusTimeLeftBeforeDead relies on.
	/// </summary>
	public TimeLeftToKey[] timeLeftMessages = new TimeLeftToKey[] {
			new TimeLeftToKey(60, "HUD_SIXTY_SECONDS_LEFT"),
			new TimeLeftToKey(30, "HUD_THIRTY_SECONDS_LEFT"),
			new TimeLeftToKey(15, "HUD_FIFTEEN_SECONDS_LEFT"),
			new TimeLeftToKey(5, "HUD_FIVE_SECONDS_LEFT"),
			new TimeLeftToKey(4, "HUD_FOUR_SECONDS_LEFT"),
			new TimeLeftToKey(3, "HUD_THREE_SECONDS_LEFT"),
			new TimeLeftToKey(2, "HUD_TWO_SECONDS_LEFT"),
			new TimeLeftToKey(1, "HUD_ONE_SECOND_LEFT")
		};

	//---- Level Achievement Timing ----//
	private bool bGameOver = false;
	/// <summary>
	/// Seconds of scaled play before CheckLevelStartAchievements runs once for this instance.
	/// </summary>
	private float time_before_achievement_check = 5.0f; 
    /// <summary>
    /// Number of listed levels whose recorded best rank value is at least 3, or at least 4;
    /// TrackSocietyRankStats recomputes both.
    /// </summary>
    private int total_session_scholar_count = 0;
    private int total_session_knight_count = 0;
	/// <summary>
	/// Name string id of the insect that set max_insect_score_for_level, or empty until the first
	/// insect is eaten.
	/// </summary>
	private string tastiest_insect_name = string.Empty;

	//---- GENERIC GAME MODE API ----//
	// for now we just pool the bug value across both players to make it look like UX didn't get removed
	public int CurrentScore { get { return m_CurrentScore_P1 + m_CurrentScore_P2; } }
	/// <summary>
	/// Sum of both players' base scores, meaningful only after CalculateFinalLevelScore.
	/// </summary>
	public int BaseLevelScore { get { return m_BaseLevelScore_P1 + m_BaseLevelScore_P2; } }
	
	/// <summary>
	/// A read made too early still returns the stored sum after logging the error.
	/// </summary>
	public int FinalLevelScore { get
		{
			if(!bFinalLevelScoreCalculated)
				Debug.LogError(" Should not be trying to get FinalLevelScore until it's been calculated at the end of the level!");
			
			return m_FinalLevelScore_P1 + m_FinalLevelScore_P2;
		} }
	public SocietyRank LevelRank { get { return m_SocietyRank; } }

	/// <summary>
	/// When true, InitLevelData marks the object DontDestroyOnLoad and OnLevelWasLoaded rebinds it
	/// to the next level; when false, the next load destroys it.
	/// </summary>
	public virtual  bool SpanMultipleLevels { get { return false; } }
	
	public abstract int SilkThreadsAtStart{ get; }
	public abstract int MPSilkThreadsAtStart{ get; }
	public abstract int MaxSilkCount { get; }

	/// <summary>
	/// The low-silk warning fires once silk drops below this count; with 6, having 5 threads warns
	/// and having 6 does not.
	/// </summary>
	protected virtual  int DisplayLowSilkBelowRemaining { get { return 6; } }
	protected virtual  bool DisplayOutOfSilk { get { return true; } }

	/// <summary>
	/// Unity callback after a scene load, acted on only by an instance that has already been
	/// through InitLevelData. A spanning mode finds the object tagged GameLevel and links its
	/// LevelData to this mode in both directions, while any other mode destroys its own object so
	/// it never outlives its level.
	/// </summary>
	void OnLevelWasLoaded(int level)
	{
		if (m_HasBeenInitialized)
		{				
			if(SpanMultipleLevels)
			{
				// HACK!!! This is very stupid -> But apparently Unity does not override old tag stuff when this game mode goes from prev to this level.
				// Since this Game Level SHOULD have a currentgamemode, we find it with a tag. This could have different behavior later.
				GameObject game_level_obj = GameObject.FindGameObjectWithTag("GameLevel");
				if(game_level_obj)
				{	LevelData new_level_data = game_level_obj.GetComponent<LevelData>();
					if(new_level_data)
					{
						new_level_data.CurrentGameMode = this; // replace the old one? Not sure how the subscription would be reset here...
						m_pLevelData = new_level_data;
					}
				}
			}
			else
			{	Destroy(gameObject); // If this game mode is destroyed, it should REALLY ... be destroyed.
			}
		}
	}
	
	/// <summary>
	/// Hook that runs once per instance, from the first InitLevelData, before m_HasBeenInitialized
	/// is set.
	/// </summary>
	public virtual void InitGameMode()
	{
	}

	/// <summary>
	/// Per-level setup, called for every level this mode serves. It clears the silk warning flags,
	/// the rank and the time-left flags and sets the state back to Update, but leaves scores,
	/// multipliers and frenzy state untouched. It then refreshes the HUD score texts and records
	/// the weather and time conditions played.
	/// </summary>
	public virtual void InitLevelData(LevelData data)
	{
		m_pLevelData = data;
		
		//reset state
		levelResetting = false;
		P1_didDisplayOutOfSilk = false;
		P2_didDisplayOutOfSilk = false;
		P1_didDisplayLowSilk = false;
		P2_didDisplayLowSilk = false;
		m_SocietyRank = SocietyRank.RANK_1_SEARCHER;
        // Sort list of timeLeftMessages by timeLeft
        timeLeftMessages = timeLeftMessages.OrderBy((timeLeftMessage) => timeLeftMessage.timeLeft).ToArray();
		// Infinity lies above every threshold, so every Displayed flag is cleared.
		ResetTimeLeftStatusMessages(float.PositiveInfinity);
		
		currentState = GameModeState.Update;
		
		// InitGameMode runs once per instance, even when a spanning mode is set up again for later
		// levels.
		if (!m_HasBeenInitialized)
		{
			InitGameMode();
		}
		m_HasBeenInitialized = true;

		if(SpanMultipleLevels)
		{
			// Keeps the object alive through the next scene load, so OnLevelWasLoaded can hand it
			// the new LevelData.
			DontDestroyOnLoad(this);
		}

		HUDManager.Singleton.ResetAllScoreText(this);
		HUDManager.Singleton.ResetAllScoreMultiplierText(this);

		TrackConditionsPlayed();
	}

	/// <summary>
	/// Sets one quest flag for whichever of the four day/night and clear/rainy combinations is
	/// current; any other combination sets none, and a missing GameConditions component is skipped.
	/// </summary>
	private void TrackConditionsPlayed()
	{
		GameConditions game_conditions = GameEngine.Singleton.GetComponent<GameConditions>();

		if(game_conditions)
		{
			if(game_conditions.CurrentTime == Condition_Time.DAY && game_conditions.CurrentWeather == Condition_Weather.CLEAR)
			{
				QuestFlags.SetUnlocked(QuestFlag.PLAYED_CLEAR_DAY, true);
			}
			else if(game_conditions.CurrentTime == Condition_Time.NIGHT && game_conditions.CurrentWeather == Condition_Weather.CLEAR)
			{
				QuestFlags.SetUnlocked(QuestFlag.PLAYED_CLEAR_NIGHT, true);
			}
			else if(game_conditions.CurrentTime == Condition_Time.DAY && game_conditions.CurrentWeather == Condition_Weather.RAINY)
			{
				QuestFlags.SetUnlocked(QuestFlag.PLAYED_RAINY_DAY, true);
			}
			else if(game_conditions.CurrentTime == Condition_Time.NIGHT && game_conditions.CurrentWeather == Condition_Weather.RAINY)
			{
				QuestFlags.SetUnlocked(QuestFlag.PLAYED_RAINY_NIGHT, true);
			}
		}
	}

	/// <summary>
	/// Runs once per instance about five seconds into play: unlocks the traveller achievement once
	/// all four condition flags are set, then checks death variety.
	/// </summary>
	private void CheckLevelStartAchievements()
	{
		if (QuestFlags.Unlocked(QuestFlag.PLAYED_CLEAR_DAY) &&
			QuestFlags.Unlocked(QuestFlag.PLAYED_CLEAR_NIGHT) &&
			QuestFlags.Unlocked(QuestFlag.PLAYED_RAINY_DAY) &&
			QuestFlags.Unlocked(QuestFlag.PLAYED_RAINY_NIGHT))
		{
			BrasaVik.AchievementsManager.Singleton.UnlockAchievement("achievement_traveller");
		}
		
		CheckDeathAchievements();
	}
	
	/// <summary>
	/// Counts how many of seven death-type session flags are set; two or more distinct types unlock
	/// the achievement, so one drowning plus one fall is enough, while any number of deaths of a
	/// single type is not.
	/// </summary>
	private void CheckDeathAchievements()
	{
		int num_death_types = 0;
		if (Metrics.Singleton.GetSessionStatData_Bool("DIED_DEFAULT")) { num_death_types = num_death_types + 1; }
		if (Metrics.Singleton.GetSessionStatData_Bool("DIED_DROWNED")) { num_death_types = num_death_types + 1; }
		if (Metrics.Singleton.GetSessionStatData_Bool("DIED_ELECTROCUTION")) { num_death_types = num_death_types + 1; }
		if (Metrics.Singleton.GetSessionStatData_Bool("DIED_CRUSHED")) { num_death_types = num_death_types + 1; }
		if (Metrics.Singleton.GetSessionStatData_Bool("DIED_ACID")) { num_death_types = num_death_types + 1; }
		if (Metrics.Singleton.GetSessionStatData_Bool("DIED_FALLING")) { num_death_types = num_death_types + 1; }
		if (Metrics.Singleton.GetSessionStatData_Bool("DIED_OLDAGE")) { num_death_types = num_death_types + 1; }

		if (num_death_types >= 2)
		{
			BrasaVik.AchievementsManager.Singleton.UnlockAchievement("achievement_morbidfascination");
		}
	}
	
	/// <summary>
	/// The achievement countdown uses scaled Time.deltaTime, so it does not advance while timeScale
	/// is 0.
	/// </summary>
	private void Update()
	{
		switch (currentState)
		{
		case GameModeState.Update:
			UpdateGameModeRules();
			
			if (!achievements_checked)
			{
				time_before_achievement_check -= Time.deltaTime;
				if (time_before_achievement_check < 0.0f)
				{
					achievements_checked = true;
					CheckLevelStartAchievements();
				}
			}
			
			break;

		case GameModeState.PreGameOverUI:
			UpdatePreGameOverUI();
			break;
			
		case GameModeState.GameOverUI:
			UpdateGameOverUI();
			break;
		}
	}

	/// <summary>
	/// Ticks the timer of the active scoring system, then drives the silk warnings. Co-op checks
	/// every spider and posts its messages on that spider at once. Single player looks only at the
	/// first spider, schedules a text message for out of silk and defers the low-silk message
	/// through a coroutine. In single player with no spiders, no silk checks run.
	/// </summary>
	public virtual void UpdateGameModeRules()
	{
		switch (scoring_system)
		{
		case ScoringSystem.v2_Frenzy:
			UpdateFrenzyTimer();
			break;
		
		case ScoringSystem.v3_Standard:
			UpdateTackleMultiplierTimer();
			break;
		
		default:
			break;
		}	

		if (m_pLevelData.IsCoopMode())
		{
			foreach (Spider S in m_pLevelData.AllSpiders)
			{
				//out of silk
                if (S.RemainingSilkThreads <= 0)
                {
					if (S.IsPlayerOne && !P1_didDisplayOutOfSilk)
					{
						P1_didDisplayOutOfSilk = true;
						HUDManager.Singleton.PlaySpiderStatusMessage(S, "HUD_OUT_OF_SILK", false);
					}
					else if (S.IsPlayerTwo && !P2_didDisplayOutOfSilk)
					{
						P2_didDisplayOutOfSilk = true;
						HUDManager.Singleton.PlaySpiderStatusMessage(S, "HUD_OUT_OF_SILK", false);
					}

					// The must-feed warning is set every frame while silk is zero or below, and
					// cleared every frame otherwise.
					HUDManager.Singleton.SetMustFeedWarningEnabled(S, true);
				}
				else
				{
					if (S.IsPlayerOne)
					{
						P1_didDisplayOutOfSilk = false;
					}
					else if (S.IsPlayerTwo)
					{
						P2_didDisplayOutOfSilk = false;
					}

					HUDManager.Singleton.SetMustFeedWarningEnabled(S, false);
				}
				
				//low silk
                if (S.RemainingSilkThreads >= DisplayLowSilkBelowRemaining)
                {
					//reset display warning when above the low threshold so the player gets warned again
					if (S.IsPlayerOne)
					{
						P1_didDisplayLowSilk = false;
					}
					else if (S.IsPlayerTwo)
					{
						P2_didDisplayLowSilk = false;
					}
				}
                else if (S.IsPlayerOne && !P1_didDisplayLowSilk)
                {
                    P1_didDisplayLowSilk = true;
                    HUDManager.Singleton.PlaySpiderStatusMessage(S, "HUD_LOW_SILK", false);
                }
                else if (S.IsPlayerTwo && !P2_didDisplayLowSilk)
                {
                    P2_didDisplayLowSilk = true;
                    HUDManager.Singleton.PlaySpiderStatusMessage(S, "HUD_LOW_SILK", false);
                }
			}
		}
		else
		{
			// Guards the index below, since single player reads AllSpiders[0] directly.
			if (m_pLevelData.AllSpiders.Count > 0)
			{
				Spider S = m_pLevelData.AllSpiders[0];

				//out of silk
                if (S.RemainingSilkThreads <= 0)
                {
					if (!P1_didDisplayOutOfSilk)
					{
						P1_didDisplayOutOfSilk = true;

						HUDManager.Singleton.ScheduleStatusMessage(
								StatusMessageType.TEXT_MESSAGE,
								"HUD_OUT_OF_SILK",
								StatusMessagePlaytime.WHENEVER);
					}
					HUDManager.Singleton.SetMustFeedWarningEnabled(S, true);
				}
				else
				{
					P1_didDisplayOutOfSilk = false;

					HUDManager.Singleton.SetMustFeedWarningEnabled(S, false);
				}
				
				//low silk
                if (S.RemainingSilkThreads >= DisplayLowSilkBelowRemaining)
                {
					//reset display warning when above the low threshold so the player gets warned again
					P1_didDisplayLowSilk = false;
				}
                else if (!P1_didDisplayLowSilk)
                {
                    P1_didDisplayLowSilk = true;
                    // The flag is set first, so only one coroutine starts per dip below the
                    // threshold.
                    StartCoroutine(PlayLowSilkInASecond());
                }
			}
		}
	}

	/// <summary>
	/// Waits 0.55 s of scaled time, then checks again that a game level is loaded and silk is still
	/// low before scheduling the small message, so a refill during the wait drops it.
	/// </summary>
	private IEnumerator PlayLowSilkInASecond()
	{
		yield return new WaitForSeconds(0.55f);

		if (m_pLevelData != null && GameEngine.GetCurrentSceneType() == SceneType.GAME_LEVEL)
		{
			Spider S = m_pLevelData.AllSpiders[0];

			if (S.RemainingSilkThreads < DisplayLowSilkBelowRemaining)
			{
				HUDManager.Singleton.ScheduleStatusMessage(
					StatusMessageType.TEXT_MESSAGE_SMALL, 
					"HUD_LOW_SILK", 
					StatusMessagePlaytime.WHENEVER);
			}
		}
	}
	
	/// <summary>
	/// Waits in real time for a dying spider to settle. The first death behaviour, other than old
	/// age, that reports a settled position starts the reset_level_realtime countdown; settling at
	/// realtime 50 with the default 3 s resets at 53. An unsettled one past reset_level_max_time
	/// sends the state straight to GameOverUI.
	/// </summary>
	public virtual void UpdatePreGameOverUI()
	{
		if (!spider_at_rest)
		{
			foreach (Spider S in m_pLevelData.AllSpiders)
			{
				SpiderBehavior_Death B = (S.GetCurrentBehavior() as SpiderBehavior_Death);
				if (B)
				{					
					if (S.DeathType == Spider.DamageType.OLDAGE)
					{
						continue;
					}
					
					if (B.PositionSettled)
					{
						spider_at_rest = true;
						reset_level_at_time = Time.realtimeSinceStartup + reset_level_realtime;
					}
					else if (Time.realtimeSinceStartup >= reset_level_max_time)
					{
						//force reset, never let it get stuck
						reset_level_at_time = float.PositiveInfinity;
						currentState = GameModeState.GameOverUI;
					}
				}
			}
		}
		else if (Time.realtimeSinceStartup >= reset_level_at_time)
		{
			//spiders at rest, proceed to reset the level
			reset_level_at_time = float.PositiveInfinity; //prevent looping
			currentState = GameModeState.GameOverUI;
		}
	}
	
	/// <summary>
	/// Requests the reload, then destroys this game mode's object in the same frame.
	/// </summary>
	protected virtual void UpdateGameOverUI()
	{
		RestartCurrentLevel();
		
		Destroy(gameObject);
	}
	
	/// <summary>
	/// Sides are vertices minus virtual threads, floored at 3: 7 vertices with 2 virtual threads
	/// give 5 sides and 100 points, and more than 10 sides score 0.
	/// </summary>
	public virtual int GetScoreForWeb(SpiderWeb web)
	{
        // we must determine how many tethers are not formed, because they should not count toward the number of vertices in the web
        int uninferredThreads = web.NumVirtualThreads;
		
		// calculate the final score to be added
        int polySides = Mathf.Max(3, web.Poly.NumVerts - uninferredThreads);
        int baseScore = 0;
        switch (polySides)
        {
            case 3:
                baseScore = 10;
                break;
            case 4:
                baseScore = 50;
                break;
            case 5:
                baseScore = 100;
                break;
            case 6:
                baseScore = 250;
                break;
            case 7:
                baseScore = 1000;
                break;
            case 8:
                baseScore = 2500;
                break;
            case 9:
                baseScore = 4000;
                break;
            case 10:
                baseScore = 5000;
                break;
            default:
                baseScore = 0;
                break;
        }

		return baseScore;
	}
	
	/// <summary>
	/// The raw per-insect value before any multiplier.
	/// </summary>
	int GetBaseScoreForInsect(Insect eaten_insect)
	{
		return eaten_insect.ScoreValue;
	}
	
	/// <summary>
	/// Sets levelResetting first so NotifyLevelClear stays silent from here on. It then unpauses,
	/// restores normal time after the death slow-down, reports the abort and reloads the scene by
	/// its loaded name.
	/// </summary>
	public virtual void RestartCurrentLevel()
	{
		levelResetting = true;
		GameEngine.Singleton.SetGamePaused(false, this);

		Time.timeScale = 1.0f;    // in case we're paused

		GameEngine.NotifyLevelAborted();
						
		HUDManager.Singleton.TransitionAndLoadLevel(Application.loadedLevelName);
	}
	
	/// <summary>
	/// v2_Frenzy multiplies the frenzy and web multipliers, so frenzy 2 with web 3 gives 6;
	/// v3_Standard takes the tackle multiplier for non-web insects and the web multiplier for
	/// anything else; other systems use 1.
	/// </summary>
	int GetCurrentTotalMultiplier(ScoreType score_type, int this_global_multiplier, int this_web_multiplier, int this_tackle_multiplier)
	{
		switch (scoring_system)
		{
			
		// Multiply Frenzy * Web
		case ScoringSystem.v2_Frenzy:
			return this_global_multiplier * this_web_multiplier;
		
		// if it's within a web, return the web multiplier. If it's not, return the tackle multiplier
		case ScoringSystem.v3_Standard:
			if(score_type == ScoreType.NON_WEB_INSECT_EATEN)
				return this_tackle_multiplier;
			return this_web_multiplier;
		
		default:
			return 1;
		}
	}
	
	/// <summary>
	/// Scores with the multipliers as they stand before this insect, then raises them. The first
	/// web insect therefore scores at x1 and lifts the web multiplier to 2 for the next one. Under
	/// v3_Standard, a 100-point non-web insect at tackle 3 scores 300.
	/// </summary>
	public virtual void NotifyInsectEaten(Spider eating_spider, Insect eaten_insect, int num_bugs_this_web_crawl, ScoreType score_type)
	{
		int base_score = GetBaseScoreForInsect(eaten_insect);

		int this_global_multiplier = GetCurrentGlobalMultiplier(eating_spider);
		int this_web_multiplier = GetCurrentWebMultiplier(eating_spider);
		int this_tackle_multiplier = GetCurrentTackleMultiplier(eating_spider);
		int this_total_multiplier = GetCurrentTotalMultiplier(score_type, this_global_multiplier, this_web_multiplier, this_tackle_multiplier);
		int this_score = base_score * this_total_multiplier;

		if (scoring_system == ScoringSystem.v2_Frenzy)
			print("FRENZY MODE SCORE [" + eaten_insect + "] = [" + this_score.ToString() + "] = [Base: " + base_score.ToString() + " * Web Mult: " + this_web_multiplier.ToString() + " * Frenzy: " + this_global_multiplier.ToString() + "]");
		else
			print("STANDARD MODE SCORE [" + eaten_insect + "] = [" + this_score.ToString() + "] = [Base: " + base_score.ToString() + " * Web Mult: " + this_web_multiplier.ToString() + " * Tackle: " + this_tackle_multiplier.ToString() + "]");
		AddScoreForSpider(eating_spider, this_score);

		// order is important here, because GetCurrentWebMultiplier in UpdateUIForScore assumes
		// the multipliers have already been incremented
		UpdateScoreModifiersForInsect(eating_spider, eaten_insect, score_type);
		UpdateUIForScore(eating_spider, this_score, base_score, this_total_multiplier, score_type);
        UpdateTastiestInsect(eaten_insect, this_score);

		// ACHIEVEMENTS
		UpdateInsectScoreHistory(eaten_insect, this_score);
		CheckInsectHistoryAchievements();
		UpdateInsectDiscovered(eaten_insect);

		// RANKING
		UpdateRank();
	}

	/// <summary>
	/// A count of zero for this insect type in the metrics triggers the HUD's discovery notice.
	/// </summary>
	void UpdateInsectDiscovered(Insect eaten_insect)
	{
		InsectTypeData eaten_insect_type_data = InsectLibrary.Singleton.GetInsectTypeByID(eaten_insect.insect_type_id);
		int num_of_this_eaten = Metrics.GetNumInsectsEatenByType(eaten_insect_type_data);

        if (num_of_this_eaten == 0)
		{
			HUDManager.Singleton.NotifyInsectDiscovered(eaten_insect.insect_type_id);
		}
	}
	
	/// <summary>
	/// When the HUD reports score as disabled, the points are dropped, yet the UI, rank and
	/// achievement steps after it still use the computed score. Any spider that is not player one
	/// is credited to player two.
	/// </summary>
	void AddScoreForSpider(Spider S, int score_to_add)
	{
		if(HUDManager.Singleton.IsScoreDisabled())
			return;
		
		if(S.IsPlayerOne)
			m_CurrentScore_P1 += score_to_add;
		else
			m_CurrentScore_P2 += score_to_add;
	}
	
	/// <summary>
	/// Shows the player's running total, animates the base score with its multiplier and refreshes
	/// the multiplier text, which by then reflects the increment made for this insect.
	/// </summary>
	void UpdateUIForScore(Spider eating_spider, int this_score, int base_score, int this_multiplier, ScoreType score_type)
	{
	    if (eating_spider.IsPlayerOne) {
	        HUDManager.Singleton.SetHUDScore(eating_spider, m_CurrentScore_P1);
	    } else {
	        HUDManager.Singleton.SetHUDScore(eating_spider, m_CurrentScore_P2);
	    }

        HUDManager.Singleton.PlayScoreAnimation(eating_spider, base_score, this_multiplier, score_type);
		HUDManager.Singleton.UpdateScoreMultiplierText(eating_spider, this);
	}
	
	/// <summary>
	/// Under frenzy, web insects grow the web multiplier and any other insect starts a frenzy; the
	/// extra 3 s applies only if frenzy was already on, so the insect that starts one leaves the
	/// timer at exactly 10 s.
	/// </summary>
	void UpdateScoreModifiersForInsect(Spider eating_spider, Insect eaten_insect, ScoreType score_type)
	{
		switch (scoring_system)
		{
		case ScoringSystem.v2_Frenzy:
			bool was_frenzy_active = eating_spider.IsPlayerOne ? P1_is_frenzy_active : P2_is_frenzy_active;
			
			if (score_type == ScoreType.WEB_INSECT_EATEN)
			{
				IncrementWebMultiplier(eating_spider, eaten_insect);
			}
			else
			{
				ActivateFrenzy(eating_spider);
			}
			
			// We should not tally extra time for frenzy into the execution frenzy
			if (was_frenzy_active)
			{
				AddToFrenzyTimer(eating_spider, kFrenzyTimePerInsect);
			}
			
			break;
			
		case ScoringSystem.v3_Standard:
			
			// Web and non-web insects each raise only their own multiplier; any other score type
			// changes neither.
			if (score_type == ScoreType.WEB_INSECT_EATEN)
			{
				IncrementWebMultiplier(eating_spider, eaten_insect);
			}
			
			if(score_type == ScoreType.NON_WEB_INSECT_EATEN)
			{
				IncrementTackleMultiplier(eating_spider, eaten_insect);
			}
			
			break;
		}
	}

    /// <summary>
    /// The session record is always told, while the per-level maximum only moves on a strictly
    /// higher score.
    /// </summary>
    void UpdateTastiestInsect(Insect eaten_insect, int this_score)
    {
        SaveManager.Singleton.CurrentSession.UpdateTastiestInsect(eaten_insect, this_score);

        if (this_score > max_insect_score_for_level)
        {
            max_insect_score_for_level = this_score;
			tastiest_insect_name = eaten_insect.InsectType.name_string_id;
        }
    }

    public string GetTastiestInsectID() {
		return tastiest_insect_name;
    }

    public int GetTastiestInsectValue() {
		return max_insect_score_for_level;
    }
	
	/// <summary>
	/// Clears only the running scores; multipliers, base, final and rank stay as they are.
	/// </summary>
	public void ResetCurrentLevelScore()
	{
		m_CurrentScore_P1 = 0;
		m_CurrentScore_P2 = 0;
	}
	
	/// <summary>
	/// Scores each web on its own with global times web multiplier, whatever the scoring system; a
	/// 6-sided web at web multiplier 2 gives 500. Creating a web never changes the multipliers,
	/// though rank and achievements are checked after each web.
	/// </summary>
	public virtual void NotifyWebsCreated(Spider spider, List<SpiderWeb> webs) {
		foreach (SpiderWeb web in webs) {
            int base_score = GetScoreForWeb(web);
			int this_global_multiplier = GetCurrentGlobalMultiplier(spider);
			int this_web_multiplier = GetCurrentWebMultiplier(spider);
			int this_total_multiplier = this_global_multiplier * this_web_multiplier;
			int this_score = base_score * this_total_multiplier;

            int polySides = Mathf.Max(3, web.Poly.NumVerts - web.NumVirtualThreads);
            print("SCORE [WEB / " + polySides.ToString() + " SIDES] = [" + this_score.ToString() +
                "] = [Base: " + base_score.ToString() + " * Web Mult: " +
                  GetCurrentWebMultiplier(spider).ToString() + " * Global: " + GetCurrentGlobalMultiplier(spider).ToString() + "]");
			
			AddScoreForSpider(spider, this_score);
			UpdateUIForScore(spider, this_score, base_score, this_total_multiplier, ScoreType.WEB_SCORE);
			
			if(web.StrongWeb)
				HUDManager.Singleton.NotifyStrongWebCreated(web, 0);
			
			CheckWebCreationAchievements(spider, web, polySides);
			UpdateRank();
		}
	}

	/// <summary>
	/// bestlaidplans fires when the web multiplier is exactly 5 at creation, whatever
	/// MaxWebCrawlScoreMultiplier is set to; the side counts come from the same formula as
	/// GetScoreForWeb.
	/// </summary>
	void CheckWebCreationAchievements(Spider spider, SpiderWeb web, int num_sides)
	{
		if(GetCurrentWebMultiplier(spider) == 5)
			BrasaVik.AchievementsManager.Singleton.UnlockAchievement("achievement_bestlaidplans");
		
		if(num_sides >= 6 && spider.LastJumpWasFromWeb && spider.CurrentSpiderWeb != null)
			BrasaVik.AchievementsManager.Singleton.UnlockAchievement("achievement_architect");
		
		if(num_sides == 6)
			BrasaVik.AchievementsManager.Singleton.UnlockAchievement("achievement_hexagon");

		if(num_sides >= 8 && !web.StrongWeb)
			BrasaVik.AchievementsManager.Singleton.UnlockAchievement("achievement_straighteight");
	}
	
	/// <summary>
	/// Shows the clear message and informs metrics only during live play: nothing happens without a
	/// HUD, during a reset, while a level loads or while the app shuts down.
	/// </summary>
	public virtual void NotifyLevelClear()
	{
		if (HUDManager.Singleton != null &&
			!levelResetting &&
			!GameEngine.s_bLevelLoading &&
			!GameEngine.s_bAppShuttingDown &&
			!Application.isLoadingLevel)	//TEMPHACK: I think this is a bug when the level is not complete but HUDManager.Singleton != null!  Quitting to Title Screen
		{
			HUDManager.Singleton.DisplayLevelClearMessage();
			Metrics.Singleton.NotifyLevelClear();
		}
	}

	public virtual void UnlockNextAvailableLevels()
	{
	}

	/// <summary>
	/// Returns true once this mode is finished, and later calls return true at once. A spanning
	/// mode instead strips its children and every component other than its Transform and GameMode,
	/// then untags and renames itself so the tag lookup in OnLevelWasLoaded does not find it; it
	/// returns false and stays in the Update state.
	/// </summary>
	public virtual bool NotifyLevelComplete()
	{
		if(currentState == GameMode.GameModeState.LevelComplete)
			return true;

		if(SpanMultipleLevels)
		{
			gameObject.tag = "Untagged";
			name = "GameMode_Continued";

			foreach(Transform child in transform)
			{
				Destroy(child.gameObject);
			}

			foreach(Component component in GetComponents(typeof(Component)))
			{
				// Keep this Component if: It's transform, or is not the DestroyedGameMode.
				if(!(component is Transform) && !(component is GameMode))
					Destroy(component);
			}

			return false;
		}
		else
		{
			currentState = GameMode.GameModeState.LevelComplete;
			return true;
		}
	}

	/// <summary>
	/// Always 1.0, so CalculateFinalLevelScore leaves base scores unchanged.
	/// </summary>
	private float GetTimeBonusMultiplier()
	{
		return 1.0f;
	}
		
	/// <summary>
	/// Runs once per instance. It copies current scores into base, scales them by the time bonus
	/// and truncates toward zero, so 1234 at 1.0 stays 1234. The debug flag lifts only player one's
	/// score, from below 1 to 1, and the rank stats are then written.
	/// </summary>
	public void CalculateFinalLevelScore(bool debugCompleteLevel = false)
	{
		if(bFinalLevelScoreCalculated)
			return;
		
		bFinalLevelScoreCalculated = true;
		
		m_TimeBonusMultiplier = GetTimeBonusMultiplier();

		m_BaseLevelScore_P1 = m_CurrentScore_P1;
		m_BaseLevelScore_P2 = m_CurrentScore_P2;

		m_FinalLevelScore_P1 = (int)(m_BaseLevelScore_P1 * m_TimeBonusMultiplier);
		m_FinalLevelScore_P2 = (int)(m_BaseLevelScore_P2 * m_TimeBonusMultiplier);
		
		if(debugCompleteLevel && (m_FinalLevelScore_P1 < 1))
		{
			m_BaseLevelScore_P1 = 1;
			m_FinalLevelScore_P1 = 1;
		}
		
		TrackSocietyRankStats();
	}
	
	/// <summary>
	/// Runs once per instance because of bGameOver: it slows time, kills every spider with the
	/// given death type, sets the real-time settle deadline and switches to PreGameOverUI.
	/// </summary>
	public virtual void GameOver(Spider.DamageType death_type = Spider.DamageType.DEFAULT)
	{
		if(bGameOver)
			return;

		bGameOver = true;
		Time.timeScale = death_slow_down_time;

        // Kill this spider...
		foreach (Spider S in m_pLevelData.AllSpiders)
		{
			S.Die(death_type);
		}
				
		reset_level_max_time = Time.realtimeSinceStartup + max_time_wait_settle;			
		currentState = GameMode.GameModeState.PreGameOverUI;
	}

	/// <summary>
	/// Re-arms spent warnings whose threshold is below newTime; going from 10 to 40 s left lets the
	/// 30, 15 and shorter messages show again, while 60 stays spent.
	/// </summary>
	protected void ResetTimeLeftStatusMessages(float newTime)
	{
		for (int i = 0; i < timeLeftMessages.Length; ++i)
		{
			if (timeLeftMessages[i].Displayed && timeLeftMessages[i].timeLeft < newTime)
			{
				timeLeftMessages[i].Displayed = false;
			}
		}
	}
	
	/// <summary>
	/// Takes the smallest threshold at or above secondsLeft, which is why the array must be sorted
	/// ascending, and shows it only if it is within one second; either way the loop stops at that
	/// first match. At 4.3 s left it matches 5, which is 0.7 away, so the five-second message plays
	/// once; at 10 s it matches 15, which is 5 away, so nothing shows.
	/// </summary>
	protected void DisplayStatusTimeLeftBeforeDead(float secondsLeft)
	{
		for (int i = 0; i < timeLeftMessages.Length; ++i)
		{
			if (secondsLeft <= timeLeftMessages[i].timeLeft)
			{
				// Reject if greater than a second
				if (timeLeftMessages[i].timeLeft - secondsLeft > 1)
				{
				}
				else
				{
					if (!timeLeftMessages[i].Displayed)
					{
						timeLeftMessages[i].Displayed = true;
						if (timeLeftMessages[i].useCustomColor)
						{
							HUDManager.Singleton.ScheduleStatusMessage(
								StatusMessageType.TEXT_MESSAGE,
								timeLeftMessages[i].key,
								timeLeftMessages[i].customColor,
								StatusMessagePlaytime.FORCE_NOW);
						}
						else
						{
							HUDManager.Singleton.ScheduleStatusMessage(
								StatusMessageType.TEXT_MESSAGE,
								timeLeftMessages[i].key,
								StatusMessagePlaytime.FORCE_NOW);
						}
					}
				}

				break;
			}
		}
	}
		
	public int GetMultiplierWeb() { return RO_web_crawl_multiplier; }
	
	/// <summary>
	/// Per-player web multiplier; any spider that is not player one reads player two's value.
	/// </summary>
	public int GetCurrentWebMultiplier(Spider spider) {
		return spider.IsPlayerOne ? P1_current_web_multiplier : P2_current_web_multiplier;
	}
	
	public int GetCurrentTackleMultiplier(Spider spider) {
		return spider.IsPlayerOne ? P1_current_tackle_multiplier : P2_current_tackle_multiplier;
	}
	
	/// <summary>
	/// The max-multiplier notice fires only on the step into the cap, such as 4 to 5 with the
	/// default, not for later insects that stay at 5, and only while the HUD is in standard play
	/// mode.
	/// </summary>
	void IncrementWebMultiplier(Spider eating_spider, Insect eaten_insect) {
	
        int oldWebMultiplier = eating_spider.IsPlayerOne ? P1_current_web_multiplier : P2_current_web_multiplier;

        if (eating_spider.IsPlayerOne) {
			P1_current_web_multiplier = Mathf.Min(MaxWebCrawlScoreMultiplier, P1_current_web_multiplier + 1);
		} else {
			P2_current_web_multiplier = Mathf.Min(MaxWebCrawlScoreMultiplier, P2_current_web_multiplier + 1);
		}

        int newWebMultiplier = eating_spider.IsPlayerOne ? P1_current_web_multiplier : P2_current_web_multiplier;

        if (newWebMultiplier == MaxWebCrawlScoreMultiplier && oldWebMultiplier == MaxWebCrawlScoreMultiplier - 1 &&
            HUDManager.Singleton.IsInStandardPlayMode())
        {
            HUDManager.Singleton.NotifyMaxWebMultiplier(eating_spider);
        }
	}
	
	
	/// <summary>
	/// The timer refills even at the cap, so steady tackling keeps the multiplier from running out.
	/// </summary>
	void IncrementTackleMultiplier(Spider eating_spider, Insect eaten_insect)
	{
		if (eating_spider.IsPlayerOne)
		{
			P1_current_tackle_multiplier = Mathf.Min(tackle_multiplier_max, P1_current_tackle_multiplier + 1);
			P1_tackle_multiplier_timer = tackle_multiplier_timer_max;
		}
		else
		{
			P2_current_tackle_multiplier = Mathf.Min(tackle_multiplier_max, P2_current_tackle_multiplier + 1);
			P2_tackle_multiplier_timer = tackle_multiplier_timer_max;
		}
	}

	/// <summary>
	/// Returns early, without a HUD update, when the multiplier is already 1 or the spider is
	/// neither player.
	/// </summary>
	public void ResetWebMultiplier(Spider S)
	{
		if (S.IsPlayerOne && P1_current_web_multiplier > 1)
		{
			P1_current_web_multiplier = 1;
			HUDManager.Singleton.NotifyResetWebMultiplier(S);
		}
		else if (S.IsPlayerTwo && P2_current_web_multiplier > 1)
		{
			P2_current_web_multiplier = 1;
			HUDManager.Singleton.NotifyResetWebMultiplier(S);
		}
		else
		{
			return;
		}
		
		HUDManager.Singleton.UpdateScoreMultiplierText(S, this);
	}
	
	/// <summary>
	/// Always refreshes the HUD text and leaves the tackle timer as it is.
	/// </summary>
	public void ResetTackleMultiplier(Spider S)
	{
		if (S.IsPlayerOne)
		{
			if(P1_current_tackle_multiplier > 1)
			{
				P1_current_tackle_multiplier = 1;
			}
		}
		else if (S.IsPlayerTwo)
		{
			if (P2_current_tackle_multiplier > 1)
			{
				P2_current_tackle_multiplier = 1;
			}
		}
		
		HUDManager.Singleton.UpdateScoreMultiplierText(S, this);
	}
	
	public bool IsFrenzyActive(Spider S)
	{
		return S.IsPlayerOne ? P1_is_frenzy_active : P2_is_frenzy_active;
	}

	/// <summary>
	/// Only an active frenzy under v2_Frenzy gives anything other than 1.
	/// </summary>
	public int GetCurrentGlobalMultiplier(Spider S) {
		switch (scoring_system) {
		case ScoringSystem.v2_Frenzy:
			// Multiply with frenzy
			if(S.IsPlayerOne && P1_is_frenzy_active)
			{
				return kFrenzyMultiplier;
			}
			else if(S.IsPlayerTwo && P2_is_frenzy_active)
			{
				return kFrenzyMultiplier;
			}
			break;
		case ScoringSystem.v3_Standard: 
			break;
		}

		return 1;
	}
	
	// This function returns how many seconds are left in Frenzy.
	// If the frenzy is not active for the spider, returns 0.
	public float GetFrenzyTime(Spider S)
	{
		if (S.IsPlayerOne && P1_is_frenzy_active)
			return P1_frenzy_timer;
		
		else if (S.IsPlayerTwo && P2_is_frenzy_active)
		{
			return P2_frenzy_timer;
		}
		
		return 0f;
	}
	
	/// <summary>
	/// The small threshold reports leftovers at or below zero, after the countdown, as 0.
	/// </summary>
	public float GetTackleMultiplierTime(Spider S)
	{
		if(S.IsPlayerOne && P1_tackle_multiplier_timer > 0.0001f)
			return P1_tackle_multiplier_timer;
		
		if(S.IsPlayerTwo && P2_tackle_multiplier_timer > 0.0001f)
			return P2_tackle_multiplier_timer;
		
		return 0;
	}
	
	/// <summary>
	/// An already active frenzy is not restarted; extra time comes only through AddToFrenzyTimer.
	/// </summary>
	void ActivateFrenzy(Spider spider)
	{
		if (spider.IsPlayerOne)
		{
			if(P1_is_frenzy_active)
				return;
			
			P1_is_frenzy_active = true;
			P1_frenzy_timer = kInitialFrenzyTime;
		}
		else
		{
			if(P2_is_frenzy_active)
				return;
			
			P2_is_frenzy_active = true;
			P2_frenzy_timer = kInitialFrenzyTime;
		}
		
		HUDManager.Singleton.SummonFrenzyUI(spider);
		HUDManager.Singleton.UpdateScoreMultiplierText(spider, this);
	}
	
	/// <summary>
	/// Leaves the timer value in place; GetFrenzyTime reports 0 anyway once the flag is off.
	/// </summary>
	void CancelFrenzy(Spider spider)
	{
		if (spider.IsPlayerOne)
		{
			if(P1_is_frenzy_active)
				P1_is_frenzy_active = false;
		}
		else if (spider.IsPlayerTwo)
		{
			if(P2_is_frenzy_active)
				P2_is_frenzy_active = false;
		}
		
		HUDManager.Singleton.CancelFrenzyUI(spider);
		HUDManager.Singleton.UpdateScoreMultiplierText(spider, this);
	}

	/// <summary>
	/// Sets the multiplier to 1 without checking its current value, and is called from the timer
	/// when it runs out.
	/// </summary>
	void CancelTackleMultiplier(Spider spider)
	{
		if (spider.IsPlayerOne)
		{
			P1_current_tackle_multiplier = 1;
		}
		else if (spider.IsPlayerTwo)
		{
			P2_current_tackle_multiplier = 1;
		}
		
		HUDManager.Singleton.UpdateScoreMultiplierText(spider, this);
	}

	/// <summary>
	/// Adds time only to an active frenzy and caps it, so 98 s plus 3 s gives 99 s.
	/// </summary>
	public void AddToFrenzyTimer(Spider eating_spider, float time_to_add)
	{
		if(eating_spider.IsPlayerOne && P1_is_frenzy_active)
		{
			P1_frenzy_timer = Mathf.Min(kMaxFrenzyTimer, P1_frenzy_timer + time_to_add);
		}
		else if(eating_spider.IsPlayerTwo && P2_is_frenzy_active)
		{
			P2_frenzy_timer = Mathf.Min(kMaxFrenzyTimer, P2_frenzy_timer + time_to_add);
		}
	}

	/// <summary>
	/// One spider's camera playing a cinematic pauses both players' timers for the frame. Crossing
	/// below 3 s plays the expiry warning once per countdown, because it compares the old and new
	/// timer values.
	/// </summary>
	void UpdateTackleMultiplierTimer()
	{
		// We DELAY (stop ticking down the timer) if the HUD isn't in Standard Play mode
		// But it doesn't completely shut down. This is JUST because this Stalling Multiplier
		// lasts for a relatively longer time.
		if(!HUDManager.Singleton.IsInStandardPlayMode())
			return;
		
		foreach(Spider S in m_pLevelData.AllSpiders)
		{
			if (S.camera_manager.IsPlayingCinematic())
				return;
		}
		
		foreach(Spider spider in m_pLevelData.AllSpiders)
		{
			// P1
			if (spider.IsPlayerOne)
			{
				if(P1_current_tackle_multiplier > 1 && P1_tackle_multiplier_timer > 0)
				{
					float oldTimerValue = P1_tackle_multiplier_timer;
					P1_tackle_multiplier_timer -= Time.deltaTime;
					
					if(oldTimerValue >= 3.0f && P1_tackle_multiplier_timer < 3.0f)
						HUDManager.Singleton.PlayTimedMultiplierAboutToExpireSound();
					
					if(P1_tackle_multiplier_timer <= 0)
						CancelTackleMultiplier(spider);
				}
			}
			else // P2
			{
				if(P2_current_tackle_multiplier > 1 && P2_tackle_multiplier_timer > 0)
				{
					float oldTimerValue = P2_tackle_multiplier_timer;
					P2_tackle_multiplier_timer -= Time.deltaTime;
					
					if(oldTimerValue >= 3.0f && P2_tackle_multiplier_timer < 3.0f)
						HUDManager.Singleton.PlayTimedMultiplierAboutToExpireSound();
					
					if(P2_tackle_multiplier_timer <= 0)
						CancelTackleMultiplier(spider);
				}
			}
		}
	}

	/// <summary>
	/// Only active frenzies tick; reaching zero or below cancels the frenzy and its HUD.
	/// </summary>
	void UpdateFrenzyTimer()
	{
		// We DELAY (stop ticking down the timer) if the HUD isn't in Standard Play mode
		// But it doesn't completely shut down. This is JUST because this Frenzy lasts for a relatively longer time.
		if(!HUDManager.Singleton.IsInStandardPlayMode())
			return;
		
		foreach(Spider spider in m_pLevelData.AllSpiders)
		{
			if(!IsFrenzyActive(spider))
				continue;
			
			// P1
			if (spider.IsPlayerOne)
			{
				if(P1_frenzy_timer > 0)
				{
					P1_frenzy_timer -= Time.deltaTime;
					if(P1_frenzy_timer <= 0)
						CancelFrenzy(spider);
				}
			}
			else // P2
			{
				if(P2_frenzy_timer > 0)
				{
					P2_frenzy_timer -= Time.deltaTime;
					if(P2_frenzy_timer <= 0)
						CancelFrenzy(spider);
				}
			}
		}
	}
					
	/// <summary>
	/// Rank follows both players' combined score, and a change in either direction notifies the HUD
	/// on the first spider and updates the stats and achievements.
	/// </summary>
	void UpdateRank() {
		SocietyRank calculated_rank = m_pLevelData.LevelRankConditions.GetRankForScore(CurrentScore);
		
		if (calculated_rank != m_SocietyRank)
		{
			m_SocietyRank = calculated_rank;
			
			HUDManager.Singleton.NotifyRankLevelUp(m_pLevelData.AllSpiders[0], calculated_rank);
			TrackSocietyRankStats();
			
			CheckRankAchievements();
		}
	}
	
	/// <summary>
	/// Reads the counts TrackSocietyRankStats just recomputed; the two session-count achievements
	/// are checked only at scholar or knight rank.
	/// </summary>
	void CheckRankAchievements()
	{
		if(m_SocietyRank == SocietyRank.RANK_4_KNIGHT)
		{
			BrasaVik.AchievementsManager.Singleton.UnlockAchievement("achievement_rank_knight");
		}
		
		if(m_SocietyRank == SocietyRank.RANK_3_SCHOLAR || m_SocietyRank == SocietyRank.RANK_4_KNIGHT)
		{
			if(total_session_scholar_count >= 30)
				BrasaVik.AchievementsManager.Singleton.UnlockAchievement("achievement_dedication");
			
			if(total_session_knight_count >= 30)
				BrasaVik.AchievementsManager.Singleton.UnlockAchievement("achievement_knight_eternal");
		}
	}
	
	/// <summary>
	/// Records the current rank as this level's best value, then recounts, over every level in the
	/// list, the stored bests of at least 3 and of at least 4. Three or more of the former set the
	/// quest flag.
	/// </summary>
	void TrackSocietyRankStats() {
        total_session_scholar_count = 0;
        total_session_knight_count = 0;

        // per level stats
        string key = "highest_rank_reached_" + Application.loadedLevelName;
        Metrics.Singleton.TrackStatMax(key, (int)m_SocietyRank);
        
        // lifetime stats
        LevelList level_list = GameEngine.Singleton.GetComponent<LevelList>();
        foreach (LevelListData level_list_data in level_list.levelListData) {
            string filename = level_list_data.filename;
            string key2 = "highest_rank_reached_" + filename;
            int maxRank = Metrics.Singleton.GetSessionStatData_IntMax(key2);
            if (maxRank >= 3) {
                total_session_scholar_count++;
            }

            if (maxRank >= 4) {
                total_session_knight_count++;
            }
        }

        if (total_session_scholar_count >= 3)
        {
            QuestFlags.SetUnlocked(QuestFlag.SCORE_ReachedWorld1Thresh, true);
        }
	}

	// ACHIEVEMENTS
	void UpdateInsectScoreHistory(Insect eaten_insect, int this_score) {
		// History grows for the life of this instance, each record holding the insect type, its
		// score and the scaled Time.time.
		InsectScoreRecord record = new InsectScoreRecord();
		record.insect_type = eaten_insect.InsectType;
		record.score = this_score;
		record.time_stamp = Time.time;
		
		insect_score_history.Add(record);
	}
	
	/// <summary>
	/// Sums the scores from the last 15 s of game time for one achievement. It also keeps a running
	/// total over consecutive marshfly records, which any other insect resets to 0, for another;
	/// five consecutive marshflies at 6500 each reach 32500.
	/// </summary>
	void CheckInsectHistoryAchievements() {
		int recent_score = 0;
		int plane_spider_score = 0;
		for (int i = 0; i < insect_score_history.Count; ++i) {
			InsectScoreRecord record = insect_score_history[i];
			if (Time.time - record.time_stamp < 15f)
				recent_score += record.score;
			if (record.insect_type.name_string_id == "INSECT_MARSHFLY")
				plane_spider_score += record.score;
			else plane_spider_score = 0;
			if (plane_spider_score >= 32500)
				BrasaVik.AchievementsManager.Singleton.UnlockAchievement("achievement_knight_solar");
		}
		
		if (recent_score >= 50000)
			BrasaVik.AchievementsManager.Singleton.UnlockAchievement("achievement_knight_golden");
	}
}
