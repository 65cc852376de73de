/*
 * A popup bar of visit and delete buttons shown beside a friend element. The constructor hides the
 * root and records the prefab layout: the delete button's y as the first slot, the
 * visit-minus-delete distance as the slot step, and the bubble height. Show takes a
 * CFriendActionBarParams, toggles each button, restacks the visible ones into those slots and
 * sizes the bubble before activating the root. Hide clears the focused element and deactivates the
 * root.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class CFriendActionBarParams {
	public CCMonoBehaviour.CGuiFriendElement friendElement;
	public bool visitButtonVisible;
	public bool deleteButtonVisible;
	
	public CFriendActionBarParams(CCMonoBehaviour.CGuiFriendElement _elem) {
		friendElement = _elem;
	}
}

public class CFriendActionBar {
	private CFriendActionBarParams m_params;
	
	private bool m_bShowing = false;
	
	private RectTransform m_RootTransform;
	
	private Button m_BtnVisit;
	private Button m_BtnDelete;
	
	private RectTransform m_BubbleBG;
	
	private CCMonoBehaviour.CGuiFriendElement m_FocusedFriendElement = null;
	
	//how far apart visit and delete should be from each other
	private float m_btnYOffset;
	private float m_btnYStart;
	private float m_bubbleHeight;
	
	public RectTransform RootTransform {
		get {return m_RootTransform;}
	}
	
	public CCMonoBehaviour.CGuiFriendElement FocusedFriendElement {
		get {return m_FocusedFriendElement;}
	}
	
	public bool IsShowing {
		get {return m_bShowing;}
	}
	
	public CFriendActionBar (RectTransform _RootTransform) {
		m_RootTransform = _RootTransform;
		
		m_RootTransform.gameObject.SetActive(false);
		
		m_BtnVisit = CUnityUtils.FindScript<Button>(_RootTransform.gameObject, "btn_friendaction_visit", true);
		m_BtnDelete = CUnityUtils.FindScript<Button>(_RootTransform.gameObject, "btn_friendaction_delete", true);
		
		m_BubbleBG = CUnityUtils.FindScript<RectTransform>(RootTransform.gameObject, "BG_friendaction", true);
		
		// These values come from the prefab positions at construction, before any LayoutBubble
		// call moves the buttons.
		m_btnYStart = m_BtnDelete.transform.localPosition.y;
		m_btnYOffset = m_BtnVisit.transform.localPosition.y - m_btnYStart;
		m_bubbleHeight = m_BubbleBG.sizeDelta.y;
	}
	
	public void SetupCallbackReceiver (CUGuiScreen _screen) {
		_screen.SetupCallbackReceiver(m_BtnVisit);
		_screen.SetupCallbackReceiver(m_BtnDelete);
	}
	
	public void Show(CFriendActionBarParams _params) {
		m_params = _params;
		
		m_BtnDelete.gameObject.SetActive(_params.deleteButtonVisible);
		m_BtnVisit.gameObject.SetActive(_params.visitButtonVisible);
		
		LayoutBubble();
		
		m_FocusedFriendElement = _params.friendElement;
		
		m_RootTransform.gameObject.SetActive(true);
		m_bShowing = true;
	}
	
	public void Hide() {
		m_FocusedFriendElement = null;
		m_RootTransform.gameObject.SetActive(false);
		m_bShowing = false;
	}
	
	private void LayoutBubble() {
		// reposition buttons
		
		List<Button> _activeBtns = new List<Button>();
		
		// Delete is added first so it takes the start slot, and visit takes the next one.
		if (m_params.deleteButtonVisible) {
			_activeBtns.Add(m_BtnDelete);
		}
		if (m_params.visitButtonVisible) {
			_activeBtns.Add(m_BtnVisit);
		}
		// Example: with start 0 and step 100, two visible buttons land at y 0 and 100, and a lone
		// visit button moves to y 0. After the loop, the bubble height becomes 267 for exactly one
		// button and the recorded height for zero or two.
		for (int i = 0; i < _activeBtns.Count; i++) {
			Vector3 _pos = _activeBtns[i].transform.localPosition;
			_pos.y = m_btnYStart + (i * m_btnYOffset);
			_activeBtns[i].transform.localPosition = _pos;
		}
		
		// resize bubble
		m_BubbleBG.sizeDelta = new Vector2(m_BubbleBG.sizeDelta.x, (_activeBtns.Count == 1 ? 267f: m_bubbleHeight));
	}
}
