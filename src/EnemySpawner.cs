/*
 * Spawns enemies on a ring around main_role at a fixed interval. Interval, radius, cap, chance,
 * type weights and hp/speed multipliers come from the active GameBalancePreset when GameManager
 * supplies one, and from this component's own fields otherwise. Each spawn picks an EnemyType by
 * weight, instantiates that type's prefab as a child of the spawner, then pushes the type's stats
 * onto its Enemy. Nothing spawns while GameIntro reports no control.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 敌人类型（颜色 + 生成概率权重 + 属性），可多份挂在 EnemySpawner 的 enemyTypes 里。
/// 每种类型：自己的预制体（敌人阵容）+ 自己的颜色 + 概率 + 血量 + 速度 + 尺寸缩放。
/// </summary>
[System.Serializable]
public class EnemyType
{
    [Tooltip("类型名（仅为识别用）")]
    public string name = "enemy";
    [Tooltip("敌人预制体（拖入 enemy.prefab，可多类型共用）")]
    public GameObject prefab;
    [Tooltip("生成时的颜色（染到 img_enemy）。绿色敌人填绿色即可")]
    public Color color = Color.black;
    [Tooltip("生成权重：出这种敌人的概率 = 该权重 / 所有类型权重之和（默认普通0.8、绿色0.2）")]
    public float weight = 1f;
    [Tooltip("这种敌人的血量")]
    public float hp = 3f;
    [Tooltip("这种敌人的移动速度")]
    public float speed = 2f;
    [Tooltip("尺寸缩放倍率（1 = 原大小；0.25 = 小体积 1/4）。碰撞体随比例")]
    public float sizeScale = 1f;
}

/// <summary>
/// 扩展版 EnemySpawner：每隔几秒出现一组敌人，围绕主角生成，向主角靠近。
/// 每个敌人先选「类型」：再用权重随机决定生成哪种（颜色 + 概率 + 血量 + 速度 + 大小）。
/// </summary>
public class EnemySpawner : MonoBehaviour
{
    [Header("敌人类型配置（可在编辑器扩展）")]
    public List<EnemyType> enemyTypes = new List<EnemyType>
    {
        new EnemyType { name = "普通", color = new Color(0f, 0f, 0f), weight = 0.7f, hp = 3f, speed = 2f, sizeScale = 1f },
        new EnemyType { name = "绿色", color = new Color(0.2f, 0.85f, 0.3f), weight = 0.2f, hp = 3f, speed = 2f, sizeScale = 1f },
        new EnemyType { name = "小跳蚤", color = new Color(0.9f, 0.75f, 0.2f), weight = 0.1f, hp = 1.5f, speed = 2.6f, sizeScale = 0.25f },
    };

    [Header("生成参数")]
    [Tooltip("生成间隔（秒），越小生成越快")]
    public float spawnInterval = 2f;
    [Tooltip("敌人围绕主角的生成半径（世界单位）")]
    public float spawnRadius = 6f;

    private Transform player;
    private float timer;

    void Start()
    {
        GameObject p = GameObject.Find("main_role");
        if (p != null) player = p.transform;
    }

    void Update()
    {
        // While the intro runs the timer does not advance, so the first spawn comes a full
        // interval after control starts.
        if (GameIntro.Instance != null && !GameIntro.Instance.CanControl) return;
        if (player == null || enemyTypes.Count == 0) return;

        GameBalancePreset bal = GameManager.Instance != null ? GameManager.Instance.ActiveBalance : null;
        float interval = bal != null ? bal.spawnInterval : spawnInterval;

        timer += Time.deltaTime;
        if (timer >= interval)
        {
            // Reset before the cap and chance checks, so a skipped tick still waits a full
            // interval. The cap counts this object's children, which includes enemies still
            // playing their death animation.
            timer = 0f;
            // 敌人上限：场上达到 maxEnemies 就不再生成
            if (bal != null && bal.maxEnemies > 0 && transform.childCount >= bal.maxEnemies)
                return;
            // 敌人生成概率：随机未中则本次跳过
            if (bal != null && UnityEngine.Random.value > bal.spawnChance)
                return;
            SpawnOne(bal);
        }
    }

    private void SpawnOne(GameBalancePreset bal)
    {
        // 先选类型 → 只生成「该类型自带的预制体」（敌人阵容）。未填预制体的类型跳过。
        EnemyType type = PickType();
        if (type == null || type.prefab == null) return;

        float radius = bal != null ? bal.spawnRadius : spawnRadius;
        float angle = Random.Range(0f, Mathf.PI * 2f);
        Vector2 dir = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle));
        // Points lie exactly on the circle of the given radius, not inside it.
        Vector3 pos = player.position + new Vector3(dir.x, dir.y, 0f) * radius;
        // Parenting under the spawner is what lets childCount serve as the live enemy count.
        GameObject go = Instantiate(type.prefab, pos, Quaternion.identity, transform);

        Enemy e = go.GetComponent<Enemy>();
        if (e != null)
        {
            // 血量 / 速度 ×（预设的敌人乘数，3 组预设可一键切换难度/节奏）
            float hMul = bal != null ? bal.enemyHpMult : 1f;
            float sMul = bal != null ? bal.enemySpeedMult : 1f;
            // Overrides the prefab's inspector values; for example, flea hp 1.5 under a 1.7
            // multiplier becomes 2.55.
            e.hp = type.hp * hMul;
            e.moveSpeed = type.speed * sMul;
            e.SetBaseColor(type.color);
            e.SetSizeScale(type.sizeScale);
        }
    }

    // 按权重随机选一个类型
    private EnemyType PickType()
    {
        GameBalancePreset bal = GameManager.Instance != null ? GameManager.Instance.ActiveBalance : null;
        int n = enemyTypes.Count;
        float[] w = new float[n];
        float sum = 0f;
        for (int i = 0; i < n; i++)
        {
            float rw = enemyTypes[i] != null ? Mathf.Max(0f, enemyTypes[i].weight) : 0f;
            // 预设接管概率：普通(第1个类型) / 绿色(第2个类型) / 小跳蚤(第3个类型)
            if (bal != null)
            {
                if (i == 0) rw = Mathf.Max(0f, bal.enemyWeightNormal);
                else if (i == 1) rw = Mathf.Max(0f, bal.enemyWeightGreen);
                else if (i == 2) rw = Mathf.Max(0f, bal.enemyWeightFlea);
            }
            // A null entry at indices 0–2 can still receive a preset weight and be returned;
            // SpawnOne then skips the tick.
            w[i] = rw;
            sum += rw;
        }
        // 兜底：没配权重 / 总权重 ≤ 0 → 退化为「取第 0 个类型」（若无类型则 null）
        if (sum <= 0f) return enemyTypes.Count > 0 ? enemyTypes[0] : null;

        // Walks the cumulative weights. With 0.7/0.2/0.1 and r = 0.85, subtracting 0.7 leaves 0.15
        // and subtracting 0.2 leaves −0.05, so index 1 is picked.
        float r = Random.value * sum;
        for (int i = 0; i < n; i++)
        {
            r -= w[i];
            if (r <= 0f) return enemyTypes[i];
        }
        // 浮点误差兜底 → 返回最后一个
        return enemyTypes[n - 1];
    }
}
