/*
 * Flies the player plane. Update pins it to x -9, tilts it by vertical speed and keeps its body
 * static until the manager sets gameStarted; it also raises the engine pitch with speed and emits
 * smoke. Thrust comes only from EngineThrust calls made by the manager. Trigger and collision
 * contacts report hits and coins to the manager. Once GameOverMessage arrives, triggers are
 * ignored and the nose eases toward a random angle until the plane lands.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class _PlayerScript : MonoBehaviour {

    public Transform centerOfMassTransform;
    public GameObject rotorObject;
    public Vector2 engineBurst;
    public GameObject pickUpCoinSound;
    public GameObject[] smokePSparts;
    public Transform smokePsSpawn;
    public float spawnSmokeRate;
   
    public Vector3 gravity;
    public AudioClip crashSnd;
    public float yVelocity;
    public float maxSpeed = 5f;
    private float smokeSpawnCount;
    private bool gameEnded;
    private bool hitGround;
    private float grHitAngle;
    private float grHitAngleV;

    private _GameManager gameManager;
	// Use this for initialization
	void Start () {

        // Picked once, between 295 and 325 degrees; FallToGround eases toward it after the game
        // ends.
        grHitAngle = Random.Range(295.0f, 325.0f);
        gameManager = GameObject.Find("_GameManager").GetComponent<_GameManager>();
    }

	private void FixedUpdate() {

	}


	// Update is called once per frame
	void Update () {

        yVelocity = GetComponent<Rigidbody2D>().velocity.y;
        Vector3 curPos = transform.position;
        Vector3 rotation = transform.eulerAngles;
        // Only vertical motion survives: x is fixed at -9 and rotation is reduced to z alone every
        // frame.
        curPos.x = -9;
        curPos.z = 0;
        rotation.x = 0;
        rotation.y = 0;

        if (gameEnded == false && gameManager.gameStarted == true)
        {
            // Tilt is three times vertical speed, so a speed of 10 upward gives 30 degrees. Beyond
            // ±45 the angle from the previous frame is kept.
            if (yVelocity <= 45 && yVelocity >= -45)
            {
                rotation.z = yVelocity * 3;
            }
        }
        transform.eulerAngles = rotation;
        transform.position = curPos;
        if (gameEnded == false)
        {
            if (gameManager.gameStarted == true)
            {
                GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Dynamic;
            }
            else
            {
                // A static body ignores gravity, so the plane hangs in place during the countdown.
                GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Static;
            }

            // Pitch rises linearly, from 1 at rest to 3 at speed 25.
            GetComponent<AudioSource>().pitch = (GetComponent<Rigidbody2D>().velocity.magnitude/25)*2+1;
            
            SmokeParticle();
        }
        else
        {
            FallToGround();
        }
    }


    void SmokeParticle ()
    {
        smokeSpawnCount += Time.deltaTime;
        if (smokeSpawnCount >= spawnSmokeRate)
        {
            // The int Range gives 0 to 9. A draw of 2 or 3 (20 percent) adds the second prefab and
            // 1 (10 percent) adds the third; the first prefab is always spawned, and all share one
            // size. smokePSparts needs three entries, and an object named _particlesParent must
            // exist.
            int rndChance = Random.Range(0, 10);
            float particleSize = Random.Range(0.5f,1.5f);
            if (rndChance == 3 || rndChance == 2)
            {
                GameObject rndPart = Instantiate(smokePSparts[1], smokePsSpawn.position, smokePsSpawn.rotation);
                rndPart.transform.localScale = new Vector3(particleSize, particleSize, 1.0f);
                rndPart.transform.parent = GameObject.Find("_particlesParent").transform;
            }
            else if (rndChance == 1)
            {
                GameObject rndPart = Instantiate(smokePSparts[2], smokePsSpawn.position, smokePsSpawn.rotation);
                rndPart.transform.localScale = new Vector3(particleSize, particleSize, 1.0f);
                rndPart.transform.parent = GameObject.Find("_particlesParent").transform;
            }
            GameObject newPart = Instantiate(smokePSparts[0], smokePsSpawn.position, smokePsSpawn.rotation);
            newPart.transform.localScale = new Vector3(particleSize, particleSize, 1.0f);
            newPart.transform.parent = GameObject.Find("_particlesParent").transform;
            smokeSpawnCount = 0;
        }

    }


	public void EngineThrust()
    {
        // Called every frame while the pointer is held, so with engineBurst (0, 20) and a 0.02
        // second frame it adds 4 to vertical velocity.
        GetComponent<Rigidbody2D>().velocity += engineBurst * 10 * Time.deltaTime;
    }


    void FallToGround ()
    {
        Vector3 rotation = transform.eulerAngles;
        if (!hitGround)
        {
            // Easing stops once hitGround is set, leaving the angle the plane landed at.
            rotation.z = Mathf.SmoothDampAngle(rotation.z, grHitAngle, ref grHitAngleV, 0.3f);
        }
        transform.eulerAngles = rotation;
      
    }


    void GameOverMessage()
    {
        rotorObject.GetComponent<Animator>().speed = 0;
        gameEnded = true;

    }

   

    private void OnCollisionEnter2D(Collision2D coll)
    {
        // A Solid contact ends the game and plays the crash sound; GameOver ignores repeat calls.
        if(coll.gameObject.tag == "Solid")
        {
            gameManager.GameOver();
            GetComponent<AudioSource>().clip = crashSnd;
            GetComponent<AudioSource>().volume = 1.0f;
            GetComponent<AudioSource>().loop = false;
            GetComponent<AudioSource>().Play();
            // Landing on ColliderGround freezes the body and sets hitGround.
            if (coll.gameObject.name == "ColliderGround")
            {
                GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeAll;
                GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Static;
                hitGround = true;
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        // After the game ends, enemies and coins pass through with no effect.
        if (gameEnded == true)
        {
            return;
        }
        if (other.gameObject.tag == "Enemy" || other.gameObject.tag == "Projectile")
        {
            gameManager.GameOver();
            // The name is lowercased first, so any casing of _crow counts.
            if (other.gameObject.name.ToLower().Contains("_crow"))
            {
                PlayServicesScript.IncrementAchivement("ACHIEVEMENT_CROW_KILLER_ID", 1);
            }
            GetComponent<AudioSource>().clip = crashSnd;
            GetComponent<AudioSource>().volume = 1.0f;
            GetComponent<AudioSource>().loop = false;
            GetComponent<AudioSource>().Play();

        }
        if (other.gameObject.tag == "Coin")
        {
            // Adds one coin and 5 score, and creates the pickup sound prefab at the origin.
            gameManager.CollectPowerup(5,"coin");
            Instantiate(pickUpCoinSound, Vector3.zero, Quaternion.identity);
            Destroy(other.gameObject);
        }
    }
}
