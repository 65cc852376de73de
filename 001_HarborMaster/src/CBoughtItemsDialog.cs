/*
 * Shows a dialog listing purchased garage entries, with one clone of a template per entry in a
 * horizontal scroll list. OnParams must run before OnStart, which reads the entry list. OnStart
 * turns off camera zoom and scrolling and locks selection input, and OnEnd restores all three. In
 * between, the dialog picks the first-payment or normal panel, finds the scroll rect, content and
 * template inside it, and builds the list. The close and OK buttons both remove the dialog.
 */
using HarborMaster;
using UnityEngine;
using UnityEngine.UI;

public class CBoughtItemsDialog : CGuiLogicBase
{
	private CBoughtItemsDialogParams m_Params;

	private ScrollRect m_newItemsScrollRect;

	private RectTransform m_NewItemsListContent;

	private GameObject m_NewItemTemplate;

	public CBoughtItemsDialog()
	{
		this.Scene = "BoughtItemsDialog";
	}

	public override void OnParams(CLogicParams _Params)
	{
		base.OnParams(_Params);
		// Any other parameter type leaves m_Params null, and OnStart then fails on its entity
		// list.
		this.m_Params = (_Params as CBoughtItemsDialogParams);
	}

	public override void OnStart()
	{
		base.OnStart();
		CCamera2DSmooth.Instance.ActivatedZoom = false;
		CCamera2DSmooth.Instance.ActivatedScrolling = false;
		CSelectionManager.Instance.LockInput();
		bool bHasSpecialCharacter = false;
		// A single CHARACTER_SPECIAL entry is enough to switch to the first-payment panel.
		for (int i = 0; i < this.m_Params.entities.Count; i++)
		{
			if (this.m_Params.entities[i].EntryType == EGarageEntryType.CHARACTER_SPECIAL)
			{
				bHasSpecialCharacter = true;
				break;
			}
		}
		base.FindTransform("Panel_FirstPayment", true).gameObject.SetActive(bHasSpecialCharacter);
		base.FindTransform("Panel_Normal", true).gameObject.SetActive(!bHasSpecialCharacter);
		if (bHasSpecialCharacter)
		{
			this.m_newItemsScrollRect = base.FindElement<ScrollRect>("FirstPaymentScrollElement", true);
		}
		else
		{
			this.m_newItemsScrollRect = base.FindElement<ScrollRect>("ScrollElement", true);
		}
		this.m_NewItemsListContent = CUnityUtils.FindScript<RectTransform>(this.m_newItemsScrollRect.gameObject, "Content");
		CDralaviaDebug.Assert(this.m_NewItemsListContent != null, "m_NewItemListContent != null");
		this.m_NewItemTemplate = CUnityUtils.FindScript<RectTransform>(this.m_newItemsScrollRect.gameObject, "ScrollEntry").gameObject;
		CDralaviaDebug.Assert(this.m_NewItemTemplate != null, "m_NewItemTemplate != null");
		// The template is hidden and only cloned, so it never shows as an entry itself.
		this.m_NewItemTemplate.SetActive(false);
		this.CreateItemList();
	}

	public override void OnEnd()
	{
		base.OnEnd();
		CCamera2DSmooth.Instance.ActivatedZoom = true;
		CCamera2DSmooth.Instance.ActivatedScrolling = true;
		CSelectionManager.Instance.UnlockInput();
	}

	public override void OnUGuiButtonReleased(Selectable _Button, string _EventIdentifier)
	{
		base.OnUGuiButtonReleased(_Button, _EventIdentifier);
		this.HandleButtonInput(_Button, _EventIdentifier);
	}

	private void HandleButtonInput(Selectable _Button, string _EventIdentifier)
	{
		if (_EventIdentifier == "BtnClose")
		{
			CLogicManager.Instance.RemoveLogic(this);
		}
		else if (_EventIdentifier == "BtnOk")
		{
			CLogicManager.Instance.RemoveLogic(this);
		}
	}

	private void CreateItemList()
	{
		// Every entry is taken to be as wide as the template.
		Rect rect = this.m_NewItemTemplate.GetComponent<RectTransform>().rect;
		float width = rect.width;
		float totalWidth = (float)this.m_Params.entities.Count * width;
		// Content grows to fit but never shrinks: five entries 200 wide need 1000, so content that
		// is 800 wide is resized to 1000.
		if (totalWidth > this.m_NewItemsListContent.rect.width)
		{
			this.m_NewItemsListContent.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, totalWidth);
		}
		for (int i = 0; i < this.m_Params.entities.Count; i++)
		{
			CGarageEntity entity = this.m_Params.entities[i];
			GameObject itemObj = Object.Instantiate<GameObject>(this.m_NewItemTemplate);
			Image imgItem = CUnityUtils.FindScript<Image>(itemObj, "Image");
			Image imgOverlay = CUnityUtils.FindScript<Image>(itemObj, "ImageOverlay");
			imgOverlay.gameObject.SetActive(false);
			Text txtItemName = CUnityUtils.FindScript<Text>(itemObj, "tb_ItemName");
			CGarageEntryButtonData buttonData = new CGarageEntryButtonData(entity);
			imgItem.sprite = buttonData.Sprite;
			if (buttonData.SpriteOverlay != null)
			{
				imgOverlay.gameObject.SetActive(true);
				imgOverlay.sprite = buttonData.SpriteOverlay;
				imgOverlay.color = buttonData.SpriteColor;
			}
			txtItemName.text = buttonData.Text;
			itemObj.transform.position = this.m_NewItemTemplate.transform.position;
			// SetParent keeps the world transform, which can change the local scale under a scaled
			// parent, so the template's local scale is copied back next.
			itemObj.transform.SetParent(this.m_NewItemsListContent.transform);
			itemObj.transform.localScale = new Vector3(this.m_NewItemTemplate.transform.localScale.x, this.m_NewItemTemplate.transform.localScale.y, this.m_NewItemTemplate.transform.localScale.z);
			// Entries sit side by side by index: with a width of 200, the third entry (i = 2)
			// lands at x = 400.
			itemObj.transform.localPosition = new Vector3(width * (float)i, itemObj.transform.localPosition.y, itemObj.transform.localPosition.z);
			itemObj.SetActive(true);
		}
		// Up to three entries fit without scrolling. Scrolling is turned off, the horizontal list
		// component lays the entries out, and content takes the scroll rect's width and moves to
		// half of it, e.g. x = 450 for a width of 900.
		if (this.m_Params.entities.Count <= 3)
		{
			this.m_newItemsScrollRect.horizontal = false;
			this.m_NewItemsListContent.GetComponent<CCMonoBehaviour.CGUIHorizontalList>().enabled = true;
			RectTransform contentRect = this.m_NewItemsListContent.GetComponent<RectTransform>();
			contentRect.sizeDelta = new Vector2(this.m_newItemsScrollRect.GetComponent<RectTransform>().sizeDelta.x, contentRect.sizeDelta.y);
			contentRect.localPosition = new Vector3(contentRect.sizeDelta.x / 2f, contentRect.localPosition.y, contentRect.localPosition.z);
			this.m_newItemsScrollRect.enabled = false;
		}
	}
}
