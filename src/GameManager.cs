/*
 * Holds the tunable balance presets and the scene-wide manager singleton. GameBalancePreset is
 * plain serialized data; GameManager keeps a list of them, and ActiveBalance hands the selected
 * one to readers such as EnemySpawner, which fall back to their own fields when it returns null.
 * Awake publishes the instance and makes sure a GameUI exists, and Start caches main_role for
 * GetPlayerPosition.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 一组平衡预设（游戏数值）：敌人强度 + buff 掉落。挂在 GameManager.presets 里，
/// 用 GameManager.activePreset 选当前用哪组 —— 想比哪种效果最好？切这个索引即可，不必反复改数值。
/// </summary>
[System.Serializable]
public class GameBalancePreset
{
    [Tooltip("预设名（识别用）")]
    public string name = "均衡";

    [Header("敌人")]
    [Tooltip("敌人血量乘数（乘到每种敌人的基础血上）")]
    public float enemyHpMult = 1f;
    [Tooltip("敌人速度乘数（乘到每种敌人的基础速度上）")]
    public float enemySpeedMult = 1f;
    [Tooltip("敌人生成间隔（秒），越小越密")]
    public float spawnInterval = 2f;
    [Tooltip("敌人生成半径（世界单位）")]
    public float spawnRadius = 6f;
    [Tooltip("每次生成计时到点时的生成概率（0~1）")]
    [Range(0f, 1f)]
    public float spawnChance = 1f;
    [Tooltip("场上最大敌人数量（<=0 不限制）")]
    public int maxEnemies = 0;

    [Header("敌人类型生成概率（对应 EnemySpawner 的 普通/绿色/小跳蚤 顺序）")]
    [Tooltip("普通敌人生成权重")]
    public float enemyWeightNormal = 0.7f;
    [Tooltip("绿色敌人生成权重")]
    public float enemyWeightGreen = 0.2f;
    [Tooltip("小跳蚤敌人生成权重")]
    public float enemyWeightFlea = 0.1f;

    [Header("buff 掉落")]
    [Tooltip("补给生成间隔（秒），越小掉落越密")]
    public float dropInterval = 6f;
    [Tooltip("是否掉落：射速")]
    public bool dropFireSpeed = true;
    [Tooltip("是否掉落：散射")]
    public bool dropSpread = true;
    [Tooltip("是否掉落：爆炸")]
    public bool dropExplosion = true;
    [Tooltip("是否掉落：跟踪")]
    public bool dropHoming = true;
}

/// <summary>
/// GameManager：全局管理器（参照 YT1 简化）。
/// 单例访问、玩家坐标、相机缩放参数，并确保 GameUI 界面存在。
/// </summary>
public class GameManager : MonoBehaviour
{
    public static GameManager Instance;

    [Header("平衡预设（3 组，可调）")]
    [Tooltip("3 组平衡数值：敌人 + 掉落。切 activePreset 生效")]
    public List<GameBalancePreset> presets = new List<GameBalancePreset>
    {
        new GameBalancePreset { name = "均衡", enemyHpMult = 1f, enemySpeedMult = 1f, spawnInterval = 2f, spawnRadius = 6f, spawnChance = 1f, maxEnemies = 0,
            enemyWeightNormal = 0.7f, enemyWeightGreen = 0.2f, enemyWeightFlea = 0.1f,
            dropInterval = 6f, dropFireSpeed = true, dropSpread = true, dropExplosion = true, dropHoming = true },
        new GameBalancePreset { name = "怪潮", enemyHpMult = 0.8f, enemySpeedMult = 1.2f, spawnInterval = 1.2f, spawnRadius = 7f, spawnChance = 1f, maxEnemies = 0,
            enemyWeightNormal = 0.6f, enemyWeightGreen = 0.25f, enemyWeightFlea = 0.15f,
            dropInterval = 4f, dropFireSpeed = true, dropSpread = true, dropExplosion = true, dropHoming = true },
        new GameBalancePreset { name = "精英", enemyHpMult = 1.7f, enemySpeedMult = 1.1f, spawnInterval = 1.9f, spawnRadius = 6.5f, spawnChance = 1f, maxEnemies = 0,
            enemyWeightNormal = 0.55f, enemyWeightGreen = 0.3f, enemyWeightFlea = 0.15f,
            dropInterval = 7f, dropFireSpeed = true, dropSpread = false, dropExplosion = true, dropHoming = true },
    };
    [Tooltip("当前激活的预设索引（0=均衡 / 1=怪潮 / 2=精英）")]
    [Range(0, 2)]
    public int activePreset = 0;

    [Header("相机/缩放")]
    [Tooltip("滚轮缩放步进（每格缩放的 orthographicSize 变化量）")]
    public float cameraZoomSpeed = 0.12f;
    [Tooltip("最小 orthographicSize（最大放大）")]
    public float cameraMinZoom = 2f;
    [Tooltip("最大 orthographicSize（最大缩小）")]
    public float cameraMaxZoom = 12f;

    Transform player;

    void Awake()
    {
        Instance = this;
        // Runs in Awake so a GameUI component exists before any Start method runs.
        EnsureGameUI();
    }

    // 确保场景中存在 GameUI（没有则自动创建并挂到 node_ui 下，参照 YT1 风格）。
    void EnsureGameUI()
    {
        // Any GameUI already in the scene stops creation. A new one goes under node_ui when that
        // object exists, and under this manager otherwise.
        if (FindObjectOfType<GameUI>() != null) return;
        Transform uiRoot = null;
        GameObject node = GameObject.Find("node_ui");
        if (node != null) uiRoot = node.transform;

        GameObject go = new GameObject("GameUI");
        if (uiRoot != null) go.transform.SetParent(uiRoot, false);
        else go.transform.SetParent(transform, false);
        go.AddComponent<GameUI>();
    }

    void Start()
    {
        GameObject p = GameObject.Find("main_role");
        if (p != null) player = p.transform;
    }

    /// <summary>当前激活的平衡预设组（杂项读数值用这个）。</summary>
    public GameBalancePreset ActiveBalance
    {
        get
        {
            if (presets == null || presets.Count == 0) return null;
            // Out-of-range indices are clamped rather than thrown on; for example, activePreset 5
            // with three presets selects index 2, and −1 selects 0.
            return presets[Mathf.Clamp(activePreset, 0, presets.Count - 1)];
        }
    }

    /// <summary>玩家当前世界坐标（未找到玩家时返回原点）。</summary>
    public Vector3 GetPlayerPosition()
    {
        // Cached in Start, so calls made before then, or with no main_role object, return the
        // origin.
        if (player != null) return player.position;
        return Vector3.zero;
    }
}
