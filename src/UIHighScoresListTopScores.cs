/*
 * Shows a leaderboard for one level in three tabs (local, friends and global) and sends the
 * player's unsent scores to the server before it fetches remote ones. LoadAndShowScores and
 * SubmitScoreAndDisplayHighScores set the level, pick the tab saved in PlayerPrefs and call a tab
 * method. Each tab method cancels running coroutines, rebuilds the submission queue and shows the
 * waiting panel. The local tab builds its rows straight from save data, while the remote tabs set
 * loadViewWhenReady and let Update send queued scores one request at a time before the fetch
 * starts. Fetch callbacks feed DisplayTopScores, which fills the rows cloned in Awake, highlights
 * the player, updates the player's own entry and scrolls to it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

//This is used for most of the menu UI, whenever a list of scores needs to be displayed

public class UIHighScoresListTopScores : MonoBehaviour
{
    /// <summary>
    /// Waiting panel; every path that shows results or the failure panel sends it a "Dismiss"
    /// message.
    /// </summary>
    public GameObject retrievingScoresRoot;
    public GameObject lookupFailedRootGO;
    public GameObject playerScoresRoot;
    /// <summary>
    /// Replaced in Awake by MAX_NUM_ENTRIES clones when playerScoresRoot has a
    /// UIHighScoreScrollList; its length caps how many rows any tab can show.
    /// </summary>
    public UIHighScoresListEntry[] playerScoresListEntries;
    /// <summary>
    /// Separate row for the player's own score, used by UpdateLocalPlayerScoreEntry when the list
    /// rows alone do not show it.
    /// </summary>
    public UIHighScoresListEntry localPlayerScoreListEntry;
    /// <summary>
    /// Shown instead of the separate row when the displayed score counts as the player's new best.
    /// </summary>
    public GameObject localPlayerHighScoreText;
    
    /// <summary>
    /// Read by every tab method, so it must be set (by LoadAndShowScores or
    /// SubmitScoreAndDisplayHighScores) before a tab method is called directly.
    /// </summary>
    private int level_id_to_load;

    /// <summary>
    /// Index returned by SubmitLocalHighScore; -1 means the score did not enter the level's local
    /// table.
    /// </summary>
    private int localPlayerHighScoreData_LocalScoreIndex;
    /// <summary>
    /// Null until SubmitScoreAndDisplayHighScores runs, then kept for later tab switches and later
    /// LoadAndShowScores calls.
    /// </summary>
    private UIHighScoreData localPlayerHighScoreData;
    /// <summary>
    /// Player's best remote score from FetchLocalPlayerScore, or null when the server reports none;
    /// it becomes localBest for the remote tabs.
    /// </summary>
    private LeaderboardScoreData localPlayerBestScore;

    public GameObject titleBar;

    public GameObject continueButton;
    public delegate void ContinueButtonCallback();

	/// <summary>
	/// Gamepad buttons that cycle the tabs; a value of 0 turns the binding off.
	/// </summary>
	public ButtonID SwitchTabButton_Forward;
	public ButtonID SwitchTabButton_Back;

    /// <summary>
    /// Set by ScoreSubmissionFailed; while true, Update stops sending queued scores and goes on to
    /// the fetch. QueueUnsubmittedScores clears it.
    /// </summary>
    private bool failedScoreSubmission;

    /// <summary>
    /// Set by the global and friends tab methods; Update runs the fetch once, when nothing is being
    /// sent and the queue is empty or a failure occurred, then clears it.
    /// </summary>
    private bool loadViewWhenReady;

    /// <summary>
    /// True from SubmitNextScore until the success callback or the next QueueUnsubmittedScores;
    /// while true, Update neither sends nor fetches.
    /// </summary>
    private bool currentlySubmittingScore;

    public GameObject localSelected;
    public GameObject globalSelected;
    public GameObject friendsSelected;

    public GameObject localTabButton;
    public GameObject friendsTabButton;
    public GameObject globalTabButton;

    public Transform noFriends_LocalTabButtonPosition;
    public Transform noFriends_GlobalTabButtonPosition;

    /// <summary>
    /// Element 0 is the score currently being sent; the success callback removes it so Update can
    /// send the next.
    /// </summary>
    private List< LocalPlayerScore > scoresToSubmit = new List< LocalPlayerScore >();

    /// <summary>
    /// A score that missed the local table has no slot in save data, so it is kept here and
    /// re-queued on each rebuild until it is sent.
    /// </summary>
    private LocalPlayerScore pendingScoreAttempt;


    //

    private ContinueButtonCallback clickedContinueCallback;

    /// <summary>
    /// A null callback hides the button; the spoofer alias is set only when the button carries a
    /// UIItemClickSpoofer.
    /// </summary>
    public void SetupContinueButton( ContinueButtonCallback clickedContinue, ButtonID clickedContinueSpoofer )
    {
        continueButton.SetActive( clickedContinue != null );
        clickedContinueCallback = clickedContinue;

        UIItemClickSpoofer itemClickSpoofer = continueButton.GetComponent<UIItemClickSpoofer>();
        if( itemClickSpoofer )
            itemClickSpoofer.button_alias = clickedContinueSpoofer;
    }

    public void ContinueButtonClicked()
    {
        if( clickedContinueCallback != null )
            clickedContinueCallback();
    }

    /// <summary>
    /// Stored as ints under "LastViewedLeaderboardTab": LOCAL 0, FRIENDS 1, GLOBAL 2. These match
    /// the defaults 1 and 2 in SetCurrentViewBySaveOrDefault.
    /// </summary>
    enum View {LOCAL, FRIENDS, GLOBAL};
    private View currentView = View.LOCAL;

    /// <summary>
    /// Sorts scores from highest to lowest because it compares y to x; for example 800 sorts before
    /// 300.
    /// </summary>
    private static Comparison<LeaderboardScoreData> comparer = 
        delegate( LeaderboardScoreData x, LeaderboardScoreData y )
        {
            return y.score.CompareTo( x.score );
        };

    /// <summary>
    /// Builds the row pool once: each clone gets the template's parent and scale and sits i steps
    /// below it, so row 3 is three spacings down. Rows start hidden, and DisplayTopScores turns
    /// them on as needed.
    /// </summary>
    void Awake()
    {
        UIHighScoreScrollList scrollList = playerScoresRoot.GetComponent<UIHighScoreScrollList>();
        if( scrollList != null )
        {
            // Row spacing in world units: the list's pixel spacing times the template's world
            // y-scale.
            float itemWidth = scrollList.itemSpacingPixels * scrollList.entryTemplate.transform.lossyScale.y;
            playerScoresListEntries = new UIHighScoresListEntry[MAX_NUM_ENTRIES];
            for( int i=0; i<MAX_NUM_ENTRIES; ++i )
            {
                UIHighScoresListEntry entry = (UIHighScoresListEntry)Instantiate( scrollList.entryTemplate );
                entry.transform.parent = scrollList.entryTemplate.transform.parent;
                entry.transform.position = scrollList.entryTemplate.transform.position + Vector3.down*itemWidth*i;
                entry.transform.localScale = scrollList.entryTemplate.transform.localScale;
                entry.gameObject.SetActive( false );
                playerScoresListEntries[i] = entry;
            }
            // This is playerScoresRoot's own object, so the list stays hidden until
            // DisplayTopScores activates it.
            scrollList.gameObject.SetActive( false );
        }


        //HACK
        //this is set serialized but the object is disabled unless we need it so lets just fix it here
        foreach( Transform t in GetComponentsInChildren<Transform>( true ) )
            t.gameObject.layer = gameObject.layer;

        // Without friends leaderboards, the friends tab is hidden and the other two tab buttons
        // move to their alternate spots. UpdateInput reads friendsTabButton.activeSelf to skip the
        // missing tab.
        if( GameEngine.Singleton.CurrentSocialPlatform.AreFriendsLeaderboardsSupported() == false )
        {
            friendsTabButton.SetActive( false );

            localTabButton.transform.position = noFriends_LocalTabButtonPosition.position;
            globalTabButton.transform.position = noFriends_GlobalTabButtonPosition.position;
        }
        else
        {
            
        }
    }


    //

    public void LoadAndShowScores_Global()
    {
        // Cancels fetch or submit coroutines from the previous tab so their callbacks cannot fill
        // this tab; QueueUnsubmittedScores then resets the flags they would have cleared.
        StopAllCoroutines();
        QueueUnsubmittedScores( level_id_to_load );
        // Only the remote tabs queue the total-game score; the local tab does not.
        QueueTotalGameScoreForSubmission();
        
        gameObject.SetActive( true );
        playerScoresRoot.SetActive( false );
        // The list stays hidden behind the waiting panel until DisplayTopScores runs.
        retrievingScoresRoot.SetActive( true );

        currentView = View.GLOBAL;
        PlayerPrefs.SetInt( "LastViewedLeaderboardTab", (int)currentView );

        localSelected.SetActive(false);
        friendsSelected.SetActive(false);
        globalSelected.SetActive(true);

        // The fetch is deferred to Update so that queued scores are sent before the list is
        // requested.
        loadViewWhenReady = true;
    }

    /// <summary>
    /// Same steps as LoadAndShowScores_Global, with the friends tab selected.
    /// </summary>
    public void LoadAndShowScores_Friends()
    {
        StopAllCoroutines();
        QueueUnsubmittedScores( level_id_to_load );
        QueueTotalGameScoreForSubmission();
        
        gameObject.SetActive( true );
        playerScoresRoot.SetActive( false );
        retrievingScoresRoot.SetActive( true );

        currentView = View.FRIENDS;
        PlayerPrefs.SetInt( "LastViewedLeaderboardTab", (int)currentView );

        localSelected.SetActive( false);
        friendsSelected.SetActive(true);
        globalSelected.SetActive(false);

        loadViewWhenReady = true;
    }


    /// <summary>
    /// Rebuilds the queue from scratch on every tab load, dropping anything left over from earlier
    /// loads except an unsent attempt that missed the local table. Zero and negative scores are
    /// marked as submitted without being sent, so they are never queued again.
    /// </summary>
    void QueueUnsubmittedScores( int level_id )
    {
        // Both flags are reset because StopAllCoroutines may have cut off a request whose callback
        // would have cleared them.
        failedScoreSubmission = false;
        currentlySubmittingScore = false;
        scoresToSubmit = new List< LocalPlayerScore >(); //clear on every score retrieval,.  we dont want to continue trying to submit old scores

        // Saved local scores are keyed by the level's filename, not its id.
        string filename_levelStr = GameEngine.Singleton.GetComponent<LevelList >().GetDataById( level_id ).filename;
        if( SaveManager.Singleton.GlobalData.LevelLocalHighScores.ContainsKey( filename_levelStr ) )
        {
            foreach( LocalPlayerScore score in SaveManager.Singleton.GlobalData.LevelLocalHighScores[ filename_levelStr ] )
            {
                if( score.successfullySubmittedToServers == true )
                    continue;

                // Non-positive scores are flagged as sent without a request, so later rebuilds
                // skip them.
                if( score.score <= 0 ) //should not submit scores with 0 points
                {
                    score.successfullySubmittedToServers = true;
                    continue;
                }
                
                scoresToSubmit.Add( score );
            }
        }

        // Appended after the saved scores so that it is sent last.
        if( pendingScoreAttempt != null && !pendingScoreAttempt.successfullySubmittedToServers )
            scoresToSubmit.Add( pendingScoreAttempt );
    }

    /// <summary>
    /// The score is saved locally first, then a tab method rebuilds the queue, then an attempt that
    /// missed the local table is appended. It must come after the rebuild, because the rebuild
    /// replaces scoresToSubmit and would drop it.
    /// </summary>
    public void SubmitScoreAndDisplayHighScores( UIHighScoreData localScore )
    {        
        StopAllCoroutines();

        // The returned slot index feeds the local tab's rank: slot 0 shows as rank 1, and -1 means
        // it was not kept.
        localPlayerHighScoreData_LocalScoreIndex = SaveManager.Singleton.GlobalData.SubmitLocalHighScore( localScore, false );
        localPlayerHighScoreData = localScore;
        
        level_id_to_load = localScore.level_id;
        
        SetCurrentViewBySaveOrDefault();

        //We need to re-load the local player's score.


        switch( currentView )
        {
        case View.LOCAL: 
            LoadAndShowScores_Local();
        break;

        case View.FRIENDS:
            LoadAndShowScores_Friends();
        break;

        case View.GLOBAL:
            LoadAndShowScores_Global();
            break;
        }

        // Example: if the table is full of higher scores, the index is -1, and this attempt is the
        // only route by which the score reaches the server.
        if( localPlayerHighScoreData_LocalScoreIndex == -1 )
        {
            LocalPlayerScore score_attempt = new LocalPlayerScore( 
                localPlayerHighScoreData.player_name, 
                localPlayerHighScoreData.score,
                localPlayerHighScoreData.society_rank,
                localPlayerHighScoreData.condition_weather, 
                localPlayerHighScoreData.condition_time, 
                localPlayerHighScoreData.level_id, 
                localPlayerHighScoreData.time, 
                localPlayerHighScoreData.percentage_bugs_eaten,
                localPlayerHighScoreData.num_bugs_eaten, //num_bugs_eaten
                localPlayerHighScoreData.session_id,
                false);      
            // Kept so that tab switches re-queue it until the success callback flags it as sent.
            pendingScoreAttempt = score_attempt;
            scoresToSubmit.Add( score_attempt );
        }
    }

    //

    void QueueTotalGameScoreForSubmission()
    {
        SessionSaveData save = SaveManager.Singleton.CurrentSession;
        int totalScore = save.GetTotalScore();

        // The total is sent only when it exceeds HighestSubmittedScore; on success,
        // ScoreSubmissionSucceeded passes it to NotifyTotalScoreSubmitted.
        if( totalScore <= save.HighestSubmittedScore )
            return;

        Condition_Time bestTime;
        Condition_Weather bestWeather;
        save.GetBestTotalConditions( out bestTime, out bestWeather );

        // Level id 999 marks the total-game entry; ScoreSubmissionSucceeded and
        // LoadAndShowScores_Local both branch on it.
        LocalPlayerScore total = new LocalPlayerScore(save.PlayerName, save.GetTotalScore(), SocietyRank.RANK_0_UNRANKED, bestWeather, bestTime, 999, save.TotalGameTime, 0, 0, save.SessionIndex, false );
        scoresToSubmit.Add( total );
    }

    /// <summary>
    /// The default tab is friends (1) when the platform supports it, else global (2). A saved
    /// friends tab is replaced by the default when friends are unsupported; for example, a saved 1
    /// becomes 2.
    /// </summary>
    void SetCurrentViewBySaveOrDefault()
    {
        int defaultView = 0;
        if( GameEngine.Singleton.CurrentSocialPlatform.AreFriendsLeaderboardsSupported() )
        {
            defaultView = 1;
        }
        else
        {
            defaultView = 2;
        }

        int currView = PlayerPrefs.GetInt( "LastViewedLeaderboardTab", defaultView );
        if( currView == (int)View.FRIENDS && (GameEngine.Singleton.CurrentSocialPlatform.AreFriendsLeaderboardsSupported() == false) )
            currView = defaultView;

        currentView = (View)currView;
    }

    /// <summary>
    /// Saves the tab so that the next screen opens on it.
    /// </summary>
    void OnDestroy()
    {
        PlayerPrefs.SetInt( "LastViewedLeaderboardTab", (int)currentView );
    }

    /// <summary>
    /// Opens the board without a new score; localPlayerHighScoreData from an earlier submit call
    /// stays in effect.
    /// </summary>
    public void LoadAndShowScores( int level_to_show )
    {
        level_id_to_load = level_to_show;        
        SetCurrentViewBySaveOrDefault();

        switch( currentView )
        {
        case View.LOCAL: 
            LoadAndShowScores_Local();
        break;

        case View.FRIENDS:
            LoadAndShowScores_Friends();
        break;

        case View.GLOBAL:
            LoadAndShowScores_Global();
            break;
        }
    }

    /// <summary>
    /// Rows come from save data straight away, so loadViewWhenReady is not set; Update still sends
    /// the rebuilt queue in the background.
    /// </summary>
    public void LoadAndShowScores_Local()
    {
        StopAllCoroutines();
        QueueUnsubmittedScores( level_id_to_load );

        currentView = View.LOCAL;
        PlayerPrefs.SetInt( "LastViewedLeaderboardTab", (int)currentView );

        localSelected.SetActive(true);
        friendsSelected.SetActive(false);
        globalSelected.SetActive(false);


        int level_id = level_id_to_load;
        LevelListData level_data = GameEngine.Singleton.GetComponent<LevelList>().GetDataById( level_id );
        string filename_levelStr = level_data.filename;

        this.playerScoresRoot.SetActive( false );
        gameObject.SetActive( true );
        retrievingScoresRoot.SetActive( true );

        List<LeaderboardScoreData> highScoresList = new List< LeaderboardScoreData >();

        // For the total-game id, the table is built from every session's totals instead of a
        // level's saved scores.
        if( level_id == 999 )
        {
            highScoresList = GetLocalHighScores_TotalGameScore();
        }
        else if( SaveManager.Singleton.GlobalData.LevelLocalHighScores.ContainsKey( filename_levelStr ) )
        {
            LocalPlayerScore[] scores = SaveManager.Singleton.GlobalData.LevelLocalHighScores[ filename_levelStr ];
            for( int i=0; i<scores.Length; ++i )
            {
                LocalPlayerScore score = scores[i];
                LeaderboardScoreData data = new LeaderboardScoreData();
                // The saved table is ordered best first, so the first negative slot ends it; the
                // rank is the slot index plus one.
                if( score.score < 0 ) //nonexistent or not yet recorded scores
                    break;

                data.score = score.score;
                data.player_name = score.name;
                data.rank = i+1;
                data.condition_time = score.time;
                data.condition_weather = score.weather;
                data.level_id = score.level_id;
                data.society_rank = score.society_rank;
                data.sessionID = score.sessionID;

                highScoresList.Add( data );
            }
        }

        // Trims to the row count; for example, 120 scores become 100.
        highScoresList = highScoresList.GetRange( 0, Mathf.Min( highScoresList.Count, playerScoresListEntries.Length ) );

        LeaderboardScoreData localPlayerScoreData = null;
        if( localPlayerHighScoreData != null )
        {
            localPlayerScoreData = localPlayerHighScoreData.ToLeaderboardScoreData();
            // A score outside the local table gets 0, so it never equals a row rank.
            // Otherwise the rank is the save index plus one.
            localPlayerScoreData.rank = localPlayerHighScoreData_LocalScoreIndex == -1 ? 0 :  localPlayerHighScoreData_LocalScoreIndex+1; //this is the way we calculate if it's been a high score since it was effectively submitted to the "server" - this mean is going to exactly evaulate to local score bounds
        }


        // DontRequireReceiver keeps SendMessage from logging an error when no component handles
        // "Dismiss".
        retrievingScoresRoot.SendMessage( "Dismiss", SendMessageOptions.DontRequireReceiver );
        // Passing true lets UpdateLocalPlayerScoreEntry treat rank 1 as a new best.
        DisplayTopScores( highScoresList.ToArray(), localPlayerScoreData, true );

    }

    

    /// <summary>
    /// Skips null sessions and totals of zero or less, sorts the rest with comparer and numbers
    /// them from 1; for example, totals 300 and 800 give 800 rank 1 and 300 rank 2.
    /// </summary>
    List<LeaderboardScoreData> GetLocalHighScores_TotalGameScore()
    {
        List<LeaderboardScoreData> list = new List<LeaderboardScoreData>();

        for( int i=0; i<SaveManager.Singleton.GetNumSessions(); ++i )
        {
            SessionSaveData save = SaveManager.Singleton.GetSessionForIndex( i );
            if( save == null || save.GetTotalScore() <= 0 )
                continue;

            LeaderboardScoreData data = new LeaderboardScoreData();

            data.score = save.GetTotalScore();
            data.player_name = save.PlayerName;
            data.level_id = 999;
            data.condition_time = save.MostFrequentTime;
            data.condition_weather = save.MostFrequentWeather;
            data.society_rank = SocietyRank.RANK_0_UNRANKED;
            data.sessionID = save.SessionIndex;

            list.Add( data );
        }        

        list.Sort( comparer );

        for( int i=0; i<list.Count; ++i )
            list[i].rank = i+1;
        
        return list;
    }

    /// <summary>
    /// Sends only the head of the queue. Because the head is removed in the success callback, only
    /// one request is in flight at a time.
    /// </summary>
    void SubmitNextScore()
    {
        if( scoresToSubmit.Count == 0 )
            return;

        currentlySubmittingScore = true;
         
        LocalPlayerScore score = scoresToSubmit[ 0 ];
        
        LeaderboardScoreData data = new LeaderboardScoreData();        
        data.player_name = score.name;
        data.score = score.score;
        data.game_mode_id = 0;
        data.level_id = score.level_id;
        data.society_rank = score.society_rank;
        data.condition_time = score.time;
        data.condition_weather = score.weather;
        data.time = score.levelTime;
        data.percentage_bugs_eaten = score.percentage_bugs_eaten;
        data.num_bugs_eaten = score.num_bugs_eaten;
        data.sessionID = score.sessionID;


        Debug.Log( "SUBMITTING SCORE : " + data.player_name + " -- " + data.score );

        // ScoreSubmissionFailed also serves as the failure callback of both list fetches.
        StartCoroutine( Leaderboard.SubmitScore( data, ScoreSubmissionSucceeded, ScoreSubmissionFailed ) );
    }

    /// <summary>
    /// Caps both the number of cloned rows and the count requested from the server.
    /// </summary>
    const int MAX_NUM_ENTRIES = 100;
    /// <summary>
    /// Removes the head and flags it as sent. For saved scores this is the same object held in the
    /// save dictionary, so QueueUnsubmittedScores skips it afterwards.
    /// </summary>
    private void ScoreSubmissionSucceeded( WWW www )
    {
        LocalPlayerScore score = scoresToSubmit[ 0 ];
        scoresToSubmit.RemoveAt( 0 );

        score.successfullySubmittedToServers = true;
        currentlySubmittingScore = false;

        if( score.level_id == 999 )
        {
            if( www != null )
            {
				Debug.Log( "TOTAL GAME SCORE SUBMIT RESULTS:  " + www.text );
            }

            SaveManager.Singleton.CurrentSession.NotifyTotalScoreSubmitted( score.score );
        }
    }
    
    /// <summary>
    /// Input is handled first, then at most one action per frame while idle: send the next score,
    /// or, once the queue is empty or a failure occurred, run the pending fetch.
    /// </summary>
    void Update()
    {
        UpdateInput();

        if( !currentlySubmittingScore )
        {
            if( !failedScoreSubmission && scoresToSubmit.Count > 0 )
            {
                SubmitNextScore();
            }
            else if( loadViewWhenReady )
            {
                loadViewWhenReady = false;
                // With score submission on, the player's best is fetched first and its callback
                // starts the list fetch; with it off, the list loads directly and
                // localPlayerBestScore keeps its previous value.
                bool submit_scores = Settings.Singleton.SubmitScores != 0;

                if( currentView == View.GLOBAL ) //otherwise its local only
                {
                    if( submit_scores )
                    {
                        LoadScores_UseLocalPlayerScore();
                    }
                    else
                    {
                        LoadScores();
                    }
                }
                else if( currentView == View.FRIENDS )
                {
                    if( submit_scores )
                    {
                        LoadFriendScores_UseLocalPlayerScore();
                    }
                    else
                    {
                        LoadFriendScores();
                    }
                }
            }
        }
    }
	
    /// <summary>
    /// Forward cycles Local, Friends, Global and back to Local, and Back goes the other way; both
    /// skip Friends when its tab button is hidden.
    /// </summary>
    void UpdateInput()
    {
		if( SwitchTabButton_Forward != 0 && SpiderInputManager.Singleton.WasAnyGamepadButtonPressed( SwitchTabButton_Forward ) > 0 )
        {
            if( currentView == View.GLOBAL )
            {
                LoadAndShowScores_Local();
            }
            else if( currentView == View.LOCAL )
            {
                if( friendsTabButton.activeSelf == false )
                    LoadAndShowScores_Global();
                else
                    LoadAndShowScores_Friends();
            }
            else if( currentView == View.FRIENDS )
            {
                LoadAndShowScores_Global();
            }
        }

		if( SwitchTabButton_Back != 0 && SpiderInputManager.Singleton.WasAnyGamepadButtonPressed( SwitchTabButton_Back ) > 0 )
        {
            if( currentView == View.LOCAL )
            {
                LoadAndShowScores_Global();
            }
            else if( currentView == View.GLOBAL )
            {
                if( friendsTabButton.activeSelf == false )                
                    LoadAndShowScores_Local();
                else
                    LoadAndShowScores_Friends();
            }
            else if( currentView == View.FRIENDS )
            {
                LoadAndShowScores_Local();
            }
        }
    }

    void LoadScores()
    {
        StartCoroutine( Leaderboard.FetchScores( 0, level_id_to_load, RetrievedHighScores_NonLocal, ScoreSubmissionFailed, 0, MAX_NUM_ENTRIES ) ); //0 is the gamemode which is currently unused.
    }

    void LoadFriendScores()
    {
        StartCoroutine( Leaderboard.FetchPlatformSpecificFriendScores( 0, level_id_to_load, RetrievedHighScores_NonLocal, ScoreSubmissionFailed, 0, MAX_NUM_ENTRIES ) ); //0 is the gamemode which is currently unused.
    }

    void LoadScores_UseLocalPlayerScore()
    {
        StartCoroutine( Leaderboard.FetchLocalPlayerScore( 0, level_id_to_load, FetchGlobalScoreSuccess, FetchGlobalLocalPlayerScoreFailed ) );
    }

    void LoadFriendScores_UseLocalPlayerScore()
    {
        StartCoroutine( Leaderboard.FetchLocalPlayerScore( 0, level_id_to_load, FetchFriendScoreSuccess, FetchFriendLocalPlayerScoreFailed ) );   
    }

    /// <summary>
    /// Stores the player's best first so that DisplayTopScores can highlight it once the list
    /// arrives.
    /// </summary>
    private void FetchGlobalScoreSuccess( LeaderboardScoreData bestScore )
    {
        localPlayerBestScore = bestScore;

        LoadScores();
    }

    private void FetchFriendScoreSuccess( LeaderboardScoreData bestScore )
    {
        localPlayerBestScore = bestScore;

        LoadFriendScores();
    }

    /// <summary>
    /// "NO_SCORES_FOUND" only means the player has no remote score, so the list still loads without
    /// a best; any other error shows the failure panel.
    /// </summary>
    private void FetchGlobalLocalPlayerScoreFailed( string error_string )
    {
        if( error_string == "NO_SCORES_FOUND" )
        {
            localPlayerBestScore = null;
            LoadScores();
        }
        else
        {
            ShowLookupFailedText();
        }
    }

    private void FetchFriendLocalPlayerScoreFailed( string error_string )
    {
        if( error_string == "NO_SCORES_FOUND" )
        {
            localPlayerBestScore = null;
            LoadFriendScores();
        }
        else
        {
            ShowLookupFailedText();
        }
    }

    /// <summary>
    /// The local tab is left alone, because its rows never depend on the server.
    /// </summary>
    private void ShowLookupFailedText()
    {
       if( currentView != View.LOCAL ) 
       {
            this.retrievingScoresRoot.SendMessage( "Dismiss", SendMessageOptions.DontRequireReceiver );
            lookupFailedRootGO.SetActive( true );
            playerScoresRoot.SetActive( false );
       }
    }

    /// <summary>
    /// Blocks further sends until the next queue rebuild; on the remote tabs it also replaces the
    /// list with the failure panel.
    /// </summary>
    private void ScoreSubmissionFailed( string error_string )
    {
        failedScoreSubmission = true;
    
       if( currentView != View.LOCAL ) 
       {
            retrievingScoresRoot.SendMessage( "Dismiss", SendMessageOptions.DontRequireReceiver );
            lookupFailedRootGO.SetActive( true );
            playerScoresRoot.SetActive( false );
       }
    }

    private void RetrievedHighScores_NonLocal( LeaderboardScoreData[] scores )
    {
        // Drops results that arrive after this object has been deactivated.
        if( !gameObject.activeInHierarchy )
        {
            return;
        }

        retrievingScoresRoot.SendMessage( "Dismiss", SendMessageOptions.DontRequireReceiver );
        DisplayTopScores( scores, localPlayerBestScore );   
    }

    /// <summary>
    /// The friends tab matches on the platform player id; the other tabs match on the device id
    /// from Leaderboard.
    /// </summary>
    private bool IsLocalPlayerScore( LeaderboardScoreData scoreData )
    {
        if( currentView == View.FRIENDS )
        {
            return scoreData.uniqueID == GameEngine.Singleton.CurrentSocialPlatform.GetCurrentPlayerID();
        }
        else
        {
            return scoreData.uniqueID == Leaderboard.GetUniqueDeviceID();
        }
    }

    /// <summary>
    /// Fills one row per score up to the row count and hides the rest. The first highlighted row's
    /// index drives both the separate player entry and the scroll position.
    /// </summary>
    void DisplayTopScores( LeaderboardScoreData[] highScores, LeaderboardScoreData localBest, bool localScoresOnly = false )
    {
        lookupFailedRootGO.SetActive(false);

        int level_id = level_id_to_load;
        LevelListData level_data = GameEngine.Singleton.GetComponent<LevelList>().GetDataById( level_id );
        string filename_levelStr = level_data.filename;

        // The title's text key is the level's filename.
        titleBar.GetComponent< tk2dTextMesh >().textKey = filename_levelStr;

        int best_local_score_index = -1;

        for( int i=0; i<playerScoresListEntries.Length; ++i )
        {
            if( i < highScores.Length )
            {
                    
                // On the global tab with a known best, a row is highlighted when its rank equals
                // the best's rank; for example, a best of rank 42 highlights the row ranked 42.
                if (localBest != null && currentView == View.GLOBAL) //we will not use the localPlayerScore for the friends tab.  problematic ? 
                {
                    bool highlight = (localBest.rank == highScores[i].rank);
                    SetScoreboardEntryData( playerScoresListEntries[i], highScores[i], highlight );
                    if( highlight && (best_local_score_index < 0) )
                        best_local_score_index = i;
                }
                else
                {
                    bool highlight = IsLocalPlayerScore( highScores[i] );
                    SetScoreboardEntryData( playerScoresListEntries[i], highScores[i], highlight );
                    if( highlight && (best_local_score_index < 0) )
                        best_local_score_index = i;
                }
            }
            else
            {
                playerScoresListEntries[i].gameObject.SetActive(false);
            }

        }

        UpdateLocalPlayerScoreEntry( localBest, localScoresOnly, best_local_score_index );

                
        playerScoresRoot.SetActive( true );
        UpdateScrollList( best_local_score_index, highScores.Length );
    }

    /// <summary>
    /// Remeasures the content and scrolls so the highlighted row is in view. Example: index 10 of
    /// 50 with 5 on screen gives (10-1)/(50-5) = 0.2. An index below num_on_screen-1, or no
    /// highlight, scrolls to the top.
    /// </summary>
    private void UpdateScrollList( int best_local_score_index, int num_high_scores, int num_on_screen=5 )
    {
        //update the scroll pos per in/visibility of local player score
        UIHighScoreScrollList scrollList = playerScoresRoot.GetComponent<UIHighScoreScrollList>();
        if( scrollList != null )
        {                    
            if( num_high_scores > 0 )
            {                    
                scrollList.scrollArea.ContentLength = scrollList.scrollArea.MeasureContentLength();
                if( best_local_score_index >= 0 )
                {
                    float pos = 0.0f;
                    if( best_local_score_index >= (num_on_screen-1) )
                        pos = (best_local_score_index-1) / ((float)num_high_scores-(float)num_on_screen);
                    
                    scrollList.scrollArea.SetScrollPercentWithoutEvent(pos);
                }
                else
                {
                    scrollList.scrollArea.SetScrollPercentWithoutEvent(0.0f);
                }
            }
            else
            {
                // With no scores there is nothing to scroll.
                scrollList.scrollArea.ContentLength = 0.0f;
            }
        }
    }

    /// <summary>
    /// Picks one of five outcomes. No best hides both elements. A local rank 1, or a remote best
    /// that equals the just-submitted score and is shown in the list, shows the high-score text.
    /// Otherwise a submitted score fills the separate row, and without one the row is hidden if the
    /// best is in the list, else it shows the best.
    /// </summary>
    private void UpdateLocalPlayerScoreEntry( LeaderboardScoreData localBest, bool localScoresOnly, int best_local_score_index )
    {
        if( localBest == null )
        {
            localPlayerScoreListEntry.gameObject.SetActive(false);
            localPlayerHighScoreText.SetActive(false);
        }
        else if (localScoresOnly && localBest.rank == 1 ||
                 localPlayerHighScoreData != null && !localScoresOnly && localBest.score == localPlayerHighScoreData.score && best_local_score_index >= 0)
        {
            localPlayerScoreListEntry.gameObject.SetActive(false);
            localPlayerHighScoreText.SetActive(true);
        }
        else if( localPlayerHighScoreData != null )
        {
            LeaderboardScoreData temp = new LeaderboardScoreData();
            temp.player_name = localPlayerHighScoreData.player_name;
            temp.score = localPlayerHighScoreData.score;
            temp.condition_time = localPlayerHighScoreData.condition_time;
            temp.condition_weather = localPlayerHighScoreData.condition_weather;
            temp.level_id = localPlayerHighScoreData.level_id;
            temp.society_rank = localPlayerHighScoreData.society_rank;

            // The best's rank is copied only when it belongs to this same score value; otherwise
            // the row shows the rank left on the new object.
            if( localBest.score == localPlayerHighScoreData.score )
                temp.rank = localBest.rank;

            SetScoreboardEntryData( localPlayerScoreListEntry, temp, true );
            localPlayerScoreListEntry.playerRankAndName.text = temp.player_name;
            localPlayerHighScoreText.SetActive(false);
        }
        else if( best_local_score_index >= 0 )
        {
            localPlayerScoreListEntry.gameObject.SetActive(false);
            localPlayerHighScoreText.SetActive(false);
        }
        else
        {
            SetScoreboardEntryData( localPlayerScoreListEntry, localBest, true );
            localPlayerHighScoreText.SetActive(false);
        }
    }

    /// <summary>
    /// Ranks 1 to 3 use localized labels, and rank 0 or below shows "---". Only the four
    /// clear/rainy by day/night combinations have icons, so any other condition shows none.
    /// </summary>
    private void SetScoreboardEntryData( UIHighScoresListEntry entry, LeaderboardScoreData data, bool highlight )
    {
        entry.gameObject.SetActive(true);

        entry.playerRankAndName.text = data.player_name;

        if( entry.playerRank != null )
        {
            if( data.rank == 1 ) //first place!
                entry.playerRank.text = LocalizationHelper.Lookup( "SCOREBOARD_FIRST_PLACE" );
            else if( data.rank == 2 ) //second place!
                entry.playerRank.text = LocalizationHelper.Lookup( "SCOREBOARD_SECOND_PLACE" );
            else if( data.rank == 3 ) //third place!
                entry.playerRank.text = LocalizationHelper.Lookup( "SCOREBOARD_THIRD_PLACE" );
            else if( data.rank <= 0 )
                entry.playerRank.text = "---";
            else
                entry.playerRank.text = data.rank.ToString();
        }

        entry.playerScore.text = data.score.ToString();

        entry.localScore.SetActive(highlight);

        /*Begin generic decision tree*/
        Condition_Weather weather = (Condition_Weather)data.condition_weather;
        Condition_Time time = (Condition_Time)data.condition_time;

        entry.iconClearDay.SetActive( weather == Condition_Weather.CLEAR && time == Condition_Time.DAY );
        entry.iconClearNight.SetActive( weather == Condition_Weather.CLEAR && time == Condition_Time.NIGHT );
        entry.iconRainyDay.SetActive( weather == Condition_Weather.RAINY && time == Condition_Time.DAY );
        entry.iconRainyNight.SetActive( weather == Condition_Weather.RAINY && time == Condition_Time.NIGHT );
        /*End*/

        for( int i=0; i<entry.societyRankIcons.Length; ++i )
        {
            // Shows the icon at index rank value minus one, so a rank value of 0 shows no icon.
            entry.societyRankIcons[i].SetActive( i == (int)data.society_rank - 1 );
        }

        // Level names are never shown in these rows.
        entry.levelName.SetActive( false );
    }
}
