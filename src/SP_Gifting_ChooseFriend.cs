using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public class SP_Gifting_ChooseFriend : ShopPopup {
	
	private List<PSNHelper.PSNUserData> m_PSNFriends = new List<PSNHelper.PSNUserData>();
	public Object m_FriendPrefab;
	private UIDraggablePanel m_FriendsDragPannel;
	private UIGrid m_FriendsGrid;
	
	private ShopPopupController m_Controller;
	private bool m_bHasDisplayItems = true;
	
	public override void Start() {
		m_Type = EPopupType.Gifting_ChooseFriend;
		base.Start();
		
		GameObject go = LucidStaticUtils.FindByAddress(this.gameObject, gameObject.name+"/FriendsList/FriendsDragPanel");
		if(go == null || (m_FriendsDragPannel = go.GetComponent<UIDraggablePanel>()) == null) {
			Debug.LogWarning("Could not find FriendsDragPannel for SP_Gifting_ChooseFriend");	
			m_bHasDisplayItems = false;
		}
		
		go = LucidStaticUtils.FindByAddress(this.gameObject, gameObject.name+"/FriendsList/FriendsDragPanel/FriendsUIGrid");
		if(go == null || (m_FriendsGrid = go.GetComponent<UIGrid>()) == null) {
			Debug.LogWarning("Could not find FriendsGrid for SP_Gifting_ChooseFriend");	
			m_bHasDisplayItems = false;
		}
		
		if(m_FriendPrefab == null) {
			Debug.LogWarning("The FriendPrefab for component SP_Gifting_ChooseFriend is null - this is prevent items from displaying in the friend list.");	
		}
	}
	
	public override void Init() {
		#if UNITY_IPHONE || UNITY_EDITOR
		if( ShopMain.ActiveShopItem != null && m_bHasDisplayItems && m_FriendPrefab != null ) { // make sure we have an item to gift to the PSN user
			PSNHelper psn = ShopMain.psnHelper;
			if(psn != null) {
				psn.Listener = gameObject;
				psn.GetFriendsList();
			}
		}
		#endif
	}
	
	private void PSN_ReceiveFriendsJSon(string json) {
		
		RemoveItems(); // incase we have items already (from a previous display), clear them
		
		JSONNode root = JSON.Parse(json);
		if(root != null) {
			JSONArray arrFriendList = root["friendList"].AsArray;
			JSONNode startingIndex = root["start"];
			JSONNode endingIndex = root["size"];			
			
			if(arrFriendList != null && startingIndex != null && endingIndex != null) {
				for(int i=startingIndex.AsInt, iMax = endingIndex.AsInt;i < iMax;++i) { // grab any new items
					m_PSNFriends.Add(new PSNHelper.PSNUserData(arrFriendList[i]));
				}
			}
		}
			
		// create and instantiate prefabs
		GameObject instance = null;
		FriendInfo fi = null;
		UIDragPanelContents dpc = null;
		
		foreach(PSNHelper.PSNUserData psnUserData in m_PSNFriends) {
			instance = Instantiate(m_FriendPrefab) as GameObject;
			if(instance != null) {
				instance.hideFlags = HideFlags.DontSave; // so we dont save them to the scene
				instance.transform.parent = m_FriendsGrid.gameObject.transform;
				instance.transform.localPosition = Vector3.zero;
				instance.transform.localRotation = Quaternion.identity;
				instance.transform.localScale = Vector3.one;
				
				fi = instance.GetComponent<FriendInfo>();
				if(fi != null) {
					fi.InitWithData(psnUserData);
				}
				
				dpc = instance.GetComponent<UIDragPanelContents>(); // update the panel control
				if(dpc != null) {
					dpc.draggablePanel = m_FriendsDragPannel;
				}
			}
		}
		
		m_FriendsGrid.Reposition();
	}
	
	public void PSN_LoggedIn(bool bSuccess) {
		if(bSuccess) {
			Init();
		}
		else {
			m_Controller.SwitchToPopupOfType(EPopupType.Gifting_SignInFail);
		}
	}
	
	private void RemoveItems() {
		Transform child = null;
		for(int i=0;i<m_FriendsGrid.gameObject.transform.childCount;++i) {
			child = m_FriendsGrid.gameObject.transform.GetChild(i);
			
			if(child != null) {
				DestroyImmediate(child.gameObject);
				--i;
			}
		}
		m_PSNFriends.Clear();
	}
	
	public override void OnClick(GameObject clickedObj, ShopPopupController controller) {
		m_Controller = controller;
		#if UNITY_IPHONE || UNITY_EDITOR
		if(clickedObj.name == "Popup_BackButton") {
			controller.HideActivePopup(true);
		}
		else if(clickedObj.name == "UserIDButton") {
			PSNHelper psn = ShopMain.psnHelper;
			if( psn != null ) {
				string userID = psn.GetID();
				PSNHelper.PSNUserData userData = new PSNHelper.PSNUserData(userID, string.Empty, userID);
				ShopMain.ActiveGiftToPSNData = userData;
			}
			else {
				ShopMain.ActiveGiftToPSNData = null;
			}
			
			controller.SwitchToPopupOfType(ShopMain.ActiveGiftToPSNData != null ? EPopupType.Gifting_EnsureGift : EPopupType.Gifting_Error);
		}
		else if(clickedObj.name == "RelogButton") {
			PSNHelper psn = ShopMain.psnHelper;
			if(psn != null) {
				psn.Listener = gameObject;
				psn.SignInAsDifferentUser();
			}
		}
		else if(clickedObj.name.StartsWith(FriendInfo.FriendItemPrefix)) {
			FriendInfo fi = null;
			if((fi = clickedObj.GetComponent<FriendInfo>()) != null) {
				ShopMain.ActiveGiftToPSNData = fi.Data;
				controller.SwitchToPopupOfType(EPopupType.Gifting_EnsureGift);
			}
		}
		#endif
	}
}
