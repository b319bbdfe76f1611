/*
 * Plays the opening zoom. Until BeginGame is called it holds the CameraFollow target zoom at
 * introStartSize under a slow smoothTime. It then lerps the target zoom to introEndSize over
 * introDuration and restores the original smoothTime. IntroActive stays true, and CanControl
 * false, until that lerp completes; EnemySpawner reads CanControl to pause spawning.
 */
using UnityEngine;

/// <summary>
/// 开场拉近动效。
/// 不碰 CameraFollow 代码：利用它的空隙原理 —— 进场初期把追踪 smoothTime 拉大 → 摄像机几乎
/// 不动、画面「锁」住主角；同时把 ortho zoom 从远景（看到整个边界）拉到正常视野。
/// 效果：镜头左右上下不动，聚焦中心（主角）。动效结束恢复原 smoothTime 和正常追踪。
/// 挂同一场景任意物体（如 node_spawner）。
/// </summary>
public class GameIntro : MonoBehaviour
{
    public static GameIntro Instance;

    [Tooltip("开场拉近动效时长（秒）")]
    public float introDuration = 1.0f;
    [Tooltip("开场时相机平滑时间（越大越慢）。拉近过程是「先快后慢」")]
    public float introLockSmoothTime = 1.0f;

    [Header("开场缩放（两个可调数值）")]
    [Tooltip("主菜单时摄像机的 orthographicSize（开场初始，越大越远）")]
    public float introStartSize = 12f;
    [Tooltip("拉近完成后（对准主角）的 orthographicSize")]
    public float introEndSize = 5f;

    public bool IntroActive { get; private set; } = true;
    public bool CanControl { get { return !IntroActive; } }

    private bool introStarted;   // 点击「开始游戏」后才开始缩放/计时
    private float timer;
    private CameraFollow cf;
    private float origSmooth;

    /// <summary>点击「开始游戏」后调用：开始缩放动画 + 启用操控。此前玩家看菜单静帧。</summary>
    public void BeginGame()
    {
        introStarted = true;
        timer = 0f;
    }

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        Camera cam = Camera.main;
        if (cam != null)
            cf = cam.GetComponent<CameraFollow>();

        if (cf != null)
        {
            // Saved before the override so the end of the intro can restore it.
            origSmooth = cf.smoothTime;
            cf.smoothTime = introLockSmoothTime;   // 几乎不追 → 镜头左右上下不动
            cf.SetTargetZoom(introStartSize);      // 从菜单视角（远景）开始
        }
    }

    void Update()
    {
        if (!IntroActive) return;

        // 等玩家在主菜单点「开始游戏」才启动缩放
        if (!introStarted)
        {
            if (cf != null) cf.SetTargetZoom(introStartSize);   // 菜单期间保持远景静帧
            return;
        }

        timer += Time.deltaTime;
        // For example, going 12→5 over 1 s gives a target size of 8.5 at 0.5 s.
        float t = Mathf.Clamp01(timer / Mathf.Max(0.0001f, introDuration));

        // 只插值缩放（主角始终在视野中心，镜头不用管位置）
        if (cf != null)
            cf.SetTargetZoom(Mathf.Lerp(introStartSize, introEndSize, t));

        if (t >= 1f)
        {
            // Also reached when no CameraFollow was found, so control still unlocks on time.
            IntroActive = false;
            if (cf != null)
            {
                cf.smoothTime = origSmooth;        // 恢复正常平滑 → 正常跟随主角
                cf.SetTargetZoom(introEndSize);     // 兜底钉住
            }
        }
    }
}
