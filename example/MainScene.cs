using UnityEngine;

/// <summary>
/// 场景：按 Unity 加载场景文件的方式建出脚本按名字查找的物体（主角、相机、管理器、生成器、敌人预制体）。
/// 贴图是代码生成的空白占位图。
/// </summary>
public static class MainScene
{
    public static void Load(int seed)
    {
        Random.InitState(seed);
        Engine.LoadScene(() =>
        {
            GameObject cam = new GameObject("Main Camera");
            cam.transform.position = new Vector3(0f, 0f, -10f);
            Camera c = cam.AddComponent<Camera>();
            c.orthographic = true;
            c.orthographicSize = 5f;
            cam.AddComponent<CameraFollow>();

            GameObject role = new GameObject("main_role");
            role.AddComponent<PlayerMovement>();
            role.AddComponent<PlayerBuff>();
            role.AddComponent<GunAim>();
            Child(role, "img_image", new Vector3(0f, 0f, 0f), 100, 100);
            GameObject gun = Child(role, "node_gun", Vector3.zero, 0, 0);
            Child(gun, "img_gun", new Vector3(0.3f, 0f, 0f), 60, 20);
            Child(gun, "muzzle", new Vector3(0.6f, 0f, 0f), 0, 0);
            Child(gun, "img_fire", new Vector3(0.7f, 0f, 0f), 20, 20).AddComponent<MuzzleFlash>();

            new GameObject("GameManager").AddComponent<GameManager>();
            new GameObject("node_ui");
            GameObject spawner = new GameObject("node_spawner");
            EnemySpawner enemies = spawner.AddComponent<EnemySpawner>();
            spawner.AddComponent<GameIntro>();
            new GameObject("node_drop").AddComponent<DropSpawner>();

            // 敌人预制体（资源，不在场景里），每种敌人类型共用
            GameObject enemy = new GameObject("enemy");
            enemy.AddComponent<Enemy>();
            Child(enemy, "img_enemy", Vector3.zero, 64, 64);
            Engine.KeepAsAsset(enemy);
            foreach (EnemyType t in enemies.enemyTypes) t.prefab = enemy;
        });
        // 与 Unity 一样，加载后立刻跑第一帧（各脚本的 Start 在此），玩家的输入只在它之后到达
        Engine.Step(Commands.Frame);
    }

    // 子物体；给出像素尺寸时带一张空白占位贴图（100 像素 = 1 世界单位）
    static GameObject Child(GameObject parent, string name, Vector3 localPos, int w, int h)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = localPos;
        if (w > 0)
            go.AddComponent<SpriteRenderer>().sprite = Sprite.Create(new Texture2D(w, h, TextureFormat.RGBA32, false),
                new Rect(0f, 0f, w, h), new Vector2(0.5f, 0.5f), 100f);
        return go;
    }
}
