// Part of the engine stand-in: a frame's rendering as the scripts see it. Nothing is drawn; each enabled camera in
// depth order is Camera.current while the scripts of the renderers it sees (enabled, on a layer it shows, inside
// its frustum) are told OnWillRenderObject, then its own scripts OnPreRender and OnPostRender; a renderer coming
// into or going out of every camera's view tells its scripts OnBecameVisible / OnBecameInvisible.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    internal static class Rendering
    {
        internal static void RenderFrame(IEnumerable<GameObject> objects)
        {
            var renderers = new List<Renderer>();
            foreach (var go in objects)
                if (go.m_ActiveInHierarchy && !go.m_Destroyed)
                    foreach (var c in go.m_Components)
                        if (c is Renderer r && !r.m_Destroyed) renderers.Add(r);

            var seen = new HashSet<Renderer>();
            foreach (var cam in Camera.allCameras.OrderBy(c => c.depth))
            {
                Camera.s_Current = cam;
                Plane[] planes = GeometryUtility.CalculateFrustumPlanes(cam);
                foreach (var r in renderers)
                {
                    if (!r.enabled || r.m_Destroyed || (cam.cullingMask & (1 << r.gameObject.layer)) == 0 || !GeometryUtility.TestPlanesAABB(planes, r.bounds)) continue;
                    seen.Add(r);
                    Tell(r.gameObject, "OnWillRenderObject");
                }
                Tell(cam.gameObject, "OnPreRender");
                Tell(cam.gameObject, "OnPostRender");
            }
            Camera.s_Current = null;

            foreach (var r in renderers)
            {
                bool visible = seen.Contains(r);
                if (visible == r.m_Visible || r.m_Destroyed) continue;
                r.m_Visible = visible;
                Tell(r.gameObject, visible ? "OnBecameVisible" : "OnBecameInvisible");
            }
        }

        /// <summary>The message to the object's enabled scripts that have it.</summary>
        static void Tell(GameObject go, string message)
        {
            foreach (var c in go.m_Components.ToArray())
                if (c is MonoBehaviour mb && mb.IsLive && Messages.Methods(mb.GetType(), message).Length > 0)
                    Messages.Call(mb, message, null, false);
        }
    }
}
