using UnityEngine;

public class Sway : MonoBehaviour
{
	[System.Serializable]
	public class C_SwayAxisVariables
	{
		/// <summary>
		/// Sine offset in units of m_Extent; m_Track and m_TrackOffset are in radians as passed to
		/// Mathf.Sin.
		/// </summary>
		public float SwayOffset
		{
			get { return Mathf.Sin(m_Track + m_TrackOffset) * m_Extent; }
		}
		
		public float m_TrackOffset;
		private float m_Track;
		public float m_Speed = 1;
		public float m_Extent = 1;

		public void UpdateTrack()
		{
			m_Track += m_Speed * Time.deltaTime;

			// The track is in radians, so it wraps at a whole turn and the sine carries on smoothly.
			if (m_Track > 2 * Mathf.PI)
				m_Track -= 2 * Mathf.PI;
		}
	}

    public C_SwayAxisVariables m_XAxis = new C_SwayAxisVariables();
    public C_SwayAxisVariables m_YAxis = new C_SwayAxisVariables();
    public C_SwayAxisVariables m_ZAxis = new C_SwayAxisVariables();

	private TransformOffset m_TransOffset;

	void Start()
	{
		m_TransOffset = TransformOffset.GetComponentFrom(gameObject);
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (m_TransOffset == null)
			return;

		// The offset is sampled before the track advances, so the first frame uses m_TrackOffset
		// alone.
		m_TransOffset.AddPositionalOffset(new Vector3(m_XAxis.SwayOffset, m_YAxis.SwayOffset, m_ZAxis.SwayOffset));

		m_XAxis.UpdateTrack();
		m_YAxis.UpdateTrack();
		m_ZAxis.UpdateTrack();
	}
}
