/*
 * Turns an object by a touch drag and eases it back after release. MESSAGE_OnDrag hands in a
 * touch, which is held until it ends. Each Update turns the touch's averaged movement into a step,
 * keeps the running total within the angle limits and gives that total to the shared
 * TransformOffset. The whole total is given every frame because TransformOffset drops its
 * rotational offset after each LateUpdate.
 */
using UnityEngine;

public class DragRotation : MonoBehaviour
{
    public float m_XSpeed = 50;
    public float m_YSpeed = 50;
    public float m_XReturnSpeed = 50;
    public float m_YReturnSpeed = 50;
    public float m_MaxXAngle = 25;
    public float m_MaxYAngle = 45;
    public bool m_InverseX;
    public bool m_InverseY;

    private Vector3 m_TotalRotation = Vector3.zero;
    private TransformOffset m_TransOffset;

    /// <summary>
    /// MESSAGE_OnDrag may call Start before Unity does, and this flag keeps Start to one run.
    /// </summary>
    private bool m_bStarted;
    private MobileInput.C_TouchExtended m_DragTouch;
    private Quaternion m_PrevFrameRotation;

    // Use this for initialization
    void Start()
    {
        if (m_bStarted)
            return;

        m_TransOffset = TransformOffset.GetComponentFrom(gameObject);

        m_bStarted = true;
    }

    void MESSAGE_OnDrag(MobileInput.C_TouchExtended exTouch)
	{
        if (!m_bStarted)
            Start();

        // Keeps the first touch, and other drags are ignored until it ends.
        if (m_DragTouch == null && exTouch != null)
            m_DragTouch = exTouch;
	}

    // Update is called once per frame
    void Update()
    {
        if (m_TransOffset == null || !enabled)
            return;

        Vector3 rotateOffset = GetDragRotation();
        m_TransOffset.AddRotationalOffset(rotateOffset);
    }

    /** Returns the amount to rotate this frame. */
    private Vector3 GetDragRotation()
    {
        // With both limits zero nothing moves, and with only one zero the clamps below hold that
        // axis at zero.
        if (m_MaxXAngle == 0 && m_MaxYAngle == 0)
            return Vector3.zero;

        Vector3 rotation = Vector3.zero;

        if (m_DragTouch != null)
        {
            Vector3 offset = m_DragTouch.averageDeltaPosition;

            rotation.x = m_InverseY ? offset.y : -offset.y;
            rotation.y = m_InverseX ? -offset.x : offset.x;

            rotation.x *= m_YSpeed;
            rotation.y *= m_XSpeed;

            // Clamps so the total never passes the limit on the side it heads for; e.g. total 20,
            // limit 25: a step of 10 gives 5, a step of -60 gives -45.
            if (Mathf.Abs(m_TotalRotation.x + rotation.x) > m_MaxYAngle)
            {
                rotation.x = m_MaxYAngle * ((m_TotalRotation.x + rotation.x > 0) ? 1 : -1) - m_TotalRotation.x;
            }

            if (Mathf.Abs(m_TotalRotation.y + rotation.y) > m_MaxXAngle)
            {
                rotation.y = m_MaxXAngle * ((m_TotalRotation.y + rotation.y > 0) ? 1 : -1) - m_TotalRotation.y;
            }

            // The step of the frame in which the touch ends still counts, and the total eases back
            // from the next frame.
            if (m_DragTouch.phase == TouchPhase.Ended || m_DragTouch.phase == TouchPhase.Canceled)
            {
                m_DragTouch = null;
            }
        }
        else
        {
            // Removes a share in proportion to the total; e.g. total 20, return speed 50 and
            // deltaTime 0.01 give a step of -10.
            rotation.x = -m_TotalRotation.x * m_XReturnSpeed * Time.deltaTime;
            rotation.y = -m_TotalRotation.y * m_YReturnSpeed * Time.deltaTime;
        }

        m_TotalRotation += rotation;

        return m_TotalRotation;
    }
}
