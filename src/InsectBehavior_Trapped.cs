/*
 * Holds an insect caught in a spider web: it pins the insect to two web spiral points, decides
 * when it becomes edible and, if allowed, runs a break-out sequence before switching the owner to
 * a follow-up behavior. Init records the anchors and whether a break-out will happen;
 * UpdateBehavior counts down the eating immunity, repositions the insect and advances JustTrapped,
 * then optionally PlayingBreakOutAnim, then ReadyToBreakOut. A spider touch can force
 * ReadyToBreakOut for insects whose settings keep them from becoming edible. Finish frees the
 * insect and removes it from the level's edible list that MakeEdible adds it to.
 */
using UnityEngine;
using TigerForge;
using BrasaVik;

public class InsectBehavior_Trapped : InsectBehavior
{
	private TrappedState m_TrappedState;
	private float m_BreakOutTimer;
	private float m_CryForHelpTimer;
	private float m_ImmuneToEatingTimer;
	public float m_ImmuneToEatingTime;

	private bool m_bEdible;
	
	public AnimInfo breakout_anim_info;
	private float breakout_anim_timer;
	public float breakout_anim_loop_time = 5f;

	public bool can_break_out;
	private bool will_break_out;

	public float break_out_time = 1f;

	public bool break_out_weak_webs_only = true;	// webbrewlers

	public bool destroy_web_on_break_out;
	
	public InsectBehavior post_break_out_behavior;

	[HideInInspector]
	public InsectBehavior override_post_break_out_behavior;

	public bool no_break_out_when_stunned = true;
	public bool break_out_disturbed_no_destroy;

	private bool was_disturbed_during_break_out;

	private Vector3 offsetWebAnchorA;
	private int webAnchorIndexA = -1;
	private Vector3 offsetWebAnchorB;
	private int webAnchorIndexB = -1;
	
	public float PostTrappedTimeBeforeNextAttack = 2f;

	public AudioGroup break_out_audio;



	// this could be a LOT smarter for insects that only break their way through a strong web when they're struggling (e.g. lightning bugs)
	public bool only_edible_in_strong_webs;
	public bool only_trap_in_strong_webs_when_stunned;	// not pretty. calling this out specifically as a special case for cluster flies.




	protected override void Awake()
	{
		base.Awake();

		m_BreakOutTimer = 0f;
		m_TrappedState = TrappedState.JustTrapped;
		m_CryForHelpTimer = 0f;
		m_bEdible = false;
	}

	private void MakeEdible()
	{
		if (m_bEdible)
			return;

		// With both flags set, an insect not stunned when trapped never becomes edible;
		// NotifySpiderCollision makes it break out instead.
		if (no_break_out_when_stunned && break_out_disturbed_no_destroy && !GetInsect().WasStunnedWhenTrapped)
			return;

		// make them edible if they are stunned and the web is strong. also, make sure we are exactly in a strong web. yikes.
		if (only_trap_in_strong_webs_when_stunned)
		{
			if (!GetInsect().WasStunnedWhenTrapped || !GetInsect().CurrentSpiderWeb.StrongWeb)
				return;
		}

		if (only_edible_in_strong_webs && !GetInsect().CurrentSpiderWeb.StrongWeb)
			return;

		// m_bEdible guards this so the insect joins the level's edible list at most once per
		// trapping.
		GameEngine.Singleton.CurrentLevelData.AddToEdibleList(GetInsect());
		m_bEdible = true;
	}



	public override void Init()
	{
		base.Init();

		m_bEdible = false;
		// A non-positive immunity time makes the insect edible right away; otherwise
		// UpdateBehavior counts it down.
		m_ImmuneToEatingTimer = m_ImmuneToEatingTime;
		was_disturbed_during_break_out = false;
		if (m_ImmuneToEatingTimer <= 0f)
			MakeEdible();
		
		GetInsect().SetTrappedTimestamp();
		GetInsect().TurnOffJitterImmediate();

		// The break-out countdown only runs when the web passes CanBreakCurrentWeb's tests.
		if (can_break_out && CanBreakCurrentWeb())
		{
			will_break_out = true;
			m_BreakOutTimer = break_out_time;
		}
		else
		{
			will_break_out = false;
		}

		m_TrappedState = TrappedState.JustTrapped;
		ResetCryForHelpTimer();

		// The anchor indices and offsets gathered just below are what UpdateBehavior adds back
		// each frame to keep the insect riding the web.
		GetInsect().CurrentGraphEdge = null;

		// "Touch Down"
		GetInsect().CurrentSpiderWeb.GetClosestPointsAndOffsets(GetInsect().transform.position, out webAnchorIndexA, out offsetWebAnchorA, out webAnchorIndexB, out offsetWebAnchorB);
		
		GetInsect().IsStunned = false;
		GetInsect().CurrentLandingPoint = null;


		// unlock some achievements	
		if (GetInsect().CurrentSpiderWeb.NumSides == 7 && GetInsect().insect_type_id == "INSECT_SNAKEFLY")
		{
			BrasaVik.AchievementsManager.Singleton.UnlockAchievement("achievement_serpentseven");
		}

		if (GetInsect().CurrentSpiderWeb.NumSides == 9 && GetInsect().insect_type_id == "INSECT_CLUSTERFLY")
		{
			int num_clusters = GetInsect().CurrentSpiderWeb.GetNumInsectsOnWeb("INSECT_CLUSTERFLY");
			
			if (num_clusters >= 3)
				BrasaVik.AchievementsManager.Singleton.UnlockAchievement("achievement_mightynine");
		}
	
		if (GetInsect().CurrentSpiderWeb.NumSides == 10)
		{
			int num_things = GetInsect().CurrentSpiderWeb.GetNumInsectsOnWeb(string.Empty);

			if (num_things >= 10)
				BrasaVik.AchievementsManager.Singleton.UnlockAchievement("achievement_tenbyten");
		}
	}
	
	
	private void ResetCryForHelpTimer()
	{
		m_CryForHelpTimer = Random.Range(2.5f, 5f);
	}



	public override void UpdateBehavior(float deltaTime)
	{
		if (m_ImmuneToEatingTimer > 0f)
		{
			m_ImmuneToEatingTimer -= deltaTime;
			if (m_ImmuneToEatingTimer <= 0f)
				MakeEdible();
		}

		// anchor ourselves to the web spiral anchors
		Vector3 anchor_pos_A = GetInsect().CurrentSpiderWeb.GetWebSpiralPointPosition(webAnchorIndexA);
		Vector3 anchor_pos_B = GetInsect().CurrentSpiderWeb.GetWebSpiralPointPosition(webAnchorIndexB);
		Vector3 my_pos_A = anchor_pos_A + offsetWebAnchorA;
		Vector3 my_pos_B = anchor_pos_B + offsetWebAnchorB;
		// Midpoint of the two anchored positions: anchors (0,0) and (10,0) with offsets (2,0) and
		// (-2,0) give (2,0) and (8,0), so BaseLocation is (5,0).
		GetInsect().BaseLocation = (my_pos_A + my_pos_B) * 0.5f;


		// do breakout
		switch (m_TrappedState)
		{
			case TrappedState.JustTrapped:
				if (will_break_out)
				{
					m_BreakOutTimer -= deltaTime;
					// Strictly below zero, so with break_out_time 1 and 0.5-second frames the
					// timer reaches 0 on the second frame and the state changes on the third.
					if (m_BreakOutTimer < 0f)
					{
						if (breakout_anim_info.HasData())
						{
							GetInsect().StartAnim(breakout_anim_info);
							breakout_anim_timer = breakout_anim_loop_time;
							m_TrappedState = TrappedState.PlayingBreakOutAnim;
							
							break_out_audio.Play(GetAudioSource());
						}
						else
						{
							// Without break-out animation data the insect goes straight to
							// breaking out.
							m_TrappedState = TrappedState.ReadyToBreakOut;
						}
					}
				}
				break;
			case TrappedState.PlayingBreakOutAnim:
				// A looping animation never finishes on its own, so breakout_anim_loop_time bounds
				// it; a one-shot animation is waited out.
				if (breakout_anim_info.bLooping)
				{
					breakout_anim_timer -= deltaTime;
					if (breakout_anim_timer <= 0f)
					{
						m_TrappedState = TrappedState.ReadyToBreakOut;
					}
				}
				else if (GetInsect().IsCurrentAnimFinished())
				{
					m_TrappedState = TrappedState.ReadyToBreakOut;
				}
				break;
			case TrappedState.ReadyToBreakOut:
			{
				// The web is destroyed only when destroy_web_on_break_out is set, the break-out
				// was not caused by a disturbance and the web is not strong.
				if (destroy_web_on_break_out && !was_disturbed_during_break_out && GetInsect().CurrentSpiderWeb && !GetInsect().CurrentSpiderWeb.StrongWeb)
				{
					GetInsect().CurrentSpiderWeb.DestroyWeb(true, true);
				}

				SetPostBreakOutBehavior();
			}
			// Returning here skips the cry-for-help countdown while in this state.
			return;
		}



		// cry for help
		m_CryForHelpTimer -= deltaTime;
		if (m_CryForHelpTimer < 0f)
		{
			ResetCryForHelpTimer();
		}
	}


	public override void Finish()
	{
		GetInsect().SetTimeBeforeNextAttack(PostTrappedTimeBeforeNextAttack);
		GetInsect().FreeFromCurrentWeb();

		
		GameEngine.Singleton.CurrentLevelData.RemoveFromEdibleList(GetInsect());
		GetInsect().ResetHealth();
	}

	bool CanBreakCurrentWeb()
	{
		// Each disqualifying rule returns false; a missing web or can_break_out off also returns
		// false.
		if (can_break_out && GetInsect().CurrentSpiderWeb != null)
		{
			if (only_trap_in_strong_webs_when_stunned && GetInsect().WasStunnedWhenTrapped && GetInsect().CurrentSpiderWeb.StrongWeb)
				return false;
			if (break_out_weak_webs_only && GetInsect().CurrentSpiderWeb.StrongWeb)
				return false;
			if (no_break_out_when_stunned && GetInsect().WasStunnedWhenTrapped)
				return false;

			return true;
		}
		
		return false;
	}

	public override void NotifyWebBroken(SpiderWeb web)
	{
		// Breaks of other webs are ignored.
		if (web == GetInsect().CurrentSpiderWeb)
		{
			GetInsect().ResetRotation();
			 
			// we have to either jump away or fall, change behavior
			SetPostBreakOutBehavior();
		}
	}

	void SetPostBreakOutBehavior()
	{
		// The override, when set, wins; only the behavior's runtime type is passed to
		// SetOwnerBehavior.
		if (override_post_break_out_behavior != null)
			SetOwnerBehavior(override_post_break_out_behavior.GetType());
		else
			SetOwnerBehavior(post_break_out_behavior.GetType());
	}


	/// <summary>
	/// Every path returns false; the effect is forcing a break-out. Edible insects, those already
	/// leaving and those trapped under a second ago are left alone.
	/// </summary>
	public override bool NotifySpiderCollision(Spider spider)
	{
		// collided with a spider
		// for now, only matters if we're edible
		if (!enabled)
			return false;

		if (m_bEdible)
			return false;

		if (m_TrappedState == TrappedState.ReadyToBreakOut)
			return false;

		float time_past_trapped = GameEngine.CurrentSimTime - GetInsect().GetTrappedTimestamp();
		if (time_past_trapped < 1f)
			return false;

		// what are you doing?! there's no web here!!
		if (spider.CurrentSpiderWeb == null)
		{
			return false;
		}
		
		// These three tests mirror MakeEdible's refusals: an insect that can't become edible
		// breaks out on contact, and the disturbed flag keeps it from destroying the web.
		if (no_break_out_when_stunned && break_out_disturbed_no_destroy && !GetInsect().WasStunnedWhenTrapped)
		{
			was_disturbed_during_break_out = true;
			m_TrappedState = TrappedState.ReadyToBreakOut;
		}

		// if web doesn't meet min requirements for making me edible, do nothing
		if (only_trap_in_strong_webs_when_stunned)
		{
			if (!GetInsect().WasStunnedWhenTrapped || !GetInsect().CurrentSpiderWeb.StrongWeb)
			{
				was_disturbed_during_break_out = true;
				m_TrappedState = TrappedState.ReadyToBreakOut;
			}
		}

		if (only_edible_in_strong_webs && !GetInsect().CurrentSpiderWeb.StrongWeb)
		{
			was_disturbed_during_break_out = true;
			m_TrappedState = TrappedState.ReadyToBreakOut;
		}

		return false;
	}
}
