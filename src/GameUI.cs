using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// GameUI：主菜单（「开始游戏」按钮）、左上角血点、伤害飘字、失败窗口。
/// 全部用代码生成：GameManager.EnsureGameUI 自动建到 node_ui 下，不改 .unity 文件。
/// </summary>
public class GameUI : MonoBehaviour
{
    public static GameUI Instance;

    [Header("血点（左上角）")]
    [Tooltip("血点边长（像素）")]
    public float healthDotSize = 24f;
    [Tooltip("相邻血点的间距（像素）")]
    public float healthDotSpacing = 32f;
    [Tooltip("有血的血点颜色")]
    public Color healthFullColor = new Color(1f, 0.25f, 0.25f);
    [Tooltip("已扣掉的血点颜色")]
    public Color healthEmptyColor = new Color(0.3f, 0.3f, 0.3f, 0.6f);

    [Header("伤害飘字")]
    [Tooltip("飘字上升速度（世界单位/秒）")]
    public float damageFloatSpeed = 1.5f;
    [Tooltip("飘字存在时长（秒）")]
    public float damageLifetime = 0.8f;
    [Tooltip("飘字字号")]
    public int damageFontSize = 32;
    [Tooltip("飘字最终颜色（先纯白，再渐变成这个颜色）")]
    public Color damageColor = new Color(1f, 0.8f, 0.2f);
    [Tooltip("开始保持纯白的时长（秒）")]
    public float damageWhiteTime = 0.1f;
    [Tooltip("纯白渐变到最终颜色的时长（秒）")]
    public float damageColorLerpTime = 0.2f;
    [Tooltip("消失时的缩放")]
    public float damageEndScale = 0.6f;
    [Tooltip("飘字字体；留空用内置字体")]
    public Font damageFont;

    private RectTransform canvasRect;
    private RectTransform healthRoot;
    private Image[] healthDots = new Image[0];
    private GameObject menu;
    private GameObject failWindow;

    void Awake()
    {
        Instance = this;

        // Overlay 画布（独立物体）
        GameObject cgo = new GameObject("canvas");
        cgo.transform.SetParent(transform, false);
        Canvas canvas = cgo.AddComponent<Canvas>();
        canvas.renderMode = RenderMode.ScreenSpaceOverlay;
        canvasRect = cgo.GetComponent<RectTransform>();

        // 左上角血点容器：锚在左上角
        healthRoot = NewRect("node_health", canvasRect, new Vector2(0f, 1f), new Vector2(20f, -20f), Vector2.zero);

        // 主菜单：半透明全屏面板 + 居中的「开始游戏」按钮（带悬浮动效）
        menu = NewPanel("node_menu", new Color(0f, 0f, 0f, 0.6f));
        RectTransform btn = NewRect("btn_start", menu.transform, new Vector2(0.5f, 0.5f), Vector2.zero, new Vector2(240f, 80f));
        btn.gameObject.AddComponent<Image>().color = new Color(1f, 1f, 1f, 0.9f);
        btn.gameObject.AddComponent<Button>().onClick.AddListener(OnStartClicked);
        btn.gameObject.AddComponent<ButtonHoverJuice>();
        NewLabel(btn, "开始游戏", 36, Color.black);

        // 失败窗口：玩家死亡动画播完才弹
        failWindow = NewPanel("node_fail", new Color(0f, 0f, 0f, 0.75f));
        NewLabel(failWindow.transform, "游戏失败", 48, Color.white);
        failWindow.SetActive(false);
    }

    void Start()
    {
        // 开场显示主角满血
        PlayerBuff pb = FindObjectOfType<PlayerBuff>();
        if (pb != null) SetHealth(pb.Health, pb.maxHealth);
    }

    // 点「开始游戏」：开始开场拉近动效，关闭菜单
    void OnStartClicked()
    {
        if (GameIntro.Instance != null) GameIntro.Instance.BeginGame();
        menu.SetActive(false);
    }

    /// <summary>刷新左上角血点：共 maxHealth 个，前 health 个为有血。</summary>
    public void SetHealth(int health, int maxHealth)
    {
        // 血点数量变了才重建
        if (healthDots.Length != maxHealth)
        {
            foreach (Image d in healthDots) Destroy(d.gameObject);
            healthDots = new Image[Mathf.Max(0, maxHealth)];
            for (int i = 0; i < healthDots.Length; i++)
            {
                RectTransform r = NewRect("img_hp_" + i, healthRoot, new Vector2(0f, 1f), new Vector2(i * healthDotSpacing, 0f), new Vector2(healthDotSize, healthDotSize));
                healthDots[i] = r.gameObject.AddComponent<Image>();
            }
        }
        for (int i = 0; i < healthDots.Length; i++)
            healthDots[i].color = i < health ? healthFullColor : healthEmptyColor;
    }

    /// <summary>敌人受击：在画布上对应位置弹出伤害数字。</summary>
    public void OnEnemyDamaged(Vector3 worldPos, float damage)
    {
        DamageFloater.Spawn(canvasRect, worldPos, damage, damageFloatSpeed, damageLifetime, damageFontSize, damageColor,
            damageWhiteTime, damageColorLerpTime, damageEndScale, damageFont);
    }

    /// <summary>弹出失败窗口。</summary>
    public void ShowDeath()
    {
        failWindow.SetActive(true);
    }

    // -------- 代码生成 UI 的小工具 --------

    RectTransform NewRect(string name, Transform parent, Vector2 anchor, Vector2 pos, Vector2 size)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent, false);
        RectTransform r = go.AddComponent<RectTransform>();
        r.anchorMin = anchor;
        r.anchorMax = anchor;
        r.pivot = anchor;
        r.anchoredPosition = pos;
        r.sizeDelta = size;
        return r;
    }

    // 铺满画布的面板
    GameObject NewPanel(string name, Color color)
    {
        RectTransform r = NewRect(name, canvasRect, new Vector2(0.5f, 0.5f), Vector2.zero, Vector2.zero);
        r.anchorMin = Vector2.zero;
        r.anchorMax = Vector2.one;
        r.gameObject.AddComponent<Image>().color = color;
        return r.gameObject;
    }

    void NewLabel(Transform parent, string text, int fontSize, Color color)
    {
        RectTransform r = NewRect("txt", parent, new Vector2(0.5f, 0.5f), Vector2.zero, new Vector2(400f, 100f));
        Text t = r.gameObject.AddComponent<Text>();
        t.text = text;
        t.fontSize = fontSize;
        t.alignment = TextAnchor.MiddleCenter;
        t.color = color;
        t.font = Resources.GetBuiltinResource<Font>("LegacyRuntime.ttf");
    }
}
