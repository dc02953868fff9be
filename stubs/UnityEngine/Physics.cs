// Stand-in for the Unity engine's physics: axis-aligned box colliders and a raycast against them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    /// <summary>
    /// An axis-aligned box of size around transform.position + center.
    /// </summary>
    public sealed class BoxCollider : Component
    {
        internal static readonly List<BoxCollider> all = new List<BoxCollider>();

        public bool enabled = true;
        public bool isTrigger;
        public Vector3 center;
        public Vector3 size = Vector3.one;

        public BoxCollider()
        {
            all.Add(this);
        }
    }

    public static class Physics
    {
        /// <summary>
        /// True when an enabled box on a layer in layerMask lies on the ray within maxDistance; with Ignore,
        /// trigger boxes are skipped. A box holding the origin is not hit.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            Vector3 dir = direction * (1f / direction.magnitude);
            foreach (BoxCollider box in BoxCollider.all)
            {
                if (!box.enabled || (layerMask & (1 << box.gameObject.layer)) == 0) continue;
                if (box.isTrigger && queryTriggerInteraction == QueryTriggerInteraction.Ignore) continue;
                Vector3 min = box.transform.position + box.center - box.size * 0.5f;
                Vector3 max = min + box.size;
                float near = 0f, far = maxDistance;
                if (Slab(origin.x, dir.x, min.x, max.x, ref near, ref far)
                    && Slab(origin.y, dir.y, min.y, max.y, ref near, ref far)
                    && Slab(origin.z, dir.z, min.z, max.z, ref near, ref far)
                    && !Inside(origin, min, max))
                {
                    return true;
                }
            }
            return false;
        }

        private static bool Slab(float origin, float dir, float min, float max, ref float near, ref float far)
        {
            if (dir == 0f) return origin >= min && origin <= max;
            float t1 = (min - origin) / dir, t2 = (max - origin) / dir;
            near = MathF.Max(near, MathF.Min(t1, t2));
            far = MathF.Min(far, MathF.Max(t1, t2));
            return near <= far;
        }

        private static bool Inside(Vector3 p, Vector3 min, Vector3 max) =>
            p.x > min.x && p.x < max.x && p.y > min.y && p.y < max.y && p.z > min.z && p.z < max.z;
    }
}
