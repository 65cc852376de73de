/*
 * Builds a row of resource icons under a root transform, each keyed by the name "icon_" plus its
 * sprite name. Every AddResourceIcon overload reduces its input to a sprite reference, a text and
 * construction parameters, and ends in GetOrCreateResourceIcon. That method first reuses an icon
 * it generated earlier, then a hand-placed child of the same name, and only then clones the hidden
 * template. Init, run from Awake unless it was called before, hides the hand-placed icons.
 * ClearResourceList hides everything shown since the last clear, so the next fill starts again at
 * slot zero.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CCMonoBehaviour
{
	//**************************************************************************************
	// CRE
	[dralaviaCreateWrapper]
	public class CGuiResourceList : UIBehaviour
	{
		/// <summary>
		/// Set at the end of Init, so Awake skips the work when Init was already called explicitly.
		/// </summary>
		private bool m_bInitialized = false;

		//**************************************************************************************
		// Editor
		public bool centerHorizontal = false;
		public bool centerVertical = false;

		/// <summary>
		/// Offset between consecutive slots: slot n sits at n times this vector, so the default
		/// lays icons 50 units apart along x.
		/// </summary>
		public Vector2 iconDistance = new Vector2(50, 0);
		
		public CGuiResourceIcon m_iconTemplate = null;
		public RectTransform m_resourceListRoot = null;

		// ***
		private List<CGuiResourceIcon> m_resourceListIcons = new List<CGuiResourceIcon>();
		public List<CGuiResourceIcon> ResourceListIcons
		{
			get { return m_resourceListIcons; }
		}

		/// <summary>
		/// Template clones made by this list; they are searched by name for reuse, and on clear
		/// they are deactivated, not destroyed.
		/// </summary>
		private List<GameObject> m_addedIcons = new List<GameObject>();

		/// <summary>
		/// Hand-placed prefab icons made visible since the last ClearResourceList.
		/// </summary>
		private List<CGuiResourceIcon> m_shownPrefabIcons = new List<CGuiResourceIcon>();

		//**************************************************************************************
		// Adding icons needed for the all supported icons in our harbor.
		// Standard resources have a fixed type name "icon_Resource_<type_name(_<subtype_index>)>" 
		// example "icon_Resource_Bumage10"
		public static string GetResourceIconName(CRTypes.SResourceInfo _resource)
		{
			string spriteName = HarborMaster.Gui.CGuiHelper.GetSpriteRefInfo(_resource).spriteName;
			return GetResourceIconName(spriteName);
		}

		// ***
		// Harbor Values are a special type of icons in that they have additional aliases like
		// "Coins" and "Bank" which point to the same image refs "Resource_Bumage10" and
		// friends.
		// Harbor Value icons have a special name "icon_<harbor_value>" 
		// example "icon_Coins"
		public static string GetResourceIconName(CRTypes.EHarborValue _harborValue)
		{
			string spriteName = HarborMaster.Gui.CGuiHelper.GetSpriteRefInfo(_harborValue).spriteName;
			return GetResourceIconName(spriteName);
		}

		public static string GetResourceIconName(string _spriteName)
		{
			return "icon_" + _spriteName;
		}
		
		//**************************************************************************************
		// Standard Unity methods
		//**************************************************************************************
		// Use this for initialization
		public void Awake ()
		{
			if (!m_bInitialized)
			{
				Init();
			}
		}

		//**************************************************************************************
		// Public framework methods
		//**************************************************************************************
		public void Init()
		{
			CDralaviaDebug.Assert(m_resourceListRoot != null, "ResListRoot missing");
			CDralaviaDebug.Assert(m_iconTemplate != null, "TemplateIcon missing");
			// The template itself stays hidden; only its clones are shown.
			m_iconTemplate.gameObject.SetActive(false);

			//
			foreach (CRTypes.EResourceType eType in Enum.GetValues(typeof(CRTypes.EResourceType)))
			{
				// Only plain types that are not products and need no subtype are handled here, so
				// hand-placed icons for any other type keep their scene state.
				if (eType == CRTypes.EResourceType.NONE || eType == CRTypes.EResourceType.EOL || CRTypes.IsProduct(eType))
				{
					continue;
				}

				if (CRTypes.SResourceInfo.RequiresSubType(eType))
				{
					continue;
				}
				
				var resInfo = new CRTypes.SResourceInfo(eType);
				string iconName = GetResourceIconName(resInfo);

				// Hide the icon if it exists
				CGuiResourceIcon icon = CUnityUtils.FindScript<CGuiResourceIcon>(this.gameObject, iconName);
				// Hand-placed icons start hidden and appear only when a matching resource is
				// added.
				if (icon != null)
				{
					icon.SetVisible(false);
				}
			}

			m_bInitialized = true;
		}

		public CGuiResourceIcon AddResourceIcon(CResourceTable.CTableRow _row)
		{
			return AddResourceIcon(_row, null);
		}

		/// <summary>
		/// Resolves the two check modes into ForceTextColor or None before the shared path sees
		/// them; this writes into the caller's params object, so a reused object keeps the resolved
		/// mode afterwards.
		/// </summary>
		public CGuiResourceIcon AddResourceIcon(CResourceTable.CTableRow _row, CIconConstructionParams _params)
		{
			if (_params != null)
			{
				if (_params.textColorProperty == CIconConstructionParams.TextColorProperty.CheckIconValueAndSet)
				{
					// The text is colored only when CheckResource fails for this row; otherwise
					// the icon keeps its current text color.
					if (!CPlayerManager.Instance.CheckResource(_row))
					{
						_params.textColorProperty = CIconConstructionParams.TextColorProperty.ForceTextColor;
					}
					else
					{
						_params.textColorProperty = CIconConstructionParams.TextColorProperty.None;
					}
				}
				else if (_params.textColorProperty == CIconConstructionParams.TextColorProperty.CheckIconValueAndSetOrDefault)
				{
					// Always forces a color: textColor when CheckResource fails, and
					// textColorDefault when it passes.
					_params.textColorProperty = CIconConstructionParams.TextColorProperty.ForceTextColor;
					//Only set the text color to the default if we have less than the required amount.
					if (CPlayerManager.Instance.CheckResource(_row))
						_params.textColor = _params.textColorDefault;
				}
			}

			return AddResourceIcon(_row.resource, _row.amount.ToString(), _params);
		}

		public CGuiResourceIcon AddResourceIcon(CResourceItemData _data)
		{
			return AddResourceIcon(_data, null);
		}

		public CGuiResourceIcon AddResourceIcon(CResourceItemData _data, CIconConstructionParams _params)
		{
			return AddResourceIcon(_data.resource, _data.amount.ToString(), _params);
		}

		public CGuiResourceIcon AddResourceIcon(CRTypes.EHarborValue _harborValue, string _text)
		{
			return AddResourceIcon(_harborValue, _text, null);
		}

		public CGuiResourceIcon AddResourceIcon(CRTypes.EHarborValue _harborValue, string _text, CIconConstructionParams _params)
		{
			var spriteInfo = HarborMaster.Gui.CGuiHelper.GetSpriteRefInfo(_harborValue);
			return AddResourceIcon(spriteInfo, _text, _params);
		}

		public CGuiResourceIcon AddResourceIcon(CRTypes.SResourceInfo _resource, string _text)
		{
			return AddResourceIcon(_resource, _text, null);
		}

		public CGuiResourceIcon AddResourceIcon(CRTypes.SResourceInfo _resource, string _text, CIconConstructionParams _params)
		{
			if (_params == null)
			{
				_params = new CIconConstructionParams();
			}

			var spriteInfo = HarborMaster.Gui.CGuiHelper.GetSpriteRefInfo(_resource);
			return AddResourceIcon(spriteInfo, _text, _params);
		}

		public CGuiResourceIcon AddResourceIcon(HorseFarm.CInventoryItemDescription desc)
		{
			// Inventory items are shown as COLLECTABLE resources with the item id as subtype, with
			// no label and default params.
			var resInfo = new CRTypes.SResourceInfo(CRTypes.EResourceType.COLLECTABLE, desc.Id);
			var spriteInfo = HarborMaster.Gui.CGuiHelper.GetSpriteRefInfo(resInfo);

			string text = string.Empty;
			var col = AddResourceIcon(spriteInfo, text, null);

			return col;
		}

		public CGuiResourceIcon AddResourceIcon(HarborMaster.Gui.CSpriteRefInfo _spriteInfo, string _text, CIconConstructionParams _params)
		{
			// Null params become defaults, whose ForceTextColor mode paints the text white.
			if (_params == null)
			{
				_params = new CIconConstructionParams();
			}

			CGuiResourceIcon icon = GetOrCreateResourceIcon(_spriteInfo, _params);

			icon.SetText(_text);
			// None, and any check mode that was not resolved, leaves the icon's current text color
			// untouched.
			if (_params.textColorProperty == CIconConstructionParams.TextColorProperty.ForceTextColor)
			{
				icon.SetTextColor(_params.textColor);
			}
			return icon;
		}
		
		//**************************************************************************************
		// Protected
		private CGuiResourceIcon GetOrCreateResourceIcon(HarborMaster.Gui.CSpriteRefInfo _spriteInfo, CIconConstructionParams _params)
		{
			string iconName = GetResourceIconName(_spriteInfo.spriteName);
			// Lookup order: a clone from m_addedIcons, then any descendant GameObject with the
			// same name, then a new clone of the template.
			CGuiResourceIcon icon = GetExistingGeneratedResourceIcon(iconName);
			if (icon == null)
			{
				GameObject existingIcon = CUnityUtils.FindGameObject(this.gameObject, iconName);
				// A hand-placed icon returns here with its scene placement: it is not reparented,
				// moved, given a sprite or counted in m_resourceListIcons, so it takes no slot.
				if (existingIcon != null)
				{
					icon = existingIcon.GetComponent<CGuiResourceIcon>();
					CDralaviaDebug.Assert(icon != null, "The game object " + iconName + " is missing a CGuiResourceIcon component.");
					icon.SetVisible(true);
					if (!m_shownPrefabIcons.Contains(icon))
					{
						m_shownPrefabIcons.Add(icon);
					}

					return icon;
				}

				// New clones are recorded at once, so later adds and ClearResourceList find them.
				GameObject newIcon = GameObject.Instantiate(m_iconTemplate.gameObject) as GameObject;
				m_addedIcons.Add(newIcon);
				CDralaviaDebug.Assert(newIcon != null);
				
				icon = newIcon.GetComponent<CGuiResourceIcon>();
				newIcon.name = iconName;
				icon.Init();
			}

			// Reused and new clones alike get the sprite, parent and slot position again, so a
			// clone reused after a clear moves to the next free slot; adding the same sprite twice
			// before a clear moves the one object and lists it twice.
			Sprite sprite = _spriteInfo.GetSprite();
			icon.SetImage(sprite);

			// Hook icon to the shop list area
			icon.transform.SetParent(m_resourceListRoot.transform, false);
			icon.transform.localPosition = new Vector3(m_resourceListIcons.Count * iconDistance.x, m_resourceListIcons.Count * iconDistance.y, -1);
			icon.transform.localScale = new Vector3(1, 1, 1);
			icon.SetVisible(true);
			// Centering shifts the whole root by half the span from the first slot to the newest:
			// after a third icon the width is 2*50=100 and the root moves to x=-50, so slots at 0,
			// 50 and 100 end up at -50, 0 and 50.
			if (centerHorizontal)
			{
				float fWidth = m_resourceListIcons.Count * iconDistance.x;
				Vector3 pos = m_resourceListRoot.transform.localPosition;
				pos.x = -fWidth / 2;
				m_resourceListRoot.transform.localPosition = pos;
			}
			if (centerVertical)
			{
				float fHeight = m_resourceListIcons.Count * iconDistance.y;
				Vector3 pos = m_resourceListRoot.transform.localPosition;
				pos.y = -fHeight / 2;
				m_resourceListRoot.transform.localPosition = pos;
			}

			// Add the icon itself to the list of all icons.
			m_resourceListIcons.Add(icon);

			return icon;
		}

		public void ClearResourceList()
		{
			// The slot list is emptied first so the next add starts at slot zero; clones are only
			// deactivated and stay in m_addedIcons for reuse.
			m_resourceListIcons.Clear();
			foreach (GameObject icon in m_addedIcons)
			{
				icon.SetActive(false);
			}
			foreach (CGuiResourceIcon prefabIcon in m_shownPrefabIcons)
			{
				prefabIcon.SetVisible(false);
			}
			m_shownPrefabIcons.Clear();
		}

		protected CGuiResourceIcon GetExistingGeneratedResourceIcon(string _iconName)
		{
			// Linear search by GameObject name; the first clone with a matching name wins.
			foreach (GameObject icon in m_addedIcons)
			{
				if (icon.name == _iconName)
				{
					return icon.GetComponent<CGuiResourceIcon>();
				}
			}
			return null;
		}

		// Provides control over resource icon setup
		//*************************************************
		// Construction Parameters
		//
		public class CIconConstructionParams
		{
			//*************************************************
			// Subtypes
			public enum TextColorProperty
			{
				None,
				ForceTextColor,
				CheckIconValueAndSet,
				CheckIconValueAndSetOrDefault,
			}

			//*************************************************
			// Data
			//
			public Color textColor = Color.white;
			public Color textColorDefault = Color.white;
			/// <summary>
			/// The default mode forces textColor, so default params still paint the text white.
			/// </summary>
			public TextColorProperty textColorProperty = TextColorProperty.ForceTextColor;

			//*************************************************
			// Construction
			//
			public CIconConstructionParams() { }

			public CIconConstructionParams(Color _textColor, TextColorProperty _textColorProperty)
			{
				textColor = _textColor;
				textColorProperty = _textColorProperty;
			}
		}
	}
}
