// Does the part of the host that Unity's player would: builds the scene the scripts look up, runs
// frames, and turns typed lines into a player's touches and taps, reporting what the player sees.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Program
{
    /// <summary>
    /// Seconds per simulated frame; "wait 1" runs 50 frames and "wait 0.06" runs 3.
    /// </summary>
    public const float frameTime = 0.02f;
    /// <summary>
    /// Report checks these names with GameObject.Find, which finds only active objects, so the list
    /// reads as the buttons, panels and icon currently visible.
    /// </summary>
    private static readonly string[] shownNames = { "muteButton", "unmuteButton", "countdown", "pauseButton", "pausePanel", "gameOverPanel", "newRecordIcon" };

    public static void Main()
    {
        Load();
        Console.WriteLine(Report());
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // A blank line is skipped without running a frame or printing a report.
            if (line.Trim() != "")
            {
                Play(line);
                Console.WriteLine(Report());
            }
        }
    }

    // Starts the game: the level is loaded and gets its first frame.
    public static void Load()
    {
        // Loading a scene does not touch the time scale, so a 0 left by a pause would otherwise
        // freeze the new level.
        Time.timeScale = 1.0f;
        // The scene name is ignored: every load, a restart's included, builds the same level.
        SceneManager.build = sceneName => BuildScene();
        SceneManager.LoadScene("Level");
        // This first frame runs Awake and Start of every active script, so the menu is set up
        // before the first report.
        Engine.Frame(frameTime);
    }

    // "wait S" runs S seconds of frames, "hit NAME" has the plane touch that object, and any
    // other line calls that button's method of _GameManager, followed by one frame.
    public static void Play(string line)
    {
        string[] words = line.Trim().Split(' ');
        if (words[0] == "wait")
        {
            // Seconds become a whole frame count by rounding, e.g. 4 / 0.02 gives 200 frames; a
            // wait under half a frame runs none.
            int frames = (int)Math.Round(float.Parse(words[1], CultureInfo.InvariantCulture) / frameTime);
            for (int i = 0; i < frames; i++)
            {
                Engine.Frame(frameTime);
            }
            return;
        }
        // The object's name is the last word, so it must be one word, and Find skips inactive
        // objects; when nothing is found, the line is tried as a button name instead.
        GameObject other = words[0] == "hit" ? GameObject.Find(words.Last()) : null;
        // Only a public method whose name matches the first word exactly, case included, is found.
        MethodInfo button = typeof(_GameManager).GetMethod(words[0]);
        if (other != null)
        {
            GameObject plane = GameObject.Find("_Player_plane");
            // Only the ground is tagged Solid in BuildScene, so it arrives as a collision while
            // coins and enemies arrive as trigger contacts.
            if (other.tag == "Solid")
            {
                // The Collision2D carries only the object hit; that is all the plane's scripts
                // receive.
                plane.SendMessage("OnCollisionEnter2D", new Collision2D { gameObject = other });
            }
            else
            {
                plane.SendMessage("OnTriggerEnter2D", new Collider2D { gameObject = other });
            }
        }
        else if (button != null)
        {
            // Each later word is converted to its parameter's type in order, so "SoundPuttonPress
            // false" passes the bool false; a missing word or text that does not convert throws
            // instead of calling.
            object[] arguments = button.GetParameters().Select((p, i) => Convert.ChangeType(words[i + 1], p.ParameterType)).ToArray();
            button.Invoke(GameObject.Find("_GameManager").GetComponent<_GameManager>(), arguments);
        }
        else
        {
            // Unknown lines run no frame, so the report that follows shows the state unchanged.
            Console.WriteLine("Not found: " + line);
            return;
        }
        // One frame lets the hit or button take effect before Report reads the scene.
        Engine.Frame(frameTime);
    }

    public static string Report()
    {
        GameObject plane = GameObject.Find("_Player_plane");
        // Every active Text in creation order; on the menu this gives the best score and coin
        // labels, since scoreLabel and the game-over labels start hidden.
        string labels = string.Join(" | ", Engine.scene.Where(g => g.activeInHierarchy && g.GetComponent<Text>() != null).Select(g => g.GetComponent<Text>().text));
        string shown = string.Join(" ", shownNames.Where(n => GameObject.Find(n) != null));
        // Read through the manager's field, so the last sprite still shows after the countdown
        // object is hidden; "-" means none has been set.
        Sprite countdown = GameObject.Find("_GameManager").GetComponent<_GameManager>().countdownImage.sprite;
        // Tilt is eulerAngles.z, which the stub keeps in 0..360, so a nose-down plane reads near
        // 360, not negative.
        return string.Format(CultureInfo.InvariantCulture, "[{0}] shown: {1}; countdown {2}; volume {3}; plane y {4:0.00} tilt {5:0} pitch {6:0.00}; enemies {7} coins {8} smoke {9}",
            labels, shown, countdown == null ? "-" : countdown.name, AudioListener.volume, plane.transform.position.y, plane.transform.eulerAngles.z,
            plane.GetComponent<AudioSource>().pitch, Children("_enemies"), Engine.scene.Count(g => g.name == "Coin(Clone)"), Children("_particlesParent"));
    }

    public static int Children(string parentName)
    {
        // Counts direct children whether active or not; prefabs never count, since they are not in
        // the scene list.
        return Engine.scene.Count(g => g.transform.parent != null && g.transform.parent.gameObject.name == parentName);
    }

    private static GameObject Make(string name, bool active = true, GameObject parent = null, float x = 0, float y = 0)
    {
        GameObject g = new GameObject(name);
        // The constructor already put the object in the scene; SetActive sets only its own flag,
        // so a child left active under a hidden parent, like newRecordIcon under gameOverPanel,
        // stays unfound until the parent is shown.
        g.SetActive(active);
        g.transform.parent = parent == null ? null : parent.transform;
        g.transform.position = new Vector3(x, y, 0);
        return g;
    }

    private static Text Label(string name, GameObject parent = null)
    {
        return Make(name, true, parent).AddComponent<Text>();
    }

    // The level as a designer would wire it; art is blank placeholders.
    private static void BuildScene()
    {
        // Every reference is set before the first frame, because the stub's Frame runs Awake and
        // Start only then.
        _GameManager gm = Make("_GameManager").AddComponent<_GameManager>();
        gm.highScoreMenuText = Label("highScoreMenuText");
        gm.coinsLabel = Label("coinsLabel");
        gm.scoreLabel = Label("scoreLabel");
        gm.scoreLabel.gameObject.SetActive(false);
        gm.muteButton = Make("muteButton");
        gm.unmuteButton = Make("unmuteButton");
        gm.countdownGameObject = Make("countdown", false);
        gm.countdownImage = gm.countdownGameObject.AddComponent<Image>();
        // Five sprites named "0" to "4", so the report's countdown field shows which one the image
        // holds.
        gm.countdownSprites = Enumerable.Range(0, 5).Select(i => new Sprite { name = i.ToString() }).ToArray();
        gm.pauseButton = Make("pauseButton", false);
        gm.pausePanel = Make("pausePanel", false);
        gm.gameOverPanel = Make("gameOverPanel", false);
        gm.topScoreLabel = Label("topScoreLabel", gm.gameOverPanel);
        gm.curScoreLabel = Label("curScoreLabel", gm.gameOverPanel);
        gm.newRecordIcon = Make("newRecordIcon", false, gm.gameOverPanel);
        // Enemies spawn at x 25 at heights 4, 0 and -4, under _enemies, which Report counts.
        gm.enemySettings = new _GameManager.EnemySettings
        {
            enemyGo = new[] { Engine.Prefab("_crow", "Enemy"), Engine.Prefab("_balloon", "Enemy") },
            enemySpawnPonts = new[] { 4, 0, -4 }.Select(y => Make("enemySpawnPoint", true, null, 25, y).transform).ToArray(),
            enemySpawnRate = 2,
            randomAdd = 0.5f,
            enemiesParnt = Make("_enemies")
        };
        // Prefabs stay out of the scene, so coins appear only as instantiated clones named
        // "Coin(Clone)".
        gm.coinObject = Engine.Prefab("Coin", "Coin");
        gm.coinsSpawnRate = 4;
        gm.objectSpawnLineY = new Vector2(-4, 4);
        gm.curLevel = "Level";

        // The plane starts at x -9, y 0, and its Rigidbody2D starts Dynamic, the stub's default.
        GameObject plane = Make("_Player_plane", true, null, -9);
        plane.AddComponent<Rigidbody2D>();
        plane.AddComponent<AudioSource>().loop = true;
        _PlayerScript player = plane.AddComponent<_PlayerScript>();
        player.rotorObject = Make("rotor", true, plane);
        player.rotorObject.AddComponent<Animator>();
        player.engineBurst = new Vector2(0, 1.5f);
        player.smokePSparts = new[] { Engine.Prefab("smoke"), Engine.Prefab("smokeDark"), Engine.Prefab("smokeSpark") };
        player.smokePsSpawn = plane.transform;
        player.spawnSmokeRate = 0.1f;
        player.pickUpCoinSound = Engine.Prefab("pickUpCoinSound");
        player.crashSnd = new AudioClip { name = "crash" };

        Make("_particlesParent");
        // The ground sits at y -6; its Solid tag is what makes "hit ColliderGround" a collision.
        Make("ColliderGround", true, null, 0, -6).tag = "Solid";
    }
}
