// Stand-in for Unity's 3D physics queries: Physics.Raycast against the triangles of MeshColliders.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Behaviour
    {
        internal static readonly List<Collider> enabledColliders = new List<Collider>();

        void OnEnable() => enabledColliders.Add(this);
        void OnDisable() => enabledColliders.Remove(this);

        /// <summary>Distance along the local ray to the nearest hit, or infinity.</summary>
        internal virtual float Raycast(Vector3 origin, Vector3 direction) => float.PositiveInfinity;
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;

        /// <summary>Both faces of each triangle are hit (Moller-Trumbore).</summary>
        internal override float Raycast(Vector3 origin, Vector3 direction)
        {
            float nearest = float.PositiveInfinity;
            if (sharedMesh == null) return nearest;
            Vector3[] v = sharedMesh.vertices;
            int[] tri = sharedMesh.triangles;
            // Unity misses back faces of a MeshCollider unless Physics.queriesHitBackfaces is set,
            // but this test never checks which side the ray comes from.
            for (int i = 0; i + 2 < tri.Length; i += 3)
            {
                Vector3 e1 = v[tri[i + 1]] - v[tri[i]], e2 = v[tri[i + 2]] - v[tri[i]];
                Vector3 p = Vector3.Cross(direction, e2);
                float det = Vector3.Dot(e1, p);
                if (Mathf.Abs(det) < 1e-8f) continue;
                Vector3 s = origin - v[tri[i]];
                float u = Vector3.Dot(s, p) / det;
                Vector3 q = Vector3.Cross(s, e1);
                float w = Vector3.Dot(direction, q) / det;
                float t = Vector3.Dot(e2, q) / det;
                if (u >= 0f && w >= 0f && u + w <= 1f && t >= 0f && t < nearest) nearest = t;
            }
            return nearest;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        /// <summary>Slab test against the box in local space.</summary>
        internal override float Raycast(Vector3 origin, Vector3 direction)
        {
            float near = 0f, far = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                float min = center[i] - size[i] / 2f, max = center[i] + size[i] / 2f;
                if (Mathf.Abs(direction[i]) < 1e-8f)
                {
                    if (origin[i] < min || origin[i] > max) return float.PositiveInfinity;
                    continue;
                }
                float t1 = (min - origin[i]) / direction[i], t2 = (max - origin[i]) / direction[i];
                near = Mathf.Max(near, Mathf.Min(t1, t2));
                far = Mathf.Min(far, Mathf.Max(t1, t2));
            }
            // A ray that starts inside the box hits it at distance 0 here, since near starts at 0,
            // unlike Unity, where a ray cast from inside a collider does not detect that collider.
            return near <= far ? near : float.PositiveInfinity;
        }
    }

    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public float distance;
        public Transform transform => collider != null ? collider.transform : null;
    }

    public static class Physics
    {
        /// <summary>The nearest collider on the layers of layerMask that the ray meets within maxDistance.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            direction = direction.normalized;
            foreach (Collider c in Collider.enabledColliders)
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                Matrix4x4 toLocal = c.transform.worldToLocalMatrix;
                Vector3 localOrigin = toLocal.MultiplyPoint3x4(origin);
                Vector3 localDirection = toLocal.MultiplyPoint3x4(origin + direction) - localOrigin;
                float t = c.Raycast(localOrigin, localDirection);
                if (float.IsInfinity(t)) continue;
                Vector3 point = c.transform.localToWorldMatrix.MultiplyPoint3x4(localOrigin + localDirection * t);
                float distance = Vector3.Distance(origin, point);
                if (distance <= maxDistance && (hitInfo.collider == null || distance < hitInfo.distance)) hitInfo = new RaycastHit { collider = c, point = point, distance = distance };
            }
            return hitInfo.collider != null;
        }

        /// <summary>Every collider here counts as a trigger-capable one, so the query kind changes nothing.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
            => Raycast(origin, direction, out hitInfo, maxDistance, layerMask);
    }
}
