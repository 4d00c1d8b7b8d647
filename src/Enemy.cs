/*
 * Drives one enemy. After a two-second spawn freeze it registers in the controller's enemy list,
 * then walks straight at the player each frame and deals contact damage. Its life, speed and
 * contact damage grow with the controller's elapsed minutes. Bullets, scythes and lightning lower
 * its life through the EnemyLoseHp overloads, which drop experience and unregister the enemy at
 * zero. SetControler must be called before Start, and CleanPlayer stops the enemy once the player
 * dies.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.WSA;

public class Enemy : MonoBehaviour
{
    private float currentSpeed;
    public float speedEnemy = 1f;
    public float speedModTime = 1f;
    public float lifeModTime = 1f;
    public int damage;
    public int MaxLife;
    public float dmgMod;
    public GameObject expBoss;  
    public int Life;
    public List<GameObject> ExpPrefab = new List<GameObject>();
    private Controler controler;
    private GameObject player;
    private GameObject spawner;
    public TextMeshPro dmgText;
    public Behaviour behaviour;
    public float speedFinal;
    public void Start()
    {        
        // This must come before the coroutine starts, because the coroutine zeroes speedEnemy on
        // its first step.
        currentSpeed = speedEnemy;
        StartCoroutine(BufferTime());
        player = controler.Player;
        // Example: MaxLife 5, minutes 2 and lifeModTime 1 give 5 × 3 = 15. The cast truncates any
        // fraction.
        Life = (int)(MaxLife * (controler.minutes + lifeModTime));
        dmgText.text = Life.ToString();
    }
    private void Update()
    {
        // This is the distance moved per frame by MoveTowards. It stays zero for non-boss enemies
        // during BufferTime, because both of its terms are zeroed.
        speedFinal = Time.deltaTime * (speedEnemy + (controler.minutes * speedModTime));
        if (player == null)
        {
            return;
        }
        BehaviourManager();       
        if (transform.position.x - player.transform.position.x < 0)
        {
            gameObject.GetComponent<SpriteRenderer>().flipX = true;
        }
        else
        {
            gameObject.GetComponent<SpriteRenderer>().flipX = false;
        }
    }
    private void BehaviourManager()
    {
        // Both behaviours move straight at the player, and MoveTowards stops at the target instead
        // of overshooting.
        if (behaviour == Behaviour.follower)
        {
            transform.position = Vector2.MoveTowards(transform.position,player.transform.position, speedFinal);
        }
        if (behaviour == Behaviour.shooter)
        {
            transform.position = Vector2.MoveTowards(transform.position, player.transform.position, speedFinal);
        }

    }
    public void SetControler(Controler controler)
    {
        this.controler = controler;
    }
    public void EnemyLoseHp()
    {
        // The damage is the player's maxDmg truncated, so 2.7 removes 2.
        Life -= (int)(player.GetComponent<Player>().DamageDealt());
        dmgText.text = Life.ToString();
        if (Life <= 0)
        {
            // The enemy is removed from the list before Destroy, so target selection and the win
            // check stop counting it.
            controler.allEnemies.Remove(gameObject);         
            if (gameObject.tag == "Boss")
            {
                Instantiate(expBoss);
            }
            else
            {
                SpawnExp(gameObject);
            }
            Destroy(gameObject);
            
        }
    }
    public void EnemyLoseHp(string Tag)
    {
        if (Tag == "Scythe")
        {
            // With maxDmg 3, a scythe removes (int)1.5 = 1 and lightning removes (int)4.5 = 4.
            // Other tags remove nothing but still refresh the text.
            Life -= (int)(player.GetComponent<Player>().DamageDealt()*0.5f);          
        }
        if (Tag == "Light") 
        {
            Life -= (int)(player.GetComponent<Player>().DamageDealt() * 1.5f);
        }
        dmgText.text = Life.ToString();
        if (Life <= 0)
        {
            controler.allEnemies.Remove(gameObject);
            if (gameObject.tag == "Boss")
            {
                Instantiate(expBoss);
            }
            else
            {
                SpawnExp(gameObject);
            }
            Destroy(gameObject);

        }
    }
    public void SpawnExp(GameObject parent)
    {
        // Integer Random.Range excludes its upper bound, so any index from 0 to Count − 1 can be
        // picked.
        int spawn = Random.Range(0, ExpPrefab.Count);
        Instantiate(ExpPrefab[spawn], parent.transform.position, parent.transform.rotation);
    }
    void OnTriggerEnter2D(Collider2D collision)
    {  
        if (collision.tag == "Bullet" && (player != null))
        {
            // pierce counts the extra enemies a bullet may hit. With pierce 1, the first hit
            // lowers it to 0; the second hit lowers it to −1 and destroys the bullet. A bullet
            // already below zero is destroyed without dealing damage.
            if (collision.gameObject.GetComponent<BulletMove>().pierce > 0)
            {
                EnemyLoseHp();
                collision.gameObject.GetComponent<BulletMove>().pierce--;
            }        
            else if (collision.gameObject.GetComponent<BulletMove>().pierce == 0)
            {
                collision.gameObject.GetComponent<BulletMove>().pierce--;
                EnemyLoseHp();
                Destroy(collision.gameObject);
            }
            else if (collision.gameObject.GetComponent<BulletMove>().pierce < 0)
            {
                Destroy(collision.gameObject);
            }
        }
        if (collision.tag == "Scythe")
        {
            EnemyLoseHp(collision.tag);
        }
    }
    void OnTriggerStay2D(Collider2D collision)
    {

        if (collision.tag == "Player")
        {
            // This runs every physics step while the two touch, and Player's one-second damage
            // cooldown limits it to one hit per second. Example: damage 2, dmgMod 1 and minutes 1
            // give 2 + 1 × 2 = 4.
            player.GetComponent<Player>().PlayerDamage(damage + (dmgMod * (controler.minutes+1)));
        }
    }

    IEnumerator BufferTime()
    {
        // Only non-boss enemies are frozen and uncollidable for two seconds; bosses register at
        // once.
        if (gameObject.tag != "Boss")
        {
            speedEnemy = 0;
            // The minute bonus is held too, or Update would still move the enemy.
            float modTime = speedModTime;
            speedModTime = 0;
            if (gameObject.GetComponent<CircleCollider2D>() != null)
            {
                gameObject.GetComponent<CircleCollider2D>().enabled = false;
            }
            else
            {
                gameObject.GetComponent<CapsuleCollider2D>().enabled = false;
            }
            yield return new WaitForSeconds(2f);

            if (gameObject.GetComponent<CircleCollider2D>() != null)
            {
                gameObject.GetComponent<CircleCollider2D>().enabled = true;
            }
            else
            {
                gameObject.GetComponent<CapsuleCollider2D>().enabled = true;
            }
            speedEnemy = currentSpeed;
            speedModTime = modTime;
        }
        
        // Until this runs the enemy is absent from allEnemies, so it cannot be targeted or struck
        // by lightning.
        controler.allEnemies.Add(gameObject);
    }
    public void CleanPlayer()
    {
        // A null player makes Update return early and makes bullet hits be ignored.
        player = null;
    }
}
