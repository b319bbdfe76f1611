/*
 * Drives a UI element's scale from pointer events. Entering starts a wobble that decays around the
 * enlarged size. After the wobble, or once the pointer leaves, the scale eases toward its resting
 * target.
 */
using UnityEngine;
using UnityEngine.EventSystems;

// 给任意 UI 按钮 / 菜单项挂载的「悬浮动效」脚本：
//   悬浮（进入）时：整体放大（scale）并有一次短暂的抖动（震动感）；退出 / 抖完后平滑回正。
//   同时（若场景里有 GunAim.Instance）悬浮时播放悬浮音效，点击时播放点击音效。
//
// ✅ 挂载方式：给具体按钮对象「Add Component -> Button Hover Juice」即可。
public class ButtonHoverJuice : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    [Tooltip("悬浮时整体放大的倍数")]
    public float hoverScale = 1.12f;

    [Tooltip("进入时单次抖动的幅度（scale 振动）")]
    public float shakeAmount = 0.06f;

    [Tooltip("抖动频率（弧度/秒）。约 2π/时长 = 一次完整抖动")]
    public float shakeFreq = 22f;

    [Tooltip("单次抖动时长（秒）")]
    public float shakeDuration = 0.28f;

    [Tooltip("退出/抖完后的回正速度")]
    public float returnSpeed = 10f;

    bool hovering;
    Vector3 baseScale;
    float shakeElapsed;

    void Start()
    {
        // The resting scale is captured once. Later scale changes made by other code are
        // overwritten here.
        baseScale = transform.localScale;
    }

    public void OnPointerEnter(PointerEventData e)
    {
        hovering = true;
        shakeElapsed = 0f;
        if (GunAim.Instance != null) GunAim.Instance.PlayUiHover();
    }

    public void OnPointerExit(PointerEventData e)
    {
        hovering = false;
    }

    public void OnPointerClick(PointerEventData e)
    {
        if (GunAim.Instance != null) GunAim.Instance.PlayUiClick();
    }

    void Update()
    {
        if (hovering)
        {
            if (shakeElapsed < shakeDuration)
            {
                shakeElapsed += Time.deltaTime;
                // Linear decay from 1 to 0 over shakeDuration: at 0.14 of 0.28 s the envelope is
                // 0.5. The Max guards against a zero duration.
                float env = 1f - Mathf.Clamp01(shakeElapsed / Mathf.Max(0.0001f, shakeDuration));
                float wob = Mathf.Sin(shakeElapsed * shakeFreq) * shakeAmount * env;
                // X and Y move in opposite directions for a squash effect. With wob 0.03 and
                // hoverScale 1.12, x becomes 1.15 and y becomes 1.099 times base. Z is forced to
                // 1.
                transform.localScale = new Vector3(baseScale.x * (hoverScale + wob), baseScale.y * (hoverScale - wob * 0.7f), 1f);
            }
            else
            {
                Vector3 desired = new Vector3(baseScale.x * hoverScale, baseScale.y * hoverScale, 1f);
                // Each frame closes returnSpeed*deltaTime of the remaining gap: at 10 and 60 fps,
                // about a sixth.
                transform.localScale = Vector3.Lerp(transform.localScale, desired, Mathf.Clamp01(returnSpeed * Time.deltaTime));
            }
        }
        else
        {
            transform.localScale = Vector3.Lerp(transform.localScale, baseScale, Mathf.Clamp01(returnSpeed * Time.deltaTime));
        }
    }
}
