/*
 * Avatar picker showing the current profile picture and a horizontal scroll row of buttons, one
 * for every other available picture, cloned from a hidden template. Picking a picture writes
 * ProfilePicId and rebuilds the whole row. The newly chosen picture leaves the row and the
 * previous one returns to it. LayoutProfilePicList places entries by hand, sizes the content to
 * fit them and asks the clipping mask to reapply.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

using Dralavia;
using Dralavia.Utils;
using HarborMaster;

public class CProfilePicSelectionComponent : CGuiLogicComponent
{
	private List<Button> 	m_profilePicList = new List<Button>();
	
	private Image			m_imgSelectedPic;
	
	private bool			m_bPicListDirty = false;
	private ScrollRect 		m_scrollRect = null;
	private RectTransform 	m_listContent = null;
	private RectTransform	m_profilePicTemplate;
	
	protected override void OnInitGuiElements()
	{
		base.OnInitGuiElements();
		
		RectTransform selectedPicBg = FindTransform("Portrait_selected", true);
		m_imgSelectedPic		= selectedPicBg.gameObject.FindScript<Image>("Avatar", true);
		m_profilePicTemplate	= FindTransform("ScrollEntry", true);
		// The template stays hidden so it never shows as an entry; each clone is activated when
		// added.
		m_profilePicTemplate.gameObject.SetActive(false);

		m_listContent = FindTransform("Content", true);
		m_scrollRect = FindElement<ScrollRect>("ScrollElement", true);
		
		RebuildProfilePicList();
	}

	protected override void OnActivate()
	{
		base.OnActivate();
	}
	
	protected override void OnDeactivate()
	{
		base.OnDeactivate();
	}

	private void RebuildProfilePicList()
	{
		m_imgSelectedPic.sprite = CSingleton<CProfilePicSpriteInfo>.GetInstance().GetProfilePicSprite(CPreferencesManager.Instance.ProfilePicId);
		
		// Destroy list items
		foreach(Button btn in m_profilePicList)
		{
			// Each old button loses its listeners and is detached before Destroy, because Unity
			// defers destruction to the end of the frame and the button would otherwise stay in
			// the content until then.
			btn.onClick.RemoveAllListeners();
			btn.transform.SetParent(null);
			GameObject.Destroy(btn.gameObject);
		}
		m_profilePicList.Clear();

		// Create new list items
		ICollection<int> availableProfilePics = CPreferencesManager.Instance.AvailableProfilePicIds;
		foreach(int currentPicId in availableProfilePics)
		{
			// The current picture appears only in the large portrait, not in the row.
			if(currentPicId == CPreferencesManager.Instance.ProfilePicId) // do not add already selected profile pic
				continue;

			Button picButton = CreateProfilePicButton(currentPicId);
			
			// Add sfx clickings
			picButton.transform.SetParent(m_listContent.transform, false);
			picButton.gameObject.SetActive(true);
			// Registers the button with the first GUI screen.
			GuiLogic.GuiScreens[0].SetupCallbackReceiver(picButton);
			
			m_profilePicList.Add(picButton);
		}
		
		LayoutProfilePicList();			
	}	
	
	private Button CreateProfilePicButton(int _picId)
	{
		// The clone is spawned far off-screen at x -3000 until it is reparented and laid out.
		GameObject go = (GameObject) GameObject.Instantiate(m_profilePicTemplate.gameObject, new Vector3(-3000, 0, 0), new Quaternion());
		CDralaviaDebug.Assert(go != null, "QuestButton template could not be instantiated.");
		
		Button picButton = go.GetComponent<Button>();
		CDralaviaDebug.Assert(picButton != null, "profilePicButton Template missing a Button component.");
		
		CUGuiButtonData buttonData = go.GetComponent<CUGuiButtonData>();
		CDralaviaDebug.Assert(buttonData != null, "profilePicButton Template missing a CUGuiButtonData component.");
		// The picture id rides on the button and is read back when it is released.
		buttonData.UserData = _picId;
		
		Image imgPic = go.FindScript<Image>("Avatar", true);
		imgPic.sprite = CSingleton<CProfilePicSpriteInfo>.GetInstance().GetProfilePicSprite(_picId);
		
		return picButton;
	}
	
	private void LayoutProfilePicList()
	{
		// Every entry is assumed to be as wide as the template.
		float fPicWidth = ((RectTransform)m_profilePicTemplate.GetComponent<RectTransform>()).sizeDelta.x;
		
		// move the pictures accordingly from left to right
		for(int index = 0; index < m_profilePicList.Count; index++)
		{
			Button clickableEntry = m_profilePicList[index];
			
			// arrange and scale the child transform
			clickableEntry.transform.localScale = new Vector3(1, 1, 1);
			// Entries sit side by side: with width 80, the third entry is placed at x 160.
			clickableEntry.transform.localPosition = new Vector3(index * fPicWidth, 0, 0);
		}
		
		// set the pictures to be layouted horizontally
		float fTotalWidth = m_profilePicList.Count * fPicWidth;
		RectTransform listContentTransform = 
			(RectTransform)m_listContent.GetComponent<RectTransform>();
		// The content width matches the entries so the scroll range fits: 5 entries of width 80
		// give 400.
		listContentTransform.sizeDelta = new Vector2(fTotalWidth, listContentTransform.sizeDelta.y);
		
		CUGuiClippingMask clippingMask = (CUGuiClippingMask)m_scrollRect.GetComponent<CUGuiClippingMask>();
		clippingMask.NeedsApply = true;
		
		m_bPicListDirty = false;
	}
	
	public override void OnUGuiButtonReleased(Selectable _Button, string _EventIdentifier) 
	{
		base.OnUGuiButtonReleased(_Button, _EventIdentifier);
		
		switch(_EventIdentifier)
		{
		case "ProfilePicSelected":
			// UserData holds the boxed int set in CreateProfilePicButton.
			int picId = (int)_Button.GetComponent<CUGuiButtonData>().UserData;
			
			CPreferencesManager.Instance.ProfilePicId = picId;
			// The rebuild refreshes the large portrait and removes the chosen picture from the
			// row.
			RebuildProfilePicList();
			
			break;
		}
	}
}
