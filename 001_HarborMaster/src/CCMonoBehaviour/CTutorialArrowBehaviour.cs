/*
 * Positions a tutorial arrow each frame next to its target and decides whether the arrow may be
 * shown. In Update, the target refreshes itself using the position syncer. The arrow then reads
 * the target's position, offset, rotation and scale. Entity targets are placed in local space,
 * with the offset scaled by camera zoom. Button targets are placed in world space, with the offset
 * scaled by the canvas scale factor. If a child named ScreenCollision exists, the arrow is clamped
 * to the canvas pixel rect and pushed back so that child stays on screen. Showing and hiding goes
 * through UpdateArrowVisibility, which toggles every Image on the arrow and its children.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

using Dralavia.Utils;

namespace CCMonoBehaviour
{
	[dralaviaCreateWrapper]
	public class CTutorialArrowBehaviour : MonoBehaviour
	{
		/// <summary>
		/// Start fetches this from the same GameObject, replacing anything assigned through
		/// PosSyncer, and Update hands it to the target every frame.
		/// </summary>
		private CIsoPositionSyncer m_PosSyncer;
		private CTutorialArrowTargetBase m_ArrowTarget;
		/// <summary>
		/// m_Visible is the requested state; RefreshVisibility re-applies it and only what
		/// m_CanBeVisible also allows is shown.
		/// </summary>
		private bool m_Visible = true; //desired visibility state (but can only be shown if m_CanBeVisible)
		/// <summary>
		/// Recomputed in Update from popup and button state just before RefreshVisibility, so a
		/// blocking condition only lasts while it holds.
		/// </summary>
		private bool m_CanBeVisible = true;
		/// <summary>
		/// Mirrors the enabled state of the Images and starts true, so Start's hide call passes the
		/// change check and really disables them.
		/// </summary>
		private bool m_ActuallyVisible = true;
		
		/// <summary>
		/// Found and cached by GetCanvasScaleFactor; Update reads its pixelRect for clamping.
		/// </summary>
		private Canvas m_Canvas;
		
		public CIsoPositionSyncer PosSyncer
		{
			get { return m_PosSyncer; }
			set { m_PosSyncer = value; }
		}
		
		public CTutorialArrowTargetBase ArrowTarget
		{
			get { return m_ArrowTarget; }
			set { m_ArrowTarget = value; }
		}
		
		public void Start()
		{
			m_PosSyncer = GetComponent<CIsoPositionSyncer>();
			m_PosSyncer.SyncEnabled = false;
			// This leaves m_Visible false, so the arrow stays hidden until someone calls
			// UpdateArrowVisibility(true).
			UpdateArrowVisibility(false);
		}
		
		public void RefreshVisibility()
		{
			UpdateArrowVisibility(m_Visible);
		}
		
		public void UpdateArrowVisibility(bool _bVisible)
		{
			// The change check compares against the combined value, so a refused show writes
			// false into m_ActuallyVisible while m_Visible keeps the request.
			m_Visible = _bVisible;
			
			// Example: with m_Visible true and a popup blocking, the combined value is false and
			// the images go off; when the popup closes, the next RefreshVisibility sees true and
			// turns them back on.
			if(m_ActuallyVisible != (_bVisible && m_CanBeVisible))
			{	//only update visibility if it has changed
				m_ActuallyVisible = _bVisible && m_CanBeVisible;
				
				// GetComponentsInChildren also returns an Image on this object itself and, by
				// default, skips inactive children; it is queried on every change, so images added
				// later are included.
				Image[] arrImagesInChildren = GetComponentsInChildren<Image>();
				
				foreach(Image curImage in arrImagesInChildren)
					curImage.enabled = m_ActuallyVisible;
			}
		}
		
		private Vector3 CalculatePositionCorrectionForScreenBorders(RectTransform rectTransform, Vector2 canvasScaledSize)
		{
			Vector3 vPositionCorrection = Vector3.zero;
			
			// Each corner is shifted by half the canvas size, so the bounds are measured from the
			// screen centre; they start as a zero-size box at the first corner and grow to cover
			// all four.
			var localSpaceRect = new Bounds(rectTransform.TransformPoint(new Vector3(rectTransform.rect.xMin, rectTransform.rect.yMin,0))-new Vector3(canvasScaledSize.x, canvasScaledSize.y),Vector3.zero);
            
			localSpaceRect.Encapsulate(rectTransform.TransformPoint(new Vector3(rectTransform.rect.xMin,rectTransform.rect.yMin,0))-new Vector3(canvasScaledSize.x, canvasScaledSize.y));
		    localSpaceRect.Encapsulate(rectTransform.TransformPoint(new Vector3(rectTransform.rect.xMax, rectTransform.rect.yMin,0))-new Vector3(canvasScaledSize.x, canvasScaledSize.y));
		    localSpaceRect.Encapsulate(rectTransform.TransformPoint(new Vector3(rectTransform.rect.xMin,rectTransform.rect.yMax,0))-new Vector3(canvasScaledSize.x, canvasScaledSize.y));
		    localSpaceRect.Encapsulate(rectTransform.TransformPoint(new Vector3(rectTransform.rect.xMax,rectTransform.rect.yMax,0))-new Vector3(canvasScaledSize.x, canvasScaledSize.y));
               
		    // Example: with an 800x600 canvas the half size is 400x300, so a max.y of 340 gives a
		    // correction of -40 in y; the opposite side adds the shortfall instead.
		    if (localSpaceRect.max.y > canvasScaledSize.y)
            {
				vPositionCorrection -= new Vector3(0.0f, localSpaceRect.max.y - canvasScaledSize.y, 0.0f);
            }
        
		    if (localSpaceRect.min.y < -canvasScaledSize.y)
            {
                vPositionCorrection -= new Vector3(0.0f, localSpaceRect.min.y - (-canvasScaledSize.y), 0.0f);
			}
        
		    if (localSpaceRect.max.x > canvasScaledSize.x)
            {
                vPositionCorrection -= new Vector3( localSpaceRect.max.x - canvasScaledSize.x, 0.0f, 0.0f);
            }
        
		    if (localSpaceRect.min.x < -canvasScaledSize.x)
            {
                vPositionCorrection -= new Vector3( localSpaceRect.min.x - (-canvasScaledSize.x), 0.0f, 0.0f);
            }
			return vPositionCorrection;
		}
		
		
		public void Update()
		{
			if(m_ArrowTarget != null)
			{
				// The target refreshes first so the position, offset, rotation and scale read
				// below belong to this frame.
				m_ArrowTarget.Update(m_PosSyncer);
				
				CTutorialArrowTargetEntity entityTarget = m_ArrowTarget as CTutorialArrowTargetEntity;
                
                Vector3 vArrowPos = m_ArrowTarget.ArrowPosition;
				Vector3 vLocalPos = m_ArrowTarget.LocalPosition;
				Vector3 vLocalRot = m_ArrowTarget.LocalRotation;
				Vector3 vLocalScale = m_ArrowTarget.LocalScale;
				
				// Entity arrows may show when no popup is active, when CTutorialGUI is queued or
				// active, or when the target type is UI_BUTTON.
				if(entityTarget != null)
				{
					//this arrow is pointing to an entity
					m_CanBeVisible = !CLogicQueueManager.Instance.IsAnyPopupLogicActive()
					                 || CLogicQueueManager.Instance.IsLogicQueuedOrActive<CTutorialGUI>() //if TutorialGUI is visible, then other popups can stay
					                 || m_ArrowTarget.TargetType == ETutorialArrowTargetType.UI_BUTTON;

					RefreshVisibility();
	
					//scale attachment offset accordingly
	
					float fMinOrthoSize = CStaticDataManager.Instance.GetInt( "MinOrthoSize" );
					float fCurOrthoSize = CHorseFarmCamera.GridCam.orthographicSize;
					// Example: with MinOrthoSize 5 and the camera at 10, the factor is 0.5, which
					// halves the offset when zoomed out.
					float fZoomScaleFactor = (float)fMinOrthoSize / fCurOrthoSize;
					vLocalPos.x *= fZoomScaleFactor;
					vLocalPos.y *= fZoomScaleFactor;
					vLocalPos.z *= fZoomScaleFactor;
	
					// Entity arrows are placed in local space, while the button branch below sets
					// world position.
					transform.localPosition = vArrowPos + vLocalPos;
					transform.localEulerAngles = vLocalRot;
					transform.localScale = vLocalScale;
				}
				else
				{
					//this arrow is pointing to a button
					CTutorialArrowTargetButton buttonTarget = m_ArrowTarget as CTutorialArrowTargetButton;
					
					bool bButtonInteractable = true;
					if(buttonTarget != null && buttonTarget.Button != null)
						bButtonInteractable = buttonTarget.Button.interactable;
					
					// Button arrows are hidden while a popup is active, unless the target is
					// UI_POPUP_BUTTON, and always hidden while the button is not interactable.
					m_CanBeVisible = !(CLogicQueueManager.Instance.IsAnyPopupLogicActive() && m_ArrowTarget.TargetType != ETutorialArrowTargetType.UI_POPUP_BUTTON) && bButtonInteractable;

					RefreshVisibility();
	
	                // Only x and y are scaled. Example: a scale factor of 2 turns an offset of
	                // (10, 20) into (20, 40).
	                float fScale    = GetCanvasScaleFactor();
	                vLocalPos.x = vLocalPos.x * fScale;
	                vLocalPos.y = vLocalPos.y * fScale;
	                transform.position = vArrowPos + vLocalPos;
	                transform.localEulerAngles = vLocalRot;
	                transform.localScale = vLocalScale;
				}
					
				// The result is discarded; the call makes sure m_Canvas has been looked up before
				// the clamping below reads it, because the entity branch does not otherwise call
				// it.
				GetCanvasScaleFactor();
				
				
				Transform transScreenCollision = CUnityUtils.FindTransform(transform, "ScreenCollision");
				if(transScreenCollision == null)
					return; //nothing to do, no ScreenCollision under the arrow !


                //attempt to prevent the arrow from going into suspect areas. this might fail miserabely
                transform.position = new Vector3( Mathf.Clamp(transform.position.x, 0, m_Canvas.pixelRect.width), Mathf.Clamp (transform.position.y, 0, m_Canvas.pixelRect.height), 0);

				// After the clamp to the canvas pixel rect, the correction moves the arrow by
				// however far the collision rect still sticks out past a screen edge.
				RectTransform transScreenCollisionRect = transScreenCollision as RectTransform;
				
                // The half size matches the centre-based offsets used by
                // CalculatePositionCorrectionForScreenBorders.
                Vector2 canvasScaledSize    = new Vector2( m_Canvas.pixelRect.width / 2.0f, m_Canvas.pixelRect.height / 2.0f );

				transform.position += CalculatePositionCorrectionForScreenBorders(transScreenCollisionRect, canvasScaledSize);
			}
			else
			{
				// Without a target the arrow hides, and its request becomes false as well.
				UpdateArrowVisibility(false);
			}
		}
		
		private float GetCanvasScaleFactor()
		{			
			// The search starts at the parent, so a Canvas on this object itself is not used; once
			// found it is cached, and while none is found the search runs again on every call.
			if(m_Canvas == null)
			{
				// Search up the hierarchy to find the nearest canvas component.
				for(Transform curTrans = transform.parent; curTrans != null; curTrans = curTrans.transform.parent)
				{
					Canvas curCanvas = curTrans.GetComponent<Canvas>();
	
					if(curCanvas != null)
					{
						m_Canvas = curCanvas;
						break;
					}
				}
            }

            if (m_Canvas != null)
            {
                return m_Canvas.scaleFactor;
            }

            // With no Canvas found, a factor of 1 leaves the offsets unscaled.
            return 1.0f;
		}
	}
}
