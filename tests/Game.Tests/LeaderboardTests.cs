using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using Xunit;

// The high-score list of the level-complete window, with the leaderboard server stand-in started in-process on a free
// loopback port; LEADERBOARD_URL points the game at it.
public class LeaderboardTests : IDisposable
{
    readonly string m_DataPath = GameRun.NewDataFolder();
    readonly LeaderboardServer m_Server = LeaderboardServer.Start();

    public LeaderboardTests()
    {
        Environment.SetEnvironmentVariable("LEADERBOARD_URL", m_Server.Url);
    }

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("LEADERBOARD_URL", null);
        m_Server.Dispose();
        if (Directory.Exists(m_DataPath))
        {
            Directory.Delete(m_DataPath, true);
        }
    }

    // The level's score goes into its local table, best first, and the local tab lists the table.
    [Fact]
    public void ALevelScoreEntersItsLocalTopTenAndTheLocalTabListsIt()
    {
        Start();
        UIHighScoresListTopScores list = FinishLevel(300);
        Assert.True(Program.Click("LocalTab"));

        LocalPlayerScore[] table = SaveManager.Singleton.GlobalData.LevelLocalHighScores["CarriageHouse"];
        Assert.Equal(new[] { 300, -1 }, table.Take(2).Select(s => s.score));
        Assert.Equal("Ann", table[0].name);
        Assert.Equal(new[] { "1st Ann 300" }, Rows(list));
        Assert.True(list.localPlayerHighScoreText.activeSelf);
    }

    // Nothing sent to the server yet: the level's score and the session's total (level 999) are submitted, signed, as
    // the list opens; the server keeps only what it can verify, so the board shows the score.
    [Fact]
    public void TheLevelScoreAndTheSessionTotalAreSubmittedSigned()
    {
        Start();
        UIHighScoresListTopScores list = FinishLevel(300);
        Assert.True(GameRun.RunUntil(() => list.playerScoresRoot.activeSelf, 120));

        Assert.True(SaveManager.Singleton.GlobalData.LevelLocalHighScores["CarriageHouse"][0].successfullySubmittedToServers);
        Assert.Equal(300, SaveManager.Singleton.CurrentSession.HighestSubmittedScore);
        Assert.Equal(new[] { "1st Ann 300 <- you" }, Rows(list));
        Assert.Equal(new[] { "1st Ann 300" }, Fetch(999));
    }

    // The global board ranks everyone's best by score and marks the player's row, found by the player's own best that
    // the server answers; the friends board (the player has no friends here) holds the player's rows alone.
    [Fact]
    public void TheGlobalBoardRanksEveryoneAndMarksThePlayersRowTheFriendsBoardHoldsThePlayer()
    {
        Seed("Bob", 900);
        Seed("Cid", 100);
        Start();
        UIHighScoresListTopScores list = FinishLevel(300);
        Assert.True(GameRun.RunUntil(() => list.playerScoresRoot.activeSelf, 120));
        Assert.True(list.friendsSelected.activeSelf);
        Assert.Equal(new[] { "2nd Ann 300 <- you" }, Rows(list));

        Assert.True(Program.Click("GlobalTab"));
        Assert.True(GameRun.RunUntil(() => list.playerScoresRoot.activeSelf, 120));
        Assert.Equal(new[] { "1st Bob 900", "2nd Ann 300 <- you", "3rd Cid 100" }, Rows(list));
        Assert.True(list.localPlayerHighScoreText.activeSelf);
        Assert.Equal(0, EngineHost.ExceptionCount);
    }

    // The world map's leaderboards screen shows the total game score board on the tab last viewed (friends: the
    // player's row alone); its global tab ranks every player's total, its local tab the save's slots.
    [Fact]
    public void TheMapsLeaderboardsScreenShowsTheTotalScoreBoard()
    {
        Start();
        FinishLevel(300);
        Assert.True(Program.Click("ContinueButton"));
        Assert.True(GameRun.RunUntil(() => Application.loadedLevelName == "XX_WORLDMAP"));
        EngineHost.RunFrames(2);
        Assert.True(Program.Click("ShowLeaderboardsButton"));
        UIHighScoresListTopScores list = GameObject.Find("LeaderboardsScreen").GetComponentInChildren<UIHighScoresListTopScores>();
        Assert.True(GameRun.RunUntil(() => list.playerScoresRoot.activeSelf, 120));
        Assert.Equal("Total Score", list.titleBar.GetComponent<tk2dTextMesh>().text);
        Assert.Equal(new[] { "1st Ann 300 <- you" }, Rows(list));

        Seed("Bob", 900, 999);
        Assert.True(Program.Click("GlobalTab"));
        Assert.True(GameRun.RunUntil(() => list.playerScoresRoot.activeSelf, 120));
        Assert.Equal(new[] { "1st Bob 900", "2nd Ann 300 <- you" }, Rows(list));
        Assert.True(Program.Click("LocalTab"));
        Assert.Equal(new[] { "1st Ann 300" }, Rows(list));
    }

    // The tab last viewed is the one the list opens on at the next level's end, after a restart too.
    [Fact]
    public void TheListOpensOnTheTabLastViewed()
    {
        Start();
        FinishLevel(300);
        Assert.True(Program.Click("GlobalTab"));
        EngineHost.Quit();

        Start();
        UIHighScoresListTopScores list = FinishLevel(200, true);
        Assert.True(list.globalSelected.activeSelf);
        Assert.False(list.friendsSelected.activeSelf);
    }

    // A score that misses a full local table is still sent to the server (it was queued, then dropped when the tab
    // loaded).
    [Fact]
    public void AScoreThatMissesTheLocalTopTenIsStillSubmitted()
    {
        Start();
        for (int i = 0; i < GlobalSaveData.kNumLocalHighScores; i++)
        {
            SaveManager.Singleton.GlobalData.SubmitLocalHighScore(new UIHighScoreData { player_name = "Old", score = 1000, level_id = 0 }, true);
        }
        UIHighScoresListTopScores list = FinishLevel(50);
        Assert.True(GameRun.RunUntil(() => list.playerScoresRoot.activeSelf, 120));

        Assert.DoesNotContain(SaveManager.Singleton.GlobalData.LevelLocalHighScores["CarriageHouse"], s => s.score == 50);
        Assert.Equal(new[] { "1st Ann 50" }, Fetch(0));

        // The local tab's row of the player has no rank, as the score is not in the table.
        Assert.True(Program.Click("LocalTab"));
        Assert.Equal("---", list.localPlayerScoreListEntry.playerRank.text);
    }

    // Rows of equal score keep their order, a better score pushes the rest down and the tenth out, and a score below
    // a full table is not entered.
    [Fact]
    public void TheLocalTableKeepsTheTenBestInOrder()
    {
        Start();
        GlobalSaveData data = SaveManager.Singleton.GlobalData;
        for (int i = 0; i < GlobalSaveData.kNumLocalHighScores; i++)
        {
            Assert.Equal(i, data.SubmitLocalHighScore(new UIHighScoreData { player_name = "P" + i, score = 100, level_id = 0 }, false));
        }
        Assert.Equal(-1, data.SubmitLocalHighScore(new UIHighScoreData { score = 100, level_id = 0 }, false));
        Assert.Equal(0, data.SubmitLocalHighScore(new UIHighScoreData { player_name = "Top", score = 500, level_id = 0 }, false));

        LocalPlayerScore[] table = data.LevelLocalHighScores["CarriageHouse"];
        Assert.Equal(new[] { "Top", "P0", "P1", "P2", "P3", "P4", "P5", "P6", "P7", "P8" }, table.Select(s => s.name));
    }

    // With the server out of reach the list says so and the score stays unsubmitted; the next tab load sends it.
    [Fact]
    public void WithTheServerOutOfReachTheListSaysSoAndTheNextTabLoadSubmits()
    {
        Environment.SetEnvironmentVariable("LEADERBOARD_URL", null);
        Start();
        UIHighScoresListTopScores list = FinishLevel(300);
        Assert.True(GameRun.RunUntil(() => list.lookupFailedRootGO.activeSelf, 120));
        Assert.False(list.playerScoresRoot.activeSelf);
        Assert.False(SaveManager.Singleton.GlobalData.LevelLocalHighScores["CarriageHouse"][0].successfullySubmittedToServers);

        Environment.SetEnvironmentVariable("LEADERBOARD_URL", m_Server.Url);
        Assert.True(Program.Click("GlobalTab"));
        Assert.True(GameRun.RunUntil(() => list.playerScoresRoot.activeSelf, 120));
        Assert.False(list.lookupFailedRootGO.activeSelf);
        Assert.True(SaveManager.Singleton.GlobalData.LevelLocalHighScores["CarriageHouse"][0].successfullySubmittedToServers);
        Assert.Equal(new[] { "1st Ann 300 <- you" }, Rows(list));
    }

    void Start()
    {
        GameRun.Start(m_DataPath);
        BootTests.UntilBooted();
    }

    // Plays the carriage house from the first screen (the world map's button for a returning player) to its results,
    // with the score given: the spider walks left into the exit portal. The slot's player is Ann.
    static UIHighScoresListTopScores FinishLevel(int score, bool returning = false)
    {
        SaveManager.Singleton.CurrentSession.PlayerName = "Ann";
        Assert.True(Program.Click("PlayButton"));
        if (returning)
        {
            Assert.True(GameRun.RunUntil(() => Application.loadedLevelName == "XX_WORLDMAP"));
            Assert.True(Program.Click("Button_CarriageHouse"));
        }
        Assert.True(GameRun.RunUntil(() => HUDManager.Singleton.IsInStandardPlayMode()));
        GameEngine.Singleton.CurrentLevelData.CurrentGameMode.m_CurrentScore_P1 = score;
        Program.Run("touch 100 83");
        Assert.True(GameRun.RunUntil(() => HUDManager.Singleton.IsInLevelCompleteMode(), 600));
        Program.Run("release");
        Assert.True(Program.Click("ReviewDoneButton"));
        return HUDManager.Singleton.InGameHUD.m_pUILevelCompleteWindow.m_HighScoresList;
    }

    // The rows shown: rank, name, score, and the player's mark.
    static string[] Rows(UIHighScoresListTopScores list)
    {
        return list.playerScoresListEntries.Where(e => e.gameObject.activeSelf)
            .Select(e => e.playerRank.text + " " + e.playerRankAndName.text + " " + e.playerScore.text + (e.localScore.activeSelf ? " <- you" : ""))
            .ToArray();
    }

    // A level's board as the server answers it: rank, name and score of each row.
    string[] Fetch(int level)
    {
        string board = Post("fetch_scores", new Dictionary<string, string> {
            { "platformID", "Steam" }, { "gamemode_id", "0" }, { "level_id", level.ToString() }, { "offset", "0" }, { "max_rows", "100" } });
        return board.Split('\n').Select(line => line.Split('|')).Select(r => Ordinal(r[2]) + " " + r[0] + " " + r[3]).ToArray();
    }

    static string Ordinal(string rank)
    {
        return rank == "1" ? "1st" : rank == "2" ? "2nd" : rank == "3" ? "3rd" : rank;
    }

    // Another player's best in a level (the carriage house unless given), submitted as the game signs it.
    void Seed(string name, int score, int level = 0)
    {
        string id = "DEVICE_" + name;
        string hash = Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(name + id + "PC" + "0" + score + "30.00" + level + "0" + LeaderboardServer.SecureSalt)));
        Post("insert_score", new Dictionary<string, string> {
            { "platformID", "Steam" }, { "platformSpecificUserID", id }, { "playername", name }, { "score", score.ToString() },
            { "time", "30.00" }, { "gamemode_id", "0" }, { "level_id", level.ToString() }, { "numBugsEaten", "0" }, { "sessionID", "0" },
            { "weather_id", "0" }, { "societyrank", "1" }, { "deviceModel", "PC" }, { "uniqueID", id }, { "hash", hash } });
    }

    string Post(string action, Dictionary<string, string> form)
    {
        using (var client = new HttpClient())
        {
            HttpResponseMessage reply = client.PostAsync(m_Server.Url + "?action=" + action, new FormUrlEncodedContent(form)).Result;
            reply.EnsureSuccessStatusCode();
            return reply.Content.ReadAsStringAsync().Result;
        }
    }
}
