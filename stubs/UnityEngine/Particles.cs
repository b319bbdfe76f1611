// Stand-in for the Unity engine (not Unity's code): particle systems hold their settings, run
// for main.duration plus the longest start lifetime once played, then stop and, when
// main.stopAction says so, destroy their object.
namespace UnityEngine
{
    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }
    public enum ParticleSystemStopAction { None, Destroy }
    public enum ParticleSystemShapeType { Sphere }
    public enum ParticleSystemRenderMode { Billboard }

    public class ParticleSystem : Component
    {
        public MainModule main { get; } = new MainModule();
        public EmissionModule emission { get; } = new EmissionModule();
        public ShapeModule shape { get; } = new ShapeModule();
        public VelocityOverLifetimeModule velocityOverLifetime { get; } = new VelocityOverLifetimeModule();
        public ColorOverLifetimeModule colorOverLifetime { get; } = new ColorOverLifetimeModule();
        public SizeOverLifetimeModule sizeOverLifetime { get; } = new SizeOverLifetimeModule();

        bool playing;
        float elapsed;

        public void Play()
        {
            playing = true;
            elapsed = 0f;
        }

        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior) => playing = false;

        internal void Advance(float dt)
        {
            if (!playing || main.loop) return;
            elapsed += dt;
            if (elapsed < main.duration + main.startLifetime.constantMax) return;
            playing = false;
            if (main.stopAction == ParticleSystemStopAction.Destroy) Destroy(gameObject);
        }

        public class MainModule
        {
            public bool loop = true, playOnAwake = true;
            public float duration = 5f;
            public MinMaxCurve startLifetime = new MinMaxCurve(5f), startSpeed = new MinMaxCurve(5f), startSize = new MinMaxCurve(1f);
            public MinMaxGradient startColor = new MinMaxGradient(Color.white);
            public ParticleSystemStopAction stopAction;
        }

        public class EmissionModule
        {
            public bool enabled = true;
            public Burst[] bursts = new Burst[0];
            public void SetBursts(Burst[] bursts) => this.bursts = bursts;
        }

        public class ShapeModule
        {
            public bool enabled = true;
            public ParticleSystemShapeType shapeType;
            public float radius = 1f;
        }

        public class VelocityOverLifetimeModule
        {
            public bool enabled;
            public MinMaxCurve x, y;
        }

        public class ColorOverLifetimeModule
        {
            public bool enabled;
            public MinMaxGradient color;
        }

        public class SizeOverLifetimeModule
        {
            public bool enabled;
            public MinMaxCurve size;
        }

        public struct MinMaxCurve
        {
            public float constantMin, constantMax;
            public AnimationCurve curve;
            public MinMaxCurve(float constant) : this(constant, constant) { }
            public MinMaxCurve(float min, float max) { constantMin = min; constantMax = max; curve = null; }
            public MinMaxCurve(float multiplier, AnimationCurve curve) : this(multiplier, multiplier) { this.curve = curve; }
        }

        public struct MinMaxGradient
        {
            public Color color;
            public Gradient gradient;
            public MinMaxGradient(Color color) { this.color = color; gradient = null; }
            public MinMaxGradient(Gradient gradient) { color = Color.white; this.gradient = gradient; }
        }

        public struct Burst
        {
            public float time;
            public short count;
            public Burst(float time, short count) { this.time = time; this.count = count; }
        }
    }

    public class ParticleSystemRenderer : Renderer
    {
        public ParticleSystemRenderMode renderMode;
    }
}
