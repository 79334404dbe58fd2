// Stand-in for Google Play Games, a service that is not rebuilt here: it prints what it is asked,
// and sign-in answers signed in.
using System;

public static class PlayGames
{
    public static void Authenticate()
    {
        Console.WriteLine("Play Games: signed in");
    }

    public static void ReportScore(long score, string leaderboardId)
    {
        Console.WriteLine("Play Games: score " + score + " posted to " + leaderboardId);
    }

    public static void UnlockAchievement(string achievementId)
    {
        Console.WriteLine("Play Games: " + achievementId + " unlocked");
    }

    public static void IncrementAchievement(string achievementId, int steps)
    {
        Console.WriteLine("Play Games: " + achievementId + " +" + steps);
    }

    public static void ShowLeaderboardUI()
    {
        Console.WriteLine("Play Games: leaderboard UI opened");
    }

    public static void ShowAchievementsUI()
    {
        Console.WriteLine("Play Games: achievements UI opened");
    }
}
