// Stand-in for the Unity engine (not Unity's code): 2D bodies and colliders. There is no
// simulation; the engine tests trigger overlaps in world space, with the objects' scale.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum RigidbodyType2D { Dynamic, Kinematic }

    public class Rigidbody2D : Component
    {
        public RigidbodyType2D bodyType;
        public float gravityScale = 1f;
        public Vector2 velocity;
        public float angularVelocity;
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;

        internal bool HasBody => GetComponentInParent<Rigidbody2D>() != null;

        /// <summary>The outline in world space: a convex polygon, or null for a circle.</summary>
        internal abstract Vector2[] Outline(out Vector2 center, out float radius);

        internal Vector2 World(Vector2 local) => transform.TransformPoint(local);

        // Separating axes: the shapes overlap unless some edge normal (or, for a circle, the
        // line to the polygon's nearest corner) keeps their projections apart.
        internal static bool Overlap(Collider2D a, Collider2D b)
        {
            Vector2[] pa = a.Outline(out Vector2 ca, out float ra), pb = b.Outline(out Vector2 cb, out float rb);
            if ((ca - cb).magnitude > ra + rb) return false;
            if (pa == null && pb == null) return true;
            if (pa == null) { (pa, pb, ca, cb, ra, rb) = (pb, pa, cb, ca, rb, ra); }
            if (pa.Length < 3) return false;
            List<Vector2> axes = Normals(pa);
            if (pb != null) axes.AddRange(Normals(pb));
            else axes.Add(pa.OrderBy(p => (p - cb).sqrMagnitude).First() - cb);
            foreach (Vector2 axis in axes.Where(n => n.sqrMagnitude > 1e-12f).Select(n => n.normalized))
            {
                float minA = pa.Min(p => Vector2.Dot(p, axis)), maxA = pa.Max(p => Vector2.Dot(p, axis));
                float minB = pb == null ? Vector2.Dot(cb, axis) - rb : pb.Min(p => Vector2.Dot(p, axis));
                float maxB = pb == null ? Vector2.Dot(cb, axis) + rb : pb.Max(p => Vector2.Dot(p, axis));
                if (maxA < minB || maxB < minA) return false;
            }
            return true;
        }

        static List<Vector2> Normals(Vector2[] pts)
            => pts.Select((p, i) => { Vector2 e = pts[(i + 1) % pts.Length] - p; return new Vector2(-e.y, e.x); }).ToList();

        // The bounding circle of a polygon, for a quick first test.
        protected static Vector2[] Around(Vector2[] pts, out Vector2 center, out float radius)
        {
            Vector2 c = pts.Length == 0 ? Vector2.zero : pts.Aggregate(Vector2.zero, (s, p) => s + p) / pts.Length;
            center = c;
            radius = pts.Length == 0 ? 0f : pts.Max(p => (p - c).magnitude);
            return pts;
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override Vector2[] Outline(out Vector2 center, out float r)
        {
            Vector3 s = transform.lossyScale;
            center = transform.position;
            r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y));
            return null;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        internal override Vector2[] Outline(out Vector2 center, out float radius)
        {
            float hx = size.x * 0.5f, hy = size.y * 0.5f;
            return Around(new[] { World(new Vector2(-hx, -hy)), World(new Vector2(hx, -hy)), World(new Vector2(hx, hy)), World(new Vector2(-hx, hy)) }, out center, out radius);
        }
    }

    public class PolygonCollider2D : Collider2D
    {
        Vector2[] path = new Vector2[0];

        public void SetPath(int index, Vector2[] points)
        {
            if (index == 0) path = (Vector2[])points.Clone();
        }

        internal override Vector2[] Outline(out Vector2 center, out float radius)
            => Around(path.Select(World).ToArray(), out center, out radius);
    }
}
