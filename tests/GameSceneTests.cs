using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The game scene as the host builds it, reached from the menu's map window or loaded
/// with a save, driven with the host's commands and read back from the screen and the save.
/// </summary>
public class GameSceneTests : GameTestBase
{
    /// <summary>Menu, nickname, Play, then the map window's play control; the tutorial is up after 1 s.</summary>
    void PlayFromMenu()
    {
        Engine.LoadScene("NavigationScene");
        Do("wait 0.1");
        Do("type InputBox Tester");
        Do("click OKButton");
        Do("wait 1.5");
        Do("click PlayButton");
        Do("wait 1.5");
        Assert.Equal("clicked PlayEndless", Do("click PlayEndless"));
        Do("wait 1.5");
    }

    /// <summary>The game scene straight from a save whose tutorial is done.</summary>
    void PlayFromSave(string character = "Blobsy", int highScore = 0)
    {
        File.WriteAllText(SaveFile, "{\"SelectedCharacter\":\"" + character
            + "\",\"Unlocks\":{\"Blobsy\":true},\"TutorialFlags\":{\"Tutorial_1\":true},\"EndlessHighScore\":" + highScore + "}");
        Engine.LoadScene("GameScene");
        Do("wait 0.1");
    }

    string Save()
    {
        return File.ReadAllText(SaveFile);
    }

    /// <summary>The entry of the object on screen, e.g. <c>BlobCount "10"</c> or <c>MassSlider =0.99</c>; null when not shown.</summary>
    string Entry(string name)
    {
        return Do("show").Split("; ").LastOrDefault(e => e == name || e.StartsWith(name + " "));
    }

    static GameSession Session { get { return GameSession.Current; } }

    static PlayerBehavior Player { get { return GameSession.Current.Player; } }

    static T[] All<T>() where T : Component
    {
        return Object.FindObjectsOfType<T>();
    }

    /// <summary>Enemies still in the fight: not caught, not leaving.</summary>
    static List<EnemyBehavior> Fighting()
    {
        return All<EnemyBehavior>().Where(e => !e.IsCaptured && e.GetComponent<Collider>().enabled)
            .OrderBy(e => e.transform.position.magnitude).ToList();
    }

    string Wave()
    {
        return Entry("Difficulty");
    }

    void Wait(float seconds)
    {
        Do(FormattableString.Invariant($"wait {seconds:0.###}"));
    }

    /// <summary>Steps 0.1 s at a time until done, for at most the given seconds.</summary>
    bool WaitFor(Func<bool> done, float seconds)
    {
        for (float t = 0; t < seconds && !done(); t += 0.1f)
            Do("wait 0.1");
        return done();
    }

    /// <summary>Taps where a bullet (15 units/s) meets the enemy; the seconds it flies.</summary>
    float Shoot(EnemyBehavior enemy)
    {
        Vector3 at = enemy.transform.position;
        float flight = at.magnitude / 15f;
        Do("tap " + At(at + enemy.RB.velocity * flight));
        return flight;
    }

    /// <summary>Shoots the enemy one bullet at a time until it is caught in a bubble.</summary>
    void Capture(EnemyBehavior enemy)
    {
        for (int i = 0; i < 12 && !enemy.IsCaptured; i++)
            WaitFor(() => enemy.IsCaptured, Shoot(enemy) + 0.3f);
        Assert.True(enemy.IsCaptured);
    }

    /// <summary>True when another enemy (caught or not) is within 1.5 units of the line of fire to the target.</summary>
    static bool Blocked(EnemyBehavior target)
    {
        Vector3 t = target.transform.position;
        return All<EnemyBehavior>().Any(o => o != target && o.GetComponent<Collider>().enabled
            && Vector3.Distance(o.transform.position, t * Mathf.Clamp01(Vector3.Dot(o.transform.position, t) / Vector3.Dot(t, t))) < 1.5f);
    }

    /// <summary>The nearest enemy beyond from, in clear sight and with no other within 3 units, so its bubble comes alone.</summary>
    static EnemyBehavior Loner(float from = 0)
    {
        List<EnemyBehavior> all = Fighting().Where(e => e.transform.position.magnitude > from).ToList();
        return all.FirstOrDefault(e => e.transform.position.magnitude < 20 && !Blocked(e)
            && Fighting().All(o => o == e || Vector3.Distance(o.transform.position, e.transform.position) > 3)) ?? all[0];
    }

    /// <summary>Catches a lone enemy and waits until its bubble reaches the player.</summary>
    void AbsorbOne()
    {
        int score = Session.Score;
        Capture(Loner());
        Assert.True(WaitFor(() => Session.Score > score, 20));
    }

    /// <summary>Volleys at every enemy in clear sight until the wave label moves on.</summary>
    void ClearWave()
    {
        string wave = Wave();
        for (int i = 0; i < 100 && Wave() == wave; i++)
        {
            float flight = 0.1f;
            foreach (EnemyBehavior e in Fighting().Where(e => !Blocked(e)))
                flight = Mathf.Max(flight, Shoot(e));
            WaitFor(() => Wave() != wave, flight + 0.2f);
        }
        Assert.NotEqual(wave, Wave());
    }

    static string At(Vector3 point)
    {
        return FormattableString.Invariant($"{point.x:0.##} {point.z:0.##}");
    }

    /// <summary>The point 10 units out in the direction farthest from every enemy, so shots there hit nothing soon.</summary>
    static Vector3 ClearAim()
    {
        float best = 0, bestGap = -1;
        for (float a = 0; a < 360; a += 10)
        {
            float gap = 180;
            foreach (EnemyBehavior e in All<EnemyBehavior>())
            {
                float d = Math.Abs(Bearing(e.transform.position) - a) % 360;
                gap = Math.Min(gap, Math.Min(d, 360 - d));
            }
            if (gap > bestGap)
            {
                bestGap = gap;
                best = a;
            }
        }
        return new Vector3(10 * (float)Math.Cos(best * Math.PI / 180), 0, 10 * (float)Math.Sin(best * Math.PI / 180));
    }

    /// <summary>The health the command cost the blob, less 12 for each enemy that touched it meanwhile.</summary>
    int Cost(string command)
    {
        int health = Player.Health;
        List<EnemyBehavior> fighting = Fighting();
        Do(command);
        return health - Player.Health - 12 * fighting.Count(e => !e.GetComponent<Collider>().enabled && !e.IsCaptured);
    }

    /// <summary>Waits, not shooting, until the enemies have worn the player down.</summary>
    void Die()
    {
        Assert.True(WaitFor(() => !Player.Alive, 90));
    }

    [Theory]
    [InlineData("Gunner", "Minigun")]
    [InlineData("Nobody", "AutoGun")]
    public void G1_RoundStartSpawnsTheSelectedCharacter_AnUnknownIdPlaysBlobsy(string selected, string special)
    {
        PlayFromSave(selected);

        // The blob with its default weapon in hand; the special one waits for the weapon button.
        Assert.Equal("DefaultBlobsy", Entry("DefaultBlobsy"));
        Assert.NotNull(Entry("DefaultWeapon"));
        Assert.Null(Entry("SpecialWeapon"));
        Assert.Equal(special, Named<Image>("WeaponIcon").sprite.name);
        Assert.Equal("MusicPlayer playing GameMusic", Entry("MusicPlayer"));
        Assert.Equal("MassSlider =1", Entry("MassSlider"));
        Assert.Equal("PowerSlider =0", Entry("PowerSlider"));
        Assert.Equal("BlobCount \"0\"", Entry("BlobCount"));

        // The camera keeps 25 units from the blob, above it, while it circles.
        Vector3 before = Camera.main.transform.position;
        Do("wait 2");
        Vector3 now = Camera.main.transform.position;
        Assert.Equal(25f, Vector3.Distance(now, Player.transform.position), 0.5f);
        Assert.True(now.y > 15 && Vector3.Distance(before, now) > 1);
        Do("click WeaponChange");
        Assert.NotNull(Entry("SpecialWeapon"));
    }

    [Fact]
    public void G2_TheTutorialShowsOncePerSave_ClosingItSavesTheFlagAndStartsTheRound()
    {
        PlayFromMenu();
        Assert.NotNull(Entry("TutorialPopUp"));
        Do("wait 3");
        Assert.Equal("Difficulty", Wave());
        Assert.Empty(All<EnemyBehavior>());

        Assert.Equal("clicked CloseTutorial", Do("click CloseTutorial"));
        Assert.Null(Entry("TutorialPopUp"));
        Assert.Contains("\"TutorialFlags\":{\"Tutorial_1\":true}", Save());
        Do("wait 0.5");
        Assert.Equal("Difficulty \"Wave : 1\"", Wave());
        Assert.NotEmpty(Fighting());

        // The next round, from the menu again, starts at once.
        Do("click BackButton");
        Do("click OKButton");
        Do("wait 1.5");
        Do("click PlayButton");
        Do("wait 1.5");
        Do("click PlayEndless");
        Do("wait 3");
        Assert.Null(Entry("TutorialPopUp"));
        Assert.Equal("Difficulty \"Wave : 1\"", Wave());
    }

    [Fact]
    public void G3_EachClearedWaveSpawnsTheNext_OnFreeSpots_RankUpsAddScoreAndBlobs()
    {
        PlayFromSave();
        Do("wait 0.5");
        Assert.Equal("Difficulty \"Wave : 1\"", Wave());
        ClearWave();
        Assert.Equal("Difficulty \"Wave : 2\"", Wave());
        List<EnemyBehavior> wave2 = Fighting();
        Assert.NotEmpty(wave2);
        // No two enemies of a wave share a spot.
        for (int i = 0; i < wave2.Count; i++)
            for (int j = i + 1; j < wave2.Count; j++)
                Assert.True(Vector3.Distance(wave2[i].transform.position, wave2[j].transform.position) > 0.1f);
        Assert.Empty(Session.ScoreEvents.Where(s => s.From == ScoreFrom.RankUp));

        // Wave 3 passes the first rank: 100 score and 1 blob.
        int score = Session.Score;
        ClearWave();
        Assert.Equal("Difficulty \"Wave : 3\"", Wave());
        ScoreObject rankUp = Assert.Single(Session.ScoreEvents, s => s.From == ScoreFrom.RankUp);
        Assert.Equal(new[] { 100, 1 }, new[] { rankUp.Score, rankUp.Blobs });
        Assert.Equal("Try Harder", Session.fetchRank());
        Assert.True(Session.Score >= score + 100);
        Assert.Equal("BlobCount \"" + Session.Score.ToString("n0", CultureInfo.InvariantCulture) + "\"", Entry("BlobCount"));
    }

    [Fact]
    public void G4_ATapFiresAMutantBulletTowardIt_CostingHealth_NotWithTooLittleHealth()
    {
        PlayFromSave();
        Assert.StartsWith("tap at (0, 0, 10)", Do("tap 0 10"));
        Projectile bullet = Assert.Single(All<Projectile>());
        Assert.IsType<MutantBullet>(bullet);
        Assert.Equal("MassSlider =0.99", Entry("MassSlider"));
        float z = bullet.transform.position.z;
        Do("wait 0.2");
        Assert.Equal(3f, bullet.transform.position.z - z, 0.3f);
        Assert.Equal(0f, bullet.transform.position.x, 0.01f);

        // Each shot costs 1 health; the last one can't be spent.
        for (int i = 0; i < 98; i++)
            Do("tap 0 -10");
        Assert.Equal(1, Player.Health);
        Assert.Equal("MassSlider =0.01", Entry("MassSlider"));
        List<Projectile> flying = All<Projectile>().ToList();
        Do("tap 0 -10");
        Assert.Empty(All<Projectile>().Except(flying));
        Assert.Equal(1, Player.Health);
        Assert.True(Player.Alive);
    }

    [Fact]
    public void G5_HitsCatchAnEnemyInABubble_AHitOnTheBubblePopsIt_AbsorbingOneHealsAndScores()
    {
        PlayFromSave();
        // A hit on a bubble pops it: no score.
        EnemyBehavior popped = Loner(8);
        Capture(popped);
        Assert.NotNull(Entry("BubbleModel"));
        Collider bubble = popped.GetComponent<Collider>();
        for (int i = 0; i < 4 && bubble.enabled; i++)
            WaitFor(() => !bubble.enabled, Shoot(popped) + 0.3f);
        Assert.True(Flag(popped, "Popped"));
        Do("wait 2.1");
        Assert.False(popped.gameObject.activeSelf);
        Assert.Equal(0, Session.Score);

        // The bullet's 10 of its 15; the next catches it.
        EnemyBehavior enemy = Loner();
        Wait(Shoot(enemy) + 0.2f);
        Assert.Equal(5, enemy.Health);
        Assert.False(enemy.IsCaptured);
        Capture(enemy);
        Assert.Equal(0, Player.Special);

        // Frame by frame, so the health just before the bubble touches is known (and any enemy touching then).
        int health = Player.Health;
        List<EnemyBehavior> fighting = Fighting();
        for (int i = 0; i < 1200 && Session.Score == 0; i++)
        {
            health = Player.Health;
            fighting = Fighting();
            Do("wait 0.0167");
        }
        int hits = fighting.Count(e => !e.GetComponent<Collider>().enabled);
        Assert.Equal(Math.Min(100, health + 5) - 12 * hits, Player.Health);
        Assert.True(Flag(enemy, "Absorbed"));
        Assert.Equal("MassSlider =" + (Player.Health / 100f).ToString(CultureInfo.InvariantCulture), Entry("MassSlider"));
        Assert.Equal("PowerSlider =0.1", Entry("PowerSlider"));
        Assert.Equal("BlobCount \"10\"", Entry("BlobCount"));
        Do("wait 2");
        Assert.False(enemy.gameObject.activeSelf);
    }

    [Fact]
    public void G6_ALiveEnemyTouchingThePlayerDealsItsDamageAndLeaves()
    {
        PlayFromSave();
        Assert.True(WaitFor(() => Player.Health < 100, 30));
        // 10 from its row, 2 more for its level; each that touched turns its collider off.
        List<EnemyBehavior> leaving = All<EnemyBehavior>().Where(e => !e.GetComponent<Collider>().enabled).ToList();
        Assert.NotEmpty(leaving);
        Assert.Equal(100 - 12 * leaving.Count, Player.Health);
        Assert.Equal("MassSlider =" + (Player.Health / 100f).ToString(CultureInfo.InvariantCulture), Entry("MassSlider"));
        Assert.All(leaving, e => Assert.False(e.IsCaptured));
        Do("wait 2");
        Assert.All(leaving, e => Assert.False(e.gameObject.activeSelf));
        Assert.Equal(0, Session.Score);
    }

    [Theory]
    [InlineData("Blobsy", "AutoGun")]
    [InlineData("Charger", "MegaGun")]
    public void G7_HealthPaidSpecialWeaponsFireWhileThePointerIsHeld(string character, string weapon)
    {
        PlayFromSave(character);
        Assert.Equal(weapon, Named<Image>("WeaponIcon").sprite.name);
        Assert.Equal("clicked WeaponChange", Do("click WeaponChange"));
        Assert.NotNull(Entry("SpecialWeapon"));

        Vector3 aim = ClearAim();
        Do("down " + At(aim));
        Do("wait 1");
        if (weapon == "AutoGun")
        {
            // Five shots a second, a small bullet each, 1 health each.
            Projectile[] shots = All<Projectile>();
            Assert.InRange(shots.Length, 5, 7);
            Assert.All(shots, s => Assert.Equal(0.2f, s.transform.localScale.x, 3));
            Assert.Equal(100 - shots.Length, Player.Health);
            Do("up " + At(aim));
            Do("wait 1");
            Assert.Equal(100 - shots.Length, Player.Health);
        }
        else
        {
            // The bubble grows 2 units ahead while held, 2 health every 0.3 s, and flies on release.
            ChargeBullet charge = Assert.Single(All<ChargeBullet>());
            Assert.Equal(0f, Vector3.Distance(charge.transform.position, aim * 0.2f + Vector3.up * 0.5f), 0.05f);
            Assert.True(charge.transform.localScale.x > 1.9f);
            Assert.Equal(92, Player.Health);
            Do("up " + At(aim));
            Do("wait 0.5");
            Assert.Equal(7f, Vector3.Distance(charge.transform.position, Vector3.up * 0.5f), 0.5f);
            Assert.Equal(92, Player.Health);
        }

        // The button swaps back: a tap fires the Slimegun again.
        Do("click WeaponChange");
        Assert.Equal(1, Cost("tap 0 -10"));
    }

    [Theory]
    [InlineData("Gunner", "Minigun")]
    [InlineData("Lobber", "Thrower")]
    [InlineData("Punchy", "Melee")]
    [InlineData("Scatter", "Shotgun")]
    public void G7_SpecialPaidWeaponsSpendThePower_RunningOutReturnsToTheSlimegun(string character, string weapon)
    {
        PlayFromSave(character);
        AbsorbOne();
        Assert.Equal(10, Player.Special);
        Do("click WeaponChange");
        // Fired when no enemy is at the blob, so nothing stops the shots at the muzzle.
        if (weapon != "Melee")
            WaitFor(() => Fighting().All(e => e.transform.position.magnitude > 2), 2);
        Vector3 aim = ClearAim();

        // No shot of these costs health.
        if (weapon == "Minigun")
        {
            // Ten shots a second while held, 2 power each; the shot it can't pay returns it to the Slimegun.
            Do("down " + At(aim));
            Assert.Equal(0, Cost("wait 0.2"));
            Assert.InRange(Player.Special, 2, 8);
            // (A bubble absorbed meanwhile refills the power, and it fires on.)
            do
            {
                Assert.True(WaitFor(() => Player.Special == 0, 3));
                Do("wait 0.2");
            }
            while (Player.Special > 0);
            Do("up " + At(aim));
        }
        else if (weapon == "Thrower")
        {
            // A ball lobbed up, on an arc that comes down on the tapped point.
            Assert.Equal(0, Cost("tap " + At(aim)));
            Projectile ball = Assert.Single(All<Projectile>(), p => p.name.StartsWith("BlueBall"));
            Vector3 v = ball.CurrentLinearVelocity, at = ball.transform.position;
            float fall = (v.y + Mathf.Sqrt(v.y * v.y + 2 * 9.81f * at.y)) / 9.81f;
            Assert.True(v.y > 0);
            Assert.Equal(0f, Vector3.Distance(new Vector3(at.x + v.x * fall, 0, at.z + v.z * fall), aim), 0.5f);
        }
        else if (weapon == "Melee")
        {
            // A blow 3 units toward the tap catches the enemy there at once, with a splash.
            Func<EnemyBehavior> inReach = () => Fighting().FirstOrDefault(e => e.transform.position.magnitude > 2.2f && e.transform.position.magnitude < 3.8f);
            Assert.True(WaitFor(() => inReach() != null, 30));
            EnemyBehavior enemy = inReach();
            List<Projectile> flying = All<Projectile>().ToList();
            Assert.Equal(0, Cost("tap " + At(enemy.transform.position)));
            Assert.True(enemy.IsCaptured);
            Assert.NotNull(Entry("StarSplash"));
            Assert.Empty(All<Projectile>().Except(flying));
        }
        else
        {
            // Five pellets in a 30 degree fan around the tap (a pellet that met an enemy at once is gone).
            List<Projectile> flying = All<Projectile>().ToList();
            Assert.Equal(0, Cost("tap " + At(aim)));
            List<Projectile> pellets = All<Projectile>().Except(flying).ToList();
            Assert.InRange(pellets.Count, 1, 5);
            foreach (Projectile pellet in pellets)
            {
                float angle = (Bearing(pellet.CurrentLinearVelocity) - Bearing(aim) + 540) % 360 - 180;
                Assert.Contains(new[] { -15f, -7.5f, 0f, 7.5f, 15f }, a => Math.Abs(a - angle) < 0.5f);
            }
            Assert.Equal(pellets.Count, pellets.Select(p => Math.Round(Bearing(p.CurrentLinearVelocity))).Distinct().Count());
        }
        Assert.Equal(0, Player.Special);
        Assert.Equal("PowerSlider =0", Entry("PowerSlider"));

        // Out of power: the next press returns to the Slimegun without a shot, the one after fires it.
        if (weapon != "Minigun")
        {
            List<Projectile> flying = All<Projectile>().ToList();
            Do("tap 0 -10");
            Assert.Empty(All<Projectile>().Except(flying));
        }
        Assert.Equal(1, Cost("tap 0 -10"));
    }

    /// <summary>An enemy of that EnemyData row where a wave puts it.</summary>
    static EnemyBehavior Spawn(string id, Vector3 at)
    {
        EnemyBehavior enemy = SlimeTools.IM.SpawnEnemy(SlimeTools.DataTool["EnemyData", id], at);
        enemy.SetLevel(1);
        return enemy;
    }

    static bool Flag(EnemyBehavior enemy, string name)
    {
        return enemy.anim.GetBool(Animator.StringToHash(name));
    }

    static float Bearing(Vector3 p)
    {
        return (float)(Math.Atan2(p.z, p.x) * 180 / Math.PI);
    }

    [Fact]
    public void G8_ARedChainSplitsWhereItIsHit()
    {
        PlayFromSave();
        RedEnemy head = (RedEnemy)Spawn("RedEnemy", new Vector3(0, 0, 12));
        head.ChildCount = 2;
        Do("wait 2");
        List<RedEnemy> chain = All<RedEnemy>().ToList();
        Assert.Equal(3, chain.Count);
        Assert.Equal(new[] { head }, chain.Where(r => Flag(r, "Face")));

        // One bullet catches the member it touches first; the chain splits there and each part has a head.
        for (int i = 0; i < 4 && !chain.Any(r => r.IsCaptured); i++)
            WaitFor(() => chain.Any(r => r.IsCaptured), Shoot(head) + 0.3f);
        RedEnemy caught = Assert.Single(chain, r => r.IsCaptured);
        Assert.Contains(chain, r => !r.IsCaptured && Flag(r, "Face"));
        if (caught == head)
            Assert.Single(chain, r => r != head && Flag(r, "Face"));

        // A follower that touched the player has left its chain: catching it later splits no other (the last one, spawned last).
        RedEnemy lead = (RedEnemy)Spawn("RedEnemy", new Vector3(0, 0, -12));
        lead.ChildCount = 2;
        Do("wait 0.5");
        List<RedEnemy> second = All<RedEnemy>().Except(chain).ToList();
        second[2].transform.position = Player.transform.position;
        Do("wait 0.1");
        second[2].TakeDamage(100, Vector3.forward);
        Assert.Equal(new[] { lead }, second.Where(r => Flag(r, "Face")));
    }

    [Fact]
    public void G8_ABlueEnemyCirclesThePlayerAndSpeedsUpTheOthersNearIt()
    {
        PlayFromSave();
        EnemyBehavior blue = Spawn("Enemy2", new Vector3(0, 0, 12));
        EnemyBehavior basic = Spawn("Enemy", new Vector3(4, 0, 12));
        float bearing = Bearing(blue.transform.position);
        Do("wait 2");
        // Base speed 1.5 + 0.1 a level, plus the boost of 1.
        Assert.Equal(2.6f, basic.RB.velocity.magnitude, 0.05f);
        Assert.True(Math.Abs(Bearing(blue.transform.position) - bearing) > 10);
        Assert.InRange(blue.transform.position.magnitude, 8, 12);
    }

    [Fact]
    public void G8_AGreenEnemyShieldsTwoHits_AndDashesIntoBulletsMeantForOthers()
    {
        PlayFromSave();
        EnemyBehavior green = Spawn("GreenEnemy", new Vector3(-8, 0, 0));
        Wait(Shoot(green) + 0.3f);
        Assert.Equal(20, green.Health);
        Wait(Shoot(green) + 0.3f);
        Assert.Equal(15, green.Health);
        Assert.NotNull(Entry("ShieldBreak"));

        EnemyBehavior guard = Spawn("GreenEnemy", new Vector3(3, 0, 9));
        EnemyBehavior target = Spawn("Enemy", new Vector3(0, 0, 14));
        Do("wait 0.1");
        Do("tap " + At(target.transform.position));
        Do("wait 1.2");
        Assert.Equal(15, target.Health);
        Assert.Equal(20, guard.Health);
    }

    [Fact]
    public void G8_TheBossWalksItsCornersAndThrowsSpawnersThatLandAsEnemies()
    {
        PlayFromSave();
        EnemyBehavior boss = Spawn("KingGreen", new Vector3(25, 0, 0));
        Vector3 start = boss.transform.position;
        Do("wait 0.5");
        Assert.True(Flag(boss, "Move"));
        Assert.Equal(2.5f, Vector3.Distance(start, boss.transform.position), 0.2f);

        // Its animator plays the turn toward the player, whose end raises the barf that throws the spawners.
        bool turned = false;
        Assert.True(WaitFor(() => { turned |= Flag(boss, "TurnLeft") || Flag(boss, "TurnRight"); return Entry("Spawner") != null; }, 3));
        Assert.True(turned);
        Assert.Equal(5, All<EntitySpawner>().Length);
        Assert.True(WaitFor(() => All<EntitySpawner>().Length == 0, 5));
        List<EnemyBehavior> landed = All<EnemyBehavior>().Where(e => !e.IsWorthScore).ToList();
        Assert.Equal(5, landed.Count);
        Assert.All(landed, e => Assert.InRange(e.transform.position.magnitude, 3, 17));

        // After an idle spell it turns to its next corner, walks on and throws again.
        Vector3 barfed = boss.transform.position;
        Assert.True(WaitFor(() => Vector3.Distance(barfed, boss.transform.position) > 2, 5));
        Assert.True(WaitFor(() => All<EntitySpawner>().Length == 5, 10));

        // With no tagged player at its spawn it walks the corners around the origin, its timer run out or not.
        Player.gameObject.tag = "Untagged";
        EnemyBehavior lone = Spawn("KingGreen", new Vector3(20, 0, 0));
        Do("wait 6");
        Assert.InRange(lone.transform.position.magnitude, 0, 7);

        // An enemy whose prefab is missing spawns as null, the second time too.
        RalraRix.Data.PropertyMap missing = new RalraRix.Data.PropertyMap();
        missing["EditorID"].Value = "NoSuchEnemy";
        Assert.Null(SlimeTools.IM.SpawnEnemy(missing, Vector3.zero));
        Assert.Null(SlimeTools.IM.SpawnEnemy(missing, Vector3.zero));
    }

    /// <summary>An upgrade dropped as a cleared wave drops it, from height 10.</summary>
    static void Drop(string upgrade, Vector3 at)
    {
        Object.Instantiate((GameObject)Resources.Load("Upgrades/" + upgrade), at + Vector3.up * 10, Quaternion.identity);
    }

    /// <summary>Taps a clear spot, or the point given; the new bullet.</summary>
    Projectile Fire(string at = null)
    {
        List<Projectile> before = All<Projectile>().ToList();
        Do("tap " + (at ?? At(ClearAim())));
        return All<Projectile>().Single(p => !before.Contains(p));
    }

    [Fact]
    public void G9_TappedPickUpsUpgradeTheSlimegunAndScore_UntouchedOnesVanish()
    {
        PlayFromSave();
        Drop("SpeedBoost", new Vector3(3, 0, 3));
        Drop("AcceleratingFlight", new Vector3(-3, 0, 3));
        Drop("Circle", new Vector3(0, 0, -5));
        Assert.Equal(15f, Fire().CurrentLinearVelocity.magnitude, 0.01f);

        Assert.Equal("tapped SpeedBoost", Do("tap SpeedBoost"));
        Assert.Equal("BlobCount \"10\"", Entry("BlobCount"));
        Assert.Equal("PopUpText \"Speed Up!\"", Entry("PopUpText"));
        Assert.Equal(20f, Fire().CurrentLinearVelocity.magnitude, 0.01f);
        Do("wait 0.4");
        Assert.Null(Entry("SpeedBoost"));
        Assert.Equal("no SpeedBoost on screen", Do("tap SpeedBoost"));

        // Accelerating shots gain 2 times their level per second, compounding.
        Assert.Equal("tapped AcceleratingFlight", Do("tap AcceleratingFlight"));
        Assert.Equal("BlobCount \"20\"", Entry("BlobCount"));
        Assert.Equal("PopUpText \"AcceleratingFlight!\"", Entry("PopUpText"));
        Projectile fast = Fire();
        Do("wait 0.5");
        Assert.Equal(20f * (float)Math.E, fast.CurrentLinearVelocity.magnitude, 3f);

        Assert.NotNull(Entry("Circle"));
        Do("wait 5");
        Assert.Null(Entry("Circle"));
        Assert.Equal(20, Session.Score);
        Assert.Equal(2, Session.Calculateblobs());

        // AnnoyingFlight sways the shots across their line of flight, not off it.
        Drop("AnnoyingFlight", new Vector3(3, 0, 3));
        Do("tap AnnoyingFlight");
        Projectile sway = Fire();
        float heading = Bearing(sway.transform.position);
        Do("wait 0.3");
        Assert.Equal(heading, Bearing(sway.transform.position), 2f);

        // Homing shots (level 10) turn toward an enemy below their flight height but keep their ground speed.
        Slimegun gun = (Slimegun)Player.DefaultWeapon;
        gun.CurrentEffects.Clear();
        gun.CurrentEffects["HomingFlight"] = 10;
        Spawn("Enemy", new Vector3(0, 0, -10));
        Projectile homing = Fire("0 -10");
        Do("wait 0.2");
        Vector3 v = homing.CurrentLinearVelocity;
        Assert.Equal(20f, new Vector3(v.x, 0, v.z).magnitude, 0.01f);
    }

    [Fact]
    public void G10_ImpactEffectsBlastTheEnemiesAroundTheHit_OrFanOutBullets()
    {
        PlayFromSave();
        Drop("Grenade", Vector3.zero);
        Do("tap Grenade");
        EnemyBehavior hit = Spawn("Enemy", new Vector3(0, 0, 7));
        EnemyBehavior near = Spawn("Enemy", new Vector3(1.6f, 0, 7.5f));
        EnemyBehavior far = Spawn("Enemy", new Vector3(-6, 0, 7));
        Wait(Shoot(hit) + 0.2f);
        // The bullet's 10, then 5 to everything within 3 units but the enemy hit.
        Assert.Equal(new[] { 5, 10, 15 }, new[] { hit.Health, near.Health, far.Health });
        Assert.NotNull(Entry("Grenade"));

        Drop("Shrapnel", Vector3.zero);
        Do("tap Shrapnel");
        Wait(Shoot(far) + 0.2f);
        // Twelve bullets at 5 units/s from the hit point: those still inside the enemy hit it too.
        Assert.True(far.IsCaptured);
        Assert.InRange(All<Projectile>().Count(p => Math.Abs(p.CurrentLinearVelocity.magnitude - 5) < 0.1f), 1, 11);

        // A missing bullet or effect prefab gives null, the second time too.
        for (int i = 0; i < 2; i++)
        {
            Assert.Null(SlimeTools.IM.SpawnProjectile("NoSuchBullet", Vector3.zero));
            Assert.Null(SlimeTools.IM.SpawnExplosion("NoSuchEffect", Vector3.zero));
        }
    }

    [Fact]
    public void G11_GameOverCountsUpTheResults_SavesBlobsAndHighScore_SendsTheScoreOnce()
    {
        using (GameServer server = new GameServer("127.0.0.1:0"))
        {
            Environment.SetEnvironmentVariable("DATATRANSFER_SERVER", server.Address);
            PlayFromMenu();
            Do("click CloseTutorial");
            AbsorbOne();
            Die();
            Assert.Equal("MassSlider =0", Entry("MassSlider"));
            int score = Session.Score, blobs = Session.Calculateblobs();
            Assert.True(score >= 10 && blobs >= 1);

            // Five seconds on, the results open at 0 and count up.
            Do("wait 4.5");
            Assert.Null(Entry("ResultsWindow2"));
            Assert.True(WaitFor(() => Entry("ResultsWindow2") != null, 1));
            Assert.Equal("ScoreText \"0\"", Entry("ScoreText"));
            Do("wait 5");
            Assert.Equal("ScoreText \"" + score + "\"", Entry("ScoreText"));
            Assert.Equal("WaveText \"1\"", Entry("WaveText"));
            Assert.Equal("RankText \"Baby Steps\"", Entry("RankText"));
            Assert.Equal("BlobText \"" + blobs + "\"", Entry("BlobText"));
            Assert.Contains("\"Blobsies\":" + blobs, Save());
            Assert.Contains("\"EndlessHighScore\":" + score, Save());

            Do("wait 5");
            var sent = Assert.Single(server.Scores);
            Assert.Equal(new[] { score.ToString(), "1", "ENDLESS", "Blobsy" }, new[] { sent["score"], sent["wave"], sent["gametype"], sent["charid"] });
            Assert.Contains(server.Events, e => e["gameaction"] == "NEWEVENT" && e["eventtype"] == "GAMEPLAY OVER");
        }
    }

    [Fact]
    public void G12_RetryStartsAFreshRound_MainMenuGoesBackToTheMenu()
    {
        PlayFromSave(highScore: 50);
        Drop("SpeedBoost", new Vector3(3, 0, 3));
        Drop("Circle", new Vector3(-3, 0, 3));
        Do("tap SpeedBoost");
        Do("tap Circle");
        Do("tap 0 10");
        Die();
        // The up arrow skips the count-up to the final values.
        Do("wait 5.2");
        Do("key UpArrow");
        Do("wait 0.1");
        Assert.Equal("BlobText \"2\"", Entry("BlobText"));
        Assert.NotNull(Entry("Retry"));
        // A score that doesn't beat the high score leaves it.
        Assert.Contains("\"EndlessHighScore\":50", Save());

        Assert.Equal("clicked Retry", Do("click Retry"));
        Assert.Null(Entry("Retry"));
        Do("wait 0.5");
        Assert.True(Player.Alive);
        Assert.Equal("MassSlider =1", Entry("MassSlider"));
        Assert.Equal("BlobCount \"0\"", Entry("BlobCount"));
        Assert.Equal("Difficulty \"Wave : 1\"", Wave());
        Assert.All(Fighting(), e => Assert.True(e.transform.position.magnitude > 15));
        Assert.Equal(25f, Vector3.Distance(Camera.main.transform.position, Player.transform.position), 0.5f);

        Die();
        Do("wait 9");
        Assert.Equal("clicked MainMenu", Do("click MainMenu"));
        Do("wait 0.5");
        Assert.NotNull(Entry("NavigationUI"));
        Assert.Null(Entry("GameScreenUI"));
    }

    [Fact]
    public void G13_BackButtonOrEscapePausesWithReturnToMenu_CancelResumes_OkGoesToTheMenu()
    {
        PlayFromSave();
        Do("wait 1");
        Assert.Equal("clicked BackButton", Do("click BackButton"));
        Assert.Equal("Message \"Return to Menu?\"", Entry("Message"));
        EnemyBehavior enemy = Fighting()[0];
        Vector3 at = enemy.transform.position;
        Do("tap 0 10");
        Do("wait 1");
        Assert.Equal(at, enemy.transform.position);
        Assert.Equal(100, Player.Health);

        Assert.Equal("clicked CancelButton", Do("click CancelButton"));
        Assert.Null(Entry("Message"));
        Do("wait 1");
        Assert.True(Vector3.Distance(at, enemy.transform.position) > 1);

        Assert.Equal("pressed Escape", Do("key Escape"));
        Assert.Equal("Message \"Return to Menu?\"", Entry("Message"));
        Assert.Equal("clicked OKButton", Do("click OKButton"));
        Do("wait 0.5");
        Assert.NotNull(Entry("NavigationUI"));
        Assert.Equal(1f, Time.timeScale);
    }
}
