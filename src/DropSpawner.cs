/*
 * On a timer, this picks a weighted random supply kind among those the active balance allows. It
 * then spawns a Pickup child on a circle around main_role. The interval comes from ActiveBalance
 * when one exists, otherwise from spawnInterval. Nothing spawns while GameIntro reports that
 * control is off. DropType only holds the data for each kind.
 */
using System.Collections.Generic;
using UnityEngine;

// 补给品类型描述：种类、颜色、出现权重（概率）、拾取半径、保持时间 —— 可在 Inspector 里随意扩展数量。
[System.Serializable]
public class DropType
{
    [Tooltip("buff 类型：射速 / 散射")]
    public PickupType type;
    [Tooltip("种类名（识别用）")]
    public string name = "补给";
    [Tooltip("补给品颜色（显示）")]
    public Color color = new Color(1f, 0.45f, 0.2f);
    [Tooltip("生成权重：出这种补给的概率 = 该权重/总权重")]
    public float weight = 1f;
    [Tooltip("这种补给品的拾取判定半径（玩家中心到补给品距离）")]
    public float pickRadius = 1.5f;
    [Tooltip("这种补给品的保持时间（秒），到时缩小消失")]
    public float lifeTime = 20f;
}

// 补给品（拾取物）：定时在主角附近随机出现几种补给品之一。
// 主角靠近补给品即可拾取，并按类型获得临时增益。
// 全部用代码生成，不改 .unity 文件。
public class DropSpawner : MonoBehaviour
{
    [Header("补给品类型（可在编辑器扩展）")]
    public List<DropType> dropTypes = new List<DropType>
    {
        new DropType { name = "射速", type = PickupType.FireSpeed, color = new Color(1f, 0.45f, 0.2f), weight = 0.3f },
        new DropType { name = "散射", type = PickupType.Spread, color = new Color(0.3f, 0.7f, 1f), weight = 0.25f },
        new DropType { name = "爆炸", type = PickupType.Explosion, color = new Color(0.7f, 0.3f, 0.9f), weight = 0.25f },
        new DropType { name = "跟踪", type = PickupType.Homing, color = new Color(1f, 0.3f, 0.35f), weight = 0.2f },
    };

    [Header("生成参数")]
    [Tooltip("补给品生成间隔（秒），越小出得越快")]
    public float spawnInterval = 6f;
    [Tooltip("最大同时存在的补给品数量")]
    public int maxAlive = 3;
    [Tooltip("补给品围绕主角的生成半径")]
    public float spawnRadius = 4f;

    private Transform player;
    private float timer;

    private void Start()
    {
        GameObject role = GameObject.Find("main_role");
        if (role != null) player = role.transform;
    }

    private void Update()
    {
        // 不可操控时（如开场演示）不生成补给品
        if (GameIntro.Instance != null && !GameIntro.Instance.CanControl) return;
        if (player == null) return;
        float interval = GameManager.Instance != null && GameManager.Instance.ActiveBalance != null
            ? GameManager.Instance.ActiveBalance.dropInterval : spawnInterval;
        timer += Time.deltaTime;
        if (timer >= interval)
        {
            // The timer resets even when TrySpawn adds nothing, so a full cap waits a whole
            // interval before the next try.
            timer = 0f;
            TrySpawn();
        }
    }

    private void TrySpawn()
    {
        if (transform.childCount >= maxAlive) return;
        DropType dt = PickType();
        if (dt == null) return;
        // The vector is normalized, so pickups land on the circle's edge at spawnRadius rather
        // than inside it.
        Vector2 o = Random.insideUnitCircle.normalized * spawnRadius;
        Vector3 pos = player.position + new Vector3(o.x, o.y, 0f);
        GameObject go = new GameObject("pickup");
        // Parent first, without keeping the world position, then set the world position, so pos is
        // exactly where the pickup appears.
        go.transform.SetParent(transform, false);
        go.transform.position = pos;
        Pickup p = go.AddComponent<Pickup>();
        p.Init(dt.type, dt.lifeTime, dt.color, dt.pickRadius);
    }

    // 按权重随机抽取补给品类型。
    private DropType PickType()
    {
        // 按本关卡「可掉落 buff」开关过滤；开关让某种 buff 不再参与权重抽取（概率重新分配）
        List<DropType> allowed = new List<DropType>();
        foreach (DropType dt in dropTypes)
        {
            if (dt != null && IsDropAllowed(dt.type)) allowed.Add(dt);
        }
        if (allowed.Count == 0)
        {
            // 全被关掉时退而求其次：用完整列表第一项
            return dropTypes.Count > 0 ? dropTypes[0] : null;
        }
        float total = 0f;
        foreach (DropType dt in allowed) total += Mathf.Max(0f, dt.weight);
        // When every allowed weight is zero, the last allowed kind is always chosen.
        if (total <= 0f) return allowed[allowed.Count - 1];
        float r = Random.value * total;
        foreach (DropType dt in allowed)
        {
            r -= Mathf.Max(0f, dt.weight);
            if (r <= 0f) return dt;
        }
        // Reached only if float rounding leaves r slightly above zero.
        return allowed[allowed.Count - 1];
    }

    // 某种 buff 是否允许在当前关卡掉落
    private bool IsDropAllowed(PickupType t)
    {
        GameBalancePreset b = GameManager.Instance != null ? GameManager.Instance.ActiveBalance : null;
        if (b == null) return true;
        switch (t)
        {
            case PickupType.FireSpeed: return b.dropFireSpeed;
            case PickupType.Spread: return b.dropSpread;
            case PickupType.Explosion: return b.dropExplosion;
            case PickupType.Homing: return b.dropHoming;
        }
        return true;
    }
}
