using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 宿主：加载场景，每条命令跑若干 1/60 秒的帧，并在每条命令后打印一行状态（全部读自游戏自己的物体）。
/// </summary>
public static class Commands
{
    public const float Frame = 1f / 60f;
    public const string Usage = "commands: wait S | move X Y | aim X Y | fire on|off | wheel N | hover NAME | leave NAME | click NAME | preset N | look | quit";

    /// <summary>Runs one command line; false (and nothing changed) when it is unknown or malformed.</summary>
    public static bool Run(string line)
    {
        string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0) return false;
        switch (w[0])
        {
            case "wait" when w.Length == 2 && Number(w[1], out float s) && s >= 0f:
                for (int i = Mathf.RoundToInt(s / Frame); i > 0; i--) Engine.Step(Frame);
                return true;
            case "move" when w.Length == 3 && Number(w[1], out float x) && Number(w[2], out float y) && Mathf.Abs(x) <= 1f && Mathf.Abs(y) <= 1f:
                Input.SetAxisRaw("Horizontal", x);
                Input.SetAxisRaw("Vertical", y);
                return true;
            case "aim" when w.Length == 3 && Number(w[1], out float ax) && Number(w[2], out float ay):
                Input.mousePosition = Camera.main.WorldToScreenPoint(new Vector3(ax, ay, 0f));
                return true;
            case "fire" when w.Length == 2 && (w[1] == "on" || w[1] == "off"):
                Input.SetMouseButton(0, w[1] == "on");
                return true;
            case "wheel" when w.Length == 2 && Number(w[1], out float n):
                Input.mouseScrollDelta = new Vector2(0f, n);
                Engine.Step(Frame);
                return true;
            case "hover" when w.Length == 2 && GameObject.Find(w[1]) is GameObject over:
                Engine.Pointer<IPointerEnterHandler>(over, (h, e) => h.OnPointerEnter(e));
                return true;
            case "leave" when w.Length == 2 && GameObject.Find(w[1]) is GameObject left:
                Engine.Pointer<IPointerExitHandler>(left, (h, e) => h.OnPointerExit(e));
                return true;
            case "click" when w.Length == 2 && GameObject.Find(w[1]) is GameObject clicked:
                Engine.Pointer<IPointerClickHandler>(clicked, (h, e) => h.OnPointerClick(e));
                return true;
            case "preset" when w.Length == 2 && int.TryParse(w[1], out int p):
                GameManager.Instance.activePreset = p;
                return true;
            case "look" when w.Length == 1:
                foreach (Enemy e in UnityEngine.Object.FindObjectsOfType<Enemy>()) Console.WriteLine($"  enemy {e.transform.position} hp={e.hp:0.##}");
                foreach (Pickup k in UnityEngine.Object.FindObjectsOfType<Pickup>()) Console.WriteLine($"  pickup {k.type} {k.transform.position}");
                foreach (Bullet b in UnityEngine.Object.FindObjectsOfType<Bullet>()) Console.WriteLine($"  bullet {b.transform.position}");
                return true;
        }
        return false;
    }

    /// <summary>GameUI's health dots, filled (●) or empty (○).</summary>
    public static string Dots()
    {
        GameObject dots = GameObject.Find("node_health");
        return dots == null ? "" : string.Concat(dots.transform.Cast<Transform>()
            .Select(d => d.GetComponent<Image>().color == GameUI.Instance.healthFullColor ? '●' : '○'));
    }

    static bool Number(string s, out float v) => float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out v) && float.IsFinite(v);

    /// <summary>One line: time, control, camera, player, health, buffs, counts, panels, damage numbers, sounds since the last line.</summary>
    public static string Status()
    {
        Camera cam = Camera.main;
        GameObject role = GameObject.Find("main_role");
        PlayerBuff pb = role != null ? role.GetComponent<PlayerBuff>() : null;
        StringBuilder s = new StringBuilder();
        s.Append($"t={Time.time:0.00} control={(GameIntro.Instance != null && GameIntro.Instance.CanControl ? "on" : "off")}");
        s.Append($" cam=({cam.transform.position.x:0.00}, {cam.transform.position.y:0.00}) size={cam.orthographicSize:0.00}");
        if (pb != null)
        {
            s.Append($" player=({role.transform.position.x:0.00}, {role.transform.position.y:0.00}) health={pb.Health}/{pb.maxHealth}");
            string buffs = string.Join(",", new[] { ("FireSpeed", pb.FireSpeedRemaining), ("Spread", pb.SpreadRemaining), ("Explosion", pb.ExplosionRemaining), ("Homing", pb.HomingRemaining) }
                .Where(b => b.Item2 > 0f).Select(b => $"{b.Item1}:{b.Item2:0.0}s"));
            s.Append($" buffs=[{buffs}]");
        }
        s.Append(" dots=" + Dots());
        s.Append($" enemies={UnityEngine.Object.FindObjectsOfType<Enemy>().Length} pickups={UnityEngine.Object.FindObjectsOfType<Pickup>().Length} bullets={UnityEngine.Object.FindObjectsOfType<Bullet>().Length}");
        s.Append($" ui=[{string.Join(",", new[] { "node_menu", "node_fail" }.Where(n => GameObject.Find(n) != null))}]");
        s.Append($" damage=[{string.Join(",", UnityEngine.Object.FindObjectsOfType<DamageFloater>().Select(d => d.GetComponent<Text>().text))}]");
        s.Append($" sounds=[{string.Join(",", Engine.SpeakerLog.Select(p => p.volume == 1f ? p.clip : $"{p.clip}@{p.volume:0.##}"))}]");
        Engine.SpeakerLog.Clear();
        return s.ToString();
    }
}

public static class Program
{
    public static int Main(string[] args)
    {
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Console.OutputEncoding = Encoding.UTF8;
        int seed = 1;
        if (args.Length == 2 && args[0] == "--seed" && int.TryParse(args[1], out int given)) seed = given;
        else if (args.Length > 0)
        {
            Console.Error.WriteLine("usage: dotnet run --project example [-- --seed N]");
            return 2;
        }
        MainScene.Load(seed);
        Console.WriteLine(Commands.Usage);
        Console.WriteLine(Commands.Status());
        string line;
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            if (!Commands.Run(line)) Console.WriteLine(Commands.Usage);
            Console.WriteLine(Commands.Status());
        }
        return 0;
    }
}
