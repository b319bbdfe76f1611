/*
 * Tracks the player's four timed power-ups, health, hit immunity, knockback and death, and turns
 * that state into the sprite's color, alpha, rotation and scale. ApplyBuff and TakeHit are the
 * outside entry points. They only set timers, velocities and colors. Update then counts these down
 * or decays them every frame in a fixed order: death animation, knockback, buff timers, display
 * color and end flashing, immunity blink, and pickup feedback. Pickup feedback writes the color
 * last, so it overrides the others while it runs. Pickups, hits, health changes and death are
 * reported to the GunAim and GameUI singletons when they exist.
 */
using UnityEngine;
public class PlayerBuff : MonoBehaviour
{
    private SpriteRenderer sr;
    private Color baseColor;
    private Color pickupColor = Color.white;

    // 各 buff 的"上次拾取时间"+"上次拾取颜色"，用于决定显示颜色
    // 显示颜色 = 最近一次拾取且仍生效的那个 buff 的颜色
    private float firePickTime, spreadPickTime;
    private float explodePickTime, homingPickTime;
    private Color fireColor, spreadColor;
    private Color explodeColor, homingColor;

    [Header("射速 buff")]
    public float fireSpeedDuration = 10f;
    public float fireSpeedMult = 2f;

    [Header("散射 buff")]
    public int maxSpreadLevel = 3;
    public float spreadDuration = 8f;

    [Header("爆炸 buff")]
    public float explosionDuration = 15f;

    [Header("跟踪 buff")]
    public float homingDuration = 10f;

    [Header("拾取反馈")]
    public float pickupFeedbackDuration = 0.4f; // 反馈总时长（秒），到时旋转归回、颜色回底色
    public float pickupRotAngle = 180f;         // 反馈旋转最大角度（度）
    [Tooltip("拾取反馈的旋转速度（度/秒），越大转得越快")]
    public float pickupRotSpeed = 500f;         // 旋转启动后的收敛速度（度/秒）

    [Header("受击免疫")]
    [Tooltip("被敌人撞后免疫时间（秒），期间透明度闪烁，不再被弹开")]
    public float invulnDuration = 2f;           // 被敌人撞后免疫时间（秒），期间闪烁、不再被弹开
    [Tooltip("被撞时主角被弹开的距离")]
    public float hitKnockback = 1.5f;           // 被撞时主角被弹开的距离（世界单位）
    [Tooltip("被撞时主角击退的初速（越大弹得越快）")]
    public float hitKnockSpeed = 8f;           // 被撞时主角击退的初速（世界单位/秒）
    [Tooltip("击退速度衰减（越大停得越快）；用速度冲量实现平滑弹开动画")]
    public float hitKnockDecay = 12f;           // 击退速度的衰减率（越大停得越快）；用速度冲量做平滑弹开动画

    [Header("生命值")]
    [Tooltip("最大生命值（左上角血点数量）")]
    public int maxHealth = 5;                   // 最大生命值
    [Tooltip("被敌人撞一次扣除的生命值")]
    public int hitDamage = 1;                   // 被敌人撞一次扣除的生命值

    [Header("死亡")]
    [Tooltip("玩家死亡动画时长（秒），播完才弹失败窗口")]
    public float dieDuration = 0.6f;
    [Tooltip("死亡旋转速度（度/秒）")]
    public float dieRotateSpeed = 400f;
    [Tooltip("死亡时缩放到的最小尺寸")]
    public float dieShrink = 0.01f;
    /// <summary>
    /// Stays at -1 until StartPlayerDeath sets it, and is only read while isDying is true.
    /// </summary>
    private float dieStartTime = -1f;

    [Header("击退粒子")]
    [Tooltip("是否启用击退粒子")]
    public bool kbFxEnabled = true;
    [Tooltip("击退粒子数量")]
    public int kbFxCount = 10;
    [Tooltip("击退粒子最小/最大速度")]
    public float kbFxSpeedMin = 3f, kbFxSpeedMax = 6f;
    [Tooltip("击退粒子最小/最大尺寸")]
    public float kbFxSizeMin = 0.05f, kbFxSizeMax = 0.1f;
    [Tooltip("击退粒子最小/最大寿命")]
    public float kbFxLifeMin = 0.2f, kbFxLifeMax = 0.4f;
    [Tooltip("击退粒子颜色")]
    public Color kbFxColor = new Color(1f, 0.5f, 0.2f);
    [Tooltip("击退粒子最大扩散半径")]
    public float kbFxMaxRange = 1.5f;

    [Tooltip("快要结束时的闪烁时长（秒），闪烁频率 ×3 加速")]
    public float endingFlashSeconds = 2f;

    /// <summary>
    /// Seconds left for each buff, where 0 means off. Update decrements them and clamps them to
    /// exactly 0, so the Active flags below switch off cleanly.
    /// </summary>
    public float FireSpeedRemaining { get; private set; }
    public float SpreadRemaining { get; private set; }
    public float ExplosionRemaining { get; private set; }
    public float HomingRemaining { get; private set; }

    public int SpreadLevel { get; private set; }              // 散射等级（0..maxSpreadLevel）
    /// <summary>
    /// Keeps its value after fire speed runs out. It is set back to 1 only by the next fire speed
    /// pickup made while the timer is at zero.
    /// </summary>
    public int PenetrationLayers { get; private set; }        // 穿透层数：首次拾取射速为 1，射速生效期间每再拾取一次 +1

    public bool FireSpeedActive => FireSpeedRemaining > 0f;
    public bool SpreadActive => SpreadRemaining > 0f;
    public bool ExplosionActive => ExplosionRemaining > 0f;
    public bool HomingActive => HomingRemaining > 0f;
    public bool AnyBuffActive => FireSpeedActive || SpreadActive || ExplosionActive || HomingActive;

    // 受击免疫（被敌人撞后短暂无敌，期间闪烁）
    public float InvulnRemaining { get; private set; }
    public bool InvulnActive => InvulnRemaining > 0f;

    // 生命值
    public int Health { get; private set; }
    public bool Dead => Health <= 0;
    private Vector2 knockVel;       // 世界空间击退速度（速度冲量，线性衰减，弹到停 = 平滑弹开动画）
    private bool isDying;           // 死亡动画播放中（锁输入/碰撞）
    private bool deathScreenShown;  // 失败窗口已弹（防重复）

    private void Awake()
    {
        // The renderer is searched for on this object, then on the named children, then on the
        // first direct child that has one. If none is found, sr stays null and every color or
        // scale write below is skipped.
        sr = GetComponent<SpriteRenderer>();
        if (sr == null)
        {
            // 主角 sprite 在子节点 img_image（也兼容旧的 img_player）
            Transform t = transform.Find("img_image");
            if (t == null) t = transform.Find("img_player");
            if (t != null) sr = t.GetComponent<SpriteRenderer>();
            if (sr == null)
                foreach (Transform c in transform)
                {
                    SpriteRenderer s = c.GetComponent<SpriteRenderer>();
                    if (s != null) { sr = s; break; }
                }
        }
        // The base color is captured once here, and every effect restores the sprite to it.
        baseColor = sr != null ? sr.color : Color.white;
        // This is the only place Health goes up, so health never refills after Awake.
        Health = maxHealth;
    }

    /// <summary>拾取加成 buff（射速/散射/爆炸/跟踪，独立计时，可同时叠）。
    /// - 射速：刷新计时；未生效时穿透 = 1，生效中再拾取 +1
    /// - 散射：刷新计时，散射等级 +1（最多 maxSpreadLevel）
    /// - 爆炸：刷新计时
    /// - 跟踪：刷新计时
    /// - 任一拾取：其他已生效的 buff 重置为满时长
    /// 反馈：拾取反馈 + 通知 GunAim。</summary>
    public void ApplyBuff(PickupType type, Color color)
    {
        // Computed before any timer changes, so it is true only when fire speed or spread was
        // already running before this pickup.
        bool refresh = (type == PickupType.FireSpeed && FireSpeedActive) ||
                       (type == PickupType.Spread && SpreadActive);
        if (type == PickupType.FireSpeed)
        {
            // 穿透：射速未生效时拾取 → 1；已生效时每拾取一次 +1
            if (FireSpeedRemaining <= 0f) PenetrationLayers = 1;
            else PenetrationLayers += 1;
            FireSpeedRemaining = fireSpeedDuration;
            firePickTime = Time.time; fireColor = color;
        }
        else if (type == PickupType.Spread)
        {
            // With maxSpreadLevel 3, a fourth pickup leaves the level at 3. The level drops back
            // to 0 only when Update sees the spread timer end.
            SpreadLevel = Mathf.Min(maxSpreadLevel, SpreadLevel + 1);
            SpreadRemaining = spreadDuration;
            spreadPickTime = Time.time; spreadColor = color;
        }
        else if (type == PickupType.Explosion)
        {
            ExplosionRemaining = explosionDuration;
            explodePickTime = Time.time; explodeColor = color;
        }
        else if (type == PickupType.Homing)
        {
            HomingRemaining = homingDuration;
            homingPickTime = Time.time; homingColor = color;
        }

        // 其他已生效的 buff 重置为满时长
        if (type != PickupType.FireSpeed && FireSpeedRemaining > 0f) FireSpeedRemaining = fireSpeedDuration;
        if (type != PickupType.Spread && SpreadRemaining > 0f) SpreadRemaining = spreadDuration;
        if (type != PickupType.Explosion && ExplosionRemaining > 0f) ExplosionRemaining = explosionDuration;
        if (type != PickupType.Homing && HomingRemaining > 0f) HomingRemaining = homingDuration;

        // This runs after the timers and pick time are set, so the new pickup's color is the one
        // chosen.
        UpdatePickupColor();
        PlayPickupFeedback(color);
        if (GunAim.Instance != null) GunAim.Instance.PlayPickupBuff(refresh);
    }

    private void Update()
    {
        // While dying, no timer, knockback, immunity or feedback code runs. Buffs stay frozen at
        // their current remaining time.
        if (isDying) { UpdateDeathAnim(); return; }      // 死亡动画中：只播动画，锁一切

        // 被敌人击中的平滑弹开动画（速度冲量；弹到停 = 动画播完）
        if (knockVel.sqrMagnitude > 0.001f)
        {
            transform.position += (Vector3)(knockVel * Time.deltaTime);
            knockVel = Vector2.MoveTowards(knockVel, Vector2.zero, hitKnockDecay * Time.deltaTime);
        }

        // 4 种 buff 各自倒计时
        bool anyEnded = false;
        // anyEnded gathers whether at least one timer crossed zero this frame. It is true only on
        // that one frame, which is why the loss cue and replayed feedback below fire once.
        if (FireSpeedRemaining > 0f)
        {
            FireSpeedRemaining -= Time.deltaTime;
            if (FireSpeedRemaining <= 0f) { FireSpeedRemaining = 0f; anyEnded = true; }
        }
        if (SpreadRemaining > 0f)
        {
            SpreadRemaining -= Time.deltaTime;
            // When spread ends, its level also drops back to 0 so the next pickup starts at level
            // 1.
            if (SpreadRemaining <= 0f) { SpreadRemaining = 0f; SpreadLevel = 0; anyEnded = true; }
        }
        if (ExplosionRemaining > 0f)
        {
            ExplosionRemaining -= Time.deltaTime;
            if (ExplosionRemaining <= 0f) { ExplosionRemaining = 0f; anyEnded = true; }
        }
        if (HomingRemaining > 0f)
        {
            HomingRemaining -= Time.deltaTime;
            if (HomingRemaining <= 0f) { HomingRemaining = 0f; anyEnded = true; }
        }
        // Running every frame lets the display color fall back to the next most recent active buff
        // when the latest one expires. With no buff active, pickupColor keeps its last value, but
        // the sprite is reset to baseColor below.
        UpdatePickupColor();
        if (anyEnded && GunAim.Instance != null) GunAim.Instance.PlayLoseBuff();

        // 有 buff 结束且仍有其他 buff 生效：用当前形象色重播拾取反馈
        if (anyEnded && AnyBuffActive) PlayPickupFeedback(pickupColor);

        // 快要结束时：在当前色与下一个 buff 的颜色（没有则底色）之间闪烁（3 倍频率）
        if (AnyBuffActive && sr != null)
        {
            // The flash starts when any active buff is within endingFlashSeconds of ending, not
            // only the one whose color is shown.
            bool ending = (FireSpeedActive && FireSpeedRemaining <= endingFlashSeconds) ||
                          (SpreadActive && SpreadRemaining <= endingFlashSeconds) ||
                          (ExplosionActive && ExplosionRemaining <= endingFlashSeconds) ||
                          (HomingActive && HomingRemaining <= endingFlashSeconds);
            if (ending)
            {
                // 14 × 3 = 42 rad/s gives a period of about 0.15 s. Mapping (osc + 1) × 0.5 from
                // -1..1 to 0..1 makes the color swing fully between the two ends.
                float osc = Mathf.Sin(Time.time * 14f * 3f);
                Color next = GetFlashNextColor();
                sr.color = Color.Lerp(pickupColor, next, (osc + 1f) * 0.5f);
            }
            else
            {
                sr.color = pickupColor;
            }
        }
        else if (sr != null && sr.color != baseColor)
        {
            sr.color = baseColor;
        }

        // 受击免疫闪烁（透明度闪烁，覆盖上面设置的 alpha）
        if (InvulnActive)
        {
            // The alpha follows the same 42 rad/s sine, mapped to 0..1, and replaces whatever
            // alpha was set above. When the timer reaches zero, the alpha is restored to 1.
            // Without a renderer, the timer simply runs negative, which still reads as inactive.
            InvulnRemaining -= Time.deltaTime;
            if (sr != null)
            {
                float a = Mathf.Sin(Time.time * 14f * 3f) * 0.5f + 0.5f; // 0~1 闪烁
                Color c = sr.color; c.a = a; sr.color = c;
                if (InvulnRemaining <= 0f) { InvulnRemaining = 0f; c.a = 1f; sr.color = c; }
            }
        }

        // 拾取反馈：只转自己这只主角的 z 轴（不转父节点，不用 Time.timeScale）
        if (feedbackActive)
        {
            feedbackTime += Time.deltaTime;
            // The guard keeps the division finite when pickupFeedbackDuration is 0. In that case t
            // becomes 1 on the first frame and the feedback ends at once.
            float t = Mathf.Clamp01(feedbackTime / Mathf.Max(0.0001f, pickupFeedbackDuration));
            // With the defaults, 180° at 500°/s is reached after 0.36 s, inside the 0.4 s feedback
            // window. A lower speed leaves the spin unfinished when t reaches 1, and the rotation
            // then snaps back to identity.
            feedbackRot = Mathf.MoveTowards(feedbackRot, pickupRotAngle, pickupRotSpeed * Time.deltaTime);
            transform.rotation = Quaternion.Euler(0f, 0f, feedbackRot);
            float k = Mathf.SmoothStep(0f, 1f, t);
            // Setting the full color here also overrides the flash and the immunity alpha for as
            // long as the feedback lasts.
            if (sr != null) sr.color = Color.Lerp(baseColor, feedbackColor, k);
            if (t >= 1f)
            {
                feedbackActive = false;
                transform.rotation = Quaternion.identity;
                if (sr != null) sr.color = baseColor;
            }
        }
    }
    /// <summary>
    /// These fields are declared after Update but are read by it. PlayPickupFeedback resets them.
    /// </summary>
    private bool feedbackActive;
    private float feedbackTime, feedbackRot;
    private Color feedbackColor;

    /// <summary>
    /// Static, so every instance shares one lazily created material.
    /// </summary>
    private static Material fxMat;

    /// <summary>一次拾取反馈：从头开始旋转，并从底色渐变到指定颜色。</summary>
    public void PlayPickupFeedback(Color color)
    {
        feedbackColor = color;
        // Restarting mid-feedback resets both time and angle, so the spin starts again from 0°.
        feedbackTime = 0f; feedbackRot = 0f;
        feedbackActive = true;
    }

    /// <summary>被敌人撞中：弹开（速度冲量动画）+ 免疫 + 扣 hitDamage 点血。血为 0 → 死亡动画。</summary>
    public void TakeHit(Vector2 knockDir)
    {
        if (InvulnActive) return;         // 免疫中不受击（也不弹、不闪）
        if (Dead) return;                  // 已死（保险）
        // Health is clamped at 0. The UI is notified before the death check so it shows 0 hearts.
        // Example: Health 1 and hitDamage 1 gives 0 and starts the death animation, with no
        // knockback, immunity or particles.
        Health = Mathf.Max(0, Health - hitDamage);
        NotifyHealthChanged();
        if (Dead) { StartPlayerDeath(); return; }     // 血为 0 → 播死亡动画
        // A zero knockDir normalizes to zero, so the hit still costs health and grants immunity
        // but pushes the player nowhere.
        knockVel = knockDir.normalized * hitKnockSpeed;
        InvulnRemaining = invulnDuration;
        if (GunAim.Instance != null) GunAim.Instance.PlayPlayerHit();
        SpawnKnockbackFx(transform.position, knockDir);
    }

    private void NotifyHealthChanged()
    {
        if (GameUI.Instance != null) GameUI.Instance.SetHealth(Health, maxHealth);
    }

    private void StartPlayerDeath()
    {
        // The guard makes the death start, and the GunAim death cue, happen once.
        if (isDying) return;
        isDying = true;
        dieStartTime = Time.time;
        if (GunAim.Instance != null) GunAim.Instance.PlayPlayerDie();
    }

    private void UpdateDeathAnim()
    {
        if (sr != null)
        {
            // p runs from 0 to 1 over dieDuration, guarded against 0. Example: 0.3 s into 0.6 s
            // gives p 0.5 and a scale of about 0.505. Scale and spin go to the renderer's
            // transform, which may be a child.
            float p = Mathf.Clamp01((Time.time - dieStartTime) / Mathf.Max(0.0001f, dieDuration));
            float s = Mathf.Lerp(1f, dieShrink, p);
            sr.transform.localScale = new Vector3(s, s, 1f);
            sr.transform.Rotate(0f, 0f, dieRotateSpeed * Time.deltaTime);
        }
        // Update keeps calling this every frame after the duration ends. deathScreenShown makes
        // ShowDeath happen only once.
        if (Time.time - dieStartTime >= dieDuration) FinishPlayerDeath();
    }

    private void FinishPlayerDeath()
    {
        if (deathScreenShown) return;
        deathScreenShown = true;
        if (GameUI.Instance != null) GameUI.Instance.ShowDeath();
    }

    /// <summary>击退粒子：沿 dir 方向飞散、随寿命淡出（动态生成）。</summary>
    private void SpawnKnockbackFx(Vector3 pos, Vector2 dir)
    {
        if (!kbFxEnabled) return;

        // 速度上限 = 最大扩散半径 / 最大寿命
        float vCap = kbFxMaxRange / Mathf.Max(0.01f, kbFxLifeMax);
        float vMaxCtrl = Mathf.Min(kbFxSpeedMax, vCap);
        float vMinCtrl = Mathf.Min(kbFxSpeedMin, vMaxCtrl);

        GameObject fxGo = new GameObject("kb_burst");
        fxGo.transform.position = pos;
        ParticleSystem ps = fxGo.AddComponent<ParticleSystem>();
        // main.duration can only be changed on a stopped system, so the newly added system is
        // stopped and cleared before it is configured.
        ps.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
        var main = ps.main;
        main.loop = false;
        main.playOnAwake = false;
        main.duration = 0.5f;
        main.startLifetime = new ParticleSystem.MinMaxCurve(kbFxLifeMin, kbFxLifeMax);
        main.startSpeed = new ParticleSystem.MinMaxCurve(vMinCtrl, vMaxCtrl);
        main.startSize = new ParticleSystem.MinMaxCurve(kbFxSizeMin, kbFxSizeMax);
        main.startColor = new ParticleSystem.MinMaxGradient(kbFxColor);
        main.stopAction = ParticleSystemStopAction.Destroy;   // 播完自销，不残留 GameObject
        var em = ps.emission;
        em.enabled = true;
        // One burst at time 0 with at least one particle, even if kbFxCount is 0 or negative.
        em.SetBursts(new[] { new ParticleSystem.Burst(0f, (short)Mathf.Max(1, kbFxCount)) });
        // Falls back to the right when dir is too short to normalize.
        Vector2 d = dir.sqrMagnitude > 0.001f ? dir.normalized : Vector2.right;
        var vel = ps.velocityOverLifetime;
        vel.enabled = true;
        // Adds a constant drift along d at the average speed on top of each particle's start
        // speed. With the capped defaults this is (3 + 3.75) / 2 = 3.375 units/s.
        float vAvg = (vMinCtrl + vMaxCtrl) * 0.5f;
        vel.x = new ParticleSystem.MinMaxCurve(d.x * vAvg);
        vel.y = new ParticleSystem.MinMaxCurve(d.y * vAvg);
        // 颜色：原色 → 白 → 原色，末尾淡出
        var col = ps.colorOverLifetime;
        col.enabled = true;
        var grad = new Gradient();
        grad.SetKeys(
            new GradientColorKey[] { new GradientColorKey(kbFxColor, 0f), new GradientColorKey(Color.white, 0.5f), new GradientColorKey(kbFxColor, 1f) },
            new GradientAlphaKey[] { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 0.6f), new GradientAlphaKey(0f, 1f) });
        col.color = new ParticleSystem.MinMaxGradient(grad);
        var size = ps.sizeOverLifetime;
        size.enabled = true;
        // Each particle shrinks to 15% of its start size over its lifetime.
        size.size = new ParticleSystem.MinMaxCurve(1f, new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 0.15f)));
        var rend = fxGo.GetComponent<ParticleSystemRenderer>();
        rend.renderMode = ParticleSystemRenderMode.Billboard;
        rend.material = GetFxMat();
        ps.Play();
        // 不 Destroy(fxGo)：交给 main.stopAction=Destroy 自动回收（播完才销，不残留）
    }

    private static Material GetFxMat()
    {
        // Tries the shaders in order and keeps the first one found. Sprites/Default is the last
        // resort.
        if (fxMat != null) return fxMat;
        foreach (var name in new[] { "Universal Render Pipeline/Particles/Unlit", "Particles/Standard Unlit", "Sprites/Default" })
        {
            Shader sh = Shader.Find(name);
            if (sh != null) { fxMat = new Material(sh); break; }
        }
        if (fxMat == null) fxMat = new Material(Shader.Find("Sprites/Default"));
        return fxMat;
    }

    /// <summary>显示颜色 = 仍生效的 buff 中最近一次拾取的那个的颜色；
    /// 没有生效的 buff 时保持上次的颜色。拾取时间相同时按 射速 > 散射 > 爆炸 > 跟踪 取前者。</summary>
    private void UpdatePickupColor()
    {
        // The -1 sentinel sits below any real pick time. Strict > means an earlier check wins a
        // tie. If nothing is active, bestTime stays -1 and pickupColor is left as it was.
        float bestTime = -1f;
        Color bestColor = pickupColor;
        if (FireSpeedActive && firePickTime > bestTime) { bestTime = firePickTime; bestColor = fireColor; }
        if (SpreadActive && spreadPickTime > bestTime) { bestTime = spreadPickTime; bestColor = spreadColor; }
        if (ExplosionActive && explodePickTime > bestTime) { bestTime = explodePickTime; bestColor = explodeColor; }
        if (HomingActive && homingPickTime > bestTime) { bestTime = homingPickTime; bestColor = homingColor; }
        if (bestTime >= 0f) pickupColor = bestColor;
    }

    /// <summary>快要结束时闪烁的"下一个颜色" = 仍生效的 buff 中拾取时间第二近的那个的颜色（没有则回退底色）。</summary>
    private Color GetFlashNextColor()
    {
        // The first pass picks the latest active buff, as UpdatePickupColor does, and flags it.
        // The second pass picks the most recent of the remaining active buffs. Example: fire
        // picked at 5 s and homing at 8 s, both active, returns fireColor. If only one buff is
        // active, it returns baseColor.
        float bestTime = -1f;
        bool bestFire = false, bestSpread = false, bestExpl = false, bestHoming = false;
        if (FireSpeedActive && firePickTime > bestTime) { bestTime = firePickTime; bestFire = true; bestSpread = false; bestExpl = false; bestHoming = false; }
        if (SpreadActive && spreadPickTime > bestTime) { bestTime = spreadPickTime; bestSpread = true; bestFire = false; bestExpl = false; bestHoming = false; }
        if (ExplosionActive && explodePickTime > bestTime) { bestTime = explodePickTime; bestExpl = true; bestFire = false; bestSpread = false; bestHoming = false; }
        if (HomingActive && homingPickTime > bestTime) { bestTime = homingPickTime; bestHoming = true; bestFire = false; bestSpread = false; bestExpl = false; }

        float secondTime = -1f;
        Color secondColor = baseColor;
        if (FireSpeedActive && !bestFire && firePickTime > secondTime) { secondTime = firePickTime; secondColor = fireColor; }
        if (SpreadActive && !bestSpread && spreadPickTime > secondTime) { secondTime = spreadPickTime; secondColor = spreadColor; }
        if (ExplosionActive && !bestExpl && explodePickTime > secondTime) { secondTime = explodePickTime; secondColor = explodeColor; }
        if (HomingActive && !bestHoming && homingPickTime > secondTime) { secondTime = homingPickTime; secondColor = homingColor; }
        return secondColor;
    }
}
