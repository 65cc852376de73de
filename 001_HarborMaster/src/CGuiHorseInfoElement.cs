/*
 * Fills one horse info panel in the UI. InitializeData looks up the race, gender, age, level,
 * optional fill bar, three skill slots and four attribute slots under a root object, caches them
 * in public fields and clears them. After that, DoDrop shows a live horse and DoUpdateBreedingInfo
 * shows a bare property set with a horse type. Both share UpdateProperties and UpdateAttributes,
 * which walk the horse property enum in declaration order and pick members by bit mask. txtName is
 * set apart from this through an InitializeName method, which must run before DoDrop writes to it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CGuiHorseInfoElement
{
    /// <summary>
    /// Enum members whose value shares a bit with this mask count as skills, except the member
    /// equal to the mask itself.
    /// </summary>
    private const int SKILL_PROPERTY_MASK = 1008;
    /// <summary>
    /// The same test selects attribute members in UpdateAttributes.
    /// </summary>
    private const int ATTRIBUTE_PROPERTY_MASK = 15;

    /// <summary>
    /// Does nothing before InitializeData has set rootObj.
    /// </summary>
    public void Hide()
    {
        if( rootObj != null )
        {
            rootObj.SetActive( false );
        }
    }

    /// <summary>
    /// Resolves the root by name through the GUI logic, then hands it to the GameObject overload.
    /// </summary>
    public void InitializeData( CGuiLogicBase _lgc, string _name, bool _bFemale )
    {
        GameObject root = _lgc.FindTransform( _name, true ).gameObject;
        InitializeData( _lgc, root, _bFemale );
    }

    /// <summary>
    /// Must run before DoDrop, DoUpdateBreedingInfo or InitializeNameInRootObject, which read the
    /// fields cached here.
    /// </summary>
    public void InitializeData( CGuiLogicBase _lgc, GameObject _objRoot, bool _bFemale )
    {
        rootObj = _objRoot;
        
        txtRace     = _objRoot.FindScript<Text>("txt_RASSE", true);
        txtRace.text =  string.Empty;
        imgGender   = _objRoot.FindScript<Image>("Gender", true);
        imgGenderSwitcher = imgGender.GetComponentInChildren<CUGuiImageSwitcher>();
		// A missing switcher under Gender, or under Age below, stops initialisation with a
		// GameConfigException.
		if(imgGenderSwitcher == null)
		{
			throw new GameConfigException("Cant find CGuiImageSwitcher as ChildComponent in Gender Object");
		}
        // Image index 1 marks female and 0 anything else; DoDrop and DoUpdateBreedingInfo use the
        // same mapping.
        imgGenderSwitcher.SwitchImage( (_bFemale == true) ? 1: 0 );
        
        imgAge      = _objRoot.FindScript<Image>("Age", true);
        imgAgeSwitcher = imgAge.GetComponentInChildren<CUGuiImageSwitcher>();
		if(imgAgeSwitcher == null)
		{
			throw new GameConfigException("Cant find CGuiImageSwitcher as ChildComponent in Age Object");
		}
        
        // txt_LVL_02 is preferred, and the lookup falls back to txt_LVL only when it is absent.
        txtLevel   = _objRoot.FindScript<Text>("txt_LVL_02", false);

        if( txtLevel == null )
        {
            txtLevel = _objRoot.FindScript<Text>("txt_LVL", true);
        }
        txtLevel.text = string.Empty;

        // Without a Fillbar child, progressBar stays null and both display paths skip SetProgress.
        Transform tf_fillBar = _objRoot.transform.FindTransform( "Fillbar" );
        if( tf_fillBar != null )
        {
            progressBar  = new CUGuiProgressBarBase( tf_fillBar.gameObject.FindScript<Image>( "Fill", true ), null, tf_fillBar.FindTransform( "Bar" ).GetComponent<RectTransform>(), null );
        }
        
        // Child names are 1-based (Skill_1 to Skill_3) while the arrays are 0-based, hence p-1;
        // the array length decides how many children are looked up.
        for( int p = 1; p <= imgProperties.Length; p++ )
        {
            imgPropertiesRoot[p-1] = _objRoot.FindScript<RectTransform>( "Skill_" + p, true ).gameObject;
            imgProperties[p-1] = imgPropertiesRoot[p-1].FindScript<Image>( "Icon", true );
        }

        // Hides every skill slot until a horse is shown.
        UpdateProperties( null );
        
        // Attrib_1 to Attrib_4 are mapped the same way, each holding a highlight square and a
        // value text.
        for( int a = 1; a <= imgAttribRoot.Length; a++ )
        {
            GameObject root = _objRoot.transform.FindTransform( "Attrib_" + a ).gameObject;
            imgAttribRoot[a-1] = root;
            imgAttribHighlight[a-1] = root.FindScript<Image>( "Square_HauptAttribute", true );
            txtAttrib[a-1]      = root.FindScript<Text>( "txt_SKILL", true );
        }

        UpdateAttributes( null );
    }

    /// <summary>
    /// Reads rootObj, so InitializeData must have run first.
    /// </summary>
    public void InitializeNameInRootObject( string _name )
    {
        txtName   = rootObj.FindScript<Text>( _name, true );
        txtName.text = string.Empty;
    }

    /// <summary>
    /// Looks up a separate named object and takes its txt_BLDNAME text as the name field.
    /// </summary>
    public void InitializeName( CGuiLogicBase _lgc, string _name )
    {
        GameObject root = _lgc.FindTransform( _name, true ).gameObject;
        
        InitializeName( root.FindScript<Text>( "txt_BLDNAME", true ) );
    }

    public void InitializeName( Text _obj )
    {
        txtName = _obj; 
        txtName.text = string.Empty;
    }

    public void DoDrop( CEntityHorse _char )
    {
        // The null branch clears the texts and slots but leaves gender, age and progress bar as
        // the previous horse set them.
        if( _char == null )
        {
            txtName.text  = string.Empty;
            txtRace.text  = string.Empty;
            txtLevel.text = string.Empty;
            UpdateProperties( null );
            UpdateAttributes( null );
            return;
        }

        txtName.text     = _char.GetName(); 
        txtRace.text      = CDralaviaLocaManager.GetInstance().Get( CRTypes.GetLocaIdForHorseType( _char.GetHorseRace() ) );
        imgGenderSwitcher.SwitchImage( (_char.CheckPropertyFlag( CRTypes.EHorseProperty.IS_FEMALE ) == true) ? 1: 0 );
        // The aging group is passed straight through as the image index.
        imgAgeSwitcher.SwitchImage( _char.GetAgingGroup() );
        int iLvl = _char.GetHorseLevel();
        txtLevel.text = iLvl.ToString();

        if( progressBar != null )
        {
            // Progress within the level comes from the level table, fed with the average of the
            // horse's attributes.
            progressBar.SetProgress( CStaticDataManager.Instance.GetHorseLevelTable().GetLevelProgress( _char.GetProperty().GetAttributeAvarage() ) );
        }

        if( _char != null )
        {
            UpdateProperties( _char.GetProperty() );
            UpdateAttributes( _char.GetProperty() );
        }
        else
        {
            UpdateProperties( null );
            UpdateAttributes( null );
        }
    }

    /// <summary>
    /// Here no horse entity exists: the level is derived from the attribute average, and the age
    /// image is fixed at index 0.
    /// </summary>
    public void DoUpdateBreedingInfo( CRTypes.EHorseType _type, CHorseProperty _property )
    {
        // EHorseType.NONE clears the race label instead of looking it up.
        if( _type != CRTypes.EHorseType.NONE  )
        {
            txtRace.text     = CDralaviaLocaManager.GetInstance().Get( CRTypes.GetLocaIdForHorseType( _type ) );
        }
        else
        {
            txtRace.text      = string.Empty;
        }

        imgGenderSwitcher.SwitchImage( (_property.CheckFlag( CRTypes.EHorseProperty.IS_FEMALE ) == true) ? 1: 0 );
        imgAgeSwitcher.SwitchImage( 0 );

        float horseAverage = _property.GetAttributeAvarage();
        // The average is truncated and used as XP, e.g. an average of 42.7 is looked up as 42.
        int iLvl = CStaticDataManager.Instance.GetHorseLevelTable().GetLevelByXP( (int)(horseAverage) );
        txtLevel.text = iLvl.ToString();

        if( progressBar != null )
        {
            progressBar.SetProgress( CStaticDataManager.Instance.GetHorseLevelTable().GetLevelProgress( horseAverage ) );
        }

        UpdateProperties( _property );
        UpdateAttributes( _property );
    }

    /// <summary>
    /// Fills the skill slots in enum order with only the flags that are set, e.g. two set flags
    /// fill Skill_1 and Skill_2 and the third slot is hidden; set flags past the third slot are not
    /// shown.
    /// </summary>
    private void UpdateProperties( CHorseProperty _property )
    {
        // While this quest trigger is set, slot roots stay hidden even for set flags.
        bool bTempHide = CQuestTriggers.Instance.CheckTriggered( "ShowGUI\\HideHorseSkill" );

        int iCountSkill = 0;
        foreach( Enum enu in Enum.GetValues( typeof( CRTypes.EHorseProperty ) ) )
        {
            if( Convert.ToInt32( enu ) == SKILL_PROPERTY_MASK )
            {
                continue;
            }

            if( ( Convert.ToInt32( enu ) & SKILL_PROPERTY_MASK ) > 0 )
            {
                if( _property != null && _property.CheckFlag( (CRTypes.EHorseProperty)enu ) && iCountSkill < imgProperties.Length && imgProperties[iCountSkill] != null )
                {
                    imgPropertiesRoot[iCountSkill].SetActive( true );
                    imgProperties[iCountSkill].gameObject.SetActive( true );
                    // The icon is chosen by the property index from CHorseParamManager.
                    imgProperties[iCountSkill].GetComponent<CUGuiImageSwitcher>().SwitchImage( CHorseParamManager.GetPropertyIdx( (CRTypes.EHorseProperty)enu ) );

                    if( imgPropertiesRoot[iCountSkill] != null )
                    {
                        // Overrides the SetActive(true) above when the hide trigger is set.
                        imgPropertiesRoot[iCountSkill].SetActive( !bTempHide );
                    }

                    iCountSkill++;
                }
            }
        }

        // Hides every slot after the last one filled; with null input that is all of them.
        for( int i = iCountSkill; i < imgProperties.Length; i++ )
        {
            if( imgProperties[i] != null )
            {
                imgProperties[i].gameObject.SetActive( false );
            }

            if( imgPropertiesRoot[i] != null )
            {
                imgPropertiesRoot[i].SetActive( false );
            }
        }
    }

    /// <summary>
    /// Attribute slots are positional: the n-th enum member matching the mask goes to slot n
    /// whether or not its flag is set.
    /// </summary>
    private void UpdateAttributes( CHorseProperty _property )
    {
        bool bTempHide = CQuestTriggers.Instance.CheckTriggered( "ShowGUI\\HideHorseAttrib" );

        int iCountAttrib = 0;
        foreach( Enum enu in Enum.GetValues( typeof( CRTypes.EHorseProperty ) ) )
        {
            if( Convert.ToInt32( enu ) == ATTRIBUTE_PROPERTY_MASK )
            {
                continue;
            }

            if( ( Convert.ToInt32( enu ) & ATTRIBUTE_PROPERTY_MASK ) > 0 )
            {
                if( iCountAttrib < imgAttribHighlight.Length )
                {
                    if( imgAttribHighlight[iCountAttrib] != null )
                    {
                        if( _property != null )
                        {
                            // The highlight square shows whether this attribute's flag is set.
                            imgAttribHighlight[iCountAttrib].gameObject.active = _property.CheckFlag( (CRTypes.EHorseProperty)enu );
                        }
                        else
                        {
                            imgAttribHighlight[iCountAttrib].gameObject.active = false;
                        }
                    }

                    if( txtAttrib[iCountAttrib] != null )
                    {
                        if( _property != null )
                        {        
                            // Clamped to 0 through MaxHorseSkillValue, then truncated, e.g. 57.9
                            // with a maximum of 50 shows 50, and -3 shows 0.
                            float f = Mathf.Clamp( _property.GetAttributeValue( (CRTypes.EHorseProperty)enu ), 0.0f, (float)CStaticDataManager.Instance.GetInt( "MaxHorseSkillValue" ) );
                            txtAttrib[iCountAttrib].text = ( (int)f ).ToString();
                        }
                        else
                        {
                            txtAttrib[iCountAttrib].text = string.Empty;
                        }
                    }
                }

                // Slot roots are shown unless the attribute trigger is set, even with null input,
                // where the texts are empty.
                imgAttribRoot[iCountAttrib].SetActive( !bTempHide );
                iCountAttrib++;
            }
        }
    }

    /// <summary>
    /// Set by InitializeData; Hide and InitializeNameInRootObject depend on it.
    /// </summary>
    private GameObject rootObj;
    public Text    txtName;        // shows nickname  
    public Text    txtRace;       
    public Image  imgGender;     
    public CUGuiImageSwitcher imgGenderSwitcher;
    
    public Image   imgAge;       
    public CUGuiImageSwitcher imgAgeSwitcher;       

    public Text  txtLevel;     
    
    public CUGuiProgressBarBase progressBar;

    /// <summary>
    /// Index n holds slot Skill_(n+1); the sizes set how many children InitializeData looks up.
    /// </summary>
    public GameObject[] imgPropertiesRoot = new GameObject[3];
    public Image[] imgProperties = new Image[3];             

    /// <summary>
    /// Parallel arrays, indexed by the order of attribute members in the enum.
    /// </summary>
    public GameObject[] imgAttribRoot      = new GameObject[4];
    public Image[]  imgAttribHighlight = new Image[4];     
    public Text[]  txtAttrib           = new Text[4];           
}
