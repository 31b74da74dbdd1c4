// Stand-in for Unity's Camera: the settings scripts set, Camera.main / current / allCameras, and a perspective (or orthographic) projection between screen and world.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum CameraClearFlags
    {
        Skybox = 1,
        SolidColor = 2,
        Depth = 3,
        Nothing = 4,
    }

    public enum RenderingPath
    {
        UsePlayerSettings = -1,
        VertexLit = 0,
        Forward = 1,
        DeferredLighting = 2,
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        /// <summary>Normalised viewport on the screen (0..1), bottom-left origin.</summary>
        public Rect rect = new Rect(0f, 0f, 1f, 1f);
        public float depth;
        public int cullingMask = -1;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public Color backgroundColor = new Color(0.192156866f, 0.3019608f, 0.4745098f, 0.0196078438f);
        public RenderingPath renderingPath = RenderingPath.UsePlayerSettings;
        public bool hdr;
        public RenderTexture targetTexture;
        public bool orthographic;
        public float orthographicSize = 5f;

        /// <summary>The first enabled camera tagged "MainCamera" on an active object.</summary>
        public static Camera main
        {
            get
            {
                foreach (Camera c in LiveCameras())
                    if (c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        /// <summary>The camera now rendering (Rendering's pass); null outside it, as in Unity.</summary>
        public static Camera current { get { return s_Current; } }
        internal static Camera s_Current;

        /// <summary>Every enabled camera on an active object.</summary>
        public static Camera[] allCameras { get { return LiveCameras().ToArray(); } }

        static List<Camera> LiveCameras()
        {
            var list = new List<Camera>();
            foreach (Object o in FindObjectsOfType(typeof(Camera)))
            {
                var c = (Camera)o;
                if (c.IsLive) list.Add(c);
            }
            return list;
        }

        /// <summary>The viewport in pixels: rect scaled by the screen (or the target texture).</summary>
        public Rect pixelRect
        {
            get
            {
                float w = targetTexture != null ? targetTexture.width : Screen.width;
                float h = targetTexture != null ? targetTexture.height : Screen.height;
                var r = new Rect(rect.x * w, rect.y * h, rect.width * w, rect.height * h);
                // A zero-sized viewport would put NaN into every projection; fall back to the whole screen.
                if (r.width <= 0f || r.height <= 0f) r = new Rect(0f, 0f, w, h);
                return r;
            }
        }

        /// <summary>Viewport width over height.</summary>
        public float aspect
        {
            get { Rect r = pixelRect; return r.width / r.height; }
        }

        // Half extents of the view at one unit of distance (perspective) or in world units (orthographic).
        void HalfExtents(out float halfW, out float halfH)
        {
            if (orthographic)
            {
                halfH = orthographicSize;
            }
            else
            {
                halfH = (float)Math.Tan(fieldOfView * 0.5f * Math.PI / 180.0);
            }
            halfW = halfH * aspect;
        }

        // Screen pixel to -1..1 across the viewport.
        void ScreenToNdc(Vector3 p, out float nx, out float ny)
        {
            Rect r = pixelRect;
            nx = (p.x - r.x) / r.width * 2f - 1f;
            ny = (p.y - r.y) / r.height * 2f - 1f;
        }

        /// <summary>A ray from the near plane through the screen point (pixels, bottom-left origin).</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            float nx, ny, hw, hh;
            ScreenToNdc(position, out nx, out ny);
            HalfExtents(out hw, out hh);
            Quaternion rot = transform.rotation;
            Vector3 pos = transform.position;
            if (orthographic)
            {
                Vector3 local = new Vector3(nx * hw, ny * hh, nearClipPlane);
                return new Ray(pos + rot * local, rot * Vector3.forward);
            }
            Vector3 dir = new Vector3(nx * hw, ny * hh, 1f);
            return new Ray(pos + rot * (dir * nearClipPlane), rot * dir);
        }

        /// <summary>A screen point (pixels; z the distance along the camera's forward) to world space.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float nx, ny, hw, hh;
            ScreenToNdc(position, out nx, out ny);
            HalfExtents(out hw, out hh);
            float z = position.z;
            Vector3 local = orthographic
                ? new Vector3(nx * hw, ny * hh, z)
                : new Vector3(nx * hw * z, ny * hh * z, z);
            return transform.position + transform.rotation * local;
        }

        /// <summary>A world point to screen pixels (bottom-left origin); z is its distance along the camera's forward.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            float hw, hh;
            HalfExtents(out hw, out hh);
            Vector3 v = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float nx, ny;
            if (orthographic)
            {
                nx = v.x / hw;
                ny = v.y / hh;
            }
            else
            {
                // A point in the camera's plane has no projection; keep it finite.
                float z = Math.Abs(v.z) < 1e-6f ? (v.z < 0f ? -1e-6f : 1e-6f) : v.z;
                nx = v.x / (z * hw);
                ny = v.y / (z * hh);
            }
            Rect r = pixelRect;
            return new Vector3(r.x + (nx + 1f) * 0.5f * r.width, r.y + (ny + 1f) * 0.5f * r.height, v.z);
        }

        /// <summary>Copies the other camera's settings, and its position, rotation and layer.</summary>
        public void CopyFrom(Camera other)
        {
            if (other == null) return;
            fieldOfView = other.fieldOfView;
            nearClipPlane = other.nearClipPlane;
            farClipPlane = other.farClipPlane;
            rect = other.rect;
            depth = other.depth;
            cullingMask = other.cullingMask;
            clearFlags = other.clearFlags;
            backgroundColor = other.backgroundColor;
            renderingPath = other.renderingPath;
            hdr = other.hdr;
            targetTexture = other.targetTexture;
            orthographic = other.orthographic;
            orthographicSize = other.orthographicSize;
            transform.position = other.transform.position;
            transform.rotation = other.transform.rotation;
            gameObject.layer = other.gameObject.layer;
        }

        /// <summary>Nothing is drawn.</summary>
        public void Render() { }
    }
}
