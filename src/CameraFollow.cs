/*
 * Update eases orthographic zoom toward a wheel-driven target, which is clamped to GameManager
 * ranges when present. LateUpdate then moves the camera toward the target after the target has
 * moved for the frame. It also adds a decaying random offset and a quick rotate-and-return, both
 * started by Shake. The target defaults to the object named main_role, found in Start.
 */
using UnityEngine;

public class CameraFollow : MonoBehaviour
{
    [Tooltip("跟随目标；留空则自动查找名为 main_role 的物体")]
    public Transform target;

    [Tooltip("到达时间（秒）。越小跟得越紧，1 = 约 1 秒追上主角并停下")]
    public float smoothTime = 1f;

    [Tooltip("相机最大追赶速度。必须大于主角移动速度，否则主角跑快时追不上、显得「太慢」")]
    public float maxFollowSpeed = 20f;

    [Tooltip("是否用鼠标滚轮缩放镜头")]
    public bool zoomByWheel = true;

    [Tooltip("滚轮滚动 1 格对应的 orthographicSize 变化量（越大缩放越快）")]
    public float zoomSpeed = 0.12f;

    [Tooltip("最小 orthographicSize（最大放大，看到越近）")]
    public float minZoom = 2f;

    [Tooltip("最大 orthographicSize（最大缩小，看到越远）")]
    public float maxZoom = 12f;

    [Tooltip("射击抖动的时长（秒）")]
    public float shakeDuration = 0.1f;

    [Tooltip("滚轮缩放缓动速度（越大越快地靠近目标缩放值）")]
    public float zoomLerpSpeed = 8f;

    [Header("射击旋转抖动")]
    [Tooltip("开火时相机旋转的角度（度）。方向正负交替，避免一直往一个方向转")]
    public float rotAmount = 5f;

    [Tooltip("旋进到目标角度所需时间（秒）")]
    public float rotInTime = 0.05f;

    [Tooltip("从目标角度恢复回来的时间（秒）")]
    public float rotOutTime = 0.12f;

    [Tooltip("旋转角度是否随机（±rotAmount 内随机）；关则每次固定 rotAmount")]
    public bool rotRandom = false;

    /// <summary>
    /// Negated on every Shake, so the first shot rotates by a negative angle and later shots
    /// alternate.
    /// </summary>
    private float rotSign = 1f;

    private float targetZoom;
    private bool rotating;
    private float rotElapsed;
    private float rotTarget;

    /// <summary>
    /// SmoothDamp state; it has to persist between frames for smooth following.
    /// </summary>
    private Vector2 velocity;
    private float shakeTimer;
    private float shakeMag;

    private void Start()
    {
        // 未指定目标时，默认跟随主角（名为 main_role 的物体）
        if (target == null)
        {
            GameObject role = GameObject.Find("main_role");
            if (role != null) target = role.transform;
        }
        Camera cam = Camera.main;
        if (cam != null) targetZoom = cam.orthographicSize;
    }

    public void SetTargetZoom(float z)
    {
        targetZoom = z;
    }

    public void Shake(float magnitude, float rotExtra = 0f)
    {
        shakeMag = magnitude;
        shakeTimer = shakeDuration;
        // 每次开火切换旋转方向，避免总是往一个方向转
        rotSign = -rotSign;
        // With rotAmount 5 and rotRandom on, the angle falls between 1.5 and 5 degrees. A negative
        // rotExtra is treated as 0.
        float amt = rotRandom ? Random.Range(0.3f, 1f) * rotAmount : rotAmount;
        rotTarget = rotSign * (amt + Mathf.Max(0f, rotExtra));
        rotating = true;
        rotElapsed = 0f;
    }

    private void Update()
    {
        if (zoomByWheel)
        {
            Camera cam = Camera.main;
            if (cam != null && cam.orthographic)
            {
                // 优先使用 GameManager 的滚轮灵敏度 / 缩放范围，否则用本脚本字段（兼容旧场景）
                float zs = zoomSpeed;
                float mn = minZoom;
                float mx = maxZoom;
                if (GameManager.Instance != null)
                {
                    zs = GameManager.Instance.cameraZoomSpeed;
                    mn = GameManager.Instance.cameraMinZoom;
                    mx = GameManager.Instance.cameraMaxZoom;
                }
                float scroll = Input.mouseScrollDelta.y;
                if (Mathf.Abs(scroll) > 0.001f)
                {
                    // Scrolling up shrinks the orthographic size, which zooms in: scroll 1 at
                    // speed 0.12 takes 5 to 4.88, clamped to the range.
                    targetZoom = Mathf.Clamp(targetZoom - scroll * zs, mn, mx);
                }
                // At zoomLerpSpeed 8 and 60 fps, each frame covers about 13% of the remaining gap.
                cam.orthographicSize = Mathf.Lerp(cam.orthographicSize, targetZoom, Mathf.Clamp01(zoomLerpSpeed * Time.deltaTime));
            }
        }
    }

    private void LateUpdate()
    {
        if (target == null) return;

        // 1) 平滑跟随：只改 X / Y，保留相机当前的 Z（深度）
        Vector2 cur = transform.position;
        Vector2 goal = target.position;
        // maxFollowSpeed caps the catch-up speed however far behind the camera is.
        Vector2 next = Vector2.SmoothDamp(cur, goal, ref velocity, smoothTime, maxFollowSpeed);
        Vector3 camPos = transform.position;
        camPos.x = next.x;
        camPos.y = next.y;
        transform.position = camPos;

        // 2) 射击抖动：短暂叠加位置偏移
        if (shakeTimer > 0f)
        {
            shakeTimer -= Time.deltaTime;
            // The offset shrinks linearly: with 0.05 of 0.1 s left, the magnitude is half of
            // shakeMag.
            float k = Mathf.Clamp01(shakeTimer / Mathf.Max(0.0001f, shakeDuration));
            float mag = shakeMag * k;
            Vector2 offset = Random.insideUnitCircle * mag;
            camPos = transform.position;
            camPos.x += offset.x;
            camPos.y += offset.y;
            // The offset stays in the position, so the next frame's follow starts from the shaken
            // spot.
            transform.position = camPos;
            if (shakeTimer <= 0f) shakeMag = 0f;
        }

        // 3) 射击旋转：黏性缓动 —— 快速旋进到目标角度，再慢慢回正（交替方向不累积）
        if (rotating)
        {
            rotElapsed += Time.deltaTime;
            float rz;
            // With rotTarget -5, in 0.05 and out 0.12: at 0.025 s the angle is -2.5, and at 0.11 s
            // it is -2.5 again on the way back. At 0.17 s it snaps to identity.
            if (rotElapsed <= rotInTime)
            {
                rz = Mathf.Lerp(0f, rotTarget, Mathf.Clamp01(rotElapsed / Mathf.Max(0.0001f, rotInTime)));
            }
            else
            {
                float k = Mathf.Clamp01((rotElapsed - rotInTime) / Mathf.Max(0.0001f, rotOutTime));
                rz = Mathf.Lerp(rotTarget, 0f, k);
            }
            transform.rotation = Quaternion.Euler(0f, 0f, rz);
            if (rotElapsed >= rotInTime + rotOutTime)
            {
                rotating = false;
                transform.rotation = Quaternion.identity;
            }
        }
    }
}
