/*
 * Plays the game from its scene through typed commands and checks what the player would see and
 * hear. Each test starts with Play.Load, which leaves the menu up, or with Play.Begin, which also
 * clicks start, waits out the intro and clears the speaker log. The tests then step frames of
 * length Commands.Frame through Play.Do, Play.Frames and Play.Until, and read back positions,
 * angles, colours, scales and sounds. Play.Sounds empties the log each time it is called, so a
 * bare call throws away earlier clips before the step being checked. Tests that need a quiet field
 * switch the enemy spawner off with Play.NoEnemies.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>One test a job of shared/jobs.md, played from the start.</summary>
public class JobTests
{
    [Fact]
    public void Start_MenuHoldsTheGameUntilTheButtonStartsTheZoom()
    {
        // Only loads the scene, so the menu is still showing and the game has not started.
        Play.Load();
        Assert.Equal("●●●●●", Commands.Dots());
        // Input given while the menu shows; the checks that follow expect the player to stay at
        // the origin and no bullet to exist.
        Play.Do("move 1 1", "aim 3 0", "fire on", "wait 5");
        Assert.Equal("开始游戏", GameObject.Find("btn_start").transform.Find("txt").GetComponent<Text>().text);
        // Before the start click the camera's orthographic size is 12, compared to two decimals.
        Assert.Equal(12f, Play.Size, 2);
        // The menu music is logged at volume 0.5 and must also be found playing on a looping
        // source.
        Assert.Contains(("bgm3", 0.5f), Engine.SpeakerLog);
        AudioSource bgm = Play.All<AudioSource>().Single(a => a.clip != null && a.clip.name == "bgm3");
        Assert.True(bgm.loop && bgm.isPlaying);
        Assert.Equal(0f, Play.Distance(Play.Role.transform, Vector3.zero));
        Assert.Empty(Play.All<Enemy>());
        Assert.Empty(Play.All<Pickup>());
        Assert.Empty(Play.All<Bullet>());

        // Fire is released before the click, so the zoom checks below run with no shooting.
        Play.Do("fire off", "click btn_start", "wait 0.5");
        Assert.Null(GameObject.Find("node_menu"));
        Assert.False(GameIntro.Instance.CanControl);
        // Half a second after the click the intro zoom is partway between 12 and 5, and control is
        // still locked.
        Assert.InRange(Play.Size, 6f, 11f);
        // At 1.5 s in total, control has returned and the size has settled at 5.
        Play.Do("wait 1");
        Assert.True(GameIntro.Instance.CanControl);
        Assert.Equal(5f, Play.Size, 1);
    }

    [Fact]
    public void Move_AxesMoveThePlayerAndTheCameraFollowsCapped()
    {
        Play.Begin();
        // With a diagonal (1, 1) input held for one second, the player ends one unit from the
        // origin with equal x and y. The input is therefore normalised and the speed is one unit
        // per second.
        Play.Do("move 1 1", "wait 1");
        Vector3 p = Play.Role.transform.position;
        Assert.Equal(1f, Play.Distance(Play.Role.transform, Vector3.zero), 2);
        Assert.Equal(p.x, p.y, 4);
        // The camera lags behind the player, so its x lies strictly between the origin and the
        // player's x, with a 0.05 margin on each side.
        Assert.InRange(Camera.main.transform.position.x, 0.05f, p.x - 0.05f);
        Assert.Equal(0f, Play.Distance(Play.Role.transform, GameManager.Instance.GetPlayerPosition()));

        CameraFollow follow = Camera.main.GetComponent<CameraFollow>();
        // At speed 100 the player outruns the camera at once, so every following frame tests the
        // cap on the camera's speed.
        Play.Role.GetComponent<PlayerMovement>().moveSpeed = 100f;
        Play.Do("move 1 0");
        for (int i = 0; i < 60; i++)
        {
            Vector3 before = Camera.main.transform.position;
            Play.Frames(1);
            // Each frame the camera may move at most maxFollowSpeed × Commands.Frame; the factor
            // 1.01 allows for float rounding.
            Assert.True(Play.Distance(Camera.main, before) <= follow.maxFollowSpeed * Commands.Frame * 1.01f);
        }

        // Once the player object is gone, GetPlayerPosition is expected to give the origin.
        UnityEngine.Object.Destroy(Play.Role);
        Play.Frames(1);
        Assert.Equal(0f, Vector2.Distance(GameManager.Instance.GetPlayerPosition(), Vector3.zero));
    }

    [Fact]
    public void AimAndFire_VolleysFromTheMuzzleWithTheirFeedback()
    {
        Play.Begin();
        Play.NoEnemies();
        // Fixed shake and recoil values keep the feedback checks below independent of the scene's
        // settings.
        Play.Gun.camShakeAmount = 0.1f;
        Play.Gun.recoilDistance = 0.05f;
        Transform gun = Play.Role.transform.Find("node_gun");
        SpriteRenderer flash = gun.Find("img_fire").GetComponent<SpriteRenderer>();

        // Aiming at (0, 3) points straight up, so the gun's angle must be 90°.
        Play.Do("aim 0 3", "fire on", "wait 0.02");
        Assert.Equal(90f, Play.Angle(gun), 1);
        Bullet first = Play.All<Bullet>().Single();
        Assert.Equal("node_bullet", first.transform.parent.name);
        Assert.Equal(new[] { "machine_gun_sound1" }, Play.Sounds());
        Assert.True(flash.enabled);
        // The recoil pulls the gun image back from its rest x of 0.3, and the shot pushes the
        // player against the aim, below y = 0.
        Assert.True(gun.Find("img_gun").localPosition.x < 0.3f);
        Assert.True(Play.Role.transform.position.y < 0f);
        // The camera tilt from the first shot is kept. The second shot must tilt it the other way,
        // so the product of the two angles is negative.
        float tilt = Play.Angle(Camera.main.transform);
        Assert.True(Play.Until(() => Play.All<Bullet>().Length == 2, 1f));
        Assert.True(tilt * Play.Angle(Camera.main.transform) < 0f);

        Play.Do("fire off", "wait 0.5");
        Assert.False(flash.enabled);
        Assert.Equal(0.3f, gun.Find("img_gun").localPosition.x, 3);
        // After 0.52 s the first bullet has flown straight up past y = 3 and stayed within 0.3 of
        // the y axis.
        Assert.True(first.transform.position.y > 3f && Mathf.Abs(first.transform.position.x) < 0.3f);
        // The bullet lives longer than about 4.72 s (0.02 + 0.5 + 4.2) and is gone by about 5.02
        // s.
        Play.Do("wait 4.2");
        Assert.True(first != null);
        Play.Do("wait 0.3");
        Assert.True(first == null);
    }

    [Fact]
    public void Hit_DamagesFlashesPulsesPushesAndFloatsTheNumber()
    {
        Play.Begin();
        // Waits for a spawned enemy and then stops the spawner, so this enemy is the only target.
        Assert.True(Play.Until(() => Play.All<Enemy>().Length == 1));
        Play.NoEnemies();
        Enemy e = Play.All<Enemy>()[0];
        Color own = Play.Colour(e, "img_enemy");
        float hp = e.hp;
        // The aim is formatted with the invariant culture so that the command always gets a
        // decimal point. The gun fires one short burst.
        Play.Do(System.FormattableString.Invariant($"aim {e.transform.position.x} {e.transform.position.y}"), "fire on", "wait 0.02", "fire off");
        Play.Sounds();

        float before = 0f;
        for (int i = 0; i < 120 && e.hp == hp; i++)
        {
            before = Play.Distance(e, Vector3.zero);
            Play.Frames(1);
        }
        Assert.Equal(hp - Play.Gun.attackDamage, e.hp);
        Assert.True(Play.Distance(e, Vector3.zero) > before + 0.2f);
        Assert.Empty(Play.All<Bullet>());
        Assert.Equal(new[] { "be_hit_sound2" }, Play.Sounds());
        // The hit flash turns the sprite close to white: red at 1 and green above 0.9.
        Assert.True(Play.Colour(e, "img_enemy").r == 1f && Play.Colour(e, "img_enemy").g > 0.9f);
        // The pulse enlarges the enemy above its base sizeScale.
        Assert.True(e.transform.localScale.x > e.sizeScale);
        Assert.NotNull(GameObject.Find("impact_burst"));
        DamageFloater number = Play.All<DamageFloater>().Single();
        // With the default damage the floating number reads "1", and it is placed under the
        // canvas.
        Assert.Equal("1", number.GetComponent<Text>().text);
        Assert.Equal("canvas", number.transform.parent.name);
        float y = number.GetComponent<RectTransform>().anchoredPosition.y;

        // After 0.3 s the flash and the pulse have ended, and the number has risen and begun to
        // fade.
        Play.Do("wait 0.3");
        Assert.Equal(own, Play.Colour(e, "img_enemy"));
        Assert.Equal(e.sizeScale, e.transform.localScale.x, 4);
        Assert.True(number.GetComponent<RectTransform>().anchoredPosition.y > y);
        Assert.True(number.GetComponent<Text>().color.a < 1f);
        // After another second the burst effect and the number have both been removed.
        Play.Do("wait 1");
        Assert.Null(GameObject.Find("impact_burst"));
        Assert.Empty(Play.All<DamageFloater>());
    }

    [Fact]
    public void Waves_OneEnemyAnIntervalOnTheRingWithThePresetsStats()
    {
        Play.Begin();
        // Switches the balance to preset 1, so ActiveBalance holds that preset's values.
        Play.Do("preset 1");
        GameBalancePreset bal = GameManager.Instance.ActiveBalance;
        EnemySpawner spawner = Play.Get<EnemySpawner>("node_spawner");
        float t0 = Time.time;
        Assert.True(Play.Until(() => Play.All<Enemy>().Length == 1));
        // The first enemy appears within the spawn interval, allowing 0.2 s for frame rounding.
        Assert.InRange(Time.time - t0, bal.spawnInterval - 0.2f, bal.spawnInterval);
        Enemy e = Play.All<Enemy>()[0];
        Assert.Equal(bal.spawnRadius, Play.Distance(e, Play.Role.transform.position), 3);
        // The enemy's type is found by its colour, so Single expects each type to have its own
        // colour.
        EnemyType type = spawner.enemyTypes.Single(t => t.color == Play.Colour(e, "img_enemy"));
        // Hp and speed are the type's values times the preset's multipliers. Size uses the type's
        // sizeScale unscaled.
        Assert.Equal(type.hp * bal.enemyHpMult, e.hp, 4);
        Assert.Equal(type.speed * bal.enemySpeedMult, e.moveSpeed, 4);
        Assert.Equal(type.sizeScale, e.transform.localScale.x, 4);

        Play.Do("wait 0.5");
        // After 0.5 s the enemy has closed 0.5 × moveSpeed of the spawn radius, moving straight at
        // the player.
        Assert.Equal(bal.spawnRadius - 0.5f * e.moveSpeed, Play.Distance(e, Play.Role.transform.position), 1);
        Assert.True(Play.Until(() => Play.All<Enemy>().Length == 2, bal.spawnInterval));
    }

    [Fact]
    public void EnemyDeath_SoundThenSpinAndShrinkThenGone()
    {
        Play.Begin();
        Assert.True(Play.Until(() => Play.All<Enemy>().Length == 2));
        Play.NoEnemies();
        Play.Sounds();
        Enemy[] two = Play.All<Enemy>();
        // Two deaths in the same frame: the first die sound plays at volume 1 and the second at
        // 0.1.
        two[0].TakeDamage(99f, Vector2.zero);
        two[1].TakeDamage(99f, Vector2.zero);
        Assert.Equal(new[] { ("enemy_die2", 1f), ("enemy_die2", 0.1f) }, Engine.SpeakerLog);

        two[0].transform.position = Play.Role.transform.position;
        Transform img = two[0].transform.Find("img_enemy");
        Play.Do("wait 0.3");
        // At 0.3 s into the death the image is about half its scale and has turned about 120°.
        Assert.InRange(img.localScale.x, 0.45f, 0.55f);
        Assert.InRange(Play.Angle(img), 110f, 130f);
        Assert.Equal(Play.Buff.maxHealth, Play.Buff.Health);
        // By 0.65 s both enemies have been destroyed.
        Play.Do("wait 0.35");
        Assert.Empty(Play.All<Enemy>());
        Assert.True(two[0] == null);
    }

    [Fact]
    public void PlayerHitAndDeath_HealthDotsKnockbackBlinkThenTheFailureWindow()
    {
        Play.Begin();
        PlayerBuff pb = Play.Buff;
        Assert.Equal("●●●●●", Commands.Dots());
        // The spawner stays on, so this waits for an enemy to reach the player.
        Assert.True(Play.Until(() => pb.Health < pb.maxHealth));
        Assert.Equal(pb.maxHealth - pb.hitDamage, pb.Health);
        Assert.Equal("●●●●○", Commands.Dots());
        Assert.Contains("main_role_be_hit", Play.Sounds());
        Assert.NotNull(GameObject.Find("kb_burst"));
        Vector3 hitAt = Play.Role.transform.position;
        SpriteRenderer sr = Play.Role.transform.Find("img_image").GetComponent<SpriteRenderer>();
        float alpha = 1f;
        // Keeps the lowest alpha seen over 30 frames, because the blink changes every frame. A dip
        // below 0.5 shows the blink happened.
        for (int i = 0; i < 30; i++)
        {
            Play.Frames(1);
            alpha = Mathf.Min(alpha, sr.color.a);
        }
        Assert.True(alpha < 0.5f);
        Assert.True(Play.Distance(Play.Role.transform, hitAt) > 1f);

        // Makes the next hit kill the player.
        pb.hitDamage = pb.maxHealth;
        Assert.True(Play.Until(() => pb.Dead));
        Assert.Contains("main_role_die", Play.Sounds());
        Vector3 diedAt = Play.Role.transform.position;
        Play.Do("move 1 0", "aim 3 0", "fire on", "wait 0.3");
        // The failure window appears between 0.3 and 0.65 s after death, while the sprite shrinks
        // to about half.
        Assert.Null(GameObject.Find("node_fail"));
        Assert.InRange(sr.transform.localScale.x, 0.4f, 0.6f);
        Play.Do("wait 0.35");
        Assert.NotNull(GameObject.Find("node_fail"));
        Assert.Equal("○○○○○", Commands.Dots());
        Assert.Equal(0f, Play.Distance(Play.Role.transform, diedAt));
        Assert.Empty(Play.All<Bullet>());
    }

    [Fact]
    public void SupplyDrops_SpinOnTheRingAndGiveTheirBuffWhenWalkedTo()
    {
        Play.Begin();
        Play.NoEnemies();
        GameBalancePreset bal = GameManager.Instance.ActiveBalance;
        // With the other drop types off, the only drop left to draw is FireSpeed.
        bal.dropSpread = bal.dropExplosion = bal.dropHoming = false;
        DropSpawner drops = Play.Get<DropSpawner>("node_drop");
        Assert.True(Play.Until(() => Play.All<Pickup>().Length == 1, bal.dropInterval));
        Pickup k = Play.All<Pickup>()[0];
        Assert.Equal(PickupType.FireSpeed, k.type);
        Assert.Equal(drops.spawnRadius, Play.Distance(k, Play.Role.transform.position), 3);
        float angle = Play.Angle(k.transform);
        // Six frames later the drop's angle has changed, so it spins.
        Play.Frames(6);
        Assert.NotEqual(angle, Play.Angle(k.transform));

        Play.Sounds();
        // WalkTo steers toward the drop every frame until it is destroyed, then stops the player.
        Play.WalkTo(k);
        Assert.True(Play.Buff.FireSpeedActive);
        Assert.Equal(new[] { "get_one_buff" }, Play.Sounds());
        Play.Frames(6);
        Assert.True(Play.Angle(Play.Role.transform) > 10f);
        Assert.True(Play.Until(() => Play.All<Pickup>().Length == 1, bal.dropInterval));
        Play.WalkTo(Play.All<Pickup>()[0]);
        // A second pick while the buff is active plays get_more_buff instead of get_one_buff.
        Assert.Equal(new[] { "get_more_buff" }, Play.Sounds());

        // The lifetime is cut to 1 s, so the drop is seen shrinking at 1.1 s and gone by 1.4 s.
        drops.dropTypes[0].lifeTime = 1f;
        Assert.True(Play.Until(() => Play.All<Pickup>().Length == 1, bal.dropInterval));
        k = Play.All<Pickup>()[0];
        Play.Do("wait 1.1");
        Assert.True(k.transform.localScale.x < k.pickupScale);
        Play.Do("wait 0.3");
        Assert.True(k == null);
    }

    [Fact]
    public void Buffs_ChangeTheShotsTheHitsAndThePlayersColour()
    {
        Play.Begin();
        // A still enemy at (0, 4) with 100 hp, in line with the aim below. Spawn also stops the
        // spawner.
        Play.Spawn(0f, 4f, 100f);
        DropType[] types = Play.Get<DropSpawner>("node_drop").dropTypes.ToArray();
        // Applies each drop type once, one frame apart.
        foreach (DropType t in types)
        {
            Play.Gun.ApplyPickup(t.type, t.color);
            Play.Frames(1);
        }
        Play.Sounds();
        Play.Do("aim 0 4", "fire on", "wait 0.02", "fire off");
        Bullet[] shots = Play.All<Bullet>();
        // With every buff active, one short burst gives two long bullets with trails and the crazy
        // gun sound.
        Assert.Equal(2, shots.Length);
        Assert.All(shots, b => Assert.Equal("bullet_long", b.GetComponent<SpriteRenderer>().sprite.name));
        Assert.All(shots, b => Assert.True(b.GetComponent<TrailRenderer>().enabled));
        Assert.Equal(new[] { "machine_gun_sound2_crazy" }, Play.Sounds());
        Assert.True(Play.Until(() => GameObject.Find("explosion") != null, 2f));
        Assert.Contains("boom_sound1", Play.Sounds());

        SpriteRenderer sr = Play.Role.transform.Find("img_image").GetComponent<SpriteRenderer>();
        Play.Do("wait 0.5");
        // Half a second after the picks, the player's colour is that of types[3].
        Assert.Equal(types[3].color, sr.color);
        Assert.True(Play.Until(() => sr.color != types[3].color, Play.Buff.spreadDuration));
        Assert.True(Play.Buff.SpreadRemaining <= Play.Buff.endingFlashSeconds);
        Assert.True(Play.Until(() => !Play.Buff.SpreadActive, 3f));
        Assert.Equal(0, Play.Buff.SpreadLevel);
        Assert.Contains("lose_buff", Play.Sounds());
    }

    [Fact]
    public void Zoom_TheWheelStepsTheTargetAndTheCameraEases()
    {
        Play.Begin();
        Play.Do("wait 1");
        // One wheel notch moves the target size by cameraZoomSpeed.
        float step = GameManager.Instance.cameraZoomSpeed;
        Play.Do("wheel 1");
        // Right after the notch the size lies strictly between the old and new targets, because
        // the camera eases.
        Assert.InRange(Play.Size, 5f - step + 0.001f, 5f - 0.001f);
        Play.Do("wait 1");
        Assert.Equal(5f - step, Play.Size, 3);
    }

    [Fact]
    public void ButtonJuice_HoverScalesWithAWobbleLeaveEasesBackClickSounds()
    {
        Play.Load();
        Play.Sounds();
        Transform button = GameObject.Find("btn_start").transform;
        Play.Do("hover btn_start", "wait 0.1");
        Assert.Equal(new[] { "get_one_buff" }, Play.Sounds());
        // Shortly after the hover, x and y scale differ, which shows the wobble. After 0.6 s both
        // settle at 1.12.
        Assert.True(Mathf.Abs(button.localScale.x - button.localScale.y) > 0.001f);
        Play.Do("wait 0.5");
        Assert.Equal(1.12f, button.localScale.x, 2);
        Assert.Equal(1.12f, button.localScale.y, 2);
        Play.Do("leave btn_start", "wait 1");
        Assert.Equal(1f, button.localScale.x, 2);
        Play.Do("click btn_start");
        Assert.Equal(new[] { "get_more_buff" }, Play.Sounds());
    }

    [Fact]
    public void BulletPool_ParksAndHandsBack()
    {
        Play.Load();
        // A bare object is released into the pool, deactivated and parked at x = -9999.
        GameObject bullet = new GameObject("bullet");
        BulletPool.Release(bullet);
        Assert.False(bullet.activeSelf);
        Assert.Equal(-9999f, bullet.transform.position.x);
        Assert.Same(bullet, BulletPool.Get());
        Assert.True(bullet.activeSelf);
        // The pool held only that object, so the next Get returns null.
        Assert.Null(BulletPool.Get());
    }
}
