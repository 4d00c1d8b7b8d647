/*
 * Runs the player character. It reads movement input, auto-fires at the controller's chosen target
 * in bursts followed by a reload, casts a periodic lightning strike, and collects experience orbs
 * to level up. It takes contact damage reduced by defense, followed by a one-second window without
 * damage. maxDmg and maxBulletSpd are recomputed every frame, so upgrades written by Randomizer
 * take effect on the next Update. SetControler must run before the first Update, and dying calls
 * Controler.CleanUp before the object is destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class Player : MonoBehaviour
{
    [Header("Bullet Sttats")]
    public float bulletDamage = 1f;
    public float bulletCooldown = 1f;
    public float bulletCooldownMod = 1f;
    public float bulletSpeed = 1f;
    public float bulletSpeedMod = 1f;
    public float attackRange = 2f;
    public float attackRangeMod = 1f;
    public int shotNumber = 1;
    public int shotNumberMax = 1;
    public float maxBulletSpd = 1f;
    public float bulletDmgMod;
    public GameObject bullet;
    private float distanceFromTarget;
    /// <summary>
    /// This value is copied into each new bullet's pierce; 0 means the bullet stops at the first
    /// enemy it hits.
    /// </summary>
    public float maxPierce;
    [Header("Player Stats")]
    public float playerSpeed = 10f;
    public float playerSpeedMod = 1f;
    public float grabRange = 1f;
    public float grabRangeMod = 1f;
    public int lifePlayerMax = 10;
    public float lifePlayerMod = 1f;
    public float lifePlayerBase;
    public float defense = 1f;
    [HideInInspector] public int lifePlayer = 1;
    /// <summary>
    /// canShoot starts false, so no shot fires until the first Reload finishes.
    /// </summary>
    private bool canShoot;
    private bool canTakeDamage;
    public float maxDmg;
    public int lvl = 1;
    public int regenLvl;

    [Header("Level stats")]
    public int currentExp = 0;
    public int maxExp = 1;
    public int skillPoints = 0;

    [Header("Text/Layer changes")]
    public LayerMask expLayer;
    public TextMeshProUGUI TNLtext;
    public TextMeshProUGUI HPtext;

    private Rigidbody2D rb2d;
    private GameObject targetEnemy;
    private Controler controler;
    private List<GameObject> inRange = new List<GameObject>();

    [Header("PowerUps")]
    public GameObject LightningBoltPrefab;
    public bool lightningCanCast;
    public float lightningRecastTime;
    public float scytheDuration;
    public GameObject randomizer;


    void Start()
    {
        rb2d = GetComponent<Rigidbody2D>();
        // This runs before shotNumber is filled below. With the default shotNumber of 1 it spends
        // that shot, finds none left and starts Reload, so the first burst waits bulletCooldown /
        // bulletCooldownMod seconds.
        StartCoroutine(bulletCooldownTimer());       
        lifePlayer = lifePlayerMax;
        lifePlayerBase = lifePlayerMax;
        canTakeDamage = true;
        maxExp = lvl* maxExp;
        shotNumber = shotNumberMax;
        lightningCanCast = true;
    }

    void Update()
    {
        if (controler.target != null)
        {
            targetEnemy = controler.target.gameObject;

            distanceFromTarget = Vector2.Distance(targetEnemy.transform.position, gameObject.transform.position);
            // The target must be within attackRange × attackRangeMod, for example 2 × 1.5 = 3
            // units, and the burst must have a shot left.
            if (distanceFromTarget < attackRange * attackRangeMod && canShoot && targetEnemy != null && shotNumber > 0)
            {
                ShootBullet();
            }
        }
        lightningDrop();
        // Example: bulletDamage 2 and bulletDmgMod 1.2 give maxDmg 2.4, which Enemy truncates to
        // 2.
        maxBulletSpd = bulletSpeed * bulletSpeedMod;
        maxDmg = bulletDamage * bulletDmgMod;
        SkillUser();
        PlayerMovement();
        ExpLogic();
        TextUpdater();
        
    }
    private void SkillUser()
    {
        
        // SpawnScythe must be on the same object. It gets the player's transform and is asked to
        // spawn on every frame.
        SpawnScythe scythe = gameObject.GetComponent<SpawnScythe>();
        scythe.player = gameObject.transform;
        scythe.SpawnScythesFunc();
    }
    public void IncreaseScythCount()
    {
        gameObject.GetComponent<SpawnScythe>().scythQnt++;
    }
    public void lightningDrop()
    {
        inRange.Clear();
        int rand = 0;
        if (lightningCanCast) {
            // The strike hits the first enemy, in list order, within half the attack range;
            // inRange holds only that enemy when rand is drawn. After one cast, lightningCanCast
            // stays false for lightningRecastTime.
            for (int i = 0; i < controler.allEnemies.Count; i++)
            {
                if (Vector2.Distance(controler.allEnemies[i].transform.position, transform.position) <= (attackRange * attackRangeMod)/2)
                {
                    inRange.Add(controler.allEnemies[i]);
                    rand = Random.Range(0, inRange.Count);
                    inRange[rand].GetComponent<Enemy>().EnemyLoseHp("Light");
                    GameObject LightningBolt = Instantiate(LightningBoltPrefab, inRange[rand].GetComponent<Enemy>().transform.position, Quaternion.identity);
                    StartCoroutine(LightningRecast());
                    // The bolt object lives for 0.2 s, but the damage has already been applied
                    // through the 1.5× Light path.
                    Destroy(LightningBolt, 0.2f);
                    return;
                }
            }
        }
    }
    void TextUpdater()
    {
        TNLtext.text = "Exp: " + currentExp.ToString() + "/" + maxExp.ToString();
        HPtext.text = "HP: " + lifePlayer.ToString() + "/" + lifePlayerMax.ToString();
    }
    public void RestoreHp(int hpRestore)
    {
        lifePlayer += hpRestore;
    }
    void ExpLogic() {
        // OverlapCircle yields at most one orb per frame. The centre-distance check then requires
        // the orb's centre, not just its collider edge, to be inside the grab radius.
        Collider2D expObj = Physics2D.OverlapCircle(transform.position, grabRange*grabRangeMod, expLayer);
        if (expObj != null)
        {
            if (Vector2.Distance(expObj.transform.position, transform.position) < grabRange* grabRangeMod)
            {
                currentExp += expObj.GetComponent<ExpQnt>().expNum;
                Destroy(expObj.gameObject);
                expObj = null;
            }
        }   
        // This gains at most one level per frame, and leftover experience carries over. Example:
        // maxExp 10 with lvl reaching 3 gives (10 + 3) × 1.1 = 14.3, stored as 14.
        if (currentExp >= maxExp)
        {
            currentExp -= maxExp;
            lvl++;
            skillPoints++;
            maxExp = (int)((maxExp + lvl)*1.1f);
            TNLtext.text = "Exp: " + currentExp.ToString() + "/" + maxExp.ToString();
            randomizer.GetComponent<Randomizer>().textSwitcher(true);

        }
    }
    
    void PlayerMovement()
    {
        float ejeX = Input.GetAxisRaw("Horizontal");
        float ejeY = Input.GetAxisRaw("Vertical");

        Vector2 movement = new Vector2(ejeX * playerSpeed*playerSpeedMod, ejeY * playerSpeed * playerSpeedMod);

        // Capped at playerSpeed times playerSpeedMod, so diagonal input (length about 1.41) moves no
        // faster than straight input.
        rb2d.linearVelocity = Vector2.ClampMagnitude(movement, playerSpeed * playerSpeedMod);

    }
    public void PlayerDamage(float damage)
    {
        if (canTakeDamage == true) {
            // Defense divides the damage: defense 1 turns 10 into 10 / 1.067 ≈ 9.4, applied as 9,
            // and defense 15 halves it.
            float finalDmg = damage * 1 / (1 + (defense/15));
            lifePlayer -= (int)finalDmg;
            // This blocks damage for one second, limiting the OnTriggerStay2D hits from Enemy.
            StartCoroutine(dmgCooldown());
            if (lifePlayer <= 0)
            {
                controler.CleanUp();
                // The HP text is refreshed now because this object's Update will not run again.
                TextUpdater();
                Destroy(gameObject);
            }
        }     
    }
    public float DamageDealt()
    {        
        return maxDmg;
    }

    void ShootBullet()
    {
        
        Vector2 targetPosition = new Vector2(targetEnemy.transform.position.x, targetEnemy.transform.position.y);
        Vector2 currentPosition = new Vector2(transform.position.x, transform.position.y);
        Vector2 direction = targetPosition - currentPosition;
        // The bullet is rotated to the travel angle. Atan2 does not need a normalised direction,
        // so normalising can happen afterwards for the velocity.
        Quaternion rotation = Quaternion.Euler(0,0, Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg); 
        GameObject bull = Instantiate(bullet, currentPosition, rotation);
        direction.Normalize();
        bull.GetComponent<BulletMove>().direction = direction;
        bull.GetComponent<BulletMove>().bulletSpeed = bulletSpeed * bulletSpeedMod;
        bull.GetComponent<BulletMove>().pierce = maxPierce;
        StartCoroutine(bulletCooldownTimer());
    }
    public void StartRegen()
    {
        StartCoroutine(HpRgen());
    }
    IEnumerator HpRgen()
    {
        // The wait is 5 / (1 + (regenLvl − 1) / 2.25): level 1 waits 5 s and level 2 about 3.46 s.
        // Randomizer starts this while regenLvl is still 0, so the first wait is 9 s. Each tick
        // restarts the coroutine, which picks up the current level.
        yield return new WaitForSeconds((float)(5/(1 + ((regenLvl-1)/2.25))));
        if (lifePlayer < lifePlayerMax) {
            lifePlayer += 1;
        }
        
        StartCoroutine(HpRgen());
    }
    IEnumerator LightningRecast()
    {
        lightningCanCast = false;
        yield return new WaitForSeconds(lightningRecastTime);
        lightningCanCast = true;
    }
    IEnumerator bulletCooldownTimer() {
        canShoot = false;
        shotNumber -= 1;
        // If shots remain, the next one is allowed 0.2 s later; the last shot of a burst triggers
        // Reload instead. For example, shotNumberMax 3 fires three shots 0.2 s apart and then
        // reloads.
        if (shotNumber > 0)
        {
                yield return new WaitForSeconds(0.2f);
                canShoot = true;           
        }
        else {
            StartCoroutine(Reload());
        }     
    }
    IEnumerator Reload() {
        canShoot = false;
        // A higher bulletCooldownMod shortens the reload: cooldown 1 with mod 1.25 waits 0.8 s.
        yield return new WaitForSeconds(bulletCooldown/bulletCooldownMod);
        shotNumber = shotNumberMax;
        canShoot = true;

    }
    IEnumerator dmgCooldown() {
        canTakeDamage = false;
        yield return new WaitForSeconds(1f);
        canTakeDamage = true;
    }
    public void SetControler(Controler controler)
    {
        this.controler = controler;
    }
}
