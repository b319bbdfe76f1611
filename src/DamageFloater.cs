/*
 * Spawn builds a Text object under the given canvas, hands all settings to a new DamageFloater and
 * places it once. Each Update then raises a world anchor point and reprojects it through
 * Camera.main onto the canvas. It also blends the color and alpha, shrinks the scale, and destroys
 * the object when the timer reaches lifetime.
 */
using UnityEngine;
using UnityEngine.UI;
using UIText = UnityEngine.UI.Text;

// 伤害飘字：在画布上显示被命中敌人位置的伤害数值。
// 颜色渐变：开始纯白、经过一段时间后平滑渐变成指定颜色。
// 轨迹：初始放大(bounce) -> 直线飘动(float) -> 缩放消失(fade)。
// 由 Enemy 在受击时生成；不影响任何伤害计算逻辑。
public class DamageFloater : MonoBehaviour
{
    private RectTransform rt;
    private UIText txt;
    private RectTransform canvasRect;
    /// <summary>
    /// A fixed world anchor, so the number stays over the hit point while the camera moves.
    /// </summary>
    private Vector3 worldPos;
    /// <summary>
    /// World units added upward on top of worldPos.
    /// </summary>
    private float rise;
    private float timer;

    private float floatSpeed;
    private float lifetime;
    private Color targetColor;
    private float whiteTime;
    private float colorLerpTime;
    private float endScale;

    // 生成一个 UI 伤害数字实例
    public static void Spawn(RectTransform canvasRect, Vector3 worldPos, float damage, float floatSpeed, float lifetime, int fontSize, Color color, float whiteTime, float colorLerpTime, float endScale, Font font)
    {
        if (canvasRect == null) return;
        GameObject go = new GameObject("dmg_num");
        go.transform.SetParent(canvasRect, false);
        UIText t = go.AddComponent<UIText>();
        // RoundToInt rounds halves to even: 12.5 shows as 12 and 13.5 as 14.
        t.text = Mathf.RoundToInt(damage).ToString();
        t.fontSize = fontSize;
        t.fontStyle = FontStyle.Bold;
        t.alignment = TextAnchor.MiddleCenter;
        t.color = Color.white;
        t.font = font != null ? font : Resources.GetBuiltinResource<Font>("LegacyRuntime.ttf");
        t.horizontalOverflow = HorizontalWrapMode.Overflow;
        t.verticalOverflow = VerticalWrapMode.Overflow;

        RectTransform textRect = t.GetComponent<RectTransform>();
        textRect.sizeDelta = new Vector2(100, 50);
        textRect.anchorMin = new Vector2(0.5f, 0.5f);
        textRect.anchorMax = new Vector2(0.5f, 0.5f);
        textRect.pivot = new Vector2(0.5f, 0.5f);

        DamageFloater df = go.AddComponent<DamageFloater>();
        df.rt = textRect;
        df.txt = t;
        df.canvasRect = canvasRect;
        df.worldPos = worldPos;
        df.rise = 0f;
        df.timer = 0f;
        df.floatSpeed = floatSpeed;
        df.lifetime = lifetime;
        df.targetColor = color;
        df.whiteTime = whiteTime;
        df.colorLerpTime = colorLerpTime;
        df.endScale = endScale;

        // 初始放大
        go.transform.localScale = new Vector3(1.35f, 1.35f, 1f);
        df.Place();
    }

    // 计算世界坐标对应的 UI 位置
    private void Place()
    {
        if (rt == null || canvasRect == null) return;
        Camera cam = Camera.main;
        Vector3 o = worldPos + Vector3.up * rise;
        // Without a main camera, the number sits at the screen center.
        Vector2 sp = cam != null ? (Vector2)cam.WorldToScreenPoint(o) : new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
        Vector2 lp;
        // A null camera is how this call treats a screen-space overlay canvas.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRect, sp, null, out lp);
        rt.anchoredPosition = lp;
    }

    private void Update()
    {
        timer += Time.deltaTime;
        float progress = timer / Mathf.Max(0.0001f, lifetime);
        if (progress >= 1f)
        {
            Destroy(gameObject);
            return;
        }

        // 直线向上漂浮
        rise += floatSpeed * Time.deltaTime;
        Place();

        // 颜色逻辑：
        // 1) 刚开始的 whiteTime 秒保持纯白
        // 2) 之后用 colorLerpTime 秒平滑渐变成 targetColor
        // 3) 同时整体 alpha 从 (whiteTime) 到 lifetime 渐淡化消失
        if (txt != null)
        {
            Color c;
            if (timer < whiteTime)
            {
                c = Color.white;
                c.a = 1f;
            }
            else
            {
                float lt = Mathf.Clamp01((timer - whiteTime) / Mathf.Max(0.0001f, colorLerpTime));
                c = Color.Lerp(Color.white, targetColor, lt);
                // Alpha fades over the time left after whiteTime. With lifetime 1, whiteTime 0.2
                // and colorLerpTime 0.3, at 0.6 s the color is fully targetColor and alpha is 0.5.
                float fade = Mathf.Clamp01((timer - whiteTime) / Mathf.Max(0.0001f, lifetime - whiteTime));
                c.a = 1f - fade;
            }
            txt.color = c;
        }

        // 缩放：从 1.35 过渡到 endScale
        float s = Mathf.Lerp(1.35f, endScale, Mathf.Clamp01(progress));
        transform.localScale = new Vector3(s, s, 1f);
    }
}
