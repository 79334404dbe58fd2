/*
 * Drives the game through Program's text commands on the stub engine and checks what a player
 * would see: active objects, label texts, saved PlayerPrefs, and the lines the ad, Play Games and
 * share stubs print. Each test starts from cleared prefs and a fresh output buffer, sets any saved
 * values before Program.Load, then mixes button names, "hit" contacts and "wait" lines. Time is
 * simulated in 0.02 s frames, so every duration below is a frame count. Manager and Plane look
 * their objects up on each use, because a load or restart replaces the whole scene.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// One class, so that the tests, which share the engine's one scene, run one at a time.
public class GameTests
{
    private readonly StringWriter output = new StringWriter();

    public GameTests()
    {
        // xUnit builds a new instance per test, so Lines sees only what this test printed.
        Console.SetOut(output);
        // The stub's prefs live in memory for the whole run, so values from an earlier test would
        // leak in without this.
        PlayerPrefs.DeleteAll();
    }

    private static _GameManager Manager
    {
        get { return GameObject.Find("_GameManager").GetComponent<_GameManager>(); }
    }

    private static Transform Plane
    {
        get { return GameObject.Find("_Player_plane").transform; }
    }

    private static void Play(params string[] lines)
    {
        foreach (string line in lines)
        {
            Program.Play(line);
        }
    }

    private static bool Shown(string name)
    {
        return GameObject.Find(name) != null;
    }

    private static string Score()
    {
        return Manager.scoreLabel.text;
    }

    private int Lines(string text)
    {
        // Counts lines containing the text anywhere, so a short fragment like "posted" matches
        // every score posting.
        return output.ToString().Split('\n').Count(l => l.Contains(text));
    }

    private static void Put(string prefab)
    {
        // The clone is named prefab + "(Clone)", which is the name a "hit" line then uses; it sits
        // at the origin.
        GameObject original = Manager.enemySettings.enemyGo.Concat(new[] { Manager.coinObject }).First(p => p.name == prefab);
        UnityEngine.Object.Instantiate(original, Vector3.zero, Quaternion.identity);
    }

    private static void StartPlay()
    {
        Program.Load();
        // Four seconds cover the countdown from 4 to 1, one second each, so play has begun.
        Play("StartGame", "wait 4");
        Assert.True(Manager.gameStarted);
    }

    [Fact]
    public void MenuOnStartShowsBannerSavedBestAndCoins()
    {
        PlayerPrefs.SetInt("topScore", 12);
        PlayerPrefs.SetInt("coins", 3);
        Program.Load();
        Assert.Equal(1, Lines("banner ad shown"));
        Assert.Equal("Best: 12", Manager.highScoreMenuText.text);
        Assert.Equal("x 3", Manager.coinsLabel.text);
    }

    [Fact]
    public void StartGameCountsDownFourToZeroOneASecondAndPlayBeginsAtZero()
    {
        Program.Load();
        Play("StartGame");
        Assert.True(Shown("scoreLabel"));
        foreach (string sprite in new[] { "4", "3", "2", "1" })
        {
            Assert.True(Shown("countdown") && !Manager.gameStarted);
            Assert.Equal(sprite, Manager.countdownImage.sprite.name);
            // 47 frames leave the sprite unchanged.
            Play("wait 0.94");
            Assert.Equal(sprite, Manager.countdownImage.sprite.name);
            // Three more frames complete the 50-frame second and the next sprite shows.
            Play("wait 0.06");
        }
        Assert.Equal("0", Manager.countdownImage.sprite.name);
        Assert.True(Manager.gameStarted && !Shown("countdown"));
    }

    [Fact]
    public void ScoreIsSecondsPlayedTimesMultiplierTruncated()
    {
        StartPlay();
        // 2.25 s at multiplier 2 is 4.5, shown as 4.
        Manager.scoreMultiplyer = 2;
        Play("wait 2.25");
        Assert.Equal("Score: 4", Score());
    }

    [Fact]
    public void PlaneIsHeldBeforePlayThenLiftedByThrustAndFallsWithoutIt()
    {
        Program.Load();
        float held = Plane.position.y;
        Play("OnPointerDown", "wait 1");
        // Frame moves any Dynamic, unfrozen body under gravity, so an unchanged y shows the plane
        // is held before play.
        Assert.Equal(held, Plane.position.y);
        Play("OnPointerUp", "StartGame", "wait 4", "OnPointerDown", "wait 1");
        float y = Plane.position.y;
        // Frame adds velocity.x to x, so x staying at -9 shows no horizontal speed.
        Assert.True(y > 2 && Plane.position.x == -9);
        // Tilt in degrees tracks three times the vertical speed; e.g. a climb of 10 gives 30.
        Assert.InRange(Plane.GetComponent<Rigidbody2D>().velocity.y * 3 - Plane.eulerAngles.z, -0.01f, 0.01f);
        Assert.True(Plane.GetComponent<AudioSource>().pitch > 1.2f);
        Play("OnPointerUp", "wait 2");
        Assert.True(Plane.position.y < y);
        // A falling, nose-down plane wraps below 360 instead of going negative.
        Assert.InRange(Plane.eulerAngles.z, 270.0f, 360.0f);
        Assert.True(Program.Children("_particlesParent") > 40);
    }

    [Fact]
    public void EnemiesAndCoinsAppearAtX25AtTheirRatesWithinBounds()
    {
        StartPlay();
        int[] counts = new int[2];
        float[] since = new float[2];
        // Enemies every 1.5 to 2.5 s follows from rate 2 with randomAdd 0.5; 0.03 s of slack
        // allows for frame steps.
        float[,] bounds = { { 1.5f, 2.5f }, { 4.0f, 6.0f } };
        // 1500 frames are 30 s: 30/2.5 to 30/1.5 gives 12 to 20 enemies, and 30/6 to 30/4 gives 5
        // to 7 coins.
        for (int frame = 0; frame < 1500; frame++)
        {
            Play("wait 0.02");
            int[] now = { Program.Children("_enemies"), Engine.scene.Count(g => g.name == "Coin(Clone)") };
            for (int i = 0; i < 2; i++)
            {
                since[i] += 0.02f;
                if (now[i] > counts[i])
                {
                    Assert.InRange(since[i], bounds[i, 0] - 0.03f, bounds[i, 1] + 0.03f);
                    counts[i] = now[i];
                    since[i] = 0;
                }
            }
        }
        Assert.InRange(counts[0], 12, 20);
        Assert.InRange(counts[1], 5, 7);
        Assert.Equal(counts[0], Lines("Spawning: "));
        // The stub's clones carry no scripts or bodies, so every spawned enemy and coin stays at
        // its spawn x.
        Assert.All(Engine.scene.Where(g => g.tag == "Enemy" || g.tag == "Coin"), g => Assert.Equal(25.0f, g.transform.position.x));
    }

    [Fact]
    public void TakingACoinAddsACoinFiveScoreTheSavedTotalAndAStep()
    {
        PlayerPrefs.SetInt("coins", 7);
        StartPlay();
        // With multiplier 0, time adds nothing, so the 5 points can only come from the coin.
        Manager.scoreMultiplyer = 0;
        // Six seconds are enough for at least one coin to have spawned.
        Play("wait 6", "hit Coin(Clone)", "wait 0.02");
        Assert.Equal("x 8", Manager.coinsLabel.text);
        Assert.Equal(8, PlayerPrefs.GetInt("coins"));
        Assert.Equal("Score: 5", Score());
        Assert.Equal(1, Lines("ACHIEVEMENT_COLLECTOR_ID +1"));
        Assert.True(Shown("pickUpCoinSound(Clone)") && !Shown("Coin(Clone)"));
    }

    [Fact]
    public void CrashIntoACrowEndsTheRoundOnceWithANewRecord()
    {
        StartPlay();
        Put("_crow");
        Play("OnPointerDown", "wait 2", "hit _crow(Clone)", "wait 0.2");
        // The plane's tilt stays within 40 degrees of level after the crash.
        Assert.True(Plane.eulerAngles.z < 40 || Plane.eulerAngles.z > 290);
        int best = PlayerPrefs.GetInt("topScore");
        Assert.True(best > 0 && Shown("gameOverPanel") && Shown("newRecordIcon"));
        Assert.False(Shown("pauseButton") || Shown("scoreLabel"));
        Assert.Equal("Best: " + best, Manager.topScoreLabel.text);
        Assert.Equal("Score: " + best, Manager.curScoreLabel.text);
        // About two seconds of play is far short of that achievement.
        Assert.Equal(0, Lines("ACHIEVEMENT_SURVIVES_75_ID"));
        AudioSource engine = Plane.GetComponent<AudioSource>();
        Assert.True(engine.clip.name == "crash" && engine.isPlaying);
        Assert.Equal(0.0f, GameObject.Find("rotor").GetComponent<Animator>().speed);

        int enemies = Program.Children("_enemies");
        Put("Coin");
        // After game over, hits, coins and pointer presses must change nothing.
        Play("OnPointerDown", "wait 6", "hit _crow(Clone)", "hit Coin(Clone)");
        Assert.Equal("Score: " + best, Score());
        Assert.Equal(enemies, Program.Children("_enemies"));
        Assert.InRange(Plane.eulerAngles.z, 295.0f, 325.0f);
        // With no thrust, gravity alone over six seconds gives about 6 × -9.81 ≈ -59.
        Assert.True(Plane.GetComponent<Rigidbody2D>().velocity.y < -40);
        Assert.True(Shown("Coin(Clone)"));
        // Both asserted lines were printed exactly once across the two crow hits.
        Assert.Equal(1, Lines("score " + best + " posted to LEADERBOARD_TOP_SCORES_ID"));
        Assert.Equal(1, Lines("ACHIEVEMENT_CROW_KILLER_ID +1"));
    }

    [Fact]
    public void CrashWithoutARecordKeepsTheBestAndTheGroundHoldsThePlane()
    {
        PlayerPrefs.SetInt("topScore", 80);
        StartPlay();
        Put("_balloon");
        Play("hit _balloon(Clone)", "wait 0.5");
        Assert.Equal("Best: 80", Manager.topScoreLabel.text);
        Assert.False(Shown("newRecordIcon"));
        // No record means no score posting, and a balloon is not a crow.
        Assert.Equal(0, Lines("posted") + Lines("CROW_KILLER"));
        Play("hit ColliderGround");
        var landed = (Plane.position.y, Plane.eulerAngles.z);
        Play("wait 2");
        // Frame would move a Dynamic, unfrozen body, so the still position and tilt show the
        // ground stopped the plane.
        Assert.Equal(landed, (Plane.position.y, Plane.eulerAngles.z));
        Assert.Equal(1, Lines("ACHIEVEMENT_SURVIVES_75_ID unlocked"));
    }

    [Fact]
    public void PauseTogglesOnlyOncePlayHasBegunAndFreezesTheScore()
    {
        Program.Load();
        Play("PauseGame");
        Assert.False(Shown("pausePanel"));
        Assert.Equal(1.0f, Time.timeScale);
        Play("StartGame", "wait 5", "PauseGame");
        string score = Score();
        // At time scale 0 every frame's deltaTime is 0, so nothing advances.
        Play("wait 3");
        Assert.True(Shown("pausePanel") && Time.timeScale == 0);
        Assert.Equal(score, Score());
        Play("PauseGame", "wait 2");
        Assert.False(Shown("pausePanel"));
        Assert.NotEqual(score, Score());
    }

    [Fact]
    public void RestartFromPauseShowsAnInterstitialAndLoadsTheLevelAnew()
    {
        StartPlay();
        Play("PauseGame", "RestartGame");
        Assert.Equal(1.0f, Time.timeScale);
        Assert.Equal(1, Lines("interstitial ad shown"));
        // Manager now finds the rebuilt scene's manager, which has not started.
        Assert.False(Manager.gameStarted || Shown("pausePanel"));
    }

    [Fact]
    public void SoundChoiceIsSavedAndRestoredByTheNextStart()
    {
        Program.Load();
        Play("SoundPuttonPress false");
        Assert.Equal(0.0f, AudioListener.volume);
        // The restart rebuilds the scene, so which sound button shows comes from the saved choice.
        Play("RestartGame");
        Assert.True(Shown("unmuteButton") && !Shown("muteButton"));
        Play("SoundPuttonPress true", "RestartGame");
        Assert.Equal(1.0f, AudioListener.volume);
        Assert.True(Shown("muteButton") && !Shown("unmuteButton"));
    }

    [Fact]
    public void ShareAndPlayGamesButtonsReachTheirServices()
    {
        StartPlay();
        // The crash saves the round as topScore, since prefs started empty; the share text is
        // checked against it.
        Play("wait 3", "hit ColliderGround", "ShareScore", "ShowLeaderBoard", "ShowAchivementsBoard", "PlayServicesLogin");
        Assert.Equal(1, Lines("Share sheet: I scored " + PlayerPrefs.GetInt("topScore") + " "));
        Assert.Equal(1, Lines("Play Games: leaderboard UI opened"));
        Assert.Equal(1, Lines("Play Games: achievements UI opened"));
        Assert.Equal(1, Lines("Play Games: signed in"));
    }
}
