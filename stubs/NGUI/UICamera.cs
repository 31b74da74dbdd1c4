// Stands in for NGUI's UICamera: the UI camera's event state (last hit, current camera and touch) and the sending of UI events; touches are delivered by NGUIEvents.
using UnityEngine;

public class UICamera : MonoBehaviour
{
    /// <summary>What NGUI keeps about one finger (or the mouse) while it is down.</summary>
    public class MouseOrTouch
    {
        /// <summary>Screen position now.</summary>
        public Vector2 pos;
        /// <summary>Movement since the previous event.</summary>
        public Vector2 delta;

        /// <summary>The object under the finger.</summary>
        public GameObject current;
        /// <summary>The object the finger went down on.</summary>
        public GameObject pressed;
        /// <summary>The object being dragged, once the finger moved.</summary>
        public GameObject dragged;
    }

    /// <summary>The hit of the latest UI event: its transform is the widget touched.</summary>
    public static RaycastHit lastHit;

    /// <summary>The camera that handled the latest UI event.</summary>
    public static Camera currentCamera = null;

    /// <summary>The finger of the event being handled, null between events.</summary>
    public static MouseOrTouch currentTouch = null;

    /// <summary>Layers whose colliders take UI events from this camera.</summary>
    public LayerMask eventReceiverMask = -1;

    Camera mCam;

    /// <summary>The Camera on this object.</summary>
    public Camera cachedCamera
    {
        get
        {
            if (mCam == null)
            {
                mCam = GetComponent<Camera>();
            }
            return mCam;
        }
    }

    void Awake()
    {
        TakeCurrent();
    }

    void OnEnable()
    {
        TakeCurrent();
    }

    void Update()
    {
        TakeCurrent();
    }

    void OnDisable()
    {
        if (currentCamera != null && currentCamera == cachedCamera)
        {
            currentCamera = null;
        }
    }

    // The first live UI camera handles the events.
    void TakeCurrent()
    {
        if (currentCamera == null || currentCamera.GetComponent<UICamera>() == null)
        {
            currentCamera = cachedCamera;
        }
    }

    /// <summary>Sends a UI event to the object (no receiver needed).</summary>
    public static void Notify(GameObject go, string funcName, object obj)
    {
        if (go != null)
        {
            go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
        }
    }
}
