/*
 * Moves the player each frame from raw axis input at moveSpeed, skipping movement while GameIntro
 * blocks control or PlayerBuff reports death.
 */
using UnityEngine;
public class PlayerMovement : MonoBehaviour
{
    [Tooltip("移动速度（世界单位/秒）；当前降到主角原始速度的 20%")]
    public float moveSpeed = 1f;

    void Update()
    {
        if (GameIntro.Instance != null && !GameIntro.Instance.CanControl) return;
        PlayerBuff pb = GetComponent<PlayerBuff>();
        if (pb != null && pb.Dead) return;              // 死后不可移动
        float x = Input.GetAxisRaw("Horizontal"); // 横向 -1..1
        float y = Input.GetAxisRaw("Vertical");   // 纵向 -1..1
        Vector2 dir = new Vector2(x, y);
        // A diagonal input has length √2, so it is normalized to keep the speed at moveSpeed.
        if (dir.sqrMagnitude > 1f) dir.Normalize();
        transform.position += (Vector3)(dir * moveSpeed * Time.deltaTime);
    }
}

public enum PickupType { FireSpeed, Spread, Explosion, Homing }
