/*
 * Runs a short circular area hit. Spawn creates a bare object, AddComponent runs Awake to add a
 * trigger polygon, a kinematic body and a tinted child sprite, and Init then loads radius, speed,
 * damage and knockback from GunAim. Update grows the radius linearly to the maximum, then shrinks
 * it to zero and destroys the object, rewriting the collider path and sprite scale every frame.
 * Each enemy whose collider enters the trigger takes damage and an outward push once per
 * explosion.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 自爆圆形缩放单位（参考 YT1 的 circle_pop）：
/// 以一颗子弹的中心点为中心生成，半径从 0 匀速膨胀到最大半径，再匀速缩回为 0（过程短）。
/// 膨胀 / 缩回全程，碰到的敌人每人只受一次伤害 + 击退。
///
/// 形状用「程序生成的 64 边正多边形」实现（PolygonCollider2D 圆形近似 + 灰度圆形渐变 Sprite 可视化）。
/// 视觉渐变：内部白色（alpha 1）→ 外缘透明（alpha 0）。
/// 运行时由代码创建：碰撞(64 边) + 可视(64×64 圆形贴图) + 刚体 + 脚本。
/// </summary>
public class Explosion : MonoBehaviour
{
    private float radius;       // 最大半径
    /// <summary>
    /// Used for both phases, so lifetime is 2×radius/expandSpeed; for example, radius 2 at 10
    /// units/s lasts 0.4 s.
    /// </summary>
    private float expandSpeed;  // 膨胀 & 缩回速度（世界单位/秒）
    private float damage;       // 每个敌人受到的伤害
    private float knockback;    // 击退强度

    private float currentRadius;    // 当前半径（0 → max → 0）
    private bool shrinking;         // false=膨胀中, true=缩回中

    private PolygonCollider2D poly;
    private Transform visual;
    private static Sprite visualSprite;   // 灰度圆形渐变 Sprite（静态复用，避免每枚自爆重建贴图）
    // 64 边正多边形（圆形近似，外接圆半径 = currentRadius）
    private const int POLY_SIDES = 64;

    /// <summary>在指定位置创建一枚自爆圆，参数取自 GunAim 实例。</summary>
    public static void Spawn(Vector3 pos)
    {
        if (GunAim.Instance == null) return;
        GunAim g = GunAim.Instance;
        GameObject go = new GameObject("explosion");
        go.transform.position = pos;
        var exp = go.AddComponent<Explosion>();
        // Init runs after AddComponent has already run Awake, so Awake cannot rely on these
        // values.
        exp.Init(g.explosionRadius, g.explosionExpandSpeed, g.explosionDamage, g.explosionKnockback);

        // 自爆音效
        if (GunAim.Instance != null) GunAim.Instance.PlayBoom();
    }

    /// <summary>设置半径 / 膨胀缩回速度 / 伤害 / 击退。</summary>
    public void Init(float r, float spd, float dmg, float kb)
    {
        radius = r;
        expandSpeed = spd;
        damage = dmg;
        knockback = kb;
    }

    void Awake()
    {
        // 64 边正多边形碰撞器（trigger）= 圆形近似
        poly = gameObject.AddComponent<PolygonCollider2D>();
        poly.isTrigger = true;

        // 子弹触发器需要刚体才能主动扫描；设 kinematic、无重力。
        var rb = gameObject.AddComponent<Rigidbody2D>();
        // Unity only sends 2D trigger messages when at least one side has a Rigidbody2D; kinematic
        // with zero gravity stops physics from moving it.
        rb.bodyType = RigidbodyType2D.Kinematic;
        rb.gravityScale = 0f;

        // visual 子物体：灰度圆形渐变
        var visualGo = new GameObject("visual");
        visualGo.transform.SetParent(transform, false);
        var sr = visualGo.AddComponent<SpriteRenderer>();
        sr.sprite = GetVisualSprite();
        sr.color  = new Color(1f, 0.6f, 0.25f, 0.6f);   // 橙黄可视（轻量自爆圈，不盖住敌人 / 子弹）
        sr.sortingOrder = 3;                            // 置于角色 / 敌 / 子弹之下
        visual = visualGo.transform;
    }

    void Update()
    {
        if (!shrinking)
        {
            // 膨胀中：半径匀速涨到 max
            currentRadius += expandSpeed * Time.deltaTime;
            if (currentRadius >= radius)
            {
                currentRadius = radius;
                // Clamped on the turning frame so the peak size is exactly the maximum.
                shrinking = true;
            }
        }
        else
        {
            // 缩回中：半径匀速回到 0
            currentRadius -= expandSpeed * Time.deltaTime;
            if (currentRadius <= 0f)
            {
                Destroy(gameObject);
                return;
            }
        }

        ApplyPoly(currentRadius);
        // visual 视觉直径 = 2*currentRadius
        float d = currentRadius * 2f;
        // The sprite is 64 px at 64 px per unit, which is one world unit wide, so scaling by 2r
        // matches the collider's circle.
        visual.localScale = new Vector3(d, d, 1f);
    }

    /// <summary>把 PolygonCollider2D 的顶点按 currentRadius 实时重写（外接圆半径 = currentRadius）。</summary>
    private void ApplyPoly(float r)
    {
        Vector2[] pts = new Vector2[POLY_SIDES];
        for (int i = 0; i < POLY_SIDES; i++)
        {
            float a = i * Mathf.PI * 2f / POLY_SIDES;
            pts[i] = new Vector2(Mathf.Cos(a) * r, Mathf.Sin(a) * r);
        }
        poly.SetPath(0, pts);
    }

    /// <summary>灰度圆形渐变 Sprite（64×64）：内部白 alpha=1 → 边缘 alpha=0。全局复用。</summary>
    private static Sprite GetVisualSprite()
    {
        // Built once and shared by every explosion through the static field.
        if (visualSprite != null) return visualSprite;

        int RES = POLY_SIDES;
        var tex = new Texture2D(RES, RES, TextureFormat.RGBA32, false);
        tex.filterMode = FilterMode.Bilinear;
        Color[] px = new Color[RES * RES];
        float cc = RES / 2f;                // 圆心（像素坐标）
        float rad = RES / 2f - 1.5f;        // 最大半径（像素）
        for (int y = 0; y < RES; y++)
            for (int x = 0; x < RES; x++)
            {
                float d = Vector2.Distance(new Vector2(x + 0.5f, y + 0.5f), new Vector2(cc, cc));
                // rad is 30.5, so alpha is clamp(32 − d). Pixels within 31 px of the centre are
                // opaque and the edge fades over one pixel, for example d 31.5 gives 0.5.
                float a = Mathf.Clamp01(rad - d + 1.5f);   // 1.5 像素抗锯齿（0~1 线性）
                px[y * RES + x] = new Color(1f, 1f, 1f, a);
            }
        tex.SetPixels(px);
        tex.Apply();
        visualSprite = Sprite.Create(tex, new Rect(0, 0, RES, RES),
            new Vector2(0.5f, 0.5f), RES);
        return visualSprite;
    }

    // 每枚自爆只伤害到的敌人各一次
    private readonly HashSet<Enemy> hit = new HashSet<Enemy>();

    void OnTriggerEnter2D(Collider2D other)
    {
        // Enemy colliders sit on a child object, so the component is found through parents.
        Enemy e = other.GetComponentInParent<Enemy>();
        // The set stops re-entry during the shrink phase, or a second collider on the same enemy,
        // from hitting twice.
        if (e == null || hit.Contains(e)) return;
        hit.Add(e);
        // 方向：自爆圈中心 → 敌人（扇开推离）
        Vector2 dir = ((Vector2)(e.transform.position - transform.position)).normalized;
        e.TakeDamage(damage, dir, knockback);
    }
}
