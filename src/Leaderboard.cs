using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// All members are static; callers run the IEnumerator methods with StartCoroutine.
/// </summary>
public class Leaderboard {
	
	public delegate void FetchScore_Delegate(LeaderboardScoreData score);
	public delegate void FetchScores_Delegate(LeaderboardScoreData[] scores);
	public delegate void FailedScoreSubmission_Delegate(string error_string);
	public delegate void WWWCallDelegate(WWW receivedData);
	
	private const string HOST_URL = "http://leaderboard.example/controller.php";
	// The server's address: LEADERBOARD_URL from the environment (e.g. the server stand-in on this machine), else HOST_URL.
	private static string HostURL { get { return Environment.GetEnvironmentVariable("LEADERBOARD_URL") ?? HOST_URL; } }
	private static string INSERT_URL { get { return HostURL + "?action=insert_score"; } }
	
	private const string SECURE_SALT = "SECURE_SALT_PLACEHOLDER";
	private const string VERSION = "1.0";
	
	/// <summary>
	/// Position in this array is the condition index that ParseFetchData passes to GameConditions,
	/// so the order must match the weather names the service returns.
	/// </summary>
	private static string[] RETURNED_WEATHER_CONDITIONS = new string[] { "Clear Day", "Clear Night", "Rainy Day", "Rainy Night"};

	// Where we can fetch from

	private static string FETCH_URL { get { return HostURL + "?action=fetch_scores"; } }
	private static string FETCH_PLAYER_URL { get { return HostURL + "?action=fetch_player_score"; } }

	private const string FETCH_PLAYER_PLATFORM_FRIENDS_URL = HOST_URL + "?action=fetch_scores";
	
	/// <summary>
	/// Returns the advertising ID when it can be read through JNI and limit-ad-tracking is off.
	/// Otherwise it uses, or creates and stores, a random ID in PlayerPrefs, so later calls on the
	/// same install return the same value.
	/// </summary>
	public static string GetAndroidUniqueID() {
		// try to get ad-id
		try {
			var playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			var playerActivity = playerClass.GetStatic<AndroidJavaObject>("currentActivity");
		
			var theClass = new AndroidJavaClass("com.google.android.gms.ads.identifier.AdvertisingIdClient");
			var theObject = theClass.CallStatic<AndroidJavaObject>("getAdvertisingIdInfo", playerActivity);
			// When the user has limited ad tracking, the advertising ID is not used and execution
			// falls through to the stored ID.
			if(!theObject.Call<bool>("isLimitAdTrackingEnabled")) {
				return theObject.Call<string>("getId").ToString();
			}
		}
		catch(System.Exception) {
		}
		
		// generate a random one, save it to player prefs, move on
		var player_android_id = PlayerPrefs.GetString("ANDROID_UNIQUEISH_ID", string.Empty);
		// A new ID is made only when none is stored yet.
		if(string.IsNullOrEmpty(player_android_id)) {
			// Random.Range with integers excludes the upper bound, so each part has six to nine
			// digits.
			int a = UnityEngine.Random.Range(100000, 999999999), b = UnityEngine.Random.Range(1000000, 999999999), c = UnityEngine.Random.Range(10000000, 999999999);
			player_android_id = "UGH_" + a.ToString() + "_" + b.ToString() + "_" + c.ToString();
			PlayerPrefs.SetString("ANDROID_UNIQUEISH_ID", player_android_id);
		}
		
		return player_android_id;
	}
	
	/// <summary>
	/// Every call repeats the JNI lookup in GetAndroidUniqueID; callers that call it several times
	/// do that lookup each time.
	/// </summary>
	public static string GetUniqueDeviceID() {
		var android_id = GetAndroidUniqueID();
		if(!string.IsNullOrEmpty(android_id)) {
			return android_id;
		}
		
		return string.Empty;
	}

	// -------------------------------------------------------------
	// --------------------------- HELPERS -------------------------
	// -------------------------------------------------------------
	
	private static void PrintURL(WWW www, WWWForm form, string prefix = "") {
	}
	
	// -------------------------------------------------------------
	// --------------------------- FETCH ---------------------------
	// -------------------------------------------------------------

	public static IEnumerator FetchLocalPlayerScore(int gamemode_id, int level_id, FetchScore_Delegate callback, FailedScoreSubmission_Delegate error_callback) {
		// Asks for one row for this player, then keeps only a row whose uniqueID equals this
		// device's ID.
		WWWForm form = new WWWForm();
		form.AddField("platformID", GameEngine.Singleton.CurrentSocialPlatform.GetPlatformID());
		form.AddField("platformSpecificUserID", GameEngine.Singleton.CurrentSocialPlatform.GetCurrentPlayerID());
		form.AddField("uniqueID", GetUniqueDeviceID());
		form.AddField("gamemode_id", gamemode_id);
		form.AddField("max_rows", 1);
		form.AddField("level_id", level_id);
		// A session ID is sent only when a save session exists.
		if(SaveManager.Singleton != null && SaveManager.Singleton.CurrentSession != null) {
			form.AddField("sessionID", SaveManager.Singleton.CurrentSession.SessionIndex);
		}
		

		WWW www = new WWW(FETCH_PLAYER_URL, form);
		PrintURL(www, form, "FetchLocalPlayerScore");
		// wait until the request is finished (do something else in the meantime if needed)
		yield return www;

		// check for errors
		if(!string.IsNullOrEmpty(www.error)) {
			Debug.LogWarning("Error fetching score: " + www.error); 	
			error_callback(www.error);
		} else if(callback != null) {
			// if successful, parse data
			LeaderboardScoreData[] data = ParseFetchData(www.text);
			// The first row with a matching device ID wins; if the reply is empty or no row
			// matches, the error callback gets "NO_SCORES_FOUND".
			if(data.Length > 0) {
				for(int i = 0; i < data.Length; ++i) {
					if(data[i].uniqueID == GetUniqueDeviceID()) {
						callback(data[i]);
						yield break;
					}
				}
			}
			
			error_callback("NO_SCORES_FOUND");
		}
	}
	
	// Fetch the platform-specific friends' (plus yourself) scores
	public static IEnumerator FetchPlatformSpecificFriendScores(int game_mode_id, int level_id, FetchScores_Delegate callback, FailedScoreSubmission_Delegate error_callback, int offset = 0, int max_rows = 100) {
		// send post form ("www.ags") to leaderboard php script with all the info about the player and score
		WWWForm form = new WWWForm();
		// Unlike FetchLocalPlayerScore, this request sends no device ID, only platform user IDs.
		form.AddField("platformID", GameEngine.Singleton.CurrentSocialPlatform.GetPlatformID());
		// combine all the player-specific friends + yourself
		var allFriends = new StringBuilder();
		var platformSpecificFriendIDs = GameEngine.Singleton.CurrentSocialPlatform.GetFriendIDs();
		// Builds a comma-separated list ending with the current player, so friends "a" and "b"
		// plus player "c" give "a,b,c", and no friends gives just "c".
		for(int i = 0; i < platformSpecificFriendIDs.Length; ++i) {
			allFriends.Append(platformSpecificFriendIDs[i]);
			allFriends.Append(",");
		}
		allFriends.Append(GameEngine.Singleton.CurrentSocialPlatform.GetCurrentPlayerID());
		form.AddField("platformSpecificUserID", allFriends.ToString());
		form.AddField("gamemode_id", game_mode_id);
		form.AddField("level_id", level_id);
		form.AddField("offset", offset);
		form.AddField("max_rows", max_rows);
		form.AddField("version", VERSION);
		
		WWW www = new WWW(FETCH_URL, form);
		PrintURL(www, form, "FetchPlatformSpecificFriendScores");
		yield return www;

		// check for errors
		if(!string.IsNullOrEmpty(www.error)) {
			Debug.LogError("Error fetching scores: "+www.error); 	
			error_callback(www.error);
		} else {
			// if successful, parse data
			LeaderboardScoreData[] scoreData = ParseFetchData(www.text);
			callback(scoreData);
		}
	}

	
	// -------------------------------------------------------------
	// ------------------------------ SUBMIT -----------------------
	// -------------------------------------------------------------
	
	public static IEnumerator SubmitScore(LeaderboardScoreData score_data, WWWCallDelegate callback, FailedScoreSubmission_Delegate error_callback) {
		// With submission disabled in Settings, the success callback runs with null and no request
		// is made.
		if(Settings.Singleton.SubmitScores == 0) {
			callback(null);
		}
		else if(score_data.score <= 0) {
			Debug.LogWarning("Trying to submit score of zero -- skipping without error.");
			callback(null);
		} else {
			// send post form ("www.ags") to leaderboard php script with all the info about the player and score
			WWWForm form = new WWWForm();
			form.AddField("platformID", GameEngine.Singleton.CurrentSocialPlatform.GetPlatformID());
			form.AddField("platformSpecificUserID", GameEngine.Singleton.CurrentSocialPlatform.GetCurrentPlayerID());
			form.AddField("playername", score_data.player_name);
			form.AddField("score", score_data.score);
			// Formatted with the current culture; the same string goes into the hash below, so the
			// field and the hash input match.
			form.AddField("time", score_data.time.ToString("0.00"));
			form.AddField("version", VERSION);
			form.AddField("gamemode_id", score_data.game_mode_id);
			form.AddField("level_id", score_data.level_id);
			form.AddField("pctBugsEaten", score_data.percentage_bugs_eaten.ToString("0.00"));
			form.AddField("numBugsEaten", score_data.num_bugs_eaten);
			form.AddField("sessionID", score_data.sessionID);
			int game_over = 0;
			form.AddField("gameOver", game_over);
			// One combined ID stands for the weather and time pair, and the same value feeds the
			// hash.
			int condition_id = GameConditions.GetIDFromConditions(score_data.condition_weather, score_data.condition_time);
			form.AddField("weather_id", condition_id);	
			form.AddField("societyrank", (int)score_data.society_rank);	
			form.AddField("deviceModel", SystemInfo.deviceModel);	
			form.AddField("uniqueID", GetUniqueDeviceID());
			// The fields are joined with no separators, so any change in their order or formatting
			// changes the digest.
			var hash = Hash(score_data.player_name + GetUniqueDeviceID() + SystemInfo.deviceModel + score_data.num_bugs_eaten + score_data.score + score_data.time.ToString("0.00") + score_data.level_id + condition_id);
			form.AddField("hash", hash);
			
			WWW www = new WWW(INSERT_URL, form);
			Debug.Log(string.Format("SUBMIT SCORE:\n {0}\n\tto {1}\n\tid=\t{2}\n\tmodel=\t{3}", score_data, www.url, GetUniqueDeviceID(), SystemInfo.deviceModel));

			PrintURL(www, form, "SubmitScore");

			// wait for it to come back
			yield return www;

			// check for errors
			if(!string.IsNullOrEmpty(www.error)) {
				Debug.LogError("Error submitting score: "+www.error); 	
				error_callback(www.error);
			} else if(callback != null) {
				callback(www);
			}
		}
	}

	// -------------------------------------------------------------
	// ---------------------- PRIVATE METHODS ----------------------
	// -------------------------------------------------------------

	private static IEnumerator FetchScores(int game_mode_id, int level_id, Condition_Time timeCondition, Condition_Weather weatherCondition, int offset, int max_rows, FetchScores_Delegate callback, FailedScoreSubmission_Delegate error_callback) {
		// send post form ("www.ags") to leaderboard php script with all the info about the player and score
		WWWForm form = new WWWForm();
		form.AddField("platformID", GameEngine.Singleton.CurrentSocialPlatform.GetPlatformID());
		form.AddField("gamemode_id", game_mode_id);
		form.AddField("level_id", level_id);
		form.AddField("weather_id", GameConditions.GetIDFromConditions(weatherCondition, timeCondition));
		form.AddField("offset", offset);
		form.AddField("max_rows", max_rows);
		form.AddField("version", VERSION);
		
		WWW www = new WWW(FETCH_URL, form);
		PrintURL(www, form, "FetchScores");
		yield return www;

		// check for errors
		if(!string.IsNullOrEmpty(www.error)) {
			Debug.LogError("Error fetching scores: "+www.error); 	
			error_callback(www.error);
		} else {
			// if successful, parse data
			LeaderboardScoreData[] scoreData = ParseFetchData(www.text);
			callback(scoreData);
		}
	}
	
	/// <summary>
	/// Fetches a page of scores for a mode and level across all weather conditions; offset and
	/// max_rows select the page.
	/// </summary>
	public static IEnumerator FetchScores(int game_mode_id, int level_id, FetchScores_Delegate callback, FailedScoreSubmission_Delegate error_callback, int offset = 0, int max_rows = 100) {
		// send post form ("www.ags") to leaderboard php script with all the info about the player and score
		WWWForm form = new WWWForm();
		form.AddField("platformID", GameEngine.Singleton.CurrentSocialPlatform.GetPlatformID());
		form.AddField("gamemode_id", game_mode_id);
		form.AddField("level_id", level_id);
		form.AddField("offset", offset);
		form.AddField("max_rows", max_rows);
		form.AddField("version", VERSION);
		
		WWW www = new WWW(FETCH_URL, form);
		PrintURL(www, form, "FetchScores");
		yield return www;

		// check for errors
		if(!string.IsNullOrEmpty(www.error)) {
			Debug.LogError("Error fetching scores: "+www.error); 	
			error_callback(www.error);
		} else {
			// if successful, parse data
			LeaderboardScoreData[] scoreData = ParseFetchData(www.text);
			callback(scoreData);
		}
	}


	// PHP is sending back the leaderboard as lines of: playername|uniqueID|rank|score|time|weather|societyrank
	private static LeaderboardScoreData[] ParseFetchData(string data) {
		// Splits on both "<br/>" and newlines and drops empty entries, so trailing breaks produce
		// no blank rows.
		string[] lines = data.Split(new string[]{"<br/>", "\n"}, System.StringSplitOptions.RemoveEmptyEntries);
		// An empty reply, or one whose first line is "ERROR", yields an empty array, not a call to
		// the error path.
		if(lines.Length == 0 || lines[0] == "ERROR") {
			Debug.LogWarning("Parse fetch data invalid " + data);
			return new LeaderboardScoreData[0];
		}
		var parsed_data = new List<LeaderboardScoreData>(lines.Length);
		for(int i = 0; i < lines.Length; i++) {
			string[] sd = lines[i].Split('|');
			// Rows with fewer than seven fields are skipped; extra fields are ignored.
			if(sd.Length < 7) {
				continue;
			}
			LeaderboardScoreData tScoreData = new LeaderboardScoreData();
			// For example "Ann|id42|3|1200|45.50|Rainy Night|2" gives rank 3, score 1200, time
			// 45.5, society rank 2 and condition index 3.
			tScoreData.player_name = sd[0];
			tScoreData.uniqueID = sd[1];
			// int.Parse and float.Parse throw on non-numeric text, which stops parsing of the
			// whole reply.
			tScoreData.rank = int.Parse(sd[2]);
			tScoreData.score = int.Parse(sd[3]);
			tScoreData.time = float.Parse(sd[4], System.Globalization.CultureInfo.InvariantCulture);
			tScoreData.society_rank = (SocietyRank) int.Parse(sd[6]);

			// Array.IndexOf gives -1 when the weather name is not one of the four known strings.
			int condition_id = System.Array.IndexOf(RETURNED_WEATHER_CONDITIONS, sd[5]);
			GameConditions.GetConditionsFromIDIndex(condition_id, out tScoreData.condition_weather, out tScoreData.condition_time);
			parsed_data.Add(tScoreData);
		}
		
		return parsed_data.ToArray();
	}

	/// <summary>
	/// Returns the SHA-1 digest of the UTF-8 input plus the salt as 40 upper-case hex characters.
	/// </summary>
	private static string Hash(string input) {
		using(var sha1 = new SHA1Managed())
		{
			// The salt is appended after the caller's text, so the hashed bytes are the fields
			// followed by the salt.
			input += SECURE_SALT;
			var buffer = System.Text.Encoding.UTF8.GetBytes(input);
	  	    var hash = sha1.ComputeHash(buffer);
	        var sb = new StringBuilder(hash.Length * 2);

	        foreach(byte b in hash)
	        {
	           // "X2" writes each byte as two upper-case hex digits with a leading zero, so the
	           // string length is always twice the digest length.
	           sb.Append(b.ToString("X2"));
	        }

	        return sb.ToString();
		}
	}
}
