// Stand-in for Unity's Collider: a box (local center and size, default the unit cube) whose world bounds raycasts test.
using System;

namespace UnityEngine
{
    public class Collider : Component
    {
        /// <summary>Centre of the box in the object's local space (as BoxCollider.center).</summary>
        public Vector3 center = Vector3.zero;
        /// <summary>Size of the box in the object's local space (as BoxCollider.size); the unit cube by default.</summary>
        public Vector3 size = Vector3.one;

        bool m_Enabled = true;
        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        /// <summary>The world-space box around the collider: its local box moved, rotated and scaled by the transform.</summary>
        public Bounds bounds { get { return WorldBounds(transform, center, size); } }

        /// <summary>Casts the ray against this collider only. A ray starting inside it does not hit it, as in Unity.</summary>
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
        {
            hitInfo = new RaycastHit();
            if (!m_Enabled || !IsLive) return false;
            return Intersect(ray, distance, out hitInfo);
        }

        internal bool Intersect(Ray ray, float maxDistance, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit();
            Bounds b = bounds;
            float d;
            if (!b.IntersectRay(ray, out d) || d < 0f || d > maxDistance) return false;
            Vector3 point = ray.GetPoint(d);
            hitInfo = new RaycastHit { collider = this, point = point, distance = d, normal = FaceNormal(b, point) };
            return true;
        }

        // The outward normal of the box face nearest the point.
        static Vector3 FaceNormal(Bounds b, Vector3 p)
        {
            Vector3 lo = b.min, hi = b.max;
            Vector3 best = Vector3.up;
            float bestGap = float.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                float gapLo = Math.Abs(p[i] - lo[i]), gapHi = Math.Abs(hi[i] - p[i]);
                if (gapLo < bestGap) { bestGap = gapLo; best = Vector3.zero; best[i] = -1f; }
                if (gapHi < bestGap) { bestGap = gapHi; best = Vector3.zero; best[i] = 1f; }
            }
            return best;
        }

        /// <summary>The axis-aligned world box around a local box under a transform (shared with Renderer).</summary>
        internal static Bounds WorldBounds(Transform t, Vector3 localCenter, Vector3 localSize)
        {
            if (t == null) return new Bounds(localCenter, localSize);
            Vector3 scale = t.lossyScale;
            Quaternion rot = t.rotation;
            Vector3 worldCenter = t.position + rot * Vector3.Scale(localCenter, scale);
            Vector3 half = Vector3.Scale(localSize, scale) * 0.5f;
            Vector3 ax = rot * new Vector3(half.x, 0f, 0f);
            Vector3 ay = rot * new Vector3(0f, half.y, 0f);
            Vector3 az = rot * new Vector3(0f, 0f, half.z);
            Vector3 ext = new Vector3(
                Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x),
                Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y),
                Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
            return new Bounds(worldCenter, ext * 2f);
        }
    }
}
