// The high-score list that the level-complete window shows with its results: the local, friends and global tab
// buttons with a mark on the chosen tab, a text while the server answers and one when it can't be reached, the rows
// (UIHighScoreScrollList clones the row template into the list's 100 rows), the player's own row under them and the
// new-high-score text. A row shows rank, name and score, and "<- you" on the player's row.
using UnityEngine;
using static Build;

public static class HighScoresList
{
    public static UIHighScoresListTopScores Make(GameObject parent)
    {
        GameObject root = Obj("HighScores", parent);
        UIHighScoresListTopScores list = root.AddComponent<UIHighScoresListTopScores>();
        list.titleBar = Text("HighScoresTitle", root).gameObject;

        list.localTabButton = Button("LocalTab", root, "Local", root, "LoadAndShowScores_Local").gameObject;
        list.friendsTabButton = Button("FriendsTab", root, "Friends", root, "LoadAndShowScores_Friends").gameObject;
        list.globalTabButton = Button("GlobalTab", root, "Global", root, "LoadAndShowScores_Global").gameObject;
        list.localSelected = Mark("LocalTabSelected", "[Local]", root);
        list.friendsSelected = Mark("FriendsTabSelected", "[Friends]", root);
        list.globalSelected = Mark("GlobalTabSelected", "[Global]", root);

        list.retrievingScoresRoot = Mark("RetrievingScores", "Retrieving scores...", root);
        list.retrievingScoresRoot.AddComponent<UIAlphaOverTime>().enabled = false;
        list.lookupFailedRootGO = Mark("LookupFailed", "The leaderboard can't be reached.", root);

        list.playerScoresRoot = Off("Scores", root);
        UIHighScoreScrollList scrollList = list.playerScoresRoot.AddComponent<UIHighScoreScrollList>();
        scrollList.itemSpacingPixels = 40.0f;
        scrollList.scrollArea = list.playerScoresRoot.AddComponent<tk2dUIScrollableArea>();
        scrollList.scrollArea.contentContainer = Obj("Rows", list.playerScoresRoot);
        scrollList.entryTemplate = Row("Row", scrollList.scrollArea.contentContainer);
        scrollList.entryTemplate.gameObject.SetActive(false);

        list.localPlayerScoreListEntry = Row("YourRow", root);
        list.localPlayerScoreListEntry.gameObject.SetActive(false);
        list.localPlayerHighScoreText = Mark("NewHighScore", "New high score!", root);
        return list;
    }

    // A text that starts switched off and shows when switched on.
    static GameObject Mark(string name, string text, GameObject parent)
    {
        GameObject go = Text(name, parent, text).gameObject;
        go.SetActive(false);
        return go;
    }

    static UIHighScoresListEntry Row(string name, GameObject parent)
    {
        GameObject row = Obj(name, parent);
        UIHighScoresListEntry entry = row.AddComponent<UIHighScoresListEntry>();
        entry.playerRank = Text(name + "Rank", row);
        entry.playerRankAndName = Text(name + "Name", row);
        entry.playerScore = Text(name + "Score", row);
        entry.localScore = Mark(name + "You", "<- you", row);
        entry.iconClearDay = Off("ClearDay", row);
        entry.iconClearNight = Off("ClearNight", row);
        entry.iconRainyDay = Off("RainyDay", row);
        entry.iconRainyNight = Off("RainyNight", row);
        entry.societyRankIcons = new GameObject[(int)SocietyRank.RANK_4_KNIGHT];
        for (int i = 0; i < entry.societyRankIcons.Length; i++)
        {
            entry.societyRankIcons[i] = Off("SocietyRank" + (i + 1), row);
        }
        entry.levelName = Off("LevelName", row);
        return entry;
    }
}
