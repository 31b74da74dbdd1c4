/// <summary>
/// Links an inspectable object to its UsableObjectMain: it registers as that object's GameInfo,
/// forwards clicks to it, and reports its name as the game key.
/// </summary>
public class UsableObjectInfo : InspectableObjectInfo
{
	public UsableObjectMain m_UsableObjectMain;

	public override void OnClick()
	{
		base.OnClick();
		if (this.m_UsableObjectMain == null)
		{
			return;
		}
		this.m_UsableObjectMain.OnClick();
	}

	protected override void Start()
	{
		base.Start();
		if (this.m_UsableObjectMain != null)
		{
			this.m_UsableObjectMain.GameInfo = this;
		}
	}

	public override string GameKey
	{
		get
		{
			return this.m_UsableObjectMain == null ? gameObject.name : this.m_UsableObjectMain.name;
		}
	}
}
