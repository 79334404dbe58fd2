/// <summary>
/// Static wrappers that pass sign-in, leaderboard scores, achievement unlocks and increments, and
/// the two board screens straight to Google Play Games; AddScoreToLeaderboard puts the score first,
/// as ReportScore takes it.
/// </summary>
public class PlayServicesScript
{
    public static void SignIn()
    {
        PlayGames.Authenticate();
    }

    public static void AddScoreToLeaderboard(string id, int score)
    {
        PlayGames.ReportScore(score, id);
    }

    public static void UnlockAchivement(string id)
    {
        PlayGames.UnlockAchievement(id);
    }

    public static void IncrementAchivement(string id, int steps)
    {
        PlayGames.IncrementAchievement(id, steps);
    }

    public static void ShowLeaderboardUi()
    {
        PlayGames.ShowLeaderboardUI();
    }

    public static void ShowAchivementsUi()
    {
        PlayGames.ShowAchievementsUI();
    }
}
