/*
 * Drives one enemy. Each frame it walks toward the object named main_role, hurts the player on a
 * distance check and plays hit feedback; TakeDamage is the entry point for bullets and explosions.
 * Awake caches the img_enemy sprite, its starting colour and the root scale, then builds a trigger
 * collider child. The spawner then overwrites hp and moveSpeed and calls SetBaseColor and
 * SetSizeScale. Once hp reaches zero, a dying flag switches Update to the death animation and
 * blocks further damage and contact hits, and the object destroys itself when the animation ends.
 */
using UnityEngine;

/// <summary>
/// 敌人（YT1 波次式）：生成后缓慢向主角靠近，受到子弹命中则扣血、血量归零死亡。
/// 受击时播放一个简短的黄色高亮动效，随后平滑切换回敌人原本的颜色。
/// 生成器设置 moveSpeed / hp 以及 base color（生成颜色）。
/// </summary>
public class Enemy : MonoBehaviour
{
    [Tooltip("移动速度（世界单位/秒），朝主角靠近")]
    public float moveSpeed = 2f;

    [Tooltip("血量，降到 0 死亡")]
    public float hp = 3f;

    [Tooltip("受击闪烁总时长（秒），后半段转为原色")]
    public float flashDuration = 0.18f;
    [Tooltip("被击中时的击退距离（世界单位），沿子弹方向推开；0 = 无击退")]
    public float knockbackForce = 0.3f;
    [Tooltip("尺寸缩放倍率（1 = 原大小；0.25 = 1/4 大小）。碰撞体随比例缩小")]
    public float sizeScale = 1f;
    [Tooltip("碰到主角的判定距离（玩家中心到敌人中心），触发弹开+免疫")]
    public float hitDistance = 1.2f;
    [Tooltip("受击缩放脉冲：整体放大的倍数（然后回弹）。0 = 无")]
    public float hitPunchScale = 0.25f;
    [Tooltip("受击缩放脉冲时长（秒）")]
    public float punchDuration = 0.15f;

    [Tooltip("死亡时旋转速度（度/秒）")]
    public float dieRotateSpeed = 400f;
    [Tooltip("死亡时缩放到的最小尺寸（到达后销毁）")]
    public float dieShrink = 0.01f;
    [Tooltip("死亡动画总时长（秒），在此时间内完成旋转+缩小")]
    public float dieDuration = 0.6f;

    /// <summary>
    /// Found by name in Start; while it is null the enemy neither moves nor deals contact damage.
    /// </summary>
    private Transform player;
    private PlayerBuff playerBuff;
    private SpriteRenderer img;
    private Color originalColor;

    void Awake()
    {
        // 敌人身形就是 img_enemy（贴图 + 碰撞体 都是按它真实大小算）
        Transform imgT = transform.Find("img_enemy");
        if (imgT != null)
            img = imgT.GetComponent<SpriteRenderer>();

        originalColor = img != null ? img.color : Color.white;
        // Root scale before any SetSizeScale call; the punch pulse and SetSizeScale both multiply
        // from it, so pulses never compound.
        baseScale = transform.localScale;
        CreateColliderChild();   // 运行时创建碰撞器子物体，贴合身形
    }

    /// <summary>运行时自动创建碰撞器子物体 node_collider（不手改预制）：
    /// 尺寸 = img_enemy 边框大小 × 0.9（尺寸按 lossyScale 反向换算）。
    /// 且中心对准 img_enemy 自身中心，保证「中心到中心」的碰撞准确。</summary>
    void CreateColliderChild()
    {
        Vector2 bound;
        if (img != null)
            bound = img.bounds.size * 0.9f;           // img_enemy 边框 × 0.9 =碰撞尺寸
        else
            bound = new Vector2(0.5f, 0.6f);          // 兜底（无贴图时）

        Vector3 ls = transform.lossyScale;
        // The child keeps unit local scale, so the world-space bound is divided by the parent's
        // lossyScale. For example, bounds 1×1.2 give 0.9×1.08, and with lossyScale 0.5 the box is
        // 1.8×2.16 locally, which is 0.9×1.08 in the world. Because the box is a child, later root
        // scale changes resize it too.
        Vector2 colSize = new Vector2(bound.x / Mathf.Max(0.0001f, ls.x),
                                      bound.y / Mathf.Max(0.0001f, ls.y));

        GameObject cgo = new GameObject("node_collider");
        cgo.transform.SetParent(transform, false);
        cgo.transform.localPosition = (img != null) ? img.transform.localPosition : Vector3.zero;
        cgo.transform.localScale = Vector3.one;

        BoxCollider2D box = cgo.AddComponent<BoxCollider2D>();
        box.size = colSize;
        // Explosion reaches the Enemy through this child's parent.
        box.isTrigger = true;
    }

    void Start()
    {
        GameObject p = GameObject.Find("main_role");
        if (p != null)
        {
            player = p.transform;
            playerBuff = p.GetComponent<PlayerBuff>();
        }
    }

    void Update()
    {
        if (dying) { UpdateDeath(); return; }     // 死亡动画中：不追主角、不造成伤害

        if (player != null)
        {
            Vector2 dir = player.position - transform.position;
            // Skips normalizing a near-zero vector when already on top of the player. The contact
            // test below reuses this dir, which is measured before this frame's step, and only
            // fires while the player is not invulnerable.
            if (dir.sqrMagnitude > 0.001f)
                transform.position += (Vector3)(dir.normalized * moveSpeed * Time.deltaTime);

            // 碰到主角：按距离判定（贴近就弹开 + 免疫）
            if (dir.magnitude < hitDistance && playerBuff != null && !playerBuff.InvulnActive)
                playerBuff.TakeHit(dir.normalized);
        }

        // 受击动效 1：黄色高亮闪白 → 平滑切回原色
        if (flashTimer >= 0f)
        {
            flashTimer -= Time.deltaTime;
            // t runs 0→1 over flashDuration. The first half fades yellow to white and the second
            // half fades white to originalColor. With 0.18 s, 0.135 s remaining gives t 0.25
            // (midway yellow→white).
            float t = Mathf.Clamp01(1f - flashTimer / Mathf.Max(0.0001f, flashDuration));
            if (t < 0.5f)
                SetColor(Color.Lerp(Color.yellow, Color.white, t * 2f));
            else
                SetColor(Color.Lerp(Color.white, originalColor, (t - 0.5f) * 2f));

            if (flashTimer <= 0f) { SetColor(originalColor); flashTimer = -1f; }
        }

        // 受击动效 2：整体缩放脉冲（放大 → 回弹到 base）
        if (punchTimer >= 0f)
        {
            punchTimer -= Time.deltaTime;
            float p = Mathf.Clamp01(1f - punchTimer / Mathf.Max(0.0001f, punchDuration));
            // Sine gives one rise and fall; with hitPunchScale 0.25 the scale peaks at 1.25×
            // halfway and returns to 1×.
            float scale = 1f + hitPunchScale * Mathf.Sin(p * Mathf.PI);   // 0 → +pop → 0
            transform.localScale = baseScale * sizeScale * scale;
            if (punchTimer <= 0f) transform.localScale = baseScale * sizeScale;   // 回到 base
        }
    }

    /// <summary>被子弹命中：扣血 + 高亮闪烁 + 沿子弹方向击退（knockForce 由子弹等级提供）。</summary>
    public void TakeDamage(float damage, Vector2 knockDir, float knockForce = -1f)
    {
        // Dying enemies ignore hits, so later bullets or explosions cannot restart effects or
        // re-trigger death.
        if (dying) return;
        // 命中时弹出伤害飘字
        if (GameUI.Instance != null)
        {
            GameUI.Instance.OnEnemyDamaged(transform.position, damage);
        }
        hp -= damage;
        // Lethal hits go straight to the death animation and skip flash, punch, hit sound and
        // knockback.
        if (hp <= 0f)
        {
            StartDeath();
            return;
        }

        // 受击 1：闪光
        TriggerFlash();

        // 受击 2：缩放脉冲
        punchTimer = punchDuration;

        // 受击音效
        if (GunAim.Instance != null) GunAim.Instance.PlayEnemyHit();

        // A negative knockForce (the default) falls back to knockbackForce, while zero from the
        // caller means no push. The push is an instant position shift of kf units, not a physics
        // force.
        float kf = knockForce >= 0f ? knockForce : knockbackForce;
        if (knockDir.sqrMagnitude > 0.0001f && kf > 0.0001f)
            transform.position += (Vector3)(knockDir.normalized * kf);
    }

    // 死亡动效状态
    private bool dying;
    private float dieStartTime = -1f;

    private void StartDeath()
    {
        dying = true;
        dieStartTime = Time.time;
        if (GunAim.Instance != null) GunAim.Instance.PlayEnemyDie();
    }

    private void UpdateDeath()
    {
        // 旋转 + 缩小只作用于 img_enemy 自身 transform
        if (img == null) { Destroy(gameObject); return; }
        // With dieDuration 0.6, 0.3 s in gives t 0.5 and a sprite scale of about 0.505. Only the
        // sprite child shrinks and spins, so the root scale and collider stay as they were.
        float t = Mathf.Clamp01((Time.time - dieStartTime) / Mathf.Max(0.0001f, dieDuration));
        float s = Mathf.Lerp(1f, dieShrink, t);                    // 缩小到极小（线性）
        img.transform.localScale = new Vector3(s, s, 1f);
        img.transform.Rotate(0f, 0f, dieRotateSpeed * Time.deltaTime);
        if (t >= 1f) Destroy(gameObject);
    }

    private void TriggerFlash()
    {
        // Jumps to yellow at once so the hit shows on the same frame, before Update starts fading.
        flashTimer = flashDuration;
        if (img != null) img.color = Color.yellow;
    }

    private void SetColor(Color c)
    {
        if (img != null) img.color = c;
    }

    public void SetBaseColor(Color c)
    {
        originalColor = c;
        if (img != null) img.color = c;
    }

    public void SetSizeScale(float scale)
    {
        // Applied from baseScale, so repeated calls replace rather than multiply the scale.
        sizeScale = Mathf.Max(0.01f, scale);
        transform.localScale = baseScale * sizeScale;
    }

    private float flashTimer = -1f;
    private float punchTimer = -1f;
    private Vector3 baseScale = Vector3.one;
}
