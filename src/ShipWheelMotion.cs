/*
 * A rotating wheel that turns while the spider walks on its graph, snaps into one of
 * m_NumSidesToClick sides, and records the sides reached as a combination lock. ApplyMove runs a
 * state machine each call: Idle, then PreTurn for a rest delay, then Turning (the speed depends on
 * which side of the wheel the spider stands), then Clicked for a pause, then Turning again.
 * SpinWheel starts Spinning from outside, and Stopped ends all motion. Each click goes through
 * ClickedToSide, which updates comboEntry and tests both combinations. Start looks up the
 * AudioSource that every sound call uses.
 */
using UnityEngine;

public class ShipWheelMotion : DynamicSpiderPath
{
    private Spider m_Spider;    // Pro tip: If this is non-null, it can become null in gameplay on scene load/reset

	/// <summary>
	/// Sets the angle of one side as 360 / m_NumSidesToClick, so the default 8 gives 45 degrees; it
	/// also wraps the side index.
	/// </summary>
	public int m_NumSidesToClick = 8;
    /// <summary>
    /// Added to the speed while the spider is to the right of the wheel and subtracted while it is
    /// to the left, so with this negative default a spider on the right drives the speed negative.
    /// </summary>
    public float m_MaxAccelerationPerSecond = -45;
    public float m_MaxRotationalSpeed = 90;
    public GameObject activateOnSolved = null;

    public float m_RestTimeBeforeMove = 2;
    public float m_TimeBetweenAutoClicks = 3f;
    public float m_SpinTime = 5;

    int m_CurrentSide = 0;
    /// <summary>
    /// Degrees about rotation_axis. The value is never wrapped, and each click snaps it to
    /// m_CurrentSide * clickRotation.
    /// </summary>
    float m_CurrentRotation = 0;
    float m_CurrentSpeed = 0;
    float m_TimeOfSpiderContact = 0;
    float m_TimeOfLastClick = 0;
    float m_SpinStartTime = 0;
    
    bool lastDirectionWasClockwise;
    
    int m_PriorSide;

    public AudioGroup SFX_MotionBegin;
    public AudioGroup SFX_MotionEnd;
    bool SFX_MotionEndPlayed = false;
    
    AudioSource m_AudioSource = null;
    enum TurningState { Idle, PreTurn, Turning, Clicked, Spinning, Stopped }
    TurningState m_TurningState = TurningState.Idle;

    /// <summary>
    /// Signed side history with slot 0 as the newest; the sign gives the direction of the run that
    /// ended there.
    /// </summary>
    private int[] comboEntry = new int[6];

    public Vector3 rotation_axis = Vector3.forward;
    
	// Use this for initialization
	protected  void Start () {
        base.Start();
        if (m_AudioSource == null)
        {
            m_AudioSource = gameObject.GetComponent<AudioSource>();
        }
	}
	
    protected  void LateUpdate()
    {
    }
    
    protected void OnDestroy()
    {
        m_AudioSource = null;
    }

    /// <summary>
    /// Returns true only on calls that rotate the mesh (Spinning or Turning), and false otherwise;
    /// nothing in this class leaves Stopped.
    /// </summary>
    public override bool ApplyMove(float deltaTime)
    {
        if (m_Spider == null)
        {
            // Finds the object tagged Spider on first use and keeps it.
            m_Spider = GameObject.FindWithTag("Spider").GetComponent<Spider>();
        }
        // Stay still if turning state says so
        if (m_TurningState == TurningState.Stopped)                            // Stopped because of solving, replay, etc.
        {
            return false;
        }
        if (m_TurningState == TurningState.Spinning)              // Just spin if spin time is active
        {
            // Turns at a fixed 270 degrees per second and ignores speed and spider. Sides are
            // tracked without snapping or calling ClickedToSide, so a spin never changes
            // comboEntry.
            m_CurrentRotation += 270f * deltaTime;
            m_MeshesRoot.transform.localRotation = Quaternion.Euler(rotation_axis*m_CurrentRotation);

            float clickRotation = 360f / m_NumSidesToClick;
            float perfectlyClicked = m_CurrentSide * clickRotation;
            // DeltaAngle returns the signed shortest difference in -180..180, so the check works
            // however large m_CurrentRotation grows.
            float rotatedSinceClicked = Mathf.DeltaAngle(perfectlyClicked, m_CurrentRotation);

            if (rotatedSinceClicked >= clickRotation)
            {
                m_PriorSide = m_CurrentSide;
                m_CurrentSide = (m_CurrentSide + 1) % m_NumSidesToClick;
            }
            else if (rotatedSinceClicked <= -clickRotation)
            {
                m_PriorSide = m_CurrentSide;
                // Adding the side count before subtracting keeps the index non-negative; with 8
                // sides, side 0 steps back to 7.
                m_CurrentSide = ((m_CurrentSide + m_NumSidesToClick - 1)) % m_NumSidesToClick;
            }

            // After m_SpinTime seconds the state returns to Idle, and the contact rules apply
            // again on the next call.
            if (Time.time - m_SpinStartTime > m_SpinTime)
            {
                m_TurningState = TurningState.Idle;
            }
            return true;
        }

        // Look for turn conditions
        if (m_Spider && m_Spider.CurrentGraphEdge && m_Spider.CurrentGraphEdge.GetStartNode().Graph == this.Graph && m_Spider.GetCurrentBehavior().GetBehaviorType() == typeof(SpiderBehavior_Walking))
        {
            // Check to start turning
            if (m_TurningState == TurningState.Idle)
            {
                // The first frame of contact stamps the time; PreTurn then waits
                // m_RestTimeBeforeMove seconds.
                m_TimeOfSpiderContact = Time.time;
                m_TurningState = TurningState.PreTurn;
            }
            else if (m_TurningState == TurningState.PreTurn && Time.time - m_TimeOfSpiderContact > m_RestTimeBeforeMove)
            {
                // There is no return here, so the turn calculation below already runs on this same
                // frame.
                m_TurningState = TurningState.Turning;
                SFX_MotionBegin.Play(m_AudioSource);
                SFX_MotionEndPlayed = false;
            }
		    
            // Do turn calculations
            if (m_TurningState == TurningState.Turning)
            {
                bool justClicked = false;
                bool justMovedClockwise = false;

                float clickRotation = 360f/m_NumSidesToClick;

                // Are we being pushed to the right?
                Vector2 directionFromWheelToSpider = m_Spider.Position2 - TSMath.Vector3_To_Vector2(m_MeshesRoot.transform.position);
                if (directionFromWheelToSpider.x > 0)
                {
                    // With the default -45 and a deltaTime of 0.1, a spider on the right changes
                    // the speed by -4.5 each call until the clamp stops it.
                    m_CurrentSpeed +=   m_MaxAccelerationPerSecond * deltaTime;
                }
                else
                {
                    m_CurrentSpeed -=   m_MaxAccelerationPerSecond * deltaTime;
                }

                m_CurrentSpeed = Mathf.Clamp(m_CurrentSpeed, -m_MaxRotationalSpeed, m_MaxRotationalSpeed);
                m_CurrentRotation += m_CurrentSpeed * deltaTime;

                // Check to see if we're in a new click "side" (either direction)
                float perfectlyClicked = m_CurrentSide * clickRotation;
                float rotatedSinceClicked = Mathf.DeltaAngle(perfectlyClicked, m_CurrentRotation);

                // Example with 8 sides at side 2: the click angle is 90, a rotation of 136 gives
                // 46 >= 45, the side becomes 3 and the rotation snaps to 135.
                if (rotatedSinceClicked >= clickRotation)
                {
                    m_PriorSide = m_CurrentSide;
                    m_CurrentSide = (m_CurrentSide + 1) % m_NumSidesToClick;
                    justClicked = true;
                    justMovedClockwise = false;
                    SFX_MotionEnd.Play(m_AudioSource);
                    SFX_MotionEndPlayed = true;
                }
                else if (rotatedSinceClicked <= -clickRotation)
                {
                    m_PriorSide = m_CurrentSide;
                    m_CurrentSide = (m_CurrentSide + m_NumSidesToClick - 1) % m_NumSidesToClick;
                    justClicked = true;
                    // A falling angle counts as clockwise and goes into comboEntry as a positive
                    // side.
                    justMovedClockwise = true;
                    SFX_MotionEnd.Play(m_AudioSource);
                    SFX_MotionEndPlayed = true;
                }

                // "Clicks" in a new side and goes still
                if (justClicked)
                {
                    // Snapping removes the overshoot, so the next side is measured from an exact
                    // boundary.
                    m_CurrentRotation = (m_CurrentSide) * clickRotation;
                    m_TurningState = TurningState.Clicked;
                    m_TimeOfLastClick = Time.time;

                    ClickedToSide(m_CurrentSide, m_PriorSide, justMovedClockwise);
                    Debug.Log("Hi Riley - right at this moment, the wheel just clicked into place." + Time.time);
                }
                // Set the mesh rotation
                m_MeshesRoot.transform.localRotation = Quaternion.Euler(rotation_axis *m_CurrentRotation);
                return true;
            }
		    
            // Launch conditions from clicking. We may not have to write code here, keep this state just in case
            if (m_TurningState == TurningState.Clicked)
            {
                // Holding the speed at zero makes the next Turning phase start from rest.
                m_CurrentSpeed = 0;
                if (Time.time - m_TimeOfLastClick > m_TimeBetweenAutoClicks)
                {
                    m_TurningState = TurningState.Turning;
                }
                return false;
            }
        }
        else
        {
            // Any frame without a walking spider on this graph resets to Idle, so the next contact
            // waits the full rest delay again.
            m_TurningState = TurningState.Idle;
            m_CurrentSpeed = 0;

            // The end sound plays once per departure; the flag is cleared only when Turning
            // starts.
            if(!SFX_MotionEndPlayed)
            {
                SFX_MotionEnd.Play(m_AudioSource);
                SFX_MotionEndPlayed = true;
            }
        }
	
        return false;
    }

    /// <summary>
    /// Reads m_CurrentSide rather than its side parameter. A new slot is shifted in only when the
    /// direction changes, so clicks in the same direction overwrite slot 0. Example: clockwise 4 to
    /// 3, then 3 to 2, then counter-clockwise back to 3 leaves slot 0 at -3 and slot 1 at 2.
    /// </summary>
    void ClickedToSide(int side, int prior_side, bool justMovedClockwise)
    {

        if (justMovedClockwise != lastDirectionWasClockwise)
        {
            for (int n = 5; n > 0; n--)
            {
                comboEntry[n] = comboEntry[n - 1];
            }
        }

        int tempDir = 1;
        if (!justMovedClockwise)
        {
            tempDir = -1;
        }

        // Side 0 carries no sign, so it matches a pattern in either direction.
        comboEntry[0] = (m_CurrentSide) * tempDir;
        lastDirectionWasClockwise = justMovedClockwise;

        if (ComboCheck())
        {
            // Stopped is set before SolvedPuzzle, so the wheel stays still once solved.
            m_TurningState = TurningState.Stopped;
            SolvedPuzzle();
        }

        // The hidden sequence stops the wheel and unlocks an achievement but does not call
        // SolvedPuzzle.
        if (CheckSuperSecret())
        {//Damn! You found the magic spin!
            BrasaVik.AchievementsManager.Singleton.UnlockAchievement("achievement_hidden_4");
            m_TurningState = TurningState.Stopped;
        }
    }


    public override void Awake()
    {
        base.Awake();
        // The combo starts zeroed here; nothing else in this class clears it.
        ResetCombo();
    }

    private void SolvedPuzzle()
    {
        if (activateOnSolved)
        {
            Debug.Log("Opening portal...");
            activateOnSolved.SetActive(true);
        }
        // The quest flag is set even when activateOnSolved is unassigned.
        QuestFlags.SetUnlocked(QuestFlag.PUZZLE_SHIPS_WHEEL_SOLVED, true);
    }

    public void SpinWheel()
    {
        m_TurningState = TurningState.Spinning;
        m_SpinStartTime = Time.time;

        // Tests the current combo without setting Stopped, so the wheel returns to Idle after the
        // spin and can still turn.
        if (ComboCheck())
        {
            SolvedPuzzle();
        }
    }

    private bool CheckSuperSecret()
    {
        // Checks all six slots; the second pattern is the sign mirror of the first.
        if (comboEntry[5] == 2 && comboEntry[4] == -7 && comboEntry[3] == 4 && comboEntry[2] == 0 && comboEntry[1] == 5 && comboEntry[0] == -3)
        {
            return true;
        }
        if (comboEntry[5] == -2 && comboEntry[4] == 7 && comboEntry[3] == -4 && comboEntry[2] == 0 && comboEntry[1] == -5 && comboEntry[0] == 3)
        {
            return true;
        }

        return false;
    }

    //Returns true when the trench door activates
    private bool ComboCheck()
    {
        //6  -4  1  -2  5
        if(comboEntry[4] == 6 && comboEntry[3] == -4 && comboEntry[2] == 1 && comboEntry[1] == -2 && comboEntry[0] == 5)
        {
            // Only the five newest slots are compared, and slot 5 is ignored; the second pattern
            // mirrors the first's signs.
            return true;
        }

        //-6  4  -1  2  -5
        if (comboEntry[4] == -6 && comboEntry[3] == 4 && comboEntry[2] == -1 && comboEntry[1] == 2 && comboEntry[0] == -5)
        {
            return true;
        }

        return false;
    }

    void ResetCombo()
    {
        comboEntry[0] = 0;
        comboEntry[1] = 0;
        comboEntry[2] = 0;
        comboEntry[3] = 0;
        comboEntry[4] = 0;
        comboEntry[5] = 0;
    }
}
