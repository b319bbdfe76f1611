/*
 * A collectible that spins, counts down its lifetime, and passes its type and color to the
 * player's GunAim when the player comes within pickRadius. Init must be called after the component
 * is added, because it sets the lifetime, creates the renderer with the shared triangle sprite,
 * and finds the player by the object name main_role. Once life runs out, Update switches to a
 * shrink phase and destroys the object when that phase ends.
 */
using UnityEngine;

/// <summary>
/// 子弹拾取物。视觉为程序生成的实心白三角（按补给品颜色染色），持续自转。
/// 主角走近进入半径即被「拾取」；未拾取则存活 life 秒后缩小消失。
/// </summary>
public class Pickup : MonoBehaviour
{
    [Tooltip("补给品显示尺寸（世界单位，边长）")]
    public float pickupScale = 0.5f;

    [Tooltip("拾取判定半径（玩家中心到补给品中心的距离）。主角较大(世界约5)，默认 3 才能稳定捡到")]
    public float pickRadius = 3f;

    [Tooltip("消失缩小动画时长（秒）")]
    public float vanishDuration = 0.3f;

    public PickupType type;

    SpriteRenderer sr;
    static Sprite triangleSprite;
    Transform player;
    float life;
    float vanish;
    Color pickupColor = Color.white;

    public void Init(PickupType t, float lifeTime, Color color, float pickRadius)
    {
        // The pickRadius argument overrides the Inspector value.
        type = t; life = lifeTime; this.pickRadius = pickRadius; pickupColor = color; vanish = 0f;
        if (sr == null) sr = gameObject.AddComponent<SpriteRenderer>();
        sr.sprite = CreateTriangleSprite();
        sr.color = color;
        sr.sortingOrder = 2;
        transform.localScale = new Vector3(pickupScale, pickupScale, 1f);
        GameObject main = GameObject.Find("main_role");
        if (main != null) player = main.transform;
        Debug.Log($"[Pickup] Init type={t} main_role找到={main != null} player指针={player != null}");
    }

    void Update()
    {
        // 持续自转
        transform.Rotate(0f, 0f, 120f * Time.deltaTime);

        if (vanish > 0f)
        {
            vanish -= Time.deltaTime;
            // Scale follows the remaining share of vanishDuration, with a floor of 0.01; for
            // example, scale 0.5 with 0.15 of 0.3 s left gives 0.25. The early return means a
            // shrinking pickup can no longer be collected.
            float s = Mathf.Max(0.01f, pickupScale * Mathf.Max(0f, vanish / Mathf.Max(0.0001f, vanishDuration)));
            transform.localScale = new Vector3(s, s, 1f);
            if (vanish <= 0f) Destroy(gameObject);
            return;
        }

        // 存活计时；到期开始消失
        life -= Time.deltaTime;
        if (life <= 0f) { vanish = vanishDuration; return; }

        // 玩家进入范围即算拾取
        if (player != null)
        {
            // Distance is measured in the XY plane only, so z is ignored.
            float d = Vector2.Distance(player.position, transform.position);
            if (d <= pickRadius)
            {
                // GunAim is looked up on the player object or its parents.
                GunAim g = player.GetComponentInParent<GunAim>();
                Debug.Log($"[Pickup] 拾取触发 type={type} d={d:F2} 找到GunAim={g != null} 调用ApplyPickup");
                if (g != null) g.ApplyPickup(type, pickupColor);
                Destroy(gameObject);
            }
        }
    }

    // 程序化生成实心白三角（无边框），400×400 纹理。
    // 逐行计算左右斜边范围，边缘 3px 内做抗锯齿过渡。
    static Sprite CreateTriangleSprite()
    {
        // The texture is built once and shared by every pickup.
        if (triangleSprite != null) return triangleSprite;

        int px = 400;
        Texture2D tex = new Texture2D(px, px, TextureFormat.RGBA32, false);
        tex.filterMode = FilterMode.Bilinear;
        Color[] pixels = new Color[px * px];

        float centerX = (px - 1) / 2f;
        float top = 8f;
        float bottom = px - 8f;

        for (int y = 0; y < px; y++)
            for (int x = 0; x < px; x++)
            {
                // Texture row 0 is the bottom, so the apex sits near the bottom edge at row 8 and
                // the base spans the full width at row 392.
                if (y < top || y > bottom) continue;  // 透明（在三角上下范围之外）

                // 这一行到三角尖端的相对距离 k=(y-top)/(bottom-top)
                float k = (y - top) / (bottom - top);
                float span = px / 2f * k;       // 这一行向两侧均等伸出的宽度
                float leftBound = centerX - span;
                float rightBound = centerX + span;
                // 水平在两斜边之间即为填色
                if (x < leftBound || x > rightBound) continue;

                // 距离各边的距离 → 边缘 3px 内产生抗锯齿过渡
                float db = Mathf.Min(new float[] { x - leftBound, rightBound - x, y - top, bottom - y });
                float alpha = db < 3f ? Mathf.Max(0f, Mathf.Min(1f, db / 3f)) : 1f;
                pixels[y * px + x] = new Color(1f, 1f, 1f, alpha);
            }

        tex.SetPixels(pixels);
        tex.Apply();
        // 纹理是 px×px 正方形，sprite 也 1:1
        triangleSprite = Sprite.Create(tex, new Rect(0, 0, px, px), new Vector2(0.5f, 0.5f), px);
        return triangleSprite;
    }

}
