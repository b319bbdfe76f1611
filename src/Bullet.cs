/*
 * Moves a bullet each frame along a direction, damages any Enemy it triggers on, and destroys
 * itself when its life runs out or its penetration is used up. Awake makes sure a kinematic body
 * and a trigger circle exist, so trigger callbacks can fire. Init must then set direction, speed,
 * damage, penetration and the flags. Homing bullets steer toward the nearest Enemy at a capped
 * turn rate and show a trail. All bullets share one trail material held in a static field.
 */
using UnityEngine;

public class Bullet : MonoBehaviour
{
    [Tooltip("子弹存活秒数")]
    public float lifeTime = 5f;

    [Tooltip("子弹伤害值（攻击力）")]
    public float damage = 1f;

    /// <summary>
    /// Unit length after Init, and it stays unit length because homing rebuilds it from cos and
    /// sin.
    /// </summary>
    private Vector2 direction;
    private float speed;
    /// <summary>
    /// Countdown in seconds, set only by Init from lifeSeconds and not from lifeTime. It starts at
    /// 0, so a bullet that never gets Init is destroyed on its first Update.
    /// </summary>
    private float life;
    /// <summary>
    /// Extra enemies the bullet can pass through: with 2 it hits three enemies and is destroyed on
    /// the third.
    /// </summary>
    private int penetration;
    private bool explode;
    private bool homing;

    [Header("跟踪拖尾")]
    public float trailTime = 0.4f;
    public float trailStartWidth = 0.12f;
    public Color trailColor = Color.green;

    /// <summary>
    /// Built once by GetTrailMat, then reused by every bullet.
    /// </summary>
    private static Material trailMat;

    private void Awake()
    {
        if (GetComponent<Rigidbody2D>() == null)
        {
            // Kinematic with zero gravity, so physics never moves the body; Update moves the
            // transform directly.
            Rigidbody2D rb = gameObject.AddComponent<Rigidbody2D>();
            rb.bodyType = RigidbodyType2D.Kinematic;
            rb.gravityScale = 0f;
        }

        if (GetComponent<Collider2D>() == null)
        {
            CircleCollider2D col = gameObject.AddComponent<CircleCollider2D>();
            col.isTrigger = true;
            col.radius = 0.3f;
        }
    }

    /// <summary>
    /// Clears leftover body motion and re-enables the collider, so an object that is reused starts
    /// clean. The damage field is overwritten here.
    /// </summary>
    public void Init(Vector2 dir, float moveSpeed, float damageValue, int penLayers, bool explosionBullet = false, bool homingBullet = false, float lifeSeconds = 5f)
    {
        // 清除残留的速度 / 角速度，防止出现「放大旋转」的初速度。
        Rigidbody2D rb = GetComponent<Rigidbody2D>();
        if (rb != null)
        {
            rb.velocity = Vector2.zero;
            rb.angularVelocity = 0f;
        }
        // 确保碰撞体处于启用状态。
        CircleCollider2D col = GetComponent<CircleCollider2D>();
        if (col != null) col.enabled = true;

        direction = dir.normalized;
        speed = moveSpeed;
        life = lifeSeconds;
        damage = damageValue;
        penetration = penLayers;
        explode = explosionBullet;
        homing = homingBullet;

        if (homing)
        {
            SetupTrail();
        }
        else
        {
            // 非跟踪子弹强制关闭 TrailRenderer，避免外观像跟踪弹。
            TrailRenderer existing = GetComponent<TrailRenderer>();
            // Only disables the trail; a reused homing object keeps its TrailRenderer component.
            if (existing != null) existing.enabled = false;
        }
    }

    /// <summary>
    /// Reuses any TrailRenderer already present. Alpha fades from 0.5 to 0 along the trail, and
    /// sortingOrder -1 draws the trail behind the bullet.
    /// </summary>
    private void SetupTrail()
    {
        TrailRenderer tr = GetComponent<TrailRenderer>();
        if (tr == null)
        {
            tr = gameObject.AddComponent<TrailRenderer>();
        }
        tr.enabled = true;
        tr.time = trailTime;
        tr.startWidth = trailStartWidth;
        tr.endWidth = 0f;
        tr.minVertexDistance = 0.05f;
        tr.sortingOrder = -1;

        Gradient g = new Gradient();
        g.SetKeys(
            new GradientColorKey[] { new GradientColorKey(trailColor, 0f), new GradientColorKey(trailColor, 1f) },
            new GradientAlphaKey[] { new GradientAlphaKey(0.5f, 0f), new GradientAlphaKey(0f, 1f) }
        );
        tr.colorGradient = g;
        tr.material = GetTrailMat();
    }

    private void Update()
    {
        if (homing)
        {
            // Scans every Enemy in the scene each frame, for each homing bullet.
            Transform target = FindNearestEnemy();
            if (target != null)
            {
                // 计算当前方向与目标方向的夹角
                float desired = Mathf.Atan2(target.position.y - transform.position.y, target.position.x - transform.position.x) * Mathf.Rad2Deg;
                float current = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
                // 用「角速度上限」平滑转向：每帧最多转 homingTurnRate 度
                float maxRotation = (GunAim.Instance != null ? GunAim.Instance.homingTurnRate : 200f) * Time.deltaTime;
                float angle = Mathf.MoveTowardsAngle(current, desired, maxRotation);
                direction = new Vector2(Mathf.Cos(angle * Mathf.Deg2Rad), Mathf.Sin(angle * Mathf.Deg2Rad));
            }
            // 拖尾跟随运动轨迹：让子弹朝向与速度方向一致
            float bulletAngle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
            // Only homing bullets are rotated; straight bullets keep their spawn rotation.
            transform.rotation = Quaternion.Euler(0f, 0f, bulletAngle);
        }

        float delta = speed * Time.deltaTime;
        // Movement uses the stored direction rather than the body, so homing changes take effect
        // the same frame.
        transform.position += (Vector3)(direction * delta);

        life -= Time.deltaTime;
        if (life <= 0f) Recycle();
    }

    private void Recycle()
    {
        // 销毁前先清除跟踪拖尾并关闭渲染。
        TrailRenderer tr = GetComponent<TrailRenderer>();
        if (tr != null)
        {
            tr.Clear();
            tr.enabled = false;
        }
        // 归零速度。
        Rigidbody2D rb = GetComponent<Rigidbody2D>();
        if (rb != null) rb.velocity = Vector2.zero;
        Destroy(gameObject);
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        // Searches parents, so a collider on a child of an enemy still counts as a hit.
        Enemy enemy = other.GetComponentInParent<Enemy>();
        if (enemy != null)
        {
            // 把子弹飞行方向传给敌人做击退方向，避免往一个方向一直被推、甚至被推出屏幕
            enemy.TakeDamage(damage, direction, -1f);
            ImpactBurst.Spawn(transform.position, default);
            if (explode)
            {
                Explosion.Spawn(transform.position);
            }

            // Each hit uses up one layer, and the hit made at 0 destroys the bullet.
            if (penetration > 0)
            {
                penetration--;
            }
            else
            {
                Recycle();
            }
        }
    }

    /// <summary>
    /// Compares squared distances, which keeps the same order without square roots. On a tie the
    /// first enemy found wins, and it returns null when no enemy exists.
    /// </summary>
    private Transform FindNearestEnemy()
    {
        Enemy[] enemies = FindObjectsOfType<Enemy>();
        float nearestDist = float.MaxValue;
        Transform nearest = null;
        foreach (Enemy e in enemies)
        {
            if (e == null) continue;
            float d = Vector2.SqrMagnitude((Vector2)e.transform.position - (Vector2)transform.position);
            if (d < nearestDist)
            {
                nearestDist = d;
                nearest = e.transform;
            }
        }
        return nearest;
    }

    private static Material GetTrailMat()
    {
        if (trailMat != null) return trailMat;
        // Tries the shaders in order and keeps the first one found.
        string[] shaderNames = { "Universal Render Pipeline/Particles/Unlit", "Particles/Standard Unlit", "Sprites/Default" };
        foreach (var name in shaderNames)
        {
            Shader sh = Shader.Find(name);
            if (sh != null)
            {
                trailMat = new Material(sh);
                break;
            }
        }
        if (trailMat == null)
        {
            trailMat = new Material(Shader.Find("Sprites/Default"));
        }
        return trailMat;
    }
}
