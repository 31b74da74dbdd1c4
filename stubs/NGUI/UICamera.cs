// Stands in for NGUI's UICamera: the UI camera's event state (last hit, current camera and touch) and the sending of UI events; touches are delivered by NGUIEvents.
using UnityEngine;

public class UICamera : MonoBehaviour
{
    /// <summary>What NGUI keeps about one finger (or the mouse) while it is down.</summary>
    public class MouseOrTouch
    {
        /// <summary>Screen position now, and on the previous event.</summary>
        public Vector2 pos;
        public Vector2 lastPos;
        /// <summary>Movement since the previous event, and since the press.</summary>
        public Vector2 delta;
        public Vector2 totalDelta;

        /// <summary>The object under the finger.</summary>
        public GameObject current;
        /// <summary>The object the finger went down on.</summary>
        public GameObject pressed;
        /// <summary>The object being dragged, once the finger moved.</summary>
        public GameObject dragged;

        public float clickTime = 0f;
    }

    /// <summary>The hit of the latest UI event: its transform is the widget touched.</summary>
    public static RaycastHit lastHit;

    /// <summary>The camera that handled the latest UI event.</summary>
    public static Camera currentCamera = null;

    /// <summary>The finger of the event being handled, null between events.</summary>
    public static MouseOrTouch currentTouch = null;

    /// <summary>Id of that finger (-1 the left mouse button).</summary>
    public static int currentTouchID = -1;

    /// <summary>Screen position of the latest touch.</summary>
    public static Vector2 lastTouchPosition = Vector2.zero;

    /// <summary>The object the latest touch went down on.</summary>
    public static GameObject hoveredObject;

    /// <summary>When set, also gets a copy of every UI event sent to any object.</summary>
    public static GameObject genericEventHandler;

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

    /// <summary>The first live UICamera whose mask takes the layer, or null.</summary>
    public static UICamera FindCameraForLayer(int layer)
    {
        int layerMask = 1 << layer;
        foreach (UICamera cam in Object.FindObjectsOfType<UICamera>())
        {
            if (cam.enabled && (cam.eventReceiverMask & layerMask) != 0)
            {
                return cam;
            }
        }
        return null;
    }

    /// <summary>Sends a UI event to the object (no receiver needed), and a copy to genericEventHandler.</summary>
    public static void Notify(GameObject go, string funcName, object obj)
    {
        if (go != null)
        {
            go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);

            if (genericEventHandler != null && genericEventHandler != go)
            {
                genericEventHandler.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
