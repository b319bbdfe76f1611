/*
 * Keeps inactive objects on a static stack shared by all callers. Release parks an object far away
 * and deactivates it. Get reactivates the last object released, or returns null when the stack is
 * empty.
 */
using System.Collections.Generic;
using UnityEngine;

public static class BulletPool
{
    static readonly Stack<GameObject> pool = new Stack<GameObject>();

    public static GameObject Get()
    {
        if (pool.Count > 0)
        {
            GameObject go = pool.Pop();
            go.SetActive(true);
            return go;
        }
        // 池为空时返回空，由上层实例化
        return null;
    }

    public static void Release(GameObject go)
    {
        if (go == null) return;
        // 移到远处，防止复用时残留旧位置
        go.transform.position = new Vector3(-9999f, -9999f, 0f);
        go.SetActive(false);
        pool.Push(go);
    }
}
