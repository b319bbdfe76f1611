/*
 * Drives the player's gun each frame: it turns the gun pivot toward the mouse, fires bullets while
 * the left button is held, and plays the shot's sound, flash, barrel kick, push-back and camera
 * shake. Update runs in a fixed order: re-find lost child nodes, aim, try to fire, then ease the
 * barrel back to its rest position. Buff state is read from a sibling PlayerBuff component on
 * every shot. It picks the sprite, fire interval, bullet count, penetration and sound. Each bullet
 * is a new GameObject with a Bullet component, parented under a shared container node. The static
 * audio methods let other scripts play sounds through this instance's AudioSources.
 */
using UnityEngine;

/// <summary>
/// 玩家射击枪：
///   - 瞄准：枪管节点跟随鼠标方向自动旋转（node_gun）
///   - 开火：按住鼠标左键连续射击，子弹从枪口节点发射
///   - 伤害：每发子弹按 attackDamage 计算
///
/// 节点约定：
///   node_gun     —— 枪管节点，放在主角下，旋转朝鼠标方向
///   muzzle       —— 枪口子节点，开火点；找不到则用 node_gun
///
/// 用法：把本脚本挂到 main_role 上。
/// </summary>
public class GunAim : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake. If several GunAim instances exist, whichever ran Awake last is the one
    /// other scripts reach.
    /// </summary>
    public static GunAim Instance;

    [Header("枪管与瞄准")]
    [Tooltip("枪管节点，随鼠标旋转。留空自动找子物体 node_gun")]
    public Transform gunPivot;

    [Tooltip("枪口发射点。留空自动找 node_gun 下的 muzzle，找不到则用枪管位置")]
    public Transform muzzle;

    [Header("子弹")]
    [Tooltip("子弹飞行速度（世界单位/秒）")]
    public float bulletSpeed = 6f;

    [Tooltip("子弹世界尺寸（边长，世界单位）。直接填数值调整大小，不关联主角")]
    public float bulletSize = 0.2f;

    [Tooltip("长条子弹（射速buff时）的世界宽度，越大长条越长")]
    public float bulletLongSize = 0.4f;

    [Header("散射")]
    [Tooltip("子弹散射角（度，整体开角）。例如 30 = 正负 15 度随机偏移；0 = 无散射")]
    public float spreadAngle = 0f;

    [Tooltip("连续开火间隔（秒），0 = 点击才发")]
    public float fireInterval = 0.15f;

    [Tooltip("子弹存活时间（秒），到点自动消失")]
    public float bulletLife = 5f;

    /// <summary>
    /// Grows by a random step on each boosted shot in TryShoot. AimAtMouse adds it to the aim angle
    /// and decays it toward 0, but only while the fire-speed buff is active. A value left over when
    /// the buff ends stays frozen until the buff returns.
    /// </summary>
    private float gunRecoilAngle = 0f;  // 狂暴时累积的枪口偏离角

    [Header("跟踪拖尾（homing子弹）")]
    [Tooltip("拖尾时长（秒），越长拖尾越长")]
    public float trailTime = 0.4f;
    [Tooltip("拖尾起点粗细（世界单位）")]
    public float trailStartWidth = 0.12f;
    [Tooltip("拖尾颜色")]
    public Color trailColor = Color.green;

    [Header("跟踪")]
    [Tooltip("跟踪子弹角速度（度/秒），越大转弯越快")]
    public float homingTurnRate = 200f;

    [Header("命中粒子")]
    [Tooltip("是否启用命中碎裂粒子")]
    public bool hitFxEnabled = true;
    [Tooltip("碎裂粒子数量")]
    public int hitFxCount = 12;
    [Tooltip("碎裂粒子最小/最大速度")]
    public float hitFxSpeedMin = 2f, hitFxSpeedMax = 5.5f;
    [Tooltip("碎裂粒子最小/最大尺寸")]
    public float hitFxSizeMin = 0.05f, hitFxSizeMax = 0.12f;
    [Tooltip("碎裂粒子最小/最大寿命")]
    public float hitFxLifeMin = 0.25f, hitFxLifeMax = 0.45f;
    [Tooltip("碎裂粒子颜色")]
    public Color hitFxColor = new Color(1f, 0.85f, 0.7f);
    [Tooltip("碎裂粒子最大扩散半径")]
    public float hitFxMaxRange = 1.5f;

    [Header("爆炸（buff子弹）")]
    [Tooltip("爆炸最大范围（约4个主角大小）")]
    public float explosionRadius = 20f;
    [Tooltip("爆炸扩散速度")]
    public float explosionExpandSpeed = 20f;
    [Tooltip("爆炸伤害")]
    public float explosionDamage = 2f;
    [Tooltip("爆炸专门击退力度")]
    public float explosionKnockback = 1.5f;

    [Header("射速狂暴抖动")]
    [Tooltip("射速 buff 时枪口随机抖动角（度，±该值），让子弹偏离鼠标方向（狂暴效果）。0 = 关闭")]
    public float boostJitterAngle = 4f;
    [Tooltip("狂暴时枪口偏离的回退速度（度/秒），越大回退越快。回退完才重新跟鼠标")]
    public float gunRecoilRecoverSpeed = 120f;

    /// <summary>
    /// Starts far in the past so the first click passes the cooldown check in TryShoot at once.
    /// </summary>
    private float lastFireTime = -999f;
    private PlayerBuff playerBuff;

    [Header("伤害")]
    [Tooltip("子弹攻击力（伤害值），命中敌人扣这么多血")]
    public float attackDamage = 1f;

    [Header("枪管后坐伸缩")]
    [Tooltip("枪管射击后坐伸缩量（沿枪管轴向向后缩的距离，火炮伸缩感）。0 = 无")]
    public float gunRecoilOffset = 0.06f;
    [Tooltip("枪管回弹速度（越大回弹越快越脆）")]
    public float gunRecoilReturnSpeed = 12f;

    [Header("后坐力与反馈")]
    [Tooltip("后坐力：开火时主角沿枪口反方向后退的距离（世界单位）。0 = 无后坐")]
    public float recoilDistance = 0f;
    [Tooltip("射速 buff（长条子弹）时的后坐力距离，与普通后坐力分开调")]
    public float boostRecoilDistance = 0f;
    [Tooltip("射击时相机抖动幅度（世界单位）。0 = 不抖动")]
    public float camShakeAmount = 0f;
    [Tooltip("射速 buff 时的相机抖动幅度（黄色子弹更震）。0 = 用 camShakeAmount")]
    public float boostCamShake = 0f;
    [Tooltip("射速 buff 时相机旋转抖动的额外角度（度）")]
    public float boostRotShake = 0f;
    [Tooltip("射速 buff（黄色子弹）时的枪管后坐伸缩量，与普通值分开调")]
    public float boostGunRecoilOffset = 0f;
    [Tooltip("子弹的渲染排序层级；大于主角(0)即显示在上层")]
    public int bulletSortOrder = 1;
    private Transform gunBarrel;          // 枪管子节点（img_gun）
    /// <summary>
    /// Rest position of the barrel. TriggerFireFeedback shifts the barrel's x back from this value,
    /// and Update eases it back toward this value.
    /// </summary>
    private Vector2 barrelBaseLocal;      // 枪管 localPosition 基准（回弹目标）

    [Tooltip("子弹精灵：把 Art 下的 white_bullet_10 拖进来。留空则回退 Resources.Load")]
    public Sprite bulletSprite;
    [Tooltip("开火闪光（img_fire）：开火时闪一下并渐隐。留空则自动找 node_gun 下的 img_fire")]
    public MuzzleFlash muzzleFlash;
    /// <summary>
    /// Loaded once in Start. TryShoot uses it only while the fire-speed buff is active and it is
    /// non-null.
    /// </summary>
    private Sprite bulletLong; // 长条子弹（射速加成时）

    [Header("音频")]
    [Tooltip("BGM 背景音乐音量（0~1）")]
    public float bgmVolume = 0.5f;

    private AudioSource audioSrc;
    private AudioClip machineGunClip, spreadClip, missileClip, boomClip;
    private AudioClip beHitClip, crazyClip, playerBeHitClip;
    private AudioClip pickOneClip, pickMoreClip, loseClip, dieClip;
    private AudioClip enemyDieClip;
    private AudioSource bgmSrc;
    /// <summary>
    /// Kept apart from audioSrc so PlayBoom's isPlaying check sees only explosion sounds.
    /// </summary>
    private AudioSource boomSrc;      // 爆炸专用音源
    private AudioSource enemyDieSrc;  // 敌死声专用音源

    /// <summary>
    /// Flips on every shot that uses spreadAngle, so successive shots alternate between +half and
    /// -half of the angle.
    /// </summary>
    private bool spreadFlip = false;   // 散射双发反向用

    // -------- 初始化 --------

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        // Children are looked up by name, with many fallbacks. Inspector-assigned references are
        // kept and only missing ones are filled in.
        playerBuff = GetComponent<PlayerBuff>();
        bulletLong = Resources.Load<Sprite>("Art/bullet_long");
        InitAudio();

        if (gunPivot == null)
        {
            Transform t = transform.Find("node_gun");
            if (t != null) gunPivot = t;
        }

        if (gunPivot != null)
        {
            if (gunBarrel == null)
            {
                Transform b = gunPivot.Find("img_gun");
                if (b != null)
                {
                    gunBarrel = b;
                    barrelBaseLocal = b.localPosition;
                }
            }
            if (muzzle == null)
            {
                Transform m =
                    gunPivot.Find("muzzle") ??
                    gunPivot.Find("node_muzzle") ??
                    transform.Find("node_fire_point") ??
                    transform.Find("fire_point") ??
                    transform.Find("开火点") ??
                    transform.Find("node_gun/muzzle");   // 再试
                muzzle = (m != null) ? m : gunPivot;
            }
            if (muzzleFlash == null)
            {
                Transform f = gunPivot.Find("img_fire") ?? transform.Find("node_gun/img_fire");
                if (f != null) muzzleFlash = f.GetComponent<MuzzleFlash>();
            }
            Debug.Log($"[GunAim] gunPivot={(gunPivot != null ? gunPivot.name : "null")} 枪口={(muzzle != null ? muzzle.name : "null")} gunBarrel={(gunBarrel != null ? gunBarrel.name : "null")} baseX={barrelBaseLocal.x:F3}");
        }
    }


    void Update()
    {
        // 节点丢失时（切场景/重建后）自动找回，否则后续射击会调 null.position 报错
        if (gunPivot == null) TryResolve();
        AimAtMouse();
        // Shooting after aiming means fireDir uses this frame's pivot rotation. The barrel ease
        // below runs after a kick is set, so the kick starts easing in the same frame.
        TryShoot();
        // 枪管弹性回弹（后坐伸缩感）
        if (gunBarrel != null)
            gunBarrel.localPosition = Vector3.Lerp(gunBarrel.localPosition, barrelBaseLocal,
                Mathf.Clamp01(gunRecoilReturnSpeed * Time.deltaTime));
    }

    // -------- 转交 PlayerBuff --------

    public void ApplyPickup(PickupType type, Color pickupColor)
    {
        // Hands the pickup to PlayerBuff. If the component is missing, the pickup is dropped with
        // only a warning.
        if (playerBuff != null)
        {
            playerBuff.ApplyBuff(type, pickupColor);
            return;
        }
        Debug.LogWarning("[GunAim] 找不到 PlayerBuff，请把 PlayerBuff.cs 挂到 main_role");
    }

    // -------- 自我修复：切场景被 Destroy 重建后子节点会丢 --------

    void TryResolve()
    {
        // Same lookup as Start, with a few different fallbacks. It runs from Update whenever
        // gunPivot is null. muzzleFlash is only re-found here while muzzle was also missing.
        if (gunPivot == null)
        {
            Transform gp = transform.Find("node_gun") ?? transform.Find("gun");
            if (gp != null) gunPivot = gp;
        }
        if (gunPivot != null)
        {
            if (gunBarrel == null)
            {
                Transform b = gunPivot.Find("img_gun");
                if (b != null)
                {
                    gunBarrel = b;
                    barrelBaseLocal = b.localPosition;
                }
            }
            if (muzzle == null)
            {
                Transform m =
                    gunPivot.Find("muzzle") ??
                    gunPivot.Find("node_muzzle") ??
                    transform.Find("node_fire_point") ??
                    transform.Find("fire_point") ??
                    transform.Find("开火点") ??
                    gunPivot.Find("node_gun");   // 再试
                muzzle = (m != null) ? m : gunPivot;
                if (muzzleFlash == null)
                {
                    Transform f = gunPivot.Find("img_fire") ?? transform.Find("node_gun/img_fire");
                    if (f != null) muzzleFlash = f.GetComponent<MuzzleFlash>();
                }
            }
        }
    }

    // -------- 枪管瞄准 --------

    void AimAtMouse()
    {
        if (gunPivot == null) { return; }
        Camera cam = Camera.main;
        if (cam == null) { return; }

        Vector3 mouseWorld = cam.ScreenToWorldPoint(Input.mousePosition);
        // z is zeroed so the aim direction lies in the 2D plane.
        mouseWorld.z = 0f;
        Vector2 dir = mouseWorld - gunPivot.position;
        // The cursor is almost exactly on the pivot, so the direction is undefined. The previous
        // rotation is kept.
        if (dir.sqrMagnitude < 0.0001f) { return; }
        float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;

        // 狂暴子弹：枪口在鼠标方向上叠加累积偏离，偏离回退完才重新准确跟鼠标
        if (playerBuff != null && playerBuff.FireSpeedActive && gunRecoilAngle != 0f)
        {
            // 偏离角逐渐回退到 0
            gunRecoilAngle = Mathf.MoveTowards(gunRecoilAngle, 0f, gunRecoilRecoverSpeed * Time.deltaTime);
            angle += gunRecoilAngle;
        }
        gunPivot.rotation = Quaternion.Euler(0f, 0f, angle);
    }

    // -------- 开火（按住左键连续）--------

    void TryShoot()
    {
        // 过场期间（GameIntro 不允许操作）禁止射击
        if (GameIntro.Instance != null && !GameIntro.Instance.CanControl) return;

        // 死亡后停止开枪
        if (playerBuff != null && playerBuff.Dead) return;

        if (!Input.GetMouseButton(0)) { return; }
        if (gunPivot == null) { return; }

        bool boostActive = (playerBuff != null && playerBuff.FireSpeedActive);
        // Example: interval 0.15 with multiplier 3 gives 0.05 s. The 0.1 floor guards against zero
        // or tiny multipliers: 0.15 / 0.1 = 1.5 s at most.
        float effInterval = boostActive
            ? fireInterval / Mathf.Max(0.1f, playerBuff.fireSpeedMult)   // 射速加成：间隔缩短（更快）
            : fireInterval;                                              // 普通

        if (Time.time - lastFireTime < effInterval) { return; }
        // The cooldown is used up here, before the sprite check, so a shot that aborts on a null
        // sprite still waits a full interval.
        lastFireTime = Time.time;

        // 开火方向 = 枪管朝向（gunPivot.right 指向鼠标）
        Vector2 fireDir = gunPivot.right;

        // 散射：偶数/奇数子弹交替 ±半角，形成整体开角（角度之间拉开）
        if (spreadAngle > 0.001f)
        {
            // Example: spreadAngle 30 gives +15 on this shot and -15 on the next. The whole volley
            // shares the same offset.
            float off = (spreadAngle * 0.5f) * (spreadFlip ? -1f : 1f);
            spreadFlip = !spreadFlip;
            fireDir = Quaternion.Euler(0f, 0f, off) * fireDir;
        }

        // 狂暴：核心机制——每枪累积枪口偏离（应用到真枪口），不是子弹抖动
        if (boostActive && boostJitterAngle > 0.001f)
        {
            // Only the shared gunRecoilAngle changes here. This shot's direction is not affected.
            // AimAtMouse turns the pivot by the new offset on later frames.
            gunRecoilAngle += Random.Range(-boostJitterAngle, boostJitterAngle);
        }

        // 子弹精灵（直接拖到 GunAim 上的 bulletSprite）+ 分层散射
        Sprite sp = (boostActive && bulletLong != null) ? bulletLong
                  : (bulletSprite != null ? bulletSprite
                  : Resources.Load<Sprite>("Art/white_bullet_10"));
        if (sp == null) sp = FallbackBulletSprite();   // 没配图也保证能发射

        if (sp == null) return;
        // 分层：子弹数=1+SpreadLevel，每发按 12 度错开
        int spreadCount = (playerBuff != null) ? playerBuff.SpreadLevel : 0;
        int n = 1 + spreadCount;
        float stagger = (spreadCount > 0) ? 12f : 0f;
        for (int i = 0; i < n; i++)
        {
            Vector2 dir = fireDir;
            if (n > 1)
            {
                // Offsets are centered on fireDir. n = 3 gives -12, 0, +12 degrees. n = 2 gives -6
                // and +6.
                float off = (i - (n - 1) * 0.5f) * stagger;   // 按角度错开
                dir = Quaternion.Euler(0f, 0f, off) * fireDir;
            }
            // Penetration is granted only while the fire-speed buff is active. Explosion and
            // homing follow their own buff flags.
            int penetration = (boostActive && playerBuff != null) ? playerBuff.PenetrationLayers : 0;
            bool explode = (playerBuff != null && playerBuff.ExplosionActive);
            bool homing = (playerBuff != null && playerBuff.HomingActive);
            FireOne(dir, sp, boostActive ? bulletLongSize : bulletSize, penetration, explode, homing);
        }
        // Runs once per volley, not once per bullet, so a multi-bullet spread plays one sound and
        // one kick.
        TriggerFireFeedback();
    }

    void FireOne(Vector2 dir, Sprite sprite, float size, int penetration, bool explode, bool homing)
    {
        Transform t = (muzzle != null) ? muzzle : transform;   // 枪口；缺省落到主角
        GameObject go = new GameObject("bullet");
        go.AddComponent<SpriteRenderer>();
        go.AddComponent<Bullet>();
        // 挂到子弹容器下，不随主角销毁；场景里有就用、没有就建
        go.transform.SetParent(EnsureBulletContainer(), true);
        // Moves the spawn forward by half the bullet length so its back edge sits at the muzzle.
        go.transform.position = t.position + (Vector3)(dir * size * 0.5f);
        go.transform.rotation = Quaternion.Euler(0f, 0f, Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg);

        // 用精灵本体尺寸反算缩放，世界大小 = size（不关联主角/不写死图片大小）
        float width = sprite.bounds.size.x;     // 图片本体世界宽
        if (width < 0.0001f) width = 1f;
        // Example: size 0.2 with a sprite 0.1 units wide gives scale 2. The generated fallback
        // sprite is 1 unit wide, so its scale equals size.
        float scale = size / width;
        go.transform.localScale = new Vector3(scale, scale, 1f);

        SpriteRenderer sr = go.GetComponent<SpriteRenderer>();
        sr.sprite = sprite;
        sr.sortingOrder = bulletSortOrder;
        // 优先沿用场景里已有 SR 的材质（已显示正常），否则尝试 URP / 默认 Sprite shader
        sr.sharedMaterial = CreateMaterial();

        Bullet b = go.GetComponent<Bullet>();
        // Trail settings are set before Init, so they are in place when Init runs.
        b.trailTime = trailTime;
        b.trailStartWidth = trailStartWidth;
        b.trailColor = trailColor;
        b.Init(dir, bulletSpeed, attackDamage, penetration, explode, homing, bulletLife);
    }

    // -------- 音频 --------

    void InitAudio()
    {
        // Adds four AudioSources to this object, so InitAudio must run only once. Start is its
        // only caller here.
        audioSrc = gameObject.AddComponent<AudioSource>();
        audioSrc.spatialBlend = 0f;
        audioSrc.playOnAwake = false;

        boomSrc = gameObject.AddComponent<AudioSource>();
        boomSrc.spatialBlend = 0f;
        boomSrc.playOnAwake = false;
        boomSrc.loop = false;

        enemyDieSrc = gameObject.AddComponent<AudioSource>();
        enemyDieSrc.spatialBlend = 0f;
        enemyDieSrc.playOnAwake = false;
        enemyDieSrc.loop = false;

        machineGunClip = Resources.Load<AudioClip>("Sounds/machine_gun_sound1");
        spreadClip     = Resources.Load<AudioClip>("Sounds/spread_bullet_sound1");
        missileClip    = Resources.Load<AudioClip>("Sounds/missile_gun_sound1");
        boomClip       = Resources.Load<AudioClip>("Sounds/boom_sound1");
        enemyDieClip   = Resources.Load<AudioClip>("Sounds/enemy_die2");
        beHitClip      = Resources.Load<AudioClip>("Sounds/be_hit_sound2");
        crazyClip      = Resources.Load<AudioClip>("Sounds/machine_gun_sound2_crazy");
        playerBeHitClip= Resources.Load<AudioClip>("Sounds/main_role_be_hit");
        pickOneClip    = Resources.Load<AudioClip>("Sounds/get_one_buff");
        pickMoreClip   = Resources.Load<AudioClip>("Sounds/get_more_buff");
        loseClip       = Resources.Load<AudioClip>("Sounds/lose_buff");
        dieClip        = Resources.Load<AudioClip>("Sounds/main_role_die");

        // BGM 背景音乐（循环）
        bgmSrc = gameObject.AddComponent<AudioSource>();
        bgmSrc.spatialBlend = 0f;
        bgmSrc.loop = true;
        bgmSrc.playOnAwake = false;
        // bgmVolume is read only here, so later inspector changes do not affect the playing music.
        bgmSrc.volume = bgmVolume;
        bgmSrc.clip = Resources.Load<AudioClip>("Sounds/bgm3");
        if (bgmSrc.clip != null) bgmSrc.Play();
    }

    /// <summary>开火音：每枪一发，根据强化类型播放不同枪声（机枪/机枪加强/散弹/导弹）。</summary>
    void PlayFire()
    {
        if (audioSrc == null) return;
        bool boost = (playerBuff != null && playerBuff.FireSpeedActive);
        bool homing = (playerBuff != null && playerBuff.HomingActive);
        bool spread = (playerBuff != null && playerBuff.SpreadActive);
        // Only one clip plays per shot, chosen by priority: fire-speed beats homing, which beats
        // spread. Having several buffs still gives a single sound.
        AudioClip c = boost ? crazyClip
                    : homing ? missileClip
                    : spread ? spreadClip
                    : machineGunClip;
        if (c != null) audioSrc.PlayOneShot(c);
    }

    /// <summary>爆炸音，使用专用音源。</summary>
    public void PlayBoom()
    {
        if (boomSrc == null || boomClip == null) return;
        // 已有爆炸声时降低音量（防止多弹同帧叠加过响）
        float vol = boomSrc.isPlaying ? 0.15f : 1f;
        boomSrc.PlayOneShot(boomClip, vol);
    }

    /// <summary>敌人死亡音（专用音源）。</summary>
    public void PlayEnemyDie()
    {
        if (enemyDieSrc == null || enemyDieClip == null) return;
        // 已有敌死声时降低音量（多敌同帧死亡不叠加过响）
        float vol = enemyDieSrc.isPlaying ? 0.1f : 1f;
        enemyDieSrc.PlayOneShot(enemyDieClip, vol);
    }

    /// <summary>敌人被击中音。</summary>
    public void PlayEnemyHit()
    {
        if (audioSrc != null && beHitClip != null) audioSrc.PlayOneShot(beHitClip);
    }

    /// <summary>玩家中弹音。</summary>
    public void PlayPlayerHit()
    {
        if (audioSrc != null && playerBeHitClip != null) audioSrc.PlayOneShot(playerBeHitClip);
    }

    /// <summary>UI 悬停音。</summary>
    public void PlayUiHover()
    {
        if (audioSrc != null && pickOneClip != null) audioSrc.PlayOneShot(pickOneClip);
    }

    /// <summary>UI 点击音。</summary>
    public void PlayUiClick()
    {
        if (audioSrc != null && pickMoreClip != null) audioSrc.PlayOneShot(pickMoreClip);
    }

    /// <summary>玩家死亡音。</summary>
    public void PlayPlayerDie()
    {
        if (audioSrc != null && dieClip != null) audioSrc.PlayOneShot(dieClip);
    }

    /// <summary>拾取获得升级。</summary>
    public void PlayPickupBuff(bool more)
    {
        AudioClip c = more ? pickMoreClip : pickOneClip;
        if (audioSrc != null && c != null) audioSrc.PlayOneShot(c);
    }

    /// <summary>失去 buff（lose_buff）。</summary>
    public void PlayLoseBuff()
    {
        if (audioSrc != null && loseClip != null) audioSrc.PlayOneShot(loseClip);
    }

    /// <summary>射击反馈：开火声 + 开火闪光 + 枪管后坐 + 后坐力（主角整体后退） + 相机抖动。
    /// 开火声按强化状态区分机枪/机枪加强/散弹/导弹。</summary>
    void TriggerFireFeedback()
    {
        PlayFire();
        if (muzzleFlash != null) muzzleFlash.Flash();

        // 枪管射击后坐伸缩（X轴：沿枪管轴向向后缩，火炮伸缩感）；buff 时用独立枪管后坐值
        float recoil = (playerBuff != null && playerBuff.FireSpeedActive) ? boostGunRecoilOffset : gunRecoilOffset;
        if (gunBarrel != null && recoil > 0.0001f)
        {
            Vector2 lp = gunBarrel.localPosition;
            // Only x is set, always from the rest value rather than the current position, so rapid
            // shots do not push the barrel further back.
            lp.x = barrelBaseLocal.x - recoil;   // localPosition 是 node_gun 内局部坐标：左负/右正，后坐=往 -x 缩
            gunBarrel.localPosition = lp;          // 回弹由 Update 按 gunRecoilReturnSpeed 完成
        }

        // 真后坐力：沿枪口反方向平移主角
        float rec = (playerBuff != null && playerBuff.FireSpeedActive) ? boostRecoilDistance : recoilDistance;
        if (rec > 0.001f)
        {
            // Looked up by name on every shot that has push-back. If it is absent, this object is
            // moved instead.
            GameObject mr = GameObject.Find("main_role");
            Transform rt = (mr != null) ? mr.transform : transform;
            // The move follows the pivot's current facing, so any boost recoil angle also turns
            // the push direction.
            rt.position -= gunPivot.right * rec;
        }

        bool boostActive = (playerBuff != null && playerBuff.FireSpeedActive);
        // A boost shake of 0 falls back to camShakeAmount. Extra rotation shake is passed only
        // while boosted.
        float shake = (boostActive && boostCamShake > 0.001f) ? boostCamShake : camShakeAmount;
        if (shake > 0.001f)
        {
            Camera cam = Camera.main;
            if (cam != null)
            {
                CameraFollow cf = cam.GetComponent<CameraFollow>();
                if (cf != null) cf.Shake(shake, boostActive ? boostRotShake : 0f);
            }
        }
    }

    // -------- 材质工具 --------

    // 场景里的子弹容器节点。没有就临时建一个。
    Transform EnsureBulletContainer()
    {
        // Cached after the first call. If the cached node is destroyed, Unity's null check makes
        // it be found or created again.
        if (bulletContainer == null)
        {
            GameObject cont = GameObject.Find("node_bullet");
            if (cont == null) cont = new GameObject("node_bullet");
            bulletContainer = cont.transform;
        }
        return bulletContainer;
    }

    Transform bulletContainer;

    static Material CreateMaterial()
    {
        // 1) 优先：沿用场景里能正常渲染的 SR 材质
        GameObject main = GameObject.Find("main_role");
        if (main != null)
        {
            SpriteRenderer mr = main.GetComponent<SpriteRenderer>();
            if (mr != null && mr.sharedMaterial != null && mr.sharedMaterial.shader != null)
                return mr.sharedMaterial;
        }

        // 2) 回退：URP / 默认 Sprite shader（所有子弹共用一个实例）
        if (fallbackMaterial != null) return fallbackMaterial;
        string[] urpNames = {
            "Universal Render Pipeline/2D/Sprite-Unlit-Default",
            "Universal Render Pipeline/2D/Sprite-Lit-Default",
            "Sprites/Default",
        };
        // Shaders are tried in array order and the first found wins. The material is cached in the
        // static field, so the search runs at most until one succeeds.
        foreach (string n in urpNames)
        {
            Shader sh = Shader.Find(n);
            if (sh != null)
            {
                fallbackMaterial = new Material(sh);
                return fallbackMaterial;
            }
        }
        // No candidate shader was found. The renderer then gets a null material.
        return null;
    }

    static Material fallbackMaterial;

    static Sprite fallbackSprite;
    static Sprite FallbackBulletSprite()
    {
        // Built once and shared through the static field by every instance and every bullet.
        if (fallbackSprite != null) return fallbackSprite;
        // 兜底：程序生成的 16x16 白色方块子弹
        const int RES = 16;
        Texture2D t = new Texture2D(RES, RES, TextureFormat.RGBA32, false);
        t.filterMode = FilterMode.Bilinear;
        t.wrapMode = TextureWrapMode.Clamp;
        Color[] cols = new Color[RES * RES];
        // 白色方块：边缘按到边距离渐隐（约 2px）
        float FADE = 2f;
        for (int y = 0; y < RES; y++)
            for (int x = 0; x < RES; x++)
            {
                // Distance in pixels to the nearest edge: 0 on the border and 7 at the center of a
                // 16-pixel square.
                float d = Mathf.Min(Mathf.Min(x, y), Mathf.Min(RES - 1 - x, RES - 1 - y));
                // Alpha rises over about 2 pixels from each edge. An edge pixel has d = 0 and
                // gets 0.25, d = 1 gets 0.75, and pixels from d = 2 inward are opaque.
                float a = Mathf.Clamp01((d + 0.5f) / FADE);
                cols[y * RES + x] = new Color(1f, 1f, 1f, a);      // 白色 + 边缘透明
            }
        t.SetPixels(cols);
        t.Apply();
        // Pixels-per-unit equals RES, so the sprite is exactly 1 world unit wide with its pivot at
        // the center.
        fallbackSprite = Sprite.Create(t, new Rect(0, 0, RES, RES), 0.5f * Vector2.one, RES);
        return fallbackSprite;
    }
}
