/*
 * Runs one round of the game. Start restores the saved coins, best score and sound setting, and
 * StartGame plays a countdown that sets gameStarted. From then on, Update adds score over time,
 * spawns coins and enemies on timers, and thrusts the player while the pointer is held. GameOver
 * sends GameOverMessage across the scene; this class's own handler sets gameEnded, which stops
 * that loop, and GameOver then saves the best score and shows the result panel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class _GameManager : MonoBehaviour
{
    /// <summary>
    /// Spawn delay is enemySpawnRate seconds plus or minus up to randomAdd, and each new enemy is
    /// parented under enemiesParnt.
    /// </summary>
    [Serializable]
    public class EnemySettings
    {
        public GameObject[] enemyGo;
        public Transform[] enemySpawnPonts;
        public float enemySpawnRate;
        public float randomAdd;

        public GameObject enemiesParnt;
    }
    public Text coinsLabel;
    public Text scoreLabel;
    public EnemySettings enemySettings;
    public GameObject muteButton;
    public GameObject unmuteButton;
    public GameObject coinObject;
    public GameObject gameOverPanel;
    public GameObject countdownGameObject;
    public GameObject pausePanel;
    public GameObject pauseButton;
    public GameObject mainCamera;
    public Text highScoreMenuText;
    public Text topScoreLabel;
    public Text curScoreLabel;
    public Text coinsCollectedLabel;
    public Image countdownImage;
    public GameObject newRecordIcon;
    public Sprite[] countdownSprites;
    //spawn rate in seconds
    public float coinsSpawnRate;
    /// <summary>
    /// x and y serve as the lower and upper bound of the coin spawn height.
    /// </summary>
    public Vector2 objectSpawnLineY;
    public string curLevel;
    private GameObject playerPlane;
    private bool paused;
    private float scoreFloat;
    private int score;
    public int scoreMultiplyer = 1;
    private int coins;
    /// <summary>
    /// gameEnded halts the per-frame loop once GameOverMessage arrives, while gameOver below only
    /// stops GameOver running twice.
    /// </summary>
    private bool gameEnded;
    public bool gameStarted;
    private float coinsSpawnCount;
    private float enemySpawnRateC;
    private bool pointerHold;
    private bool gameOver;

    void Start()
    {
        AdsManager.ShowBannerAd();
        playerPlane = GameObject.Find("_Player_plane");
        //initialise coins
        coins = 0;
        highScoreMenuText.text = "Best: " + PlayerPrefs.GetInt("topScore");
        coins = PlayerPrefs.GetInt("coins");

        if (PlayerPrefs.GetInt("SoundsOff") == 1)
        {
            AudioListener.volume = 0.0f;
            muteButton.SetActive(false);
            unmuteButton.SetActive(true);

        }
        else
        {
            AudioListener.volume = 1.0f;
            muteButton.SetActive(true);
            unmuteButton.SetActive(false);
        }
    }

	private void Awake()
	{
		
    }

	// Update is called once per frame
	void Update ()
    {
        coinsLabel.text = "x " + coins;
        scoreLabel.text = "Score: " + score;
        if (!gameEnded && gameStarted)
        {
            // Score grows by scoreMultiplyer per second of scaled time, so with multiplier 1, 12.7
            // seconds give score 12. While paused, deltaTime is zero, so score, spawn timers and
            // thrust all stand still.
            scoreFloat += scoreMultiplyer * Time.deltaTime;
            enemySpawnRateC += Time.deltaTime;
            CoinsSpawner();
            EnemySpawner();
            if (pointerHold == true)
            {
                playerPlane.GetComponent<_PlayerScript>().EngineThrust();
            }

            pauseButton.SetActive(true);
        }
        score = (int)scoreFloat;
    }



    void EnemySpawner()
    {
        // The threshold is redrawn every frame, so with rate 3 and randomAdd 1 the timer is
        // checked against a fresh value in 2..3 each frame, and an enemy spawns as soon as any
        // draw is reached.
        if (enemySpawnRateC >= enemySettings.enemySpawnRate + UnityEngine.Random.Range(-enemySettings.randomAdd, enemySettings.randomAdd))
        {
            SpawnEnemy();
        }
    }

    public void SpawnEnemy()
    {
        GameObject randomEnemyObj = enemySettings.enemyGo[UnityEngine.Random.Range(0, enemySettings.enemyGo.Length)];
        Transform randomSpawnPoint = enemySettings.enemySpawnPonts[UnityEngine.Random.Range(0, enemySettings.enemySpawnPonts.Length)];
        GameObject newEnemy = Instantiate(randomEnemyObj, randomSpawnPoint.position, randomSpawnPoint.rotation);
        Debug.Log("Spawning: " + newEnemy.name);
        newEnemy.transform.parent = enemySettings.enemiesParnt.transform;
        // The timer is reset here rather than in EnemySpawner, so a direct call also restarts the
        // spawn delay.
        enemySpawnRateC = 0.0f;
    }

    public void RestartGame()
    {
        // Time.timeScale is global and survives a scene load, so it is reset first in case the
        // game was paused.
        Time.timeScale = 1;

        AdsManager.ShowInterstitialAd();
        SceneManager.LoadScene(curLevel);
    }

    public void StartGame()
    {
        scoreLabel.gameObject.SetActive(true);
        StartCoroutine(StartCountdown());
    }


    IEnumerator StartCountdown()
    {
        countdownGameObject.SetActive(true);
        // countdownSprites needs at least five entries. Sprites 4 to 1 show for one second each;
        // at 0 the countdown is hidden and play starts, then the coroutine waits one more second
        // before it ends.
        for (int i = 4; i >= 0; i--)
        {
            if (i == 0)
            {
                countdownGameObject.SetActive(false);
                gameStarted = true;
            }
            countdownImage.sprite = countdownSprites[i];
            yield return new WaitForSeconds(1.0f);
        }
    }

    private void CoinsSpawner()
    {

        coinsSpawnCount += Time.deltaTime;
        // The threshold is redrawn each frame between coinsSpawnRate and one and a half times that
        // rate, so with rate 2 a coin appears once the timer reaches a draw between 2 and 3
        // seconds.
        if (coinsSpawnCount >= coinsSpawnRate + UnityEngine.Random.Range(0.0f, coinsSpawnRate / 2))
        {
            SpawnCoin();
            coinsSpawnCount = 0.0f;
        }
    }

    private void SpawnCoin()
    {
        Vector3 spawn = Vector3.zero;
        spawn.y = UnityEngine.Random.Range(objectSpawnLineY.x, objectSpawnLineY.y);
        spawn.x = 25;
        Instantiate(coinObject, spawn, Quaternion.identity);
    }


    public void GameOver()
    {
        // Both of the player's hit handlers can call this, so the flag makes every later call do
        // nothing.
        if (!gameOver)
        {
            pauseButton.SetActive(false);
            scoreLabel.gameObject.SetActive(false);
            // FindObjectsOfType returns only active objects. Each one gets GameOverMessage,
            // including this manager, which sets gameEnded, and the player, which stops its rotor
            // and starts falling.
            var allObjects = FindObjectsOfType(typeof(GameObject)) as GameObject[];
            foreach (GameObject item in allObjects)
            {
                item.SendMessage("GameOverMessage", SendMessageOptions.DontRequireReceiver);
            }
            // The old best is compared before it is overwritten, so the record icon shows only
            // when this run beats it.
            if (score > PlayerPrefs.GetInt("topScore"))
            {
                PlayServicesScript.AddScoreToLeaderboard("LEADERBOARD_TOP_SCORES_ID", score);
                newRecordIcon.SetActive(true);
                PlayerPrefs.SetInt("topScore", score);
            }

            // This reads the stored best, so once it is 75 or more the unlock call repeats at
            // every game over.
            if (PlayerPrefs.GetInt("topScore") >= 75)
            {
                PlayServicesScript.UnlockAchivement("ACHIEVEMENT_SURVIVES_75_ID");
            }
            topScoreLabel.text = "Best: " + PlayerPrefs.GetInt("topScore");
            curScoreLabel.text = "Score: " + score;
            gameOverPanel.SetActive(true);
            gameOver = true;
        }
    }

    /// <summary>
    /// Only type "coin" has an effect: the shown count and the saved total each rise by one, and
    /// value is added to the score.
    /// </summary>
    public void CollectPowerup(int value,string type)
    {
        if (type == "coin")
        {
            coins += 1;
            //update coins count

            int coinsCount = PlayerPrefs.GetInt("coins");
            PlayerPrefs.SetInt("coins", coinsCount + 1);

            //increment achivmenets
            PlayServicesScript.IncrementAchivement("ACHIEVEMENT_COLLECTOR_ID", 1);
            //increment the score
            scoreFloat += value;
        }
    }


    public void PauseGame()
    {
        // Pausing is ignored until the countdown ends, and each call flips between paused and
        // running.
        if (gameStarted==true)
        {
            if (paused == true)
            {
                pausePanel.SetActive(false);
                Time.timeScale = 1.0f;
                paused = false;
            }
            else
            {
                pausePanel.SetActive(true);
                Time.timeScale = 0.0f;
                paused = true;
            }
        }
    }


    void GameOverMessage()
    {
		gameEnded = true;



	}
    public void OnPointerDown()
    {
        pointerHold = true;
    }

    public void OnPointerUp()
    {
        pointerHold = false;
    }

    public void ShareScore()
    {
        ShareScript.ShareText(score);
	}

    public void ShowLeaderBoard()
    {
        PlayServicesScript.ShowLeaderboardUi();
    }
    public void ShowAchivementsBoard()
    {
        PlayServicesScript.ShowAchivementsUi();
    }
    public void PlayServicesLogin()
    {
        PlayServicesScript.SignIn();
    }
    /// <summary>
    /// True saves SoundsOff as 0 and sets full volume; false saves 1 and mutes. Start reads the
    /// same setting on the next load.
    /// </summary>
    public void SoundPuttonPress(bool state)
    {
        if (state == true)
        {
            PlayerPrefs.SetInt("SoundsOff", 0);
            AudioListener.volume = 1.0f;
        }
        else
        {
            PlayerPrefs.SetInt("SoundsOff", 1);
            AudioListener.volume = 0.0f;
        }
    }
}
