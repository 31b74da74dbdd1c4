/*
 * Keeps one friend's user data for a list entry: InitWithData stores it, renames the object to
 * FriendItemPrefix plus the online ID, and shows that ID in the FriendIDLabel child that Start
 * looks up.
 */
using UnityEngine;

public class FriendInfo : MonoBehaviour {
	
	public static string FriendItemPrefix = "FriendItem: ";
	
	private PSNHelper.PSNUserData m_Data;
	public string ID {
		get { return m_Data != null ? m_Data.m_OnlineId : "null"; }
	}
	
	public PSNHelper.PSNUserData Data {
		get { return m_Data; }
	}
	private UILabel m_IDLabel;
	
	private bool m_bStarted;
	
	public void Start() {
		if(!m_bStarted) {
			GameObject go = LucidStaticUtils.FindByAddress(this.gameObject, gameObject.name+"/FriendIDLabel");
			if(go == null || (m_IDLabel = go.GetComponent<UILabel>()) == null) {
				Debug.LogWarning("Could not find FriendIDLabel for FriendInfo");
			}
			
			m_bStarted = true;
		}
	}
	
	public void InitWithData(PSNHelper.PSNUserData data) {
		if(data == null) { return; }
		
		// Data may arrive before Unity runs Start, so the label lookup is done here first.
		if(!m_bStarted) {
			Start();
		}
		
		m_Data = data;
		gameObject.name = FriendItemPrefix+ID;
		if(m_IDLabel != null) {
			m_IDLabel.text = ID;	
		}
	}
}
