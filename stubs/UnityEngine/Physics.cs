// Stand-in for the Unity engine: colliders and ray casts. A ray is tested against the enabled
// box colliders (world-space boxes from position, rotation, scale, center and size) on the
// mask's layers; as in Unity, a box that holds the ray's origin is not hit.
using System;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public float contactOffset = 0.01f;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;
        public bool convex;
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2f;
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider;
        public Transform transform => collider != null ? collider.transform : null;
    }

    public static class Physics
    {
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default(RaycastHit);
            Vector3 dir = direction.normalized;
            float best = maxDistance;
            bool found = false;
            foreach (var go in Engine.SceneObjects())
            {
                if (!go.activeInHierarchy || (layerMask & 1 << go.layer) == 0) continue;
                // Only box colliders are tested, so mesh and capsule colliders are never hit here,
                // although Unity's ray casts hit them too.
                foreach (var box in go.GetComponents<BoxCollider>())
                {
                    if (!box.enabled || !Hit(box, origin, dir, out float t) || t > best) continue;
                    best = t;
                    found = true;
                    hitInfo = new RaycastHit { point = origin + dir * t, distance = t, collider = box };
                }
            }
            return found;
        }

        static bool Hit(BoxCollider box, Vector3 origin, Vector3 dir, out float t)
        {
            Transform tr = box.transform;
            Quaternion inv = Quaternion.Inverse(tr.rotation);
            Vector3 half = Vector3.Scale(tr.lossyScale, box.size) * 0.5f;
            Vector3 o = inv * (origin - tr.TransformPoint(box.center)), d = inv * dir;
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, hs = { Math.Abs(half.x), Math.Abs(half.y), Math.Abs(half.z) };
            t = 0;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(ds[i]) < 1e-8f)
                {
                    if (Math.Abs(os[i]) > hs[i]) return false;
                    continue;
                }
                float a = (-hs[i] - os[i]) / ds[i], b = (hs[i] - os[i]) / ds[i];
                near = Math.Max(near, Math.Min(a, b));
                far = Math.Min(far, Math.Max(a, b));
            }
            if (near > far || near < 0) return false;
            t = near;
            return true;
        }
    }
}
