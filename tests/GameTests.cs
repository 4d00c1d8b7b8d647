using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in's state is static: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    /// <summary>Starts the program and enters the game from the menu, as a player would.</summary>
    static void NewGame()
    {
        Program.Start(7);
        Program.Run("play");
    }

    /// <summary>Moves the boss and its spawning far off and stops lightning, so that a test places
    /// its own enemies.</summary>
    static void Quiet()
    {
        foreach (Enemy spawned in Engine.Find<Enemy>())
            if (spawned != Scenes.boss)
                UnityEngine.Object.Destroy(spawned.gameObject);
        Scenes.boss.transform.position = new Vector3(0, 100);
        Scenes.player.lightningCanCast = false;
        Engine.Step();
    }

    /// <summary>An enemy from the boss's spawn list, placed and handed the controller as the
    /// Spawner does; it joins allEnemies 2 s later.</summary>
    static Enemy Foe(float x, float y, int kind = 0, bool still = true, int life = 0)
    {
        GameObject prefab = Scenes.boss.GetComponent<Spawner>().enemies[kind];
        Enemy foe = UnityEngine.Object.Instantiate(prefab, new Vector3(x, y), Quaternion.identity).GetComponent<Enemy>();
        foe.SetControler(Scenes.controler);
        if (still)
            foe.speedEnemy = 0;
        if (life > 0)
            foe.MaxLife = life;
        return foe;
    }

    static List<GameObject> Named(string name) =>
        Engine.Find<Transform>().Select(found => found.gameObject).Where(found => found.name == name).ToList();

    /// <summary>Steps frames for the given time and returns the objects of that name that appear,
    /// with the time each appeared.</summary>
    static List<(double time, GameObject thing)> Watch(string name, float seconds)
    {
        List<GameObject> seen = Named(name);
        List<(double, GameObject)> appeared = new List<(double, GameObject)>();
        for (int frame = 0; frame < Math.Round(seconds / Engine.frameTime); frame++)
        {
            Engine.Step();
            foreach (GameObject thing in Named(name).Except(seen).ToList())
            {
                seen.Add(thing);
                appeared.Add((Engine.time, thing));
            }
        }
        return appeared;
    }

    static double StepUntil(Func<bool> done)
    {
        for (int frame = 0; frame < 1000; frame++)
        {
            Engine.Step();
            if (done())
                return Engine.time;
        }
        Assert.Fail("did not happen within 20 s");
        return 0;
    }

    /// <summary>Rolls the choices until the first one offers this, then buys it with E and 1.</summary>
    static void Upgrade(string offer)
    {
        for (int roll = 0; Scenes.randomizer.text[0].text != offer; roll++)
        {
            Assert.True(roll < 10000, "never offered: " + offer);
            Scenes.randomizer.RandomizeChoice();
        }
        Scenes.player.skillPoints++;
        Program.Run("e");
        Program.Run("1");
    }

    static bool Shows(int panel) => Scenes.randomizer.textObject[panel].activeSelf;

    [Fact]
    public void Timer_CountsMinutesAndPaddedSeconds()
    {
        NewGame();
        Scenes.player.defense = 100000; // no contact hurts, so the player lives through the minute
        Program.Run("wait 65.5");
        Assert.Equal("1:05", Scenes.controler.timer.text);
    }

    [Fact]
    public void Movement_WasdMoves_DiagonalsNoFaster_SpeedModCounts_CameraFollows()
    {
        NewGame();
        Transform body = Scenes.player.transform;
        Vector2 from = body.position;
        Program.Run("d 1");
        Program.Run("wait 0.02"); // the last frame's velocity moves the body once more
        Assert.Equal(4, body.position.x - from.x, 3); // playerSpeed 4 for a second
        from = body.position;
        Program.Run("wa 1");
        Program.Run("wait 0.02");
        Assert.Equal(4, Vector2.Distance(from, body.position), 3);
        Assert.True(body.position.x < from.x && body.position.y > from.y);
        Scenes.player.playerSpeedMod = 1.2f;
        from = body.position;
        Program.Run("s 1");
        Program.Run("wait 0.02");
        Assert.Equal(4.8, from.y - body.position.y, 3);
        Transform view = Engine.Find<Camera>()[0].transform;
        Assert.Equal((body.position.x, body.position.y, -10f), (view.position.x, view.position.y, view.position.z));
    }

    [Fact]
    public void DefenseOffer_ReadsPlusOne_AndARareRollAppliesTwice()
    {
        NewGame();
        Quiet();
        Upgrade("Increase defense + 1");
        Assert.Equal(2, Scenes.player.defense);
        Upgrade("Rare! Increase defense + 2!");
        Assert.Equal(4, Scenes.player.defense);
    }

    [Fact]
    public void Scythes_RingThePlayer_HurtForHalfDamage_OneRingPerLifetime()
    {
        NewGame();
        Quiet();
        Scenes.player.shotNumberMax = 2;
        Scenes.player.attackRangeMod = 0.01f; // no shots; the ring's radius is attackRange 5 - 3
        Enemy foe = Foe(0, 2, life: 100);
        Program.Run("wait 2.1");
        Upgrade("Increase Scythe count by 1");
        Engine.Step();
        List<GameObject> ring = Named("Scythe(Clone)");
        Assert.Equal(2, ring.Count); // shotNumberMax 2 + scythQnt 1 - 1
        Assert.All(ring, scythe => Assert.Equal(2, Vector2.Distance(scythe.transform.position, Scenes.player.transform.position), 3));
        StepUntil(() => foe.Life < 100);
        Assert.Equal(99, foe.Life); // half of maxDmg 2
        Assert.Empty(Watch("Scythe(Clone)", 2.2f)); // within its scytheDuration 2 + 1 s
        Program.Run("wait 0.4");
        Assert.True(ring.TrueForAll(scythe => scythe == null));
        Assert.Equal(2, Named("Scythe(Clone)").Count);
    }
}
