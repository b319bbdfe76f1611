// Stand-in for the Unity engine (not Unity's code): time, screen, input, random numbers, logging,
// inspector attributes and resources. Input and Screen are set by the host.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
    }

    public static class Input
    {
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static bool button0;

        public static Vector3 mousePosition { get; set; }
        /// <summary>Set by the host for one frame; the engine clears it at the frame's end.</summary>
        public static Vector2 mouseScrollDelta { get; set; }

        public static float GetAxisRaw(string axisName) => axes.TryGetValue(axisName, out float v) ? v : 0f;
        public static bool GetMouseButton(int button) => button == 0 && button0;

        public static void SetAxisRaw(string axisName, float value) => axes[axisName] = value;
        public static void SetMouseButton(int button, bool down) { if (button == 0) button0 = down; }

        internal static void Reset()
        {
            axes.Clear();
            button0 = false;
            mousePosition = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f);
            mouseScrollDelta = Vector2.zero;
        }
    }

    public static class Random
    {
        static System.Random rng = new System.Random();

        public static void InitState(int seed) => rng = new System.Random(seed);
        public static float value => (float)rng.NextDouble();
        public static float Range(float min, float max) => min + value * (max - min);

        public static Vector2 insideUnitCircle
        {
            get
            {
                float angle = value * Mathf.PI * 2f, r = (float)Math.Sqrt(value);
                return new Vector2(Mathf.Cos(angle) * r, Mathf.Sin(angle) * r);
            }
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogWarning(object message) => Console.Error.WriteLine("warning: " + message);
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }

    public class Font : Object
    {
        public Font(string name) { this.name = name; }
    }

    public enum FontStyle { Normal, Bold }
    public enum TextAnchor { MiddleCenter }
    public enum HorizontalWrapMode { Wrap, Overflow }
    public enum VerticalWrapMode { Truncate, Overflow }

    /// <summary>Reads the placeholder files under Resources/ beside the binaries.</summary>
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            Object loaded = null;
            if (typeof(T) == typeof(Sprite) && File.Exists(file + ".png"))
            {
                // A PNG's width and height stand big-endian at bytes 16 and 20; 100 pixels a unit.
                byte[] png = File.ReadAllBytes(file + ".png");
                int w = BigEndian(png, 16), h = BigEndian(png, 20);
                loaded = Sprite.Create(new Texture2D(w, h, TextureFormat.RGBA32, false), new Rect(0f, 0f, w, h), new Vector2(0.5f, 0.5f), 100f);
            }
            else if (typeof(T) == typeof(AudioClip) && File.Exists(file + ".wav"))
                loaded = new AudioClip { length = WavSeconds(File.ReadAllBytes(file + ".wav")) };
            if (loaded != null) loaded.name = Path.GetFileName(path);
            return (T)loaded;
        }

        public static T GetBuiltinResource<T>(string path) where T : Object
            => typeof(T) == typeof(Font) ? (T)(Object)new Font(path) : null;

        static int BigEndian(byte[] b, int at) => b[at] << 24 | b[at + 1] << 16 | b[at + 2] << 8 | b[at + 3];

        // Walks the RIFF chunks: the data chunk's size over the fmt chunk's bytes a second.
        static float WavSeconds(byte[] wav)
        {
            int byteRate = 0, dataSize = 0;
            for (int at = 12; at + 8 <= wav.Length; at += 8 + BitConverter.ToInt32(wav, at + 4))
            {
                string id = Encoding.ASCII.GetString(wav, at, 4);
                if (id == "fmt ") byteRate = BitConverter.ToInt32(wav, at + 16);
                else if (id == "data") dataSize = BitConverter.ToInt32(wav, at + 4);
            }
            return byteRate > 0 ? (float)dataSize / byteRate : 0f;
        }
    }
}
