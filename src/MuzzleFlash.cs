/*
 * Shows the attached sprite at full opacity when Flash is called; Update then fades its alpha
 * linearly to zero over fadeDuration and disables the renderer.
 */
using UnityEngine;

/// <summary>
/// 枪口火焰：挂在枪口 Transform 的子物体上。
/// 调用 Flash() 触发火焰。
/// </summary>
public class MuzzleFlash : MonoBehaviour
{
    [Tooltip("渐隐时长（秒）。默认约 3 帧（60fps 下 ≈ 0.05s）")]
    public float fadeDuration = 0.05f;

    private SpriteRenderer sr;
    /// <summary>
    /// A negative value means no flash is running, so Update does nothing.
    /// </summary>
    private float flashTime = -1f;

    void Awake()
    {
        sr = GetComponent<SpriteRenderer>();
        Hide();
    }

    /// <summary>触发枪口火焰（播放完整后渐隐消失）</summary>
    public void Flash()
    {
        if (sr == null) sr = GetComponent<SpriteRenderer>();
        if (sr == null) return;
        flashTime = Time.time;
        sr.enabled = true;
        SetAlpha(1f);
    }

    void Update()
    {
        if (flashTime < 0f) return;
        // t is the fraction of fadeDuration that has elapsed; for example, 0.025 s into a 0.05 s
        // fade gives alpha 0.5.
        float t = (Time.time - flashTime) / Mathf.Max(0.0001f, fadeDuration);
        if (t >= 1f)
        {
            sr.enabled = false;
            flashTime = -1f;
            return;
        }
        SetAlpha(1f - t);
    }

    void SetAlpha(float a)
    {
        Color c = sr.color;
        c.a = a;
        sr.color = c;
    }

    /// <summary>立即隐藏火焰</summary>
    void Hide()
    {
        if (sr == null) sr = GetComponent<SpriteRenderer>();
        if (sr == null) return;
        sr.enabled = false;
    }
}
