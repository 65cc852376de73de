/*
 * Builds GUI objects from prefabs in Resources. Each method loads a prefab by path, instantiates
 * it and returns a component that the prefab must carry. Missing prefabs or components are
 * reported through CDralaviaDebug.Assert, with the path in the message. Claim icons add a naming
 * rule per item type and, for products, a sprite taken from the owning factory's product info.
 */
using UnityEngine;
using UnityEngine.UI;

	public static class CGuiFactory {
	
	/// <summary>
	/// When _SyncEntity is given, the returned element is also made to follow it. With null, the
	/// CIsoPositionSyncer step is skipped and the prefab need not carry that component.
	/// </summary>
	public static T _CreateOverheadElement<T>(string aPrefabPath, ISyncTarget _SyncEntity) where T : COverheadElement {
		GameObject aPrefab = (GameObject)Resources.Load (aPrefabPath);
		CDralaviaDebug.Assert (aPrefab != null, "Prefab could not be loaded: " + aPrefabPath);
		GameObject anInstance = GameObject.Instantiate (aPrefab);
		CDralaviaDebug.Assert (anInstance != null);
		if(_SyncEntity != null) {
			CIsoPositionSyncer aSyncer = anInstance.GetComponent<CIsoPositionSyncer>();
			CDralaviaDebug.Assert(aSyncer != null, "Overhead element prefab " + aPrefabPath + " is required to have component CIsoPositionSyncer!");
			aSyncer.SyncToVisual = _SyncEntity;
		}
		T aButton = anInstance.GetComponent<T> ();
		CDralaviaDebug.Assert (aButton != null, typeof(T).ToString() + " element prefab " + aPrefabPath + " is required to have component:" + typeof(T).ToString());
		return aButton;
	}

	public static CClaimIcon2 _CreateClaimIcon(CResourceItemData _ItemData, CEntity _Owner)
	{
		CDralaviaDebug.Assert(_ItemData != null, "Need itemdata for claimicon!");
		// The prefab name comes from the item type's enum name, so a type X gives
		// ClaimIcons/ClaimIcon_X. Every product type instead uses the one shared PRODUCT prefab
		// set below.
		string ClaimIconPrefabName = "ClaimIcons/ClaimIcon_" + _ItemData.type.ToString();

		if(CRTypes.IsProduct(_ItemData.type))
		{
			ClaimIconPrefabName = "ClaimIcons/ClaimIcon_PRODUCT";
		}

		GameObject aPrefab = (GameObject)Resources.Load(ClaimIconPrefabName);
		CDralaviaDebug.Assert(aPrefab != null, "Prefab " + ClaimIconPrefabName + " could not be loaded.");
		GameObject anInstance = GameObject.Instantiate(aPrefab);
		CDralaviaDebug.Assert(anInstance != null, "Prefab " + ClaimIconPrefabName + " could not be instantiated.");
		CClaimIcon2 result = anInstance.GetComponent<CClaimIcon2>();
		CDralaviaDebug.Assert(result != null, "Claim icon prefab " + ClaimIconPrefabName + " is required to have component CClaimIcon2!");

		//for products, set the product icon sprite on the prefab's image
		Image aImage = anInstance.GetComponentInChildren<Image>();
		// GetComponentInChildren returns the first Image on the instance itself or its children,
		// so the product sprite lands on that one. Only a CEntityBuildingFactory can supply
		// product info, so any other owner, including null, raises GameConfigException.
		if(CRTypes.IsProduct(_ItemData.type))
		{
			if(!(_Owner is CEntityBuildingFactory))
			{
				throw new GameConfigException("Cant Create Product Cliam from wrong Entity type!");
			}

			SProductInfo _PI = (_Owner as CEntityBuildingFactory).GetProductInfoByProductType(_ItemData.type);
			
			string product_spriteName = _PI.iconName;
		
			// The sprite is found by the icon name that the factory's product info gives for this
			// exact product type.
			aImage.sprite = CWishSpriteInfo.Instance.GetSpriteByName (product_spriteName);
		}

		result.ItemData = _ItemData;
		return result;
	}
		
	public static CGuiElement CreateLevelUpObject() {
		string aPrefabPath = "GuiButton_LevelUpObject";
		GameObject aPrefab = (GameObject)Resources.Load (aPrefabPath);
		CDralaviaDebug.Assert (aPrefab != null, "Prefab could not be loaded: " + aPrefabPath);
		GameObject anInstance = GameObject.Instantiate (aPrefab);
		CDralaviaDebug.Assert (anInstance != null);
		CGuiElement aButton = anInstance.GetComponent<CGuiElement> ();
		CDralaviaDebug.Assert (aButton != null);
		return aButton;
	}

	public static CConstructionButton CreateConstructionButton() {
		string aPrefabPath = "GuiButton_ConstrCat";
		GameObject aPrefab = (GameObject)Resources.Load (aPrefabPath);
		CDralaviaDebug.Assert (aPrefab != null, "Prefab could not be loaded: " + aPrefabPath);
		GameObject anInstance = GameObject.Instantiate (aPrefab);
		CDralaviaDebug.Assert (anInstance != null);
		CConstructionButton aButton = anInstance.GetComponent<CConstructionButton> ();
		CDralaviaDebug.Assert (aButton != null);
		return aButton;
	}
		
	/// <summary>
	/// General form of the two fixed-path creators above, returning any MonoBehaviour type T from
	/// the prefab at _PrefabName.
	/// </summary>
	public static T CreateElement<T>(string _PrefabName) where T : MonoBehaviour
	{
		GameObject aPrefab = (GameObject)Resources.Load(_PrefabName);
		CDralaviaDebug.Assert(aPrefab != null, "Prefab could not be loaded: " + _PrefabName);
		GameObject anInstance = GameObject.Instantiate(aPrefab);
		CDralaviaDebug.Assert(anInstance != null);
		T result = anInstance.GetComponent<T>();
		CDralaviaDebug.Assert(result != null);

		return result;
	}

}
