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
        // "play" is the menu command that loads the game; the menu test checks that it creates the
        // single Controler.
        Program.Run("play");
    }

    /// <summary>Moves the boss and its spawning far off and stops lightning, so that a test places
    /// its own enemies.</summary>
    static void Quiet()
    {
        // The boss is kept so Scenes.boss stays valid, because later tests move it and set its
        // Life.
        foreach (Enemy spawned in Engine.Find<Enemy>())
            if (spawned != Scenes.boss)
                UnityEngine.Object.Destroy(spawned.gameObject);
        // The Spawner places enemies around the boss, so moving it far away also sends new spawns
        // out of reach of the player's shots.
        Scenes.boss.transform.position = new Vector3(0, 100);
        Scenes.player.lightningCanCast = false;
        // One step lets the destroys and the move take effect before the test places its own foes.
        Engine.Step();
    }

    /// <summary>An enemy from the boss's spawn list, placed and handed the controller as the
    /// Spawner does; it joins allEnemies 2 s later.</summary>
    static Enemy Foe(float x, float y, int kind = 0, bool still = true, int life = 0)
    {
        // kind indexes the Spawner's list: 0 is the plain Enemy and 1 the HorseElite, going by the
        // chaser test.
        GameObject prefab = Scenes.boss.GetComponent<Spawner>().enemies[kind];
        Enemy foe = UnityEngine.Object.Instantiate(prefab, new Vector3(x, y), Quaternion.identity).GetComponent<Enemy>();
        foe.SetControler(Scenes.controler);
        // A speed of 0 keeps the foe where it was placed, so the distances a test sets up stay
        // fixed.
        if (still)
            foe.speedEnemy = 0;
        // Zero keeps the prefab's MaxLife; for example, life 100 lets a foe take many hits of 2
        // and stay alive to be measured.
        if (life > 0)
            foe.MaxLife = life;
        return foe;
    }

    /// <summary>
    /// Works through Transform because every GameObject has one; the name must match exactly, such
    /// as "Bullet(Clone)" for an instantiated prefab.
    /// </summary>
    static List<GameObject> Named(string name) =>
        Engine.Find<Transform>().Select(found => found.gameObject).Where(found => found.name == name).ToList();

    /// <summary>Steps frames for the given time and returns the objects of that name that appear,
    /// with the time each appeared.</summary>
    static List<(double time, GameObject thing)> Watch(string name, float seconds)
    {
        // Objects already present count as seen, so only new ones are reported.
        List<GameObject> seen = Named(name);
        List<(double, GameObject)> appeared = new List<(double, GameObject)>();
        // The time becomes a whole number of frames; with 0.02 s frames, 1.9 s is 95 steps.
        for (int frame = 0; frame < Math.Round(seconds / Engine.frameTime); frame++)
        {
            Engine.Step();
            // ToList takes the new objects before any are added to seen, so the list being read is
            // never changed mid-loop.
            foreach (GameObject thing in Named(name).Except(seen).ToList())
            {
                seen.Add(thing);
                // The time is read after the step, so it is the end of the first frame in which
                // the object existed.
                appeared.Add((Engine.time, thing));
            }
        }
        return appeared;
    }

    /// <summary>
    /// Checks the condition only after each step and returns Engine.time at the first frame where
    /// it holds; it fails after 1000 frames, which is the 20 s named in the message.
    /// </summary>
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
        // Rerolls until the first panel's text matches exactly, so a rare wording such as "Rare!
        // Increase defense + 2!" must be rolled on its own.
        for (int roll = 0; Scenes.randomizer.text[0].text != offer; roll++)
        {
            Assert.True(roll < 10000, "never offered: " + offer);
            Scenes.randomizer.RandomizeChoice();
        }
        // The extra point lets the purchase go through; E opens the panels and 1 buys the first
        // choice.
        Scenes.player.skillPoints++;
        Program.Run("e");
        Program.Run("1");
    }

    /// <summary>
    /// Panels 0 to 2 hold the three choices and panel 3 is the prompt shown while points remain.
    /// </summary>
    static bool Shows(int panel) => Scenes.randomizer.textObject[panel].activeSelf;

    [Fact]
    public void Menu_PlayLoadsTheGame_QuitEndsTheProgram()
    {
        Program.Start(7);
        Assert.Empty(Engine.Find<Controler>());
        Assert.True(Program.Run("play"));
        Assert.Empty(Engine.Find<SceneChange>());
        Assert.Single(Engine.Find<Controler>());
        // Starting again returns to the menu, where "quit" makes Run return false and requests the
        // application to quit.
        Program.Start(7);
        Assert.False(Program.Run("quit"));
        Assert.True(Application.quitRequested);
    }

    [Fact]
    public void Timer_CountsMinutesAndPaddedSeconds()
    {
        NewGame();
        Scenes.player.defense = 100000; // no contact hurts, so the player lives through the minute
        // 65.5 s is one minute and 5 seconds, and the seconds are padded to two digits.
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
        // The diagonal also covers 4 units in a second, so WA together is no faster than one key.
        Assert.Equal(4, Vector2.Distance(from, body.position), 3);
        Assert.True(body.position.x < from.x && body.position.y > from.y);
        Scenes.player.playerSpeedMod = 1.2f;
        from = body.position;
        Program.Run("s 1");
        Program.Run("wait 0.02");
        // playerSpeed 4 times playerSpeedMod 1.2 gives 4.8 units in the second.
        Assert.Equal(4.8, from.y - body.position.y, 3);
        Transform view = Engine.Find<Camera>()[0].transform;
        // The camera matches the body in x and y and keeps z at -10.
        Assert.Equal((body.position.x, body.position.y, -10f), (view.position.x, view.position.y, view.position.z));
    }

    [Fact]
    public void AutoFire_BurstsAtTheClosestEnemyInRange_ThenReloads()
    {
        NewGame();
        Quiet();
        // With shotNumberMax 2, each reload fires a burst of two bullets.
        Scenes.player.shotNumberMax = 2;
        Foe(-4, 0);
        Foe(3, 0);
        Assert.Empty(Watch("Bullet(Clone)", 1.9f)); // loaded, but only the far boss is registered
        List<(double time, GameObject thing)> shots = Watch("Bullet(Clone)", 1.5f);
        // In 1.5 s that is one burst of two, then the first shot of the next burst after the
        // reload.
        Assert.Equal(3, shots.Count);
        Assert.InRange(shots[1].time - shots[0].time, 0.19, 0.25);
        Assert.InRange(shots[2].time - shots[1].time, 0.99, 1.05); // bulletCooldown 1 / bulletCooldownMod 1
        Assert.Equal(1, shots[0].thing.GetComponent<BulletMove>().direction.x, 3); // toward (3, 0)
        // At (-1, 1) it is about 1.41 away, closer than the foe at (3, 0), but it becomes a target
        // only once it joins allEnemies.
        Foe(-1, 1, life: 100); // closer, once registered
        GameObject aimed = Watch("Bullet(Clone)", 2.5f).First(shot => shot.thing.GetComponent<BulletMove>().direction.y > 0).thing;
        Vector3 nose = aimed.transform.rotation * new Vector3(1, 0, 0);
        // A nose of (-0.707, 0.707) points at 135 degrees, toward (-1, 1).
        Assert.Equal((-0.707, 0.707), (Math.Round(nose.x, 3), Math.Round(nose.y, 3))); // the bullet keeps its aim
    }

    [Fact]
    public void Bullets_HurtPiercePlusOneEnemies_AndEndOnWalls()
    {
        NewGame();
        Quiet();
        // maxPierce 1 lets a bullet hit two enemies, so the third keeps its full 4 Life.
        Scenes.player.maxPierce = 1;
        Enemy first = Foe(1.5f, 0), second = Foe(3, 0), third = Foe(4.5f, 0);
        Program.Run("wait 2.6"); // one shot, at about 2.1 s
        Assert.Equal(new[] { 2, 2, 4 }, new[] { first.Life, second.Life, third.Life }); // maxDmg 2
        Assert.Equal("2", first.dmgText.text);
        Scenes.player.maxPierce = 10;
        GameObject bullet = Watch("Bullet(Clone)", 1)[0].thing;
        float lastX = 0;
        StepUntil(() =>
        {
            // Unity's == reports a destroyed object as null, so lastX holds the bullet's last
            // position before it ended.
            if (bullet != null)
                lastX = bullet.transform.position.x;
            return bullet == null;
        });
        Assert.InRange(lastX, 14.5f, 16); // the wall's face is at 15.5
    }

    [Fact]
    public void Spawner_SpawnsFrozenEnemiesThatJoinLater_FasterAndTougherWithMinutes()
    {
        NewGame();
        Scenes.player.transform.position = new Vector3(0, -100); // out of reach of what spawns
        Func<List<Enemy>> spawned = () => Engine.Find<Enemy>().Where(enemy => enemy != Scenes.boss).ToList();
        // Right after the game starts there is exactly one spawned enemy.
        Enemy first = spawned().Single();
        Vector3 at = first.transform.position;
        Assert.InRange(at.x, -6, 6); // spawnArea (6, 3) around the boss at (0, 10)
        Assert.InRange(at.y, 7, 13);
        Program.Run("wait 1.9");
        // Until it joins, about 2 s after spawning, the enemy stays in place with its collider
        // off.
        Assert.Equal(at, first.transform.position);
        Assert.False(first.GetComponent<Collider2D>().enabled);
        Assert.DoesNotContain(first.gameObject, Scenes.controler.allEnemies);
        Program.Run("wait 0.2");
        Assert.True(first.GetComponent<Collider2D>().enabled);
        Assert.Contains(first.gameObject, Scenes.controler.allEnemies);
        Program.Run("wait 1.8");
        Assert.Single(spawned());
        Program.Run("wait 0.2");
        Assert.Equal(2, spawned().Count); // spawnSpeed 4 s
        // At minute 2 the spawn interval becomes 4 / (1 + 2) s and new enemies get three times
        // their MaxLife.
        Scenes.controler.minutes = 2;
        double third = StepUntil(() => spawned().Count == 3);
        double fourth = StepUntil(() => spawned().Count == 4);
        Assert.InRange(fourth - third, 1.33, 1.36); // 4 / (1 + 2)
        // One more step lets the fourth enemy set its Life before it is read.
        Engine.Step();
        Enemy late = spawned()[3];
        Assert.Equal(late.MaxLife * 3, late.Life);
    }

    [Fact]
    public void Chasers_WalkTowardThePlayer_FacingIt()
    {
        NewGame();
        Quiet();
        // A range this small stops auto-fire, so nothing hurts the foes.
        Scenes.player.attackRangeMod = 0.01f;
        Enemy left = Foe(-3, 0, still: false), right = Foe(3, 0, kind: 1, still: false);
        right.behaviour = Behaviour.shooter;
        Program.Run("wait 2");
        // At 2 s the foe has only just joined and has not moved.
        Assert.Equal(-3, left.transform.position.x);
        Program.Run("wait 1");
        Assert.Equal(-2, left.transform.position.x, 1); // Enemy, 1 unit a second
        Assert.Equal(1.5, right.transform.position.x, 1); // HorseElite, 1.5 units a second
        // The foe left of the player is drawn flipped; the one on the right is not.
        Assert.True(left.GetComponent<SpriteRenderer>().flipX);
        Assert.False(right.GetComponent<SpriteRenderer>().flipX);
    }

    [Fact]
    public void Contact_HurtsOnceASecondLessDefense_DefeatStopsAll_ShowsLoseButton()
    {
        NewGame();
        Quiet();
        Scenes.player.attackRangeMod = 0.01f;
        // This foe, still and 0.5 from the player, stays in contact to do the hurting.
        Foe(0.5f, 0);
        Enemy chaser = Foe(-4, 0, still: false);
        Program.Run("wait 2.1");
        Assert.Equal(9, Scenes.player.lifePlayer); // (1 + 0.5 * (0 + 1)) / (1 + 1/15) = 1.4
        Program.Run("wait 0.9");
        // Contact hurts only once a second, so 0.9 s later life is unchanged.
        Assert.Equal(9, Scenes.player.lifePlayer);
        Scenes.controler.minutes = 3;
        Program.Run("wait 0.2");
        Assert.Equal(7, Scenes.player.lifePlayer); // (1 + 0.5 * (3 + 1)) / (1 + 1/15) = 2.8
        Scenes.player.lifePlayer = 1;
        Program.Run("wait 1");
        // The player's object is destroyed at defeat and shows as null through Unity's ==.
        Assert.True(Scenes.player == null);
        Assert.True(Scenes.controler.LoseButton.activeSelf);
        string time = Scenes.controler.timer.text;
        Vector3 at = chaser.transform.position;
        Program.Run("wait 1");
        // After defeat the timer and enemy movement both stop.
        Assert.Equal(time, Scenes.controler.timer.text);
        Assert.Equal(at, chaser.transform.position);
    }

    [Fact]
    public void DeadEnemies_LeaveTheList_AndDropExp_TheBossItsOwn()
    {
        NewGame();
        Quiet();
        Enemy foe = Foe(2.5f, 0);
        // Placed at 2.5, the foe is inside attack range while the boss, moved by Quiet, is not.
        Program.Run("wait 3.5"); // two shots of 2 take its 4 Life
        Assert.True(foe == null);
        Assert.DoesNotContain(foe.gameObject, Scenes.controler.allEnemies);
        // The orb drops where the enemy died.
        Assert.Equal(2.5, Engine.Find<ExpQnt>().Single().transform.position.x, 3);
        // Moving the boss within range with 2 Life lets a single shot kill it.
        Scenes.boss.transform.position = new Vector3(0, 3);
        Scenes.boss.Life = 2;
        Program.Run("wait 1.2");
        Assert.True(Scenes.boss == null);
        Assert.Contains(Engine.Find<ExpQnt>(), orb => orb.expNum == Scenes.boss.expBoss.GetComponent<ExpQnt>().expNum);
    }

    [Fact]
    public void Exp_IsGrabbedInRange_LevelsUpWithCarryOver_OpeningThePanel()
    {
        NewGame();
        Quiet();
        GameObject orb = Scenes.boss.ExpPrefab[1]; // 3 exp
        UnityEngine.Object.Instantiate(orb, new Vector3(1, 0), Quaternion.identity);
        // Only the orb at distance 1 is taken; the one at 3 stays on the ground.
        UnityEngine.Object.Instantiate(orb, new Vector3(3, 0), Quaternion.identity); // beyond grabRange 1.5
        Program.Run("wait 0.1");
        Assert.Equal(3, Scenes.player.currentExp);
        Assert.Single(Engine.Find<ExpQnt>());
        UnityEngine.Object.Instantiate(orb, new Vector3(0, 1), Quaternion.identity);
        Program.Run("wait 0.1");
        Player player = Scenes.player;
        // Two orbs give 6 exp against maxExp 5, which leaves 1, gives a point and raises maxExp to
        // 7.
        Assert.Equal((2, 1, 1, 7), (player.lvl, player.currentExp, player.skillPoints, player.maxExp)); // 6 - 5; (5 + 2) * 1.1
        Assert.True(Shows(0));
    }

    [Fact]
    public void Upgrades_EOpensThreeChoices_KeysSpendPointsOnlyWhenOpenWithPoints()
    {
        NewGame();
        Quiet();
        Func<string[]> offers = () => Scenes.randomizer.text.Select(text => text.text).ToArray();
        Program.Run("e");
        Assert.True(Shows(0) && Shows(1) && Shows(2));
        string[] shown = offers();
        Assert.Equal(3, shown.Distinct().Count());
        // Without a point, pressing 1 changes nothing.
        Program.Run("1"); // no talent point
        Assert.Equal(shown, offers());
        // A second E closes the panels.
        Program.Run("e");
        Assert.False(Shows(1) || Shows(3));
        Scenes.player.skillPoints = 2;
        Program.Run("2"); // panels closed
        Assert.Equal(2, Scenes.player.skillPoints);
        Program.Run("e");
        Program.Run("1");
        Assert.Equal(1, Scenes.player.skillPoints);
        // The purchase rerolls the offers, and the panels stay open because a point remains.
        Assert.NotEqual(shown, offers());
        Assert.True(Shows(1));
        Program.Run("e");
        Assert.True(Shows(3)); // the prompt, while points remain
        Program.Run("e");
        // Spending the last point closes every panel, the prompt included.
        Program.Run("3");
        Assert.Equal(0, Scenes.player.skillPoints);
        Assert.False(Shows(0) || Shows(1) || Shows(2) || Shows(3));
    }

    [Fact]
    public void DefenseOffer_ReadsPlusOne_AndARareRollAppliesTwice()
    {
        NewGame();
        Quiet();
        Upgrade("Increase defense + 1");
        // Defense goes from 1 to 2; the rare roll then adds 2, giving 4.
        Assert.Equal(2, Scenes.player.defense);
        Upgrade("Rare! Increase defense + 2!");
        Assert.Equal(4, Scenes.player.defense);
    }

    [Fact]
    public void Lightning_StrikesWithinHalfRangeForOneAndAHalfDamage_ThenWaitsItsRecast()
    {
        NewGame();
        Quiet();
        Scenes.player.lightningCanCast = true;
        // The near foe at 2 is within half of attackRange 5, which is 2.5; the far one at 3 is
        // not.
        Enemy near = Foe(2, 0, life: 100), far = Foe(0, 3, life: 100); // half of attackRange 5 is 2.5
        double first = StepUntil(() => Named("LightningBolt(Clone)").Count > 0);
        Assert.Equal(97, near.Life); // 1.5 * maxDmg 2, before any bullet lands
        // Waiting for the bolt to go first makes sure the next detection is a new strike.
        StepUntil(() => Named("LightningBolt(Clone)").Count == 0);
        double second = StepUntil(() => Named("LightningBolt(Clone)").Count > 0);
        Assert.InRange(second - first, 3, 3.05); // lightningRecastTime 3
        Assert.Equal(100, far.Life);
    }

    [Fact]
    public void Scythes_RingThePlayer_HurtForHalfDamage_OneRingPerLifetime()
    {
        NewGame();
        Quiet();
        Scenes.player.shotNumberMax = 2;
        Scenes.player.attackRangeMod = 0.01f; // no shots; the ring's radius is attackRange 5 - 3
        // At (0, 2) the foe sits on the ring's radius of 2.
        Enemy foe = Foe(0, 2, life: 100);
        Program.Run("wait 2.1");
        Upgrade("Increase Scythe count by 1");
        Engine.Step();
        List<GameObject> ring = Named("Scythe(Clone)");
        Assert.Equal(2, ring.Count); // shotNumberMax 2 + scythQnt 1 - 1
        Assert.All(ring, scythe => Assert.Equal(2, Vector2.Distance(scythe.transform.position, Scenes.player.transform.position), 3));
        StepUntil(() => foe.Life < 100);
        Assert.Equal(99, foe.Life); // half of maxDmg 2
        // No new ring appears while the current one lasts.
        Assert.Empty(Watch("Scythe(Clone)", 2.2f)); // within its scytheDuration 2 + 1 s
        Program.Run("wait 0.4");
        // By about 2.6 s the first ring is gone and a new ring of two has replaced it.
        Assert.True(ring.TrueForAll(scythe => scythe == null));
        Assert.Equal(2, Named("Scythe(Clone)").Count);
    }

    [Fact]
    public void Regen_HealsOneHpAtItsInterval_NeverAboveMax()
    {
        NewGame();
        Quiet();
        Scenes.player.lifePlayer = 5;
        Upgrade("Increase regen by 1");
        double first = StepUntil(() => Scenes.player.lifePlayer == 6);
        double second = StepUntil(() => Scenes.player.lifePlayer == 7);
        // Two heals come 5 s apart, one hp each.
        Assert.InRange(second - first, 4.99, 5.03); // regenLvl 1 waits 5 s
        Scenes.player.lifePlayer = Scenes.player.lifePlayerMax;
        Program.Run("wait 5.1");
        // At full life, regen leaves lifePlayer at lifePlayerMax.
        Assert.Equal(Scenes.player.lifePlayerMax, Scenes.player.lifePlayer);
    }

    [Fact]
    public void Win_ShowsOnceTheBossAndEveryRegisteredEnemyAreDead_ClickGoesToTheMenu()
    {
        NewGame();
        Quiet();
        Enemy foe = Foe(2, 0);
        Program.Run("wait 3.5");
        Assert.True(foe == null);
        // The win button stays hidden while the far boss is alive.
        Assert.False(Scenes.controler.winButton.activeSelf); // the far boss lives
        Scenes.boss.transform.position = new Vector3(0, -3);
        Scenes.boss.Life = 2;
        // With no button shown, a click neither leaves the game nor changes the scene.
        Program.Run("click"); // no button shows yet
        Assert.Single(Engine.Find<Controler>());
        Program.Run("wait 1.5");
        Assert.True(Scenes.boss == null);
        Assert.True(Scenes.controler.winButton.activeSelf);
        Assert.False(Scenes.controler.LoseButton.activeSelf);
        // Clicking the win button loads the menu scene, with its SceneChange.
        Program.Run("click");
        Assert.Single(Engine.Find<SceneChange>());
    }
}
