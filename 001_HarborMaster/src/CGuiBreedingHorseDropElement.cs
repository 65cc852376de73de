/*
 * Holds the UI pieces of one horse drop target and places a dropped character model into it.
 * Initialize finds the root by name, then its placeholder image and drop rect.
 * InitializeNameInRootObject binds and clears an optional name label; SetNameFrom writes only once
 * that label is bound.
 */
using UnityEngine;
using HarborMaster;
using UnityEngine.UI;

public class CGuiBreedingHorseDropElement
{
	public GameObject		rootObj;
	public Image			emptyImage;
	public Text				name;
	public RectTransform  	dropRect;

	public void Initialize( CGuiLogicBase _lgc, string _name )
	{
		rootObj			    = _lgc.FindTransform(_name, true).gameObject;
		
		emptyImage			= rootObj.FindScript<Image>("Horse_empty", true);
		
		dropRect	    = rootObj.FindScript<RectTransform>("HorseDropRect", true);
	}

	public void InitializeNameInRootObject(string _name)
	{
		name			= rootObj.FindScript<Text>(_name, true);
		name.text 	= string.Empty;
	}

	public void SetNameFrom( CEntityHorse _horse )
	{
		if (name != null)
		{
			name.text = _horse.GetName();
		}
	}
	
	public void DoDrop(CVisualCharacter _char)
	{
		_char.transform.parent = dropRect.transform;
		_char.transform.localPosition	= Vector3.zero;
		
		_char.transform.localScale = new Vector3(30f, 30f, 30f);
		
		_char.transform.rotation		= Quaternion.identity;
		// Quaternion.EulerAngles interprets its components in radians.
		_char.transform.localRotation	= Quaternion.EulerAngles( new Vector3(0.0f, -2.041f, 0.0f) );
		
		emptyImage.gameObject.SetActive(false);
	}
}
