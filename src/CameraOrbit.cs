using UnityEngine;

/// Attach this script as a parent of the camera.
[AddComponentMenu("Camera-Control/Camera Orbit")]
public class CameraOrbit : MonoBehaviour {

	// The transform the camera will orbit around
	public Transform    m_Target;
	
	// The distance in the x-z plane to the target
    public float 		m_Distance = 10.0f;

    // The offset between target's position and centre of rotation
    public Vector3      m_Offset = Vector3.zero;

    public float 		m_XSpeed = 250.0f;
    public float 		m_YSpeed = 120.0f;
	
    public float 		m_YMinLimit = -90.0f;
    public float 		m_YMaxLimit = 90.0f;

    public float 		m_MobileZoomSpeed = 0.25f;
	public float 		m_PCZoomSpeed = 5.0f;
    public float 		m_MinZoomLimit = 5.0f;
    public float 		m_MaxZoomLimit = 30.0f;
    
    private float 		m_X = 0.0f;
    private float 		m_Y = 0.0f;
    private float 		m_PrevZoomDist;

    void Start()
	{
	    Vector3 angles = transform.eulerAngles;
	    m_X = angles.y;
	    m_Y = angles.x;
		
	    if(rigidbody)
		{
	        rigidbody.freezeRotation = true;
	    }
	}

    void Update()
	{
        DoRotation();
        DoZoom();
    }

	void DoRotation()
	{
	    Vector3 target = m_Target ? m_Target.position : Vector3.zero;

		// Only rotate while a single touch is held
		if(Input.touchCount == 1 && Input.touches[0].phase != TouchPhase.Began)
		{
			// The 0.02 factor scales axis input into degrees per frame, independent of frame time.
			m_X += Input.GetAxis("Mouse X") * m_XSpeed * 0.02f;
			m_Y -= Input.GetAxis("Mouse Y") * m_YSpeed * 0.02f;
		}
	
		m_Y = ClampAngle(m_Y, m_YMinLimit, m_YMaxLimit);

		Quaternion rotation = Quaternion.Euler(m_Y, m_X, 0);
		// The camera sits m_Distance behind the rotated forward axis, measured from the target
		// plus m_Offset.
		Vector3 position = rotation * new Vector3(0.0f, 0.0f, -m_Distance) + (target + m_Offset);

		transform.rotation = rotation;
		transform.position = position;
	}

	void DoZoom()
	{
		float deltaZoom = 0;
		if(Input.touchCount == 2)
		{
			// Calculate the distance between the 2 fingers
			float dist = Vector2.Distance(Input.touches[0].position, Input.touches[1].position);

			// Calculate the zoom delta
			if(Input.touches[0].phase != TouchPhase.Began && Input.touches[1].phase != TouchPhase.Began)
			{
				// Fingers moving apart shrink the distance. Example: from 200 to 240 pixels at
				// 0.25 zooms in by 10.
				deltaZoom = (m_PrevZoomDist - dist) * m_MobileZoomSpeed;
			}

			m_PrevZoomDist = dist;
		}

		m_Distance += deltaZoom;
	    m_Distance = Mathf.Clamp(m_Distance, m_MinZoomLimit, m_MaxZoomLimit);
	}

	static float ClampAngle (float angle, float min, float max)
	{
	    // % keeps the sign, so -370 becomes -10 before clamping.
	    angle = angle % 360;
	    return Mathf.Clamp(angle, min, max);
	}
}
