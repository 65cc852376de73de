using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Base for a nested GUI part bound to one root RectTransform, with optional lazy building of its
/// elements and a tree of child parts.
/// </summary>
public abstract class CGuiLogicComponent
{
	// Fields ==========================================================================
	private CGuiLogicComponent m_Parent = null;
	private CGuiLogicBase m_guiLogic = null;
	private RectTransform m_rootElement = null;
	private List<CGuiLogicComponent> m_Children = new List<CGuiLogicComponent>();
	private bool m_bGuiElementsInitialized = false;
	private bool m_bLazyInitGuiElements = false;
	private bool m_bActive = false;
	private bool m_bAutoDeinit = true;

	// Properties ==================================================================
	public bool AutoDeinit
	{
		get
		{
			return m_bAutoDeinit;
		}

		set
		{
			m_bAutoDeinit = value;
		}
	}

	// NOTE: Can only get the GuiLogic via proper setter after Init was called
	public CGuiLogicBase GuiLogic
	{
		// Setting GuiLogic passes the same value down to every child, recursively.
		set
		{
			m_guiLogic = value;
			foreach(CGuiLogicComponent child in m_Children)
			{
				child.GuiLogic = value;
			}
		}
		get
		{
			return m_guiLogic;
		}
	}

	public RectTransform RootElement
	{
		get
		{
			return m_rootElement;
		}
	}

	// NOTE: Can only get the GuiLogicComponentParent via proper setter after Init was called
	public CGuiLogicComponent Parent
	{
		// Keeps both sides of the tree in step: the part is removed from its old parent's child
		// list and added to the new one; setting the same parent again does nothing.
		set
		{
			if (m_Parent != value)
			{
				if (m_Parent != null)
				{
					m_Parent.m_Children.Remove(this);
				}
				if (value != null)
				{
					value.m_Children.Add(this);
				}
				m_Parent = value;
			}
		}
		get
		{
			return m_Parent;
		}
	}

	// Methods =========================================================================
	public void Init(CGuiLogicBase _guiLogic, RectTransform _rootElement)
	{
		// Default: build the elements right away and start active.
		Init(_guiLogic, _rootElement, false, true);
	}

	//-------------------------------------------------------------------
	// Init Options:
	//		_bLazyInitGuiElements = false
	//			Init of GuiElements happens right away
	//	--> _bLazyInitGuiElements = true
	//			Init of GuiElements deferred until Activate, if not activated at all, init doesn't happen at all
	//			Also you can (temporarily) deinit gui elements
	//		_bInitiallyActive = false
	//			Starts off deactive. Init of GuiElements will be deferred until Active is set to true 
	//			if _bLazyInitGuiElements is true
	//			Can disable/enable based setting on Active
	//	--> _bInitiallyActive = true
	//			Init of GuiElements will be deferred to the first Activate in this case if _bLazyInitGuiElements is true
	//			Can still disable/enable based setting on Active
	//-------------------------------------------------------------------
	public void Init(CGuiLogicBase _guiLogic, RectTransform _rootElement, bool _bLazyInitGuiElements, bool _bInitiallyActive = false)
	{
		m_guiLogic = _guiLogic;
		m_rootElement = _rootElement;

		m_bLazyInitGuiElements = _bLazyInitGuiElements;
		if (!m_bLazyInitGuiElements)
		{
			InitGuiElements();
		}

		if (!_bInitiallyActive)
		{
			// The root is switched off here because the Active setter below does nothing when the
			// value equals the initial false.
			m_rootElement.gameObject.SetActive(false);
		}

		// With lazy init and _bInitiallyActive true, this assignment builds the elements and calls
		// OnActivate.
		Active = _bInitiallyActive;
	}

	//-------------------------------------------------------------------
    // Sets root element arg. first, and set its node to active
    // set to active must be local, because this only concearns a specific subelement
    // AND it must be done before the OnActivate() call is done to enable correct initialisation
    // This function is needed by some of our panels
    //-------------------------------------------------------------------
	public void InitPreActive(CGuiLogicBase _guiLogic, RectTransform _rootElement, bool _bLazyInitGuiElements, bool _bInitiallyActive)
	{
		m_guiLogic = _guiLogic;
		m_rootElement = _rootElement;

        // The root must be active before InitGuiElements so that element setup runs on an active
        // hierarchy.
        if( _bInitiallyActive )
		{
			m_rootElement.gameObject.SetActive(true);
		}

		m_bLazyInitGuiElements = _bLazyInitGuiElements;
		if (!m_bLazyInitGuiElements)
		{
			InitGuiElements();
		}

		if (!_bInitiallyActive)
		{
			m_rootElement.gameObject.SetActive(false);
		}

		Active = _bInitiallyActive;
	}

	/// <summary>
	/// Order: children first, then OnDeactivate if active, then OnDeinitGuiElements. m_bActive
	/// stays unchanged, so a later Active = true with the same value will not rebuild.
	/// </summary>
	public void Deinit()
	{
		// Deinit children unless specified otherwise
		foreach(CGuiLogicComponent child in m_Children)
		{
			// Children with AutoDeinit false stay built and must be deinited by their owner.
			if(child.AutoDeinit) child.Deinit();
		}

		// Call OnDeactive before Deinit
		if (Active)
		{
			OnDeactivate();
		}

		if (m_bGuiElementsInitialized)
		{
			OnDeinitGuiElements();
			m_bGuiElementsInitialized = false;
		}
	}

	private void InitGuiElements()
	{
		OnInitGuiElements();
		m_bGuiElementsInitialized = true;
	}

	public bool Active
	{
		set
		{
			// Assigning the current value never calls OnActivate or OnDeactivate again.
			if (value != m_bActive)
			{
				m_rootElement.gameObject.SetActive(value);
				if (value)
				{
					// Deferred build: the elements are initialised the first time the part becomes
					// active and are rebuilt after a Deinit.
					if (!m_bGuiElementsInitialized)
					{
						// Lazy init
						InitGuiElements();
					}
					OnActivate();
				}
				else
				{
					OnDeactivate();
				}
				// Set only after the callbacks have run, so Active still returns the old value
				// inside OnActivate and OnDeactivate.
				m_bActive = value;
			}
		}
		get
		{
			return m_bActive;
		}
	}

	protected RectTransform FindTransform(string _ObjectName, bool _bCheck = false)
	{
		return CUnityUtils.FindScript<RectTransform>(m_rootElement.gameObject, _ObjectName, _bCheck);
	}

	/// <summary>
	/// Searches a named sibling branch under this part's root parent. With a null _ObjectName, the
	/// sibling branch itself is returned.
	/// </summary>
	protected RectTransform FindTransformInComponentsParent(string _SubParentName, string _ObjectName, bool _bCheck)
	{
		Transform parentTransform = m_rootElement.parent;
		if (parentTransform == null)
		{
			// This assert always fails here, and only when _bCheck is true; in every case null is
			// returned.
			CDralaviaDebug.Assert(!_bCheck || (parentTransform != null), "Parent is missing");
			return null;
		}
		
		RectTransform parentSubTransform = CUnityUtils.FindScript<RectTransform>(parentTransform.gameObject, _SubParentName, false);
		if (parentSubTransform == null)
		{
			CDralaviaDebug.Assert(!_bCheck || (parentSubTransform != null), "SubElement '" + _SubParentName + "' in parent is missing");
			return null;
		}

		// Only check whether the parent sub element script type is found but don't look for anything there
		if (_ObjectName == null)
		{
			return parentSubTransform;
		}

		RectTransform targetTransform = CUnityUtils.FindScript<RectTransform>(parentSubTransform.gameObject, _ObjectName, false);
		CDralaviaDebug.Assert(!_bCheck || (targetTransform != null), "GameObject '" + _ObjectName + "' with parent '" + _SubParentName + "' is missing");
		return targetTransform;
	}

	/// <summary>
	/// Like FindTransformInComponentsParent, but starting from the parent of the screen-space
	/// logic's root, so it only works when GuiLogic is a CGuiLogicBaseScreenSpaceCamera.
	/// </summary>
	protected RectTransform FindTransformInLogicsParent(string _SubParentName, string _ObjectName, bool _bCheck = false)
	{
		CGuiLogicBaseScreenSpaceCamera parentLogic = GuiLogic as CGuiLogicBaseScreenSpaceCamera;
		CDralaviaDebug.Assert(!_bCheck || (parentLogic != null), "Parent Logic not from Type 'CGuiLogicBaseScreenSpaceCamera'");
		if (parentLogic == null)
		{
			return null;
		}
		CDralaviaDebug.Assert(!_bCheck || (parentLogic.ScreenSpaceRootTransform != null), "Parent Logics Root is NULL");
		if (parentLogic.ScreenSpaceRootTransform == null)
		{
			return null;
		}

		Transform parentTransform = parentLogic.ScreenSpaceRootTransform.transform.parent;
		if (parentTransform == null)
		{
			CDralaviaDebug.Assert(!_bCheck || (parentTransform != null), "Parent is missing");
			return null;
		}

		RectTransform parentSubTransform = CUnityUtils.FindScript<RectTransform>(parentTransform.gameObject, _SubParentName, false);
		if (parentSubTransform == null)
		{
			CDralaviaDebug.Assert(!_bCheck || (parentSubTransform != null), "SubElement '" + _SubParentName + "' in parent is missing");
			return null;
		}

		// Only check whether the parent sub element script type is found but don't look for anything there
		if (_ObjectName == null)
		{
			return parentSubTransform;
		}
		
		RectTransform targetElement = CUnityUtils.FindScript<RectTransform>(parentSubTransform.gameObject, _ObjectName, false);
		CDralaviaDebug.Assert(!_bCheck || (targetElement != null), "GameObject '" + _ObjectName + "' with parent '" + _SubParentName + "' is missing");
		return targetElement;
	}

	protected T FindElement<T>(string _ObjectName, bool _bCheck = false) where T : Component
	{
		return CUnityUtils.FindScript<T>(m_rootElement.gameObject, _ObjectName, _bCheck);
	}

	protected T FindElementInComponentsParent<T>(string _SubParentName, string _ObjectName, bool _bCheck) where T : Component
	{
		Transform parentTransform = m_rootElement.parent;
		if (parentTransform == null)
		{
			CDralaviaDebug.Assert(!_bCheck || (parentTransform != null), "Parent is missing");
			return null;
		}
		
		RectTransform parentSubTransform = CUnityUtils.FindScript<RectTransform>(parentTransform.gameObject, _SubParentName, false);
		if (parentSubTransform == null)
		{
			CDralaviaDebug.Assert(!_bCheck || (parentSubTransform != null), "SubElement '" + _SubParentName + "' in parent is missing");
			return null;
		}

		T targetElement = CUnityUtils.FindScript<T>(parentSubTransform.gameObject, _ObjectName, false);
		CDralaviaDebug.Assert(!_bCheck || (targetElement != null), "GameObject '" + _ObjectName + "' with parent '" + _SubParentName + "' is missing or is missing a component of type " + typeof(T));
		return targetElement;
	}

	protected T FindElementInLogicsParent<T>(string _SubParentName, string _ObjectName, bool _bCheck) where T : Component
	{
		CGuiLogicBaseScreenSpaceCamera parentLogic = GuiLogic as CGuiLogicBaseScreenSpaceCamera;
		CDralaviaDebug.Assert(!_bCheck || (parentLogic != null), "Parent Logic not from Type 'CGuiLogicBaseScreenSpaceCamera'");
		if (parentLogic == null)
		{
			return null;
		}
		CDralaviaDebug.Assert(!_bCheck || (parentLogic.ScreenSpaceRootTransform != null), "Parent Logics Root is NULL");
		if (parentLogic.ScreenSpaceRootTransform == null)
		{
			return null;
		}

		Transform parentTransform = parentLogic.ScreenSpaceRootTransform.transform.parent;
		if (parentTransform == null)
		{
			CDralaviaDebug.Assert(!_bCheck || (parentTransform != null), "Parent is missing");
			return null;
		}

		RectTransform parentSubTransform = CUnityUtils.FindScript<RectTransform>(parentTransform.gameObject, _SubParentName, false);
		if (parentSubTransform == null)
		{
			CDralaviaDebug.Assert(!_bCheck || (parentSubTransform != null), "SubElement '" + _SubParentName + "' in parent is missing");
			return null;
		}

		T targetElement = CUnityUtils.FindScript<T>(parentSubTransform.gameObject, _ObjectName, false);
		CDralaviaDebug.Assert(!_bCheck || (targetElement != null), "GameObject '" + _ObjectName + "' with parent '" + _SubParentName + "' is missing or is missing a component of type " + typeof(T));
		return targetElement;
	}


	protected virtual void OnInitGuiElements()
	{

	}

	protected virtual void OnDeinitGuiElements()
	{

	}

	protected virtual void OnActivate()
	{

	}

	protected virtual void OnDeactivate()
	{

	}

	/// <summary>
	/// OnUpdate is skipped until the elements are built, so overrides may rely on fields set in
	/// OnInitGuiElements; it still runs while the part is inactive.
	/// </summary>
	public void Update()
	{
		if (m_bGuiElementsInitialized)
		{
			OnUpdate();
		}
	}

	public virtual void OnUpdate()
	{

	}

	public virtual void OnPostUpdate()
	{

	}

	// UGUI event callbacks --------------------------
	public virtual void OnUGuiButtonEvent(EventTriggerType _EventType, Selectable _Button, string _Identifier)
	{
	}

	public virtual void OnUGuiButtonPressed(Selectable _Button, string _EventIdentifier)
	{
	}

	public virtual void OnUGuiButtonReleased(Selectable _Button, string _EventIdentifier)
	{
	}
	
	public virtual void OnUGuiEvent(EventTriggerType _EventType, Selectable _Button)
	{
	}
}
