// Stand-in for UnityEngine's Collider and BoxCollider (Unity 4 API): ray tests against the box in world space.
using System;

namespace UnityEngine
{
    public abstract class Collider : Component
    {
        public bool enabled { get; set; } = true;

        /// <summary>
        /// Only distance, point and collider are filled in here, whereas Unity also fills the
        /// surface normal and the other hit fields.
        /// </summary>
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
        {
            hitInfo = new RaycastHit();
            float t;
            if (!enabled || !gameObject.activeInHierarchy || !Hit(ray, out t) || t > distance) return false;
            hitInfo.distance = t;
            hitInfo.point = ray.GetPoint(t);
            hitInfo.collider = this;
            return true;
        }

        internal abstract bool Hit(Ray ray, out float distance);
    }

    public sealed class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        public Vector3 extents { get { return size * 0.5f; } set { size = value * 2f; } }

        // Slab test in the collider's local space; the ray parameter stays a world distance.
        internal override bool Hit(Ray ray, out float distance)
        {
            Vector3 o = transform.InverseTransformPoint(ray.origin);
            Vector3 d = transform.InverseTransformPoint(ray.origin + ray.direction) - o;
            Vector3 min = center - Abs(size) * 0.5f, max = center + Abs(size) * 0.5f;
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            distance = 0;
            for (int i = 0; i < 3; i++)
            {
                float oi = Get(o, i), di = Get(d, i), lo = Get(min, i), hi = Get(max, i);
                if (Math.Abs(di) < 1e-9f)
                {
                    if (oi < lo - 1e-4f || oi > hi + 1e-4f) return false;
                    continue;
                }
                float t1 = (lo - oi) / di, t2 = (hi - oi) / di;
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            if (near > far + 1e-4f || far < 0) return false;
            distance = Math.Max(near, 0f);
            return true;
        }

        static Vector3 Abs(Vector3 v) { return new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z)); }
        static float Get(Vector3 v, int i) { return i == 0 ? v.x : i == 1 ? v.y : v.z; }
    }
}
