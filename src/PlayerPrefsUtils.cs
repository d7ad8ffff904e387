using UnityEngine;

/// <summary>
/// Saved settings over PlayerPrefs: the best score and the look chosen in the atlas.
/// </summary>
public class PlayerPrefsUtils
{
    private const string HISTORY_SCORE = "HistoryScore";
    private const string PLAYER_CHOOSE = "PlayerChoose";

    public static int GetHistoryScore()
    {
        return PlayerPrefs.GetInt(HISTORY_SCORE, 0);
    }

    public static void SetHistoryScore(int score)
    {
        PlayerPrefs.SetInt(HISTORY_SCORE, score);
    }

    //选择的角色, "" when none is chosen
    public static string GetPlayerChoose()
    {
        return PlayerPrefs.GetString(PLAYER_CHOOSE, "");
    }

    public static void SetPlayerChoose(string characterJson)
    {
        PlayerPrefs.SetString(PLAYER_CHOOSE, characterJson);
    }
}
