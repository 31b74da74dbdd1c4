// Stand-in for Unity's GeometryUtility.
using System;

namespace UnityEngine
{
    public static class GeometryUtility
    {
        // The six planes of the camera's perspective frustum, normals pointing inwards, in Unity's
        // order: left, right, bottom, top, near, far.
        public static Plane[] CalculateFrustumPlanes(Camera camera)
        {
            Vector3 pos = camera.transform.position;
            Quaternion rot = camera.transform.rotation;
            Vector3 right = rot * Vector3.right;
            Vector3 up = rot * Vector3.up;
            Vector3 forward = rot * Vector3.forward;

            float tanV = (float)Math.Tan(camera.fieldOfView * 0.5f * Mathf.Deg2Rad);
            float tanH = tanV * camera.aspect;

            Plane[] planes = new Plane[6];
            planes[0] = new Plane(right + forward * tanH, pos);
            planes[1] = new Plane(-right + forward * tanH, pos);
            planes[2] = new Plane(up + forward * tanV, pos);
            planes[3] = new Plane(-up + forward * tanV, pos);
            planes[4] = new Plane(forward, pos + forward * camera.nearClipPlane);
            planes[5] = new Plane(-forward, pos + forward * camera.farClipPlane);
            return planes;
        }

        // False only when the box lies wholly outside one of the planes.
        public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
        {
            Vector3 c = bounds.center;
            Vector3 e = bounds.extents;
            for (int i = 0; i < planes.Length; i++)
            {
                Vector3 n = planes[i].normal;
                float radius = e.x * Math.Abs(n.x) + e.y * Math.Abs(n.y) + e.z * Math.Abs(n.z);
                if (Vector3.Dot(n, c) + planes[i].distance + radius < 0f)
                    return false;
            }
            return true;
        }
    }
}
