// The host's part of a Unity build: the scenes in build order, built as the scripts expect them,
// with the values an inspector would hold.
using System.Collections.Generic;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
    const int expLayer = 6;

    // The game scene's parts, for the start and the tests.
    public static Controler controler;
    public static Player player;
    public static Enemy boss;
    public static Randomizer randomizer;

    public static void Register()
    {
        Engine.scenes.Clear();
        Engine.scenes.Add(Menu);
        Engine.scenes.Add(Game);
    }

    static void Menu()
    {
        GameObject menu = new GameObject("Menu");
        menu.AddComponent<SceneChange>();
        Label<TextMeshProUGUI>("Play", "Play");
        Label<TextMeshProUGUI>("Quit", "Quit");
    }

    static void Game()
    {
        GameObject bullet = Prefab("Bullet", "Bullet");
        bullet.AddComponent<BulletMove>();
        bullet.AddComponent<Rigidbody2D>();
        bullet.AddComponent<CircleCollider2D>().radius = 0.1f;
        GameObject scythe = Prefab("Scythe", "Scythe");
        scythe.AddComponent<ScytheFunction>().speed = 20;
        scythe.AddComponent<CircleCollider2D>().radius = 0.4f;
        GameObject lightning = Prefab("LightningBolt", "Untagged");
        lightning.AddComponent<SpriteRenderer>();
        List<GameObject> orbs = new List<GameObject> { Orb("Exp", 1), Orb("BigExp", 3) };
        GameObject bossOrb = Orb("BossExp", 20);
        bossOrb.transform.position = new Vector3(0, 10);

        GameObject playerObject = new GameObject("Player") { tag = "Player" };
        player = playerObject.AddComponent<Player>();
        player.bulletDamage = 2;
        player.bulletDmgMod = 1;
        player.bulletSpeed = 8;
        player.attackRange = 5;
        player.playerSpeed = 4;
        player.grabRange = 1.5f;
        player.maxExp = 5;
        player.expLayer = new LayerMask { value = 1 << expLayer };
        player.TNLtext = Label<TextMeshProUGUI>("Exp", "");
        player.HPtext = Label<TextMeshProUGUI>("HP", "");
        player.bullet = bullet;
        player.LightningBoltPrefab = lightning;
        player.lightningRecastTime = 3;
        player.scytheDuration = 2;
        playerObject.AddComponent<SpawnScythe>().foice = scythe;
        playerObject.AddComponent<Rigidbody2D>();
        playerObject.AddComponent<CircleCollider2D>();

        GameObject upgrades = new GameObject("Upgrades");
        randomizer = upgrades.AddComponent<Randomizer>();
        player.randomizer = upgrades;
        randomizer.playerObject = playerObject;
        randomizer.minModChange = 10;
        randomizer.maxModChange = 20;
        randomizer.skillPointText = Label<TextMeshProUGUI>("Talent Points", "");
        for (int i = 1; i <= 3; i++)
        {
            GameObject panel = new GameObject("Choice" + i);
            panel.transform.parent = upgrades.transform;
            panel.AddComponent<Image>();
            randomizer.text.Add(Label<TextMeshProUGUI>("Offer", "", panel));
            randomizer.textObject.Add(panel);
            randomizer.rarityPlace.Add(0);
        }
        randomizer.textObject.Add(Label<TextMeshProUGUI>("Prompt", "Talent points to spend: press E").gameObject);
        for (int i = 0; i < 13; i++)
            randomizer.Artes.Add(new Sprite { name = "blank" });

        GameObject view = new GameObject("Main Camera");
        view.transform.position = new Vector3(0, 0, -10);
        Camera camera = view.AddComponent<Camera>();
        camera.player = playerObject;

        GameObject control = new GameObject("Controler");
        controler = control.AddComponent<Controler>();
        controler.Player = playerObject;
        controler.Camera = camera;
        controler.timer = Label<TextMeshProUGUI>("Timer", "");
        controler.winButton = Label<TextMeshProUGUI>("WinButton", "You win! (click: menu)").gameObject;
        controler.winButton.SetActive(false);
        controler.LoseButton = Label<TextMeshProUGUI>("LoseButton", "You lose! (click: menu)").gameObject;
        controler.LoseButton.SetActive(false);

        GameObject enemy = Foe<Enemy>(Prefab("Enemy", "Untagged"), 1, 4, 1, 0.5f, orbs);
        enemy.AddComponent<CircleCollider2D>();
        GameObject horse = Foe<HorseElite>(Prefab("HorseElite", "Untagged"), 1.5f, 6, 2, 1, orbs);
        horse.AddComponent<CapsuleCollider2D>().size = new Vector2(0.8f, 1.2f);

        GameObject bossObject = new GameObject("Boss") { tag = "Boss" };
        bossObject.transform.position = new Vector3(0, 10);
        Foe<Enemy>(bossObject, 0, 30, 2, 1, orbs);
        boss = bossObject.GetComponent<Enemy>();
        boss.behaviour = Behaviour.boss;
        boss.expBoss = bossOrb;
        bossObject.AddComponent<CircleCollider2D>().radius = 1;
        Spawner spawner = bossObject.AddComponent<Spawner>();
        // A [SerializeField] private field, which the inspector sets.
        typeof(Spawner).GetField("controler", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(spawner, controler);
        spawner.enemies.Add(enemy);
        spawner.enemies.Add(horse);
        spawner.spawnArea = new Vector2(6, 3);
        spawner.spawnSpeed = 4;

        for (int side = -1; side <= 1; side += 2)
        {
            Wall(new Vector3(16 * side, 0), new Vector2(1, 33));
            Wall(new Vector3(0, 16 * side), new Vector2(33, 1));
        }
    }

    static GameObject Prefab(string name, string tag)
    {
        GameObject prefab = Engine.Prefab(name);
        prefab.tag = tag;
        return prefab;
    }

    static GameObject Orb(string name, int exp)
    {
        GameObject orb = Engine.Prefab(name);
        orb.layer = expLayer;
        orb.AddComponent<ExpQnt>().expNum = exp;
        orb.AddComponent<CircleCollider2D>().radius = 0.2f;
        return orb;
    }

    static GameObject Foe<T>(GameObject body, float speed, int life, int damage, float dmgMod, List<GameObject> orbs) where T : Enemy, new()
    {
        T foe = body.AddComponent<T>();
        foe.speedEnemy = speed;
        foe.MaxLife = life;
        foe.damage = damage;
        foe.dmgMod = dmgMod;
        foe.ExpPrefab = orbs;
        foe.behaviour = Behaviour.follower;
        foe.dmgText = Label<TextMeshPro>("Life", "", body);
        body.AddComponent<SpriteRenderer>();
        return body;
    }

    static void Wall(Vector3 position, Vector2 size)
    {
        GameObject wall = new GameObject("Wall") { tag = "Finish" };
        wall.transform.position = position;
        wall.AddComponent<CapsuleCollider2D>().size = size;
    }

    static T Label<T>(string name, string text, GameObject parent = null) where T : TMP_Text, new()
    {
        GameObject labelObject = new GameObject(name);
        labelObject.transform.position = parent is null ? new Vector3(0, 0) : parent.transform.position;
        labelObject.transform.parent = parent?.transform;
        T label = labelObject.AddComponent<T>();
        label.text = text;
        return label;
    }
}
