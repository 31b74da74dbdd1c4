/*
 * Applies offsets gathered from other components on top of an object's local transform once per
 * frame, without letting them pile up. The Add methods sum offsets during the frame, and
 * LateUpdate applies the sums and records them as the previous offsets. Before anything new is
 * summed, the first Add of the next frame, or the next LateUpdate if nothing is added, removes the
 * applied offset, so callers must add theirs again every frame.
 */
using UnityEngine;

public class TransformOffset : MonoBehaviour
{
	public Vector3 PrevPositionalOffset { get; private set; }
	public Vector3 PrevRotationalOffset { get; private set; }
	public Quaternion PrevRotationalOffsetQ { get { return Quaternion.Euler(PrevRotationalOffset); } }
	public Vector3 PrevScaleOffset { get; private set; }

	private Vector3 m_PositionalOffset = Vector3.zero;
	private Vector3 m_RotationalOffset = Vector3.zero;
	private Quaternion m_AppliedRotation = Quaternion.identity;
	private Vector3 m_ScaleOffset = Vector3.zero;

	/// <summary>
	/// True at first and after each LateUpdate, meaning the offset still on the transform is last
	/// frame's and must come off first.
	/// </summary>
	private bool m_ResetPosition = true;
	private bool m_ResetRotation = true;
	private bool m_ResetScale = true;

	public static TransformOffset GetComponentFrom(GameObject go)
	{
		TransformOffset t = go.GetComponent<TransformOffset>();

		if (t == null)
			t = go.AddComponent<TransformOffset>();

		return t;
	}

	/// <summary>
	/// Only resets a component already present and adds none.
	/// </summary>
	public static void Reset(GameObject go)
	{
		TransformOffset t = null;

		if ((t = go.GetComponent<TransformOffset>()) != null)
			t.Reset();
	}

	public void AddPositionalOffset(Vector3 v)
	{
		if (m_ResetPosition)
		{
			ResetPosition();
			m_ResetPosition = false;
		}

		m_PositionalOffset += v;
	}

	public void AddRotationalOffset(Quaternion v)
	{
		// Goes through Euler angles, which Unity reports from 0 to 360, so a -10 degree turn
		// arrives as 350.
		AddRotationalOffset(v.eulerAngles);
	}

	public void AddRotationalOffset(Vector3 v)
	{
		if (m_ResetRotation)
		{
			ResetRotation();
			m_ResetRotation = false;
		}

		m_RotationalOffset += v;
	}

	public void AddScaleOffset(Vector3 v)
	{
		if (m_ResetScale)
		{
			ResetScale();
			m_ResetScale = false;
		}

		m_ScaleOffset += v;
	}

	public void Reset()
	{
		ResetPosition();
		ResetRotation();
		ResetScale();
	}

	void LateUpdate()
	{
		if (m_ResetPosition)
			ResetPosition();

		transform.localPosition += m_PositionalOffset;
		PrevPositionalOffset = m_PositionalOffset;
		m_ResetPosition = true;

		if (m_ResetRotation)
			ResetRotation();

		// The turn applied is kept, so that removing it restores the base rotation exactly.
		Quaternion baseRotation = transform.localRotation;
		// Offsets add to the base Euler angles; e.g. base y 30 plus offset 15 gives 45.
		transform.localRotation = Quaternion.Euler(transform.localRotation.eulerAngles + m_RotationalOffset);
		m_AppliedRotation = Quaternion.Inverse(baseRotation) * transform.localRotation;
		PrevRotationalOffset = m_RotationalOffset;
		m_ResetRotation = true;

		if (m_ResetScale)
			ResetScale();
		
		// Scale is offset additively: base (1,1,1) plus (0.5,0,0) gives (1.5,1,1).
		transform.localScale += m_ScaleOffset;
		PrevScaleOffset = m_ScaleOffset;
		m_ResetScale = true;
	}

	private void ResetPosition()
	{
		transform.localPosition -= m_PositionalOffset;
		m_PositionalOffset = Vector3.zero;
	}

	private void ResetRotation()
	{
		transform.localRotation = transform.localRotation * Quaternion.Inverse(m_AppliedRotation);
		m_AppliedRotation = Quaternion.identity;
		m_RotationalOffset = Vector3.zero;
	}

	private void ResetScale()
	{
		transform.localScale -= m_ScaleOffset;
		m_ScaleOffset = Vector3.zero;
	}
}
