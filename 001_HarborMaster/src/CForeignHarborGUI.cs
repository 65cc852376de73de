/*
 * A non-popup HUD shown while visiting a friend's harbor, holding the friend's level, name,
 * portrait and remaining help actions. OnStart looks up the elements, publishes the instance in
 * the static currentInstance and hides the screen. Configure then binds a Friend and subscribes to
 * its help-action changes so the counter refreshes. Both OnEnd and a repeated Configure remove the
 * previous subscription first, so a replaced or ended screen stops receiving updates from the old
 * friend. The Home button returns to the player's own game.
 */
using UnityEngine;
using HarborMaster;
using Dralavia;
using UnityEngine.UI;

public class CForeignHarborGUI : CGuiLogicBase {

	public static CForeignHarborGUI currentInstance = null;
	private Friend m_visitedPlayer = null;
	
	private Text m_txtLevel;
	private Text m_txtName;
	private Image m_ImgPlayer;
	private Image m_PortraitBG;
	private Text m_txtFriendActions;
	private RectTransform m_FriendActions;
	private RectTransform m_FriendActionsCheck;
	
	
	public CForeignHarborGUI() {
		Scene = "FriendVisitGUI";
		IsPopup = false;
	}
	
	public override void OnStart() {
		base.OnStart();
		
		m_txtLevel = FindElement<Text>("TxtLevel", true);
		m_txtName = FindElement<Text>("FriendsName", true);
		m_ImgPlayer = FindElement<Image>("Portrait_Friend", true);
		m_PortraitBG = FindElement<Image>("Portrait_FriendBG", true);
		m_txtFriendActions = FindElement<Text>("tb_FRIENDSherz", true);
		m_FriendActions = FindTransform("FriendActions", true);
		m_FriendActionsCheck = FindTransform("iconCHECK", true);
		
		// Other code reaches this screen through currentInstance, and OnEnd clears it again.
		currentInstance = this;
		SetVisible(false);
	}
	
	public override void OnEnd() {
		if (m_visitedPlayer != null) {
			m_visitedPlayer.delegateHelpActionsChanged -= OnFriendHelpActionsChanged;
			m_visitedPlayer = null;
		}
		currentInstance = null;
		base.OnEnd();
	}
	
	public void Configure(Friend _friend) {
		if (m_visitedPlayer != null) {
			m_visitedPlayer.delegateHelpActionsChanged -= OnFriendHelpActionsChanged;
		}
		
		m_visitedPlayer = _friend;
		// _friend must not be null, because it is dereferenced immediately.
		m_visitedPlayer.delegateHelpActionsChanged += OnFriendHelpActionsChanged;
		
		m_txtLevel.text = m_visitedPlayer.Level.ToString();
		m_txtName.text = m_visitedPlayer.Name;
		SetFriendHelpActionsLeft(m_visitedPlayer.HelpActionsLeft);
		
		m_ImgPlayer.sprite = CSingleton<CProfilePicSpriteInfo>.GetInstance().GetProfilePicSprite(m_visitedPlayer.PictureId);
	}
	
	public void SetVisible(bool _bVisible) {
		GuiScreens[0].gameObject.SetActive(_bVisible);
	}
	
	public void SetFriendHelpActionsLeft(int _actionsLeft) {
		// Example: 2 actions left with a maximum of 3 shows "2/3" and the actions group, while 0
		// hides the group and shows the check icon.
		m_txtFriendActions.text = _actionsLeft.ToString() + "/" + CVisitManager.Instance.maxNumHelpActions.ToString();
		if (_actionsLeft > 0) {
			m_FriendActions.gameObject.SetActive(true);
			m_FriendActionsCheck.gameObject.SetActive(false);
		}else{
			m_FriendActions.gameObject.SetActive(false);
			m_FriendActionsCheck.gameObject.SetActive(true);
		}
	}
	
	public override void OnUpdate() {
		base.OnUpdate();
	}
	
	private void OnFriendHelpActionsChanged(int _helpActions) {
		// The argument is ignored, and the count is read back from the bound friend.
		SetFriendHelpActionsLeft(m_visitedPlayer.HelpActionsLeft);
	}
	
	public override void OnUGuiButtonReleased(Selectable _Button, string _EventIdentifier) {
		base.OnUGuiButtonReleased(_Button, _EventIdentifier);
		
		if ( _EventIdentifier == "Home") {
			CGameLogic.currentInstance.ReturnToOwnGame();
		}
	}
}
