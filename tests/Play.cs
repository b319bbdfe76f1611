using System;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Plays the example's scene through the example's own commands, as a player types them.</summary>
static class Play
{
    public static GameObject Role => GameObject.Find("main_role");
    public static PlayerBuff Buff => Role.GetComponent<PlayerBuff>();
    public static GunAim Gun => Role.GetComponent<GunAim>();
    public static float Size => Camera.main.orthographicSize;

    public static void Load() => MainScene.Load(1);

    /// <summary>Loads the scene, clicks the start button first thing and waits out the intro.</summary>
    public static void Begin()
    {
        Load();
        Do("click btn_start");
        Assert.Contains("get_more_buff", Sounds());
        Do("wait 1.1");
        Assert.True(GameIntro.Instance.CanControl);
        Engine.SpeakerLog.Clear();
    }

    public static void Do(params string[] commands)
    {
        foreach (string c in commands) Assert.True(Commands.Run(c), c);
    }

    public static void Frames(int n)
    {
        for (; n > 0; n--) Engine.Step(Commands.Frame);
    }

    /// <summary>Runs frames until done holds, for at most limit seconds.</summary>
    public static bool Until(Func<bool> done, float limit = 10f)
    {
        for (int n = Mathf.RoundToInt(limit / Commands.Frame); n > 0 && !done(); n--) Engine.Step(Commands.Frame);
        return done();
    }

    public static T[] All<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectsOfType<T>();

    public static T Get<T>(string name) => GameObject.Find(name).GetComponent<T>();

    /// <summary>The clips played since the last call.</summary>
    public static string[] Sounds()
    {
        string[] played = Engine.SpeakerLog.Select(p => p.clip).ToArray();
        Engine.SpeakerLog.Clear();
        return played;
    }

    public static void NoEnemies() => Get<EnemySpawner>("node_spawner").enabled = false;

    /// <summary>An enemy cloned from the spawner's prefab as the spawner places it, standing still; the spawner stops.</summary>
    public static Enemy Spawn(float x, float y, float hp)
    {
        EnemySpawner spawner = Get<EnemySpawner>("node_spawner");
        NoEnemies();
        Enemy e = UnityEngine.Object.Instantiate(spawner.enemyTypes[0].prefab, new Vector3(x, y, 0f), Quaternion.identity, spawner.transform).GetComponent<Enemy>();
        e.hp = hp;
        e.moveSpeed = 0f;
        return e;
    }

    public static void Clear<T>() where T : Component
    {
        foreach (T c in All<T>()) UnityEngine.Object.Destroy(c.gameObject);
        Frames(1);
    }

    public static void WalkTo(Pickup k)
    {
        Assert.True(Until(() =>
        {
            if (k == null) return true;
            Vector2 d = ((Vector2)(k.transform.position - Role.transform.position)).normalized;
            Do(FormattableString.Invariant($"move {d.x} {d.y}"));
            return false;
        }));
        Do("move 0 0");
    }

    public static float Angle(Transform t) => Mathf.Atan2(t.right.y, t.right.x) * Mathf.Rad2Deg;

    public static float Distance(Component a, Vector3 b) => Vector2.Distance(a.transform.position, b);

    public static Color Colour(Component c, string child) => c.transform.Find(child).GetComponent<SpriteRenderer>().color;
}
