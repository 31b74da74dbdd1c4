// Stand-in for Unity's Physics: raycasts against the world bounds of every enabled collider on an active object in the layer mask.
namespace UnityEngine
{
    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = -1;

        /// <summary>The nearest hit along the ray within the distance, on layers in the mask. A ray starting inside a collider does not hit it.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = new RaycastHit();
            bool found = false;
            foreach (Object o in Object.FindObjectsOfType(typeof(Collider)))
            {
                var c = (Collider)o;
                if (!c.enabled || !c.IsLive) continue;
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                RaycastHit hit;
                if (!c.Intersect(ray, distance, out hit)) continue;
                if (!found || hit.distance < hitInfo.distance) { hitInfo = hit; found = true; }
            }
            return found;
        }

        public static bool Raycast(Ray ray, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit hit;
            return Raycast(ray, out hit, distance, layerMask);
        }
    }
}
