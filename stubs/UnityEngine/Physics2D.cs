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

        /// <summary>A collider's outline this frame, with a circle around it and one inside it.</summary>
        internal sealed class Shape
        {
            public readonly Vector2[] corners;
            public readonly List<Vector2> normals = new List<Vector2>();   // unit edge normals
            public readonly Vector2 center;
            public readonly float outer, inner;

            public Shape(Collider2D c)
            {
                corners = c.Outline(out center, out outer);
                inner = outer;
                if (corners == null) return;
                for (int i = 0; i < corners.Length; i++)
                {
                    Vector2 edge = corners[(i + 1) % corners.Length] - corners[i];
                    if (edge.sqrMagnitude <= 1e-12f) continue;
                    Vector2 n = new Vector2(-edge.y, edge.x).normalized;
                    normals.Add(n);
                    inner = Mathf.Min(inner, Mathf.Abs(Vector2.Dot(n, center - corners[i])));
                }
            }

            public bool Empty => corners != null && corners.Length < 3;

            public void Project(Vector2 axis, out float min, out float max)
            {
                if (corners == null)
                {
                    float m = Vector2.Dot(center, axis);
                    min = m - outer;
                    max = m + outer;
                    return;
                }
                min = float.MaxValue;
                max = float.MinValue;
                foreach (Vector2 p in corners)
                {
                    float m = Vector2.Dot(p, axis);
                    min = Mathf.Min(min, m);
                    max = Mathf.Max(max, m);
                }
            }
        }

        // Apart when the outer circles are, together when the inner circles meet; otherwise
        // separating axes: some edge normal (or, for a circle, the line to the polygon's nearest
        // corner) keeps the two projections apart.
        internal static bool Overlap(Shape a, Shape b)
        {
            if (a.Empty || b.Empty) return false;
            float d = (a.center - b.center).magnitude;
            if (d > a.outer + b.outer) return false;
            if (d <= a.inner + b.inner) return true;
            if (a.corners == null) (a, b) = (b, a);
            IEnumerable<Vector2> axes = b.corners != null ? a.normals.Concat(b.normals)
                : a.normals.Append((b.center - a.corners.OrderBy(p => (p - b.center).sqrMagnitude).First()).normalized);
            foreach (Vector2 n in axes)
            {
                a.Project(n, out float minA, out float maxA);
                b.Project(n, out float minB, out float maxB);
                if (maxA < minB || maxB < minA) return false;
            }
            return true;
        }

        // The circle around a polygon, from the mean of its corners.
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
