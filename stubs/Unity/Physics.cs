// Stand-in for Unity's physics queries: Ray, Bounds, colliders (every model here is a unit cube, so a
// collider's shape is the world axis-aligned box around its object's unit cube) and Physics.Raycast
// against the enabled colliders of active objects.
using System;
using System.Linq;

namespace UnityEngine
{
    public struct Ray
    {
        Vector3 m_Direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; m_Direction = direction.normalized; }
        public Vector3 origin { get; set; }
        public Vector3 direction { get { return m_Direction; } set { m_Direction = value.normalized; } }
    }

    public struct Bounds
    {
        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
        public Vector3 center { get; set; }
        public Vector3 size { get; set; }
        Vector3 min { get { return center - size * 0.5f; } }
        Vector3 max { get { return center + size * 0.5f; } }

        internal static readonly Bounds UnitCube = new Bounds(Vector3.zero, Vector3.one);

        /// <summary>The world box around a local box carried by a transform.</summary>
        internal static Bounds Transformed(Transform t, Bounds local)
        {
            Vector3 lo = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), hi = -lo;
            for (int i = 0; i < 8; i++)
            {
                Vector3 e = local.size * 0.5f;
                var corner = local.center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z);
                Vector3 w = t.TransformPoint(corner);
                lo = Vector3.Min(lo, w);
                hi = Vector3.Max(hi, w);
            }
            return new Bounds((lo + hi) * 0.5f, hi - lo);
        }

        /// <summary>Slab test; the distance along the ray to the box. A ray that starts inside the box
        /// (or passes it behind its origin) does not hit it, as in Unity.</summary>
        internal bool IntersectRay(Ray ray, out float distance)
        {
            float tmin = float.MinValue, tmax = float.MaxValue;
            distance = 0f;
            for (int i = 0; i < 3; i++)
            {
                float o = ray.origin[i], d = ray.direction[i], lo = min[i], hi = max[i];
                if (Math.Abs(d) < 1e-8f)
                {
                    if (o < lo || o > hi) return false;
                    continue;
                }
                float t1 = (lo - o) / d, t2 = (hi - o) / d;
                if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
                tmin = Math.Max(tmin, t1);
                tmax = Math.Min(tmax, t2);
                if (tmin > tmax) return false;
            }
            distance = tmin;
            return tmin >= 0f;
        }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public Bounds bounds { get { return Bounds.Transformed(transform, Bounds.UnitCube); } }
    }

    public class MeshCollider : Collider { }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
        public float distance { get; internal set; }
    }

    public static class Physics
    {
        /// <summary>The nearest enabled collider along the ray.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = default(RaycastHit);
            bool hit = false;
            foreach (Collider c in Object.FindObjectsOfType<Collider>().Where(c => c.enabled))
            {
                if (!c.bounds.IntersectRay(ray, out float d) || (hit && d >= hitInfo.distance)) continue;
                hit = true;
                hitInfo = new RaycastHit { collider = c, distance = d };
            }
            return hit;
        }
    }
}
