/*
 * Shows the level-up popup from the level, reward and unlocked-feature data passed in as
 * CLevelupDialogParams. OnParams stores the parameters. OnStart then locks camera and selection
 * input, fills the texts, adds reward icons and builds a sorted, side-by-side list of feature
 * entries cloned from a hidden template. The exit, close and OK buttons all play the reward icons'
 * animation and remove the logic after a delay. OnEnd destroys the clones, resets and clears the
 * reward icons, and restores camera, input and GUI mode. On odd levels the rating menu may be
 * added right after the dialog is removed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using HorseFarm.Exhibitions;
using CCMonoBehaviour;


// Logic for the level up screen.
public class CLevelupDialog : CGuiLogicBase
{
    //----------------------------------------------------------------------------

    private ScrollRect m_ScrollRect;

    /// <summary>
    /// Parent of the cloned feature entries; CreateNewFeatureList sets its width from the entry
    /// count.
    /// </summary>
    protected RectTransform m_NewFeatureListContent;
    /// <summary>
    /// Inactive entry that every feature element is cloned from; its width and its local y and z
    /// drive the layout.
    /// </summary>
    protected GameObject m_NewFeatureElementTemplate;
    protected CGuiResourceList m_rewardResList;

    /// <summary>
    /// Clones made for the current dialog, in sorted order; CleanAndReset destroys them and empties
    /// the list.
    /// </summary>
    protected List<RectTransform> m_NewFeatureElements = new List<RectTransform>();

    private CLevelupDialogParams m_Params;

    private float m_ScrollInitialWidth = 1;

    //----------------------------------------------------------------------------

    public CLevelupDialog()
    {
        // Scene loaded for this logic; OnStart looks up all of its elements below by name.
        Scene = "DialogLevelUp";
        SceneAutoRemove = false;
    }

    public override void OnParams( CLogicParams _Params )
    {
        base.OnParams(_Params);
        // m_Params stays null when the parameters are of another type, which makes OnStart remove
        // the logic and OnEnd skip its restore steps.
        m_Params = _Params as CLevelupDialogParams;
    }

    public override void OnStart()
    {
        base.OnStart();

        // Without parameters there is nothing to show, so the logic removes itself before any
        // camera, input or GUI mode change is made.
        if( m_Params == null )
        {
            CEntitySpriteInfo.Instance.GetBuildingSprite( "Vis_Scheune" );
            CLogicManager.Instance.RemoveLogic( this );
            return;
        }

        // OnEnd undoes these mode, camera and input changes, which is why it must not run them
        // when m_Params is null.
        CGuiHandler.Instance.ChangeMode( CGuiHandler.MODE.SHOW_LEVELUP );

        CCamera2DSmooth.Instance.ActivatedScrolling = false;
        CCamera2DSmooth.Instance.ActivatedZoom = false;

        CSelectionManager.Instance.LockInput();

        Text textTitle = FindElement<Text>( "TbTitle", true );
        // The level is passed as an argument to the localized title string, and TbLevel below
        // shows it in plain form.
        textTitle.text = CDralaviaLocaManager.GetInstance().Get( 10100, m_Params.level );
 
        Text textMessage = FindElement<Text>( "TbMessage", true );
        // The message field is optional in the scene, unlike the title and level fields.
        if( textMessage != null )
        {
            textMessage.text = CDralaviaLocaManager.GetInstance().Get( 10101 );
        }

        Text textLevel = FindElement<Text>( "TbLevel", true );
        textLevel.text = m_Params.level.ToString();

        m_ScrollRect = FindElement<ScrollRect>( "ScrollElement", true );
        // Zero sensitivity stops scroll-wheel input, so dragging is left as the way to move the
        // list.
        m_ScrollRect.scrollSensitivity = 0;
        m_ScrollInitialWidth = m_ScrollRect.gameObject.GetComponent<RectTransform>().sizeDelta.x;

        // Retrieve new item list infrastructure
        m_NewFeatureListContent = m_ScrollRect.gameObject.FindScript<RectTransform>( "Content" );
        CDralaviaDebug.Assert( (m_NewFeatureListContent != null), "m_NewItemListContent != null" );
        m_NewFeatureElementTemplate = m_ScrollRect.gameObject.FindScript<RectTransform>("ScrollEntry").gameObject;
        CDralaviaDebug.Assert( m_NewFeatureElementTemplate != null, "m_NewFeatureElementTemplate != null" );
        // The template is hidden so that only its clones show; each clone is activated when it is
        // parented.
        m_NewFeatureElementTemplate.SetActive(false);

        m_rewardResList = FindElement<CGuiResourceList>("RewardResList", true);
        CResourceTable table = m_Params.rewardTable;
        for(int i=0; i<table.GetNumRows(); ++i)
        {
            var row = table.GetRow(i);
            // Rows with a zero or negative amount get no icon; a table with only such rows leaves
            // the icon list empty, and the claim step then finishes at once.
            if(row.amount > 0)
            {
                m_rewardResList.AddResourceIcon( table.GetRow( i ) );
            }
        }

        // Sorts the caller's list in place, so entries appear grouped by feature type and then by
        // shop ID.
        m_Params.newFeatures.Sort(SortNewFeatureList);

        CreateNewFeatureList( m_Params.newFeatures );

        CAudioManager.Instance.Play( "sfx_hud_popup_level_up", PlayType.SoundEffect, true);
        CMainGUI.Instance.SyncResourceTextFields(true);
    }

    public override void OnEnd()
    {
        base.OnEnd();

        // Matches the early exit in OnStart: nothing was locked or created, so there is nothing to
        // restore.
        if( m_Params == null ) { return; }

        CleanAndReset();

        CCamera2DSmooth.Instance.ActivatedScrolling = true;
        CCamera2DSmooth.Instance.ActivatedZoom = true;

        CSelectionManager.Instance.UnlockInput();

        CGuiHandler.Instance.ChangeMode( CGuiHandler.MODE.DEFAULT );
    }

    private void CleanAndReset()
    {
        foreach( RectTransform element in m_NewFeatureElements )
        {
            GameObject.Destroy( element.gameObject );
        }

        m_NewFeatureElements.Clear();

        // Each reward icon's animation is rewound and applied at its start before the icons are
        // cleared, so the icon objects go back to the first-frame state of that animation.
        foreach(var r in m_rewardResList.ResourceListIcons) {	
            var a = r.GetComponentInChildren<Animation>();
            a.Rewind();
            a.Play();
            a.Sample();   // 'sample' applies the animation, now go and gather values
            a.Stop();
        }

        m_rewardResList.ClearResourceList();
    }

    public override void OnUpdate()
    {
        base.OnUpdate();
    }

    private int SortNewFeatureList(CUnlockedFeatureInfo a, CUnlockedFeatureInfo b)
    {
        // Orders by the enum value of the type first and falls back to shop ID when types are
        // equal. Example: types 1 and 3 give -2, so a sorts first; equal types with shop IDs 7 and
        // 4 give 3, so b sorts first.
        int typeComparison = (int)a.type - (int)b.type;
        if(typeComparison != 0) return typeComparison;
        int shopIDComparison = (int)a.description.GetShopId() - (int)b.description.GetShopId();
        return shopIDComparison;
    }

    public override void OnUGuiButtonReleased( Selectable _Button, string _EventIdentifier )
    {
        base.OnUGuiButtonReleased( _Button, _EventIdentifier );

        HandleButtonInput( _Button, _EventIdentifier );
    }

    private void HandleButtonInput( Selectable _Button, string _EventIdentifier )
    {
        // Exit, close and OK all take the same path, and the dialog closes only after the claim
        // animation.
        if( _EventIdentifier == "BtnExit" || _EventIdentifier == "BtnClose" )
        {
            PlayRewardClaimAnimation();
        }
        else if( _EventIdentifier == "BtnOk" )
        {
            PlayRewardClaimAnimation();
        }
    }

    private void PlayRewardClaimAnimation()
    {
        // Only the first icon's QuestMenu_Disappear clip length sets the close delay; every icon
        // then plays its default animation.
        bool animStarted = false;
        foreach(var r in m_rewardResList.ResourceListIcons)
        {
            var a = r.GetComponentInChildren<Animation>();
            if(!animStarted)
            {
                AnimationClip clip = a.GetClip("QuestMenu_Disappear");
                AnimationEvent evt = new AnimationEvent();

                CTweenUtils.CallDelayed(OnRewardClaimAnimFinished, clip.length);
                animStarted = true;
            }
            a.Play();
        }
		// With no reward icons, no delay is scheduled and the dialog closes at once.
		if(!animStarted)
		{
			OnRewardClaimAnimFinished();
		}
    }

    private void OnRewardClaimAnimFinished()
    {
        // The dialog is removed first, and the rating menu may then be added on top.
        CLogicManager.Instance.RemoveLogic( this );

        // The rating menu is added only after the tutorial, on odd levels, when preferences do not
        // disable it and none is open yet. Example: level 5 gives 5 % 2 = 1 and passes; level 6
        // gives 0 and skips.
        if(CQuestManager.Instance.IsTutorialCompleted() && (CPlayerManager.Instance.Level % 2 != 0)
            && (!CPreferencesManager.Instance.DisableRating) && CLogicManager.Instance.GetLogic<CRatingMenu>() == null)
        {
            CLogicManager.Instance.AddLogic<CRatingMenu>();
        }
    }

    //----------------------------------------------------------------------------

	private void CreateNewFeatureList(List<CUnlockedFeatureInfo> _newFeatures)
	{
		// Each feature becomes one clone, parented to the content and activated, in sorted order.
		for(int i = 0; i < _newFeatures.Count; i++)
		{
			RectTransform element = CreateNewFeatureElementFromTemplate (_newFeatures[i]);
			element.SetParent(m_NewFeatureListContent);
			element.gameObject.SetActive(true);

			m_NewFeatureElements.Add(element);
		}

        // --- content layouting ---

        float elementWidth = m_NewFeatureElementTemplate.GetComponent<RectTransform>().sizeDelta.x;

		for(int i=0; i<m_NewFeatureElements.Count; ++i)
		{
			RectTransform element = m_NewFeatureElements[i];
			element.localScale = new Vector3( 1, 1, 1 );
			// Entries sit side by side from x 0 and keep the template's y and z. Example: a width
			// of 200 with three entries puts them at x 0, 200 and 400, and the content width
			// becomes 600.
			element.localPosition = new Vector3( i * elementWidth, m_NewFeatureElementTemplate.transform.localPosition.y,
                m_NewFeatureElementTemplate.transform.localPosition.z );
		}

		float contentWidth = m_NewFeatureElements.Count * elementWidth;
		var content = m_NewFeatureListContent.GetComponent<RectTransform>();
		content.sizeDelta = new Vector2( contentWidth, content.sizeDelta.y );

        var mask = m_NewFeatureListContent.GetComponentInParent<CUGuiClippingMask>();
        mask.NeedsApply = true;

        // With up to two entries, the horizontal list component is switched on, the content takes
        // the scroll view's width and is shifted by half of it, and scrolling is turned off. With
        // three or more, the manual layout above is kept, the content starts at x 0 and the scroll
        // rect is on.
        if (m_NewFeatureElements.Count <= 2)
        {
            m_NewFeatureListContent.GetComponent<CGUIHorizontalList>().enabled = true;
            content.sizeDelta = new Vector2(m_ScrollRect.GetComponent<RectTransform>().sizeDelta.x, content.sizeDelta.y);
            content.localPosition = new Vector3(content.sizeDelta.x / 2, content.localPosition.y,
                content.localPosition.z);
            m_ScrollRect.enabled = false;
        }
        else
        {
            m_NewFeatureListContent.GetComponent<CGUIHorizontalList>().enabled = false;
            content.localPosition = new Vector3(0, content.localPosition.y, content.localPosition.z);
            m_ScrollRect.enabled = true;
        }
	}

	private RectTransform CreateNewFeatureElementFromTemplate(CUnlockedFeatureInfo _newFeature)
	{
		var template = m_NewFeatureElementTemplate;
        // Clones are created at a far-left position; SetParent and the layout loop then set the
        // real position.
        var instance = (GameObject)GameObject.Instantiate( template, new Vector3(-3000, 0, 0), new Quaternion() );
        CDralaviaDebug.Assert(instance != null, "Element from template " + template.name + " could not be instantiated.");

        var imgIcon = instance.FindScript<Image>("img_",true);
        var imgStageOverlay = instance.FindScript<Image>("imgOverlay_",true);

        // The stage overlay is hidden by default and shown again only for building parts.
        imgStageOverlay.gameObject.SetActive(false);

        var label = instance.FindScript<Text>("Text", true);
        // Each description class sets the icon and label its own way. A stationary entry whose
        // type is neither NEW_BUILDING nor NEW_BUILDING_BUILDLIMIT keeps the template's label
        // text.
        if(_newFeature.description is CEntityDescriptionStationary)
        {
            var desc = (CEntityDescriptionStationary)_newFeature.description;
            // The icon shows the highest stage available at the new level.
            var stageDescription = desc.GetHighestStageDescriptionForLevel( m_Params.level );
            var icon = CEntitySpriteInfo.Instance.GetBuildingSprite( stageDescription.m_PrefabName );
            imgIcon.sprite = icon;
            if(_newFeature.type == EUnlockedFeatureType.NEW_BUILDING)
            {
                label.text = CDralaviaLocaManager.GetInstance().Get(desc.m_LocaId);
            }
            else if(_newFeature.type == EUnlockedFeatureType.NEW_BUILDING_BUILDLIMIT)
            {
                label.text = CDralaviaLocaManager.GetInstance().Get(desc.m_LocaId) + " (+1 max)";
            }

        }     
        else if(_newFeature.description is CEntityDescriptionStreet)
        {
            var desc = (CEntityDescriptionStreet)_newFeature.description;
            label.text = CDralaviaLocaManager.GetInstance().Get(desc.m_LocaId);
            var icon = CEntitySpriteInfo.Instance.GetBuildingSprite( desc.m_Name );
            imgIcon.sprite = icon;

        }        
        else if(_newFeature.description is CEntityDescriptionHorse)
        {
            var desc = (CEntityDescriptionHorse)_newFeature.description;
            label.text = CDralaviaLocaManager.GetInstance().Get(desc.m_LocaId);
            var icon = CPortraitSpriteInfo.Instance.GetSpriteByName( desc.m_PrefabName );
            imgIcon.sprite = icon;
        }
        else if(_newFeature.description is CExhibitionItemDescription)
        {
            var desc = (CExhibitionItemDescription)_newFeature.description;
            label.text = CDralaviaLocaManager.GetInstance().Get(desc.m_LocaId);
            var icon = CSingleton<CExhibitionItemSpriteInfo>.GetInstance().GetExhibitionItemSprite(desc.m_Id);
            imgIcon.sprite = icon;
        }
        else if(_newFeature.description is CEntityDescriptionBuildingPart)
        {
            var desc = (CEntityDescriptionBuildingPart)_newFeature.description;
            var bldDesc = CDescriptionRegistry.Instance.GetStationaryDescription(desc.m_bldId);
            // The label has two lines: the part's name, then the owning building's name in
            // parentheses.
            label.text = CDralaviaLocaManager.GetInstance().Get(desc.m_LocaId) + "\n(" + CDralaviaLocaManager.GetInstance().Get(bldDesc.m_LocaId) + ")";
            imgStageOverlay.gameObject.SetActive(true);
            CCombinedBuildingListEntry.UpdateUpgradeImageFromDesc(desc, null, imgIcon, imgStageOverlay);
        }
        else
        {
            // Unknown description types still get an entry, with the template's icon and label.
            CDralaviaDebug.LogWarning("Unsupported desc class for LevelupDialog list: " + _newFeature.description.GetType().Name);
        }

        return instance.GetComponent<RectTransform>();
	}
}

// Parameters for level up screen logic.
// 
public class CLevelupDialogParams : CLogicParams
{
    /// <summary>
    /// Level just reached; it is shown in the title and level field and picks the building stage
    /// icons.
    /// </summary>
    public int level;
    /// <summary>
    /// Filled by the caller; the dialog sorts this list in place.
    /// </summary>
    public List<CUnlockedFeatureInfo> newFeatures = new List<CUnlockedFeatureInfo>();
    /// <summary>
    /// Starts empty; only rows with a positive amount become reward icons.
    /// </summary>
    public CResourceTable rewardTable = new CResourceTable();

    public CLevelupDialogParams(int _level) {
        level = _level;
    }

}
