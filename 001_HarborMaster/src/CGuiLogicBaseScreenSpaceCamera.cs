/*
 * Keeps a screen-space GUI hidden for its first updates and then shows it. OnStart binds the first
 * screen's Canvas to the camera named "Main Camera" and finds the "Root" transform. It records the
 * root's resting position and a spot 10000 units lower, then moves the root down there. OnUpdate
 * counts down the delay, puts the root back and calls the OnMadeVisibleAfterStart hook once. It
 * also forces a canvas rebuild on every call.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CGuiLogicBaseScreenSpaceCamera : CGuiLogicBase
{
	// Fields ==========================================================================
	private Canvas m_Canvas = null;
	private Transform m_RootTransform = null;
	private int m_iSingleActivateDelay;
	private Vector3 m_defaultPosition;
	private Vector3 m_offscreenPosition;
	private Boolean m_bVisible = false;

	// Properties ======================================================================
	public Canvas ScreenSpaceCanvas
	{
		get { return m_Canvas; }
	}

	public Transform ScreenSpaceRootTransform
	{
		get { return m_RootTransform; }
	}

	// Methods =========================================================================
	public void SetVisibleByTransform(Boolean _bVisible)
	{
		// Requires OnStart to have run, because the root and both positions are set there.
		m_RootTransform.localPosition = _bVisible ? m_defaultPosition : m_offscreenPosition;
		m_bVisible = _bVisible;
	}

	// Overridden Methods ==============================================================
	public override void OnStart()
	{
		base.OnStart();
		// Find screenspace canvas
		m_Canvas = GuiScreens[0].gameObject.GetComponent<Canvas>();

		// Set camera associated with canvas
		if (m_Canvas != null)
		{
			m_Canvas.worldCamera = GameObject.Find("Main Camera").GetComponent<Camera>();
		}
		
		m_RootTransform = FindTransform("Root", true);

		// Captured before the root is moved offscreen; doing these steps the other way round would
		// store the hidden position as the resting one.
		m_defaultPosition = m_RootTransform.localPosition;
		m_offscreenPosition = new Vector3(m_RootTransform.localPosition.x, m_RootTransform.localPosition.y - 10000, m_RootTransform.localPosition.z);

		// Try to deactivate camera right at start to prevent frame with invalid screen space
		SetVisibleByTransform(false);

		// With 2, the first OnUpdate lowers it to 1 and the second to 0, so the GUI appears and
		// the hook fires on the second update.
		m_iSingleActivateDelay = 2;
	}

	/// <summary>
	/// Returns false without changing anything when there is no root or the root has no
	/// CanvasGroup; otherwise one flag sets both input handling and raycast blocking.
	/// </summary>
	public Boolean SetRootCanvasGroupInteractable(Boolean _bInteractable)
	{
		if (m_RootTransform != null)
		{
			CanvasGroup canvasGroup = m_RootTransform.gameObject.GetComponent<CanvasGroup>();
			if (canvasGroup != null)
			{
				canvasGroup.interactable = _bInteractable;
				canvasGroup.blocksRaycasts = _bInteractable;
				return true;
			}
		}
		return false;
	}

	public override void OnEnd()
	{
		base.OnEnd();
	}

	public override void OnUpdate()
	{
		base.OnUpdate();

		// Wait for a few frames before activating ScreenSpace camera. 
		if (m_iSingleActivateDelay > 0)
		{
			m_iSingleActivateDelay--;
			if (m_iSingleActivateDelay <= 0)
			{
				m_iSingleActivateDelay = 0;
				m_RootTransform.localPosition = new Vector3(m_RootTransform.localPosition.x, m_RootTransform.localPosition.y + 10000, m_RootTransform.localPosition.z);
				SetVisibleByTransform(true);
				OnMadeVisibleAfterStart();
			}
		}

		// Update screenspace canvas regardless of m_iSingleActivateDelay so UI will always be up to date
		Canvas.ForceUpdateCanvases();
	}

	/// <summary>
	/// Subclass hook, called once when the delay reaches zero, after the root is back at its
	/// resting position.
	/// </summary>
	protected virtual void OnMadeVisibleAfterStart()
	{

	}
}
