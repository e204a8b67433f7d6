// Stand-in for UnityEngine.Collider, BoxCollider, SphereCollider and CapsuleCollider (Unity engine), written for this project.
namespace UnityEngine
{
    public abstract class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;
        public bool isTrigger;
        internal readonly int serial = ++serials;
        static int serials;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
        /// <summary>
        /// This stub builds the box from the shape even when the collider is disabled; Unity gives
        /// an empty box for a disabled collider or an inactive object.
        /// </summary>
        public Bounds bounds => Geo.BoundsOf(GetShape());
        public Vector3 ClosestPoint(Vector3 position) => Geo.Closest(GetShape(), position);
        internal abstract Shape GetShape();
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal override Shape GetShape()
        {
            Transform t = transform;
            Quaternion r = t.rotation;
            Vector3 s = t.lossyScale;
            return new Shape
            {
                box = true, c = t.TransformPoint(center),
                ax = r * Vector3.right, ay = r * Vector3.up, az = r * Vector3.forward,
                h = new Vector3(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y), Mathf.Abs(size.z * s.z)) * 0.5f
            };
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        internal override Shape GetShape()
        {
            Vector3 s = transform.lossyScale;
            Vector3 c = transform.TransformPoint(center);
            return new Shape { c = c, p0 = c, p1 = c, r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)) };
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2f;
        public int direction = 1;

        internal override Shape GetShape() => Geo.Capsule(transform, center, radius, height, direction);
    }

    // A collider in world space: an oriented box, or a capsule (a sphere when p0 == p1).
    internal struct Shape
    {
        public bool box;
        public Vector3 c, ax, ay, az, h;
        public Vector3 p0, p1;
        public float r;
    }

    internal static class Geo
    {
        public static Shape Capsule(Transform t, Vector3 center, float radius, float height, int direction)
        {
            Vector3 s = t.lossyScale;
            s = new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z));
            Vector3 axis = direction == 0 ? Vector3.right : direction == 2 ? Vector3.forward : Vector3.up;
            float along = direction == 0 ? s.x : direction == 2 ? s.z : s.y;
            float across = direction == 0 ? Mathf.Max(s.y, s.z) : direction == 2 ? Mathf.Max(s.x, s.y) : Mathf.Max(s.x, s.z);
            float r = radius * across;
            float half = Mathf.Max(0f, height * along * 0.5f - r);
            Vector3 c = t.TransformPoint(center);
            Vector3 a = t.rotation * axis;
            return new Shape { c = c, p0 = c - a * half, p1 = c + a * half, r = r };
        }

        static Vector3 ToLocal(Shape b, Vector3 p)
        {
            Vector3 d = p - b.c;
            return new Vector3(Vector3.Dot(d, b.ax), Vector3.Dot(d, b.ay), Vector3.Dot(d, b.az));
        }

        static Vector3 ToWorld(Shape b, Vector3 l) => b.c + b.ax * l.x + b.ay * l.y + b.az * l.z;

        public static Vector3 OnSegment(Vector3 a, Vector3 b, Vector3 p)
        {
            Vector3 ab = b - a;
            float len2 = ab.sqrMagnitude;
            return len2 < 1e-12f ? a : a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / len2);
        }

        public static Vector3 Closest(Shape s, Vector3 p)
        {
            if (s.box)
            {
                Vector3 l = ToLocal(s, p);
                return ToWorld(s, new Vector3(Mathf.Clamp(l.x, -s.h.x, s.h.x), Mathf.Clamp(l.y, -s.h.y, s.h.y), Mathf.Clamp(l.z, -s.h.z, s.h.z)));
            }
            Vector3 q = OnSegment(s.p0, s.p1, p);
            Vector3 v = p - q;
            return v.sqrMagnitude <= s.r * s.r ? p : q + v.normalized * s.r;
        }

        public static float Distance(Shape s, Vector3 p) => (Closest(s, p) - p).magnitude;

        public static Bounds BoundsOf(Shape s)
        {
            if (s.box)
            {
                Vector3 e = new Vector3(
                    Mathf.Abs(s.ax.x) * s.h.x + Mathf.Abs(s.ay.x) * s.h.y + Mathf.Abs(s.az.x) * s.h.z,
                    Mathf.Abs(s.ax.y) * s.h.x + Mathf.Abs(s.ay.y) * s.h.y + Mathf.Abs(s.az.y) * s.h.z,
                    Mathf.Abs(s.ax.z) * s.h.x + Mathf.Abs(s.ay.z) * s.h.y + Mathf.Abs(s.az.z) * s.h.z);
                return new Bounds(s.c, e * 2f);
            }
            Bounds b = new Bounds(s.p0, Vector3.zero);
            b.Encapsulate(s.p1);
            b.Expand(s.r * 2f);
            return b;
        }

        // Ray (unit direction) against a shape; a ray starting inside the shape does not hit it.
        public static bool Ray(Shape s, Vector3 o, Vector3 d, out float t, out Vector3 n)
        {
            t = 0f; n = Vector3.zero;
            if (s.box)
            {
                Vector3 lo = ToLocal(s, o), ld = new Vector3(Vector3.Dot(d, s.ax), Vector3.Dot(d, s.ay), Vector3.Dot(d, s.az));
                float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
                int axis = -1; float sign = 0f;
                for (int i = 0; i < 3; i++)
                {
                    float oi = i == 0 ? lo.x : i == 1 ? lo.y : lo.z, di = i == 0 ? ld.x : i == 1 ? ld.y : ld.z, hi = i == 0 ? s.h.x : i == 1 ? s.h.y : s.h.z;
                    if (Mathf.Abs(di) < 1e-9f) { if (Mathf.Abs(oi) > hi) return false; continue; }
                    float t1 = (-hi - oi) / di, t2 = (hi - oi) / di;
                    if (t1 > t2) (t1, t2) = (t2, t1);
                    if (t1 > tmin) { tmin = t1; axis = i; sign = di > 0 ? -1f : 1f; }
                    if (t2 < tmax) tmax = t2;
                    if (tmin > tmax) return false;
                }
                if (axis < 0 || tmin < 0f) return false;
                t = tmin;
                n = (axis == 0 ? s.ax : axis == 1 ? s.ay : s.az) * sign;
                return true;
            }
            if ((OnSegment(s.p0, s.p1, o) - o).sqrMagnitude <= s.r * s.r) return false;
            float best = float.PositiveInfinity;
            if (RaySphere(s.p0, s.r, o, d, out float ts)) best = ts;
            if (RaySphere(s.p1, s.r, o, d, out ts) && ts < best) best = ts;
            Vector3 ab = s.p1 - s.p0;
            float len = ab.magnitude;
            if (len > 1e-6f)
            {
                Vector3 a = ab / len, m = o - s.p0;
                Vector3 dd = d - a * Vector3.Dot(d, a), mm = m - a * Vector3.Dot(m, a);
                float A = Vector3.Dot(dd, dd), B = 2f * Vector3.Dot(dd, mm), C = Vector3.Dot(mm, mm) - s.r * s.r;
                float disc = B * B - 4f * A * C;
                if (A > 1e-12f && disc >= 0f)
                {
                    float tc = (-B - Mathf.Sqrt(disc)) / (2f * A);
                    float along = Vector3.Dot(m + d * tc, a);
                    if (tc >= 0f && along >= 0f && along <= len && tc < best) best = tc;
                }
            }
            if (float.IsPositiveInfinity(best)) return false;
            t = best;
            Vector3 p = o + d * t;
            n = (p - OnSegment(s.p0, s.p1, p)).normalized;
            return true;
        }

        static bool RaySphere(Vector3 c, float r, Vector3 o, Vector3 d, out float t)
        {
            t = 0f;
            Vector3 m = o - c;
            float b = Vector3.Dot(m, d), cc = Vector3.Dot(m, m) - r * r;
            if (cc > 0f && b > 0f) return false;
            float disc = b * b - cc;
            if (disc < 0f) return false;
            t = Mathf.Max(0f, -b - Mathf.Sqrt(disc));
            return true;
        }

        // Smallest distance from the segment a-b to a shape's core (box, or the capsule's segment): convex in the
        // segment parameter, so a ternary search finds it.
        static float SegmentDistance(Vector3 a, Vector3 b, Shape s)
        {
            float Dist(float u)
            {
                Vector3 p = a + (b - a) * u;
                return s.box ? (Closest(s, p) - p).magnitude : (OnSegment(s.p0, s.p1, p) - p).magnitude;
            }
            if ((b - a).sqrMagnitude < 1e-12f) return Dist(0f);
            float lo = 0f, hi = 1f;
            for (int i = 0; i < 40; i++)
            {
                float m1 = lo + (hi - lo) / 3f, m2 = hi - (hi - lo) / 3f;
                if (Dist(m1) <= Dist(m2)) hi = m2; else lo = m1;
            }
            return Dist((lo + hi) * 0.5f);
        }

        public static bool Overlap(Shape a, Shape b)
        {
            if (!a.box) return SegmentDistance(a.p0, a.p1, b) <= a.r + (b.box ? 0f : b.r) + 1e-5f;
            if (!b.box) return SegmentDistance(b.p0, b.p1, a) <= b.r + 1e-5f;
            Vector3[] A = { a.ax, a.ay, a.az }, B = { b.ax, b.ay, b.az };
            Vector3 d = b.c - a.c;
            bool Separated(Vector3 l)
            {
                if (l.sqrMagnitude < 1e-10f) return false;
                float ra = a.h.x * Mathf.Abs(Vector3.Dot(a.ax, l)) + a.h.y * Mathf.Abs(Vector3.Dot(a.ay, l)) + a.h.z * Mathf.Abs(Vector3.Dot(a.az, l));
                float rb = b.h.x * Mathf.Abs(Vector3.Dot(b.ax, l)) + b.h.y * Mathf.Abs(Vector3.Dot(b.ay, l)) + b.h.z * Mathf.Abs(Vector3.Dot(b.az, l));
                return Mathf.Abs(Vector3.Dot(d, l)) > ra + rb + 1e-5f * l.magnitude;
            }
            for (int i = 0; i < 3; i++)
            {
                if (Separated(A[i]) || Separated(B[i])) return false;
                for (int j = 0; j < 3; j++) if (Separated(Vector3.Cross(A[i], B[j]))) return false;
            }
            return true;
        }
    }
}
