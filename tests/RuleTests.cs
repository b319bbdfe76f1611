/*
 * Checks the rules that the job tests rely on by calling game methods directly and by changing
 * preset and component fields while the game runs. Direct calls such as ApplyBuff, TakeHit,
 * TakeDamage and Explosion.Spawn set up exact cases without waiting for spawns. Each test groups
 * the edge cases of one rule and checks the results through the Play helpers.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The rules the jobs rest on, related cases grouped.</summary>
public class RuleTests
{
    /// <summary>
    /// Buff colours passed to ApplyBuff and later compared with the player's sprite colour.
    /// </summary>
    static readonly Color Red = new Color(1f, 0f, 0f), Blue = new Color(0f, 0f, 1f), Purple = new Color(0.5f, 0f, 0.5f);

    [Fact]
    public void BuffPicks_PiercingSpreadLevelResetsColourAndRefreshSound()
    {
        Play.Begin();
        Play.NoEnemies();
        PlayerBuff pb = Play.Buff;
        SpriteRenderer sr = Play.Role.transform.Find("img_image").GetComponent<SpriteRenderer>();
        // Spread then FireSpeed. The first FireSpeed pick gives one piercing layer, and the player
        // shows the colour of the last buff applied.
        pb.ApplyBuff(PickupType.Spread, Blue);
        pb.ApplyBuff(PickupType.FireSpeed, Red);
        Assert.Equal(1, pb.PenetrationLayers);
        Play.Do("wait 0.5");
        Assert.Equal(Red, sr.color);

        pb.ApplyBuff(PickupType.FireSpeed, Red);
        pb.ApplyBuff(PickupType.FireSpeed, Red);
        // Each further FireSpeed pick adds a layer: 1 + 2 = 3.
        Assert.Equal(3, pb.PenetrationLayers);
        // Five more spread picks stop at maxSpreadLevel.
        for (int i = 0; i < 5; i++) pb.ApplyBuff(PickupType.Spread, Blue);
        Assert.Equal(pb.maxSpreadLevel, pb.SpreadLevel);
        // A type's first pick plays get_one_buff and each repeat plays get_more_buff: Spread and
        // FireSpeed are first, then FireSpeed, FireSpeed and Spread are repeats.
        Assert.Equal(new[] { "get_one_buff", "get_one_buff", "get_more_buff", "get_more_buff", "get_more_buff" }, Play.Sounds().Take(5));

        Play.Do("wait 3");
        // Three seconds later two Explosion picks both play get_one_buff. Both timers are then
        // back at their full durations.
        pb.ApplyBuff(PickupType.Explosion, Purple);
        pb.ApplyBuff(PickupType.Explosion, Purple);
        Assert.Equal(new[] { "get_one_buff", "get_one_buff" }, Play.Sounds());
        Assert.Equal(pb.fireSpeedDuration, pb.FireSpeedRemaining);
        Assert.Equal(pb.spreadDuration, pb.SpreadRemaining);
        Play.Do("wait 0.5");
        Assert.Equal(Purple, sr.color);

        // When spread expires its level returns to 0. After FireSpeed expires, a new pick starts
        // piercing again at one layer.
        Assert.True(Play.Until(() => !pb.SpreadActive));
        Assert.Equal(0, pb.SpreadLevel);
        Assert.True(Play.Until(() => !pb.FireSpeedActive));
        pb.ApplyBuff(PickupType.FireSpeed, Red);
        Assert.Equal(1, pb.PenetrationLayers);
    }

    [Fact]
    public void PlayerHits_ImmunityStopsTheNextAndTheKillingHitHasNoKnockback()
    {
        Play.Begin();
        Play.NoEnemies();
        PlayerBuff pb = Play.Buff;
        pb.TakeHit(Vector2.right);
        // The second hit comes at once and is absorbed, so health drops by one hitDamage.
        pb.TakeHit(Vector2.right);
        Assert.Equal(pb.maxHealth - pb.hitDamage, pb.Health);

        Play.Do("wait 2.2");
        Vector3 at = Play.Role.transform.position;
        Play.Sounds();
        // The killing hit does not move the player, plays only the die sound and shows no
        // knockback burst.
        pb.hitDamage = pb.Health;
        pb.TakeHit(Vector2.right);
        Play.Do("wait 0.3");
        Assert.True(pb.Dead);
        Assert.Equal(0f, Play.Distance(Play.Role.transform, at));
        Assert.Equal(new[] { "main_role_die" }, Play.Sounds());
        Assert.Null(GameObject.Find("kb_burst"));
    }

    [Fact]
    public void EnemyDraws_PresetWeightsZeroWeightsCapAndChance()
    {
        Play.Begin();
        GameBalancePreset bal = GameManager.Instance.ActiveBalance;
        EnemySpawner spawner = Play.Get<EnemySpawner>("node_spawner");
        // Spawning every 0.05 s gives many draws within one second.
        bal.spawnInterval = 0.05f;
        bal.enemyWeightNormal = bal.enemyWeightFlea = 0f;
        bal.enemyWeightGreen = 1f;
        // enemyTypes[1] has weight 0, yet the test expects every enemy to have its colour, because
        // the preset's green weight is the only non-zero one.
        spawner.enemyTypes[1].weight = 0f;
        Play.Do("wait 1");
        Assert.True(Play.All<Enemy>().Length > 10);
        Assert.All(Play.All<Enemy>(), e => Assert.Equal(spawner.enemyTypes[1].color, Play.Colour(e, "img_enemy")));

        // With every preset weight at 0, the draws fall back to enemyTypes[0].
        bal.enemyWeightGreen = 0f;
        Play.Clear<Enemy>();
        Play.Do("wait 0.5");
        Assert.NotEmpty(Play.All<Enemy>());
        Assert.All(Play.All<Enemy>(), e => Assert.Equal(spawner.enemyTypes[0].color, Play.Colour(e, "img_enemy")));

        bal.maxEnemies = 3;
        Play.Clear<Enemy>();
        Play.Do("wait 1");
        // With the interval at 0.05 s, one second would spawn far more; maxEnemies holds the count
        // at 3.
        Assert.Equal(3, Play.All<Enemy>().Length);

        bal.maxEnemies = 0;
        // With no room and no chance, nothing spawns.
        bal.spawnChance = 0f;
        Play.Clear<Enemy>();
        Play.Do("wait 1");
        Assert.Empty(Play.All<Enemy>());
    }

    [Fact]
    public void DropDraws_SwitchedOffTypesAllOffAndMaxAlive()
    {
        Play.Begin();
        Play.NoEnemies();
        GameBalancePreset bal = GameManager.Instance.ActiveBalance;
        DropSpawner drops = Play.Get<DropSpawner>("node_drop");
        bal.dropInterval = 0.05f;
        drops.maxAlive = 100;
        bal.dropFireSpeed = bal.dropExplosion = false;
        Play.Do("wait 1");
        // With FireSpeed and Explosion off, only Spread and Homing drops appear, listed in enum
        // order.
        Assert.Equal(new[] { PickupType.Spread, PickupType.Homing }, Play.All<Pickup>().Select(k => k.type).Distinct().OrderBy(t => t));

        bal.dropSpread = bal.dropHoming = false;
        Play.Clear<Pickup>();
        Play.Do("wait 0.5");
        Assert.NotEmpty(Play.All<Pickup>());
        // With every type off, the drops fall back to dropTypes[0].
        Assert.All(Play.All<Pickup>(), k => Assert.Equal(drops.dropTypes[0].type, k.type));

        drops.maxAlive = 2;
        Play.Clear<Pickup>();
        Play.Do("wait 1");
        Assert.Equal(2, Play.All<Pickup>().Length);
    }

    [Fact]
    public void ActiveBalance_ClampsAPresetOutOfRange()
    {
        Play.Load();
        GameManager gm = GameManager.Instance;
        // A preset index above the range selects presets[2], and -1 selects presets[0].
        Play.Do("preset 7");
        Assert.Same(gm.presets[2], gm.ActiveBalance);
        Play.Do("preset -1");
        Assert.Same(gm.presets[0], gm.ActiveBalance);
    }

    [Fact]
    public void Firing_SpreadAngleAlternatesSpreadLevelsFanAndFireSpeedHalvesTheInterval()
    {
        Play.Begin();
        Play.NoEnemies();
        GunAim gun = Play.Gun;
        gun.spreadAngle = 20f;
        Play.Do("aim 5 0");
        for (int i = 0; i < 3; i++) Play.Do("fire on", "wait 0.02", "fire off", "wait 0.2");
        // Without the spread buff, single shots alternate at plus and minus half of spreadAngle:
        // 10, -10, 10.
        Assert.Equal(new[] { 10f, -10f, 10f }, Play.All<Bullet>().Select(b => Mathf.RoundToInt(Play.Angle(b.transform)) * 1f));

        Play.Clear<Bullet>();
        gun.spreadAngle = 0f;
        Play.Buff.ApplyBuff(PickupType.Spread, Blue);
        Play.Buff.ApplyBuff(PickupType.Spread, Blue);
        Play.Do("fire on", "wait 0.02", "fire off");
        // With spreadAngle at 0, spread level 2 fans three bullets 12° apart around the aim.
        Assert.Equal(new[] { -12f, 0f, 12f }, Play.All<Bullet>().Select(b => Mathf.RoundToInt(Play.Angle(b.transform)) * 1f));

        gun.fireInterval = 0.19f;
        Play.Sounds();
        // Each shot plays one sound, so the number of clips counts the shots fired in 2.4 s: 12 at
        // a 0.19 s interval and twice that with FireSpeed.
        Play.Do("wait 0.3", "fire on", "wait 2.4", "fire off");
        int plain = Play.Sounds().Length;
        Play.Buff.ApplyBuff(PickupType.FireSpeed, Red);
        Play.Sounds();
        Play.Do("fire on", "wait 2.4", "fire off");
        Assert.Equal(12, plain);
        Assert.Equal(2 * plain, Play.Sounds().Length);
    }

    [Fact]
    public void Bullets_PiercingPassesThatManyHomingTurnsAtItsRateExplosionsHitOnce()
    {
        Play.Begin();
        Enemy[] line = { Play.Spawn(0f, 2f, 10f), Play.Spawn(0f, 3f, 10f), Play.Spawn(0f, 4f, 10f) };
        foreach (Enemy e in line) e.knockbackForce = 0f;   // a push can part them and let the bullet enter again
        Play.Buff.ApplyBuff(PickupType.FireSpeed, Red);
        Play.Do("aim 0 5", "fire on", "wait 0.02", "fire off", "wait 1");
        // One FireSpeed pick gives one piercing layer. The bullet hits the first two enemies for 1
        // each and stops before the third.
        Assert.Equal(new[] { 9f, 9f, 10f }, line.Select(e => e.hp));
        Assert.Empty(Play.All<Bullet>());

        Play.Clear<Enemy>();
        Play.Spawn(3f, 0f, 100f);
        Play.Buff.ApplyBuff(PickupType.Homing, Red);
        Play.Do("fire on", "wait 0.02", "fire off");
        Transform b = Play.All<Bullet>().Single().transform;
        // The largest turn allowed per frame. Over 20 frames the bullet must turn more than ten
        // times this, so it keeps turning toward the target at the capped rate.
        float max = Play.Gun.homingTurnRate * Commands.Frame, turned = 0f;
        for (int i = 0; i < 20; i++)
        {
            float before = Play.Angle(b);
            Play.Frames(1);
            float step = Mathf.Abs(Play.Angle(b) - before);
            Assert.True(step <= max + 0.01f);
            turned += step;
        }
        Assert.True(turned > 10f * max);

        Enemy x = Play.Spawn(-3f, -3f, 100f);
        Vector3 at = x.transform.position;
        // An explosion 0.5 to the left of the enemy hits it once, for explosionDamage and a push
        // of explosionKnockback along +x.
        Explosion.Spawn(at - new Vector3(0.5f, 0f, 0f));
        Play.Do("wait 2.5");
        Assert.Null(GameObject.Find("explosion"));
        Assert.Equal(100f - Play.Gun.explosionDamage, x.hp);
        Assert.Equal(at.x + Play.Gun.explosionKnockback, x.transform.position.x, 3);
    }

    [Fact]
    public void EnemyDamage_NegativeKnockForceFallsBackAndTheDyingTakeNone()
    {
        Play.Begin();
        Enemy e = Play.Spawn(0f, 3f, 10f);
        // A negative force falls back to knockbackForce, pushing the enemy from x = 0 to x =
        // knockbackForce. The force 0 then leaves it where it is.
        e.TakeDamage(1f, Vector2.right, -1f);
        Assert.Equal(e.knockbackForce, e.transform.position.x, 4);
        e.TakeDamage(1f, Vector2.right, 0f);
        Assert.Equal(e.knockbackForce, e.transform.position.x, 4);

        e.hp = 1f;
        // The 1-damage hit kills the enemy; the 5-damage hit on the dying enemy is ignored. Hp
        // stays 0, and three numbers have appeared in total.
        e.TakeDamage(1f, Vector2.right, -1f);
        e.TakeDamage(5f, Vector2.right, -1f);
        Assert.Equal(0f, e.hp);
        Assert.Equal(3, Play.All<DamageFloater>().Length);
    }

    [Fact]
    public void Zoom_TheWheelNeverTakesTheTargetPastMinOrMax()
    {
        Play.Begin();
        // Huge wheel steps in either direction leave the size at cameraMinZoom or cameraMaxZoom.
        Play.Do("wheel 100", "wait 1.5");
        Assert.Equal(GameManager.Instance.cameraMinZoom, Play.Size, 2);
        Play.Do("wheel -100", "wait 1.5");
        Assert.Equal(GameManager.Instance.cameraMaxZoom, Play.Size, 2);
    }
}
