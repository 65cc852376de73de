/*
 * Places a pointer arrow each frame from data supplied by an exchangeable target object and keeps
 * it on screen. Update asks the target for position, offset, rotation and scale. It scales the
 * offset by camera zoom for entity targets, or by the canvas scale factor otherwise. When a
 * ScreenCollision child exists, it clamps the arrow into the canvas, pushes it off the borders and
 * turns it toward where it would have been. Visibility enables or disables every child Image,
 * combining the requested state with the result of the border check.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CCMonoBehaviour
{
	[dralaviaCreateWrapper]
	public class CQuickLinkArrowBehaviour : MonoBehaviour 
	{
		/// <summary>
		/// Turned off in Start; it is only handed to the target's Update.
		/// </summary>
		private CIsoPositionSyncer m_PosSyncer;
		private CQuickLinkArrowTargetBase m_ArrowTarget;

		private bool m_Visible = true;
		/// <summary>
		/// Result of the last border check: true unless HideIfInCanvas is set and the tooltip
		/// fitted inside the canvas.
		/// </summary>
		private bool m_bCorrectedVisible = true;
		/// <summary>
		/// False after any border correction; it picks image index 1 instead of 0 on image
		/// switchers.
		/// </summary>
		private bool m_bArrowIsInside = true;

		private bool m_bHideIfInCanvas;
		private Canvas m_Canvas;

		public void Start()
		{
			m_PosSyncer = GetComponent<CIsoPositionSyncer>();
			m_PosSyncer.SyncEnabled = false;
			UpdateArrowVisibility(false);
		}

		public bool HideIfInCanvas
		{
			get { return m_bHideIfInCanvas; }
			set { m_bHideIfInCanvas = value; }
		}

		public void InitTarget(CQuickLinkArrowTargetBase _tgt)
		{
			// The old target is always deinitialized first; passing null just clears and hides the
			// arrow.
			ClearTarget();
			if (_tgt != null)
			{
				m_ArrowTarget = _tgt;
				m_ArrowTarget.Init(this);
			}
		}

		public void ClearTarget()
		{
			if (m_ArrowTarget != null)
				m_ArrowTarget.DeInit();
			m_ArrowTarget = null;
			UpdateArrowVisibility(false);
		}

		/// <summary>
		/// Returns true, and clears the target, only when the current target is an entity target
		/// whose entity matches _type.
		/// </summary>
		public bool ClearTargetIfEntiyTypeMatch(System.Type _type)
		{
			if (!HasTarget)
				return false;
			CQuickLinkArrowTargetEntity tgt = m_ArrowTarget as CQuickLinkArrowTargetEntity;
			if (tgt == null || !tgt.IsEntityTypeOf(_type))
				return false;
			ClearTarget();
			return true;
		}

		public bool HasTarget
		{
			get { return m_ArrowTarget != null; }
		}

		public void RefreshVisibility()
		{
			UpdateArrowVisibility(m_Visible);
		}

		public void UpdateArrowVisibility(bool _bVisible)
		{
			// m_Visible records whether a target exists, not the requested value, and
			// RefreshVisibility feeds it back in.
			m_Visible = HasTarget;
			// Requesting true while the last border check hid the arrow still disables every child
			// image.
			bool bFinalVisible = _bVisible && m_bCorrectedVisible;
			UnityEngine.UI.Image[] Images = GetComponentsInChildren<Image>();
			for (int iPart = 0; iPart < Images.Length; iPart++)
			{
				if (Images[iPart].enabled != bFinalVisible)
					Images[iPart].enabled = bFinalVisible;
				var switchy = Images[iPart].GetComponent<CUGuiImageSwitcher>();
				if (switchy != null)
				{
					switchy.SwitchImage(m_bArrowIsInside ? 0 : 1);
				}
			}
		}

		//**************************************************************************************
		// returns an adjustment to keep the quickarrow gui component in sight it the canvas is <_canvasSize>
		// especially tooltips can easily surpass the visible range.
		private Vector3 CalculatePositionCorrectionForScreenBorders(RectTransform rectTransform, Vector2 canvasScaledSize)
		{
			Vector3 retval = Vector3.zero;
			// Corners are taken in world space and shifted by the half canvas size, so they are
			// compared in coordinates centered on the canvas: on an 800 pixel wide canvas, a
			// corner at x=850 becomes 450 and exceeds 400 by 50.
			Bounds encapsulation = new Bounds(rectTransform.TransformPoint(new Vector3(rectTransform.rect.xMin, rectTransform.rect.yMin)) - new Vector3(canvasScaledSize.x, canvasScaledSize.y), Vector3.zero);
				
			encapsulation.Encapsulate(rectTransform.TransformPoint(new Vector3(rectTransform.rect.xMin, rectTransform.rect.yMin)) - new Vector3(canvasScaledSize.x, canvasScaledSize.y));	//bottom left
			encapsulation.Encapsulate(rectTransform.TransformPoint(new Vector3(rectTransform.rect.xMax, rectTransform.rect.yMin)) - new Vector3(canvasScaledSize.x, canvasScaledSize.y));	//bottom right
			encapsulation.Encapsulate(rectTransform.TransformPoint(new Vector3(rectTransform.rect.xMin, rectTransform.rect.yMax)) - new Vector3(canvasScaledSize.x, canvasScaledSize.y));	//top left
			encapsulation.Encapsulate(rectTransform.TransformPoint(new Vector3(rectTransform.rect.xMax, rectTransform.rect.yMax)) - new Vector3(canvasScaledSize.x, canvasScaledSize.y));	//top right
				
			m_bCorrectedVisible = !m_bHideIfInCanvas;
				m_bArrowIsInside = true;

			// Each exceeded edge subtracts the overflow on its axis, so the 50 above gives a shift
			// of -50 in x, and it marks the arrow as outside.
			if (encapsulation.max.y > canvasScaledSize.y)														//if tooltip is above half the canvas height
			{
				retval -= new Vector3(0.0f, encapsulation.max.y - canvasScaledSize.y, 0.0f);
				if (m_bHideIfInCanvas)
					m_bCorrectedVisible = true;
					m_bArrowIsInside = false;
			}

			if (encapsulation.min.y < -canvasScaledSize.y)														//if tooltip is below negative half the canvas height
			{
				retval -= new Vector3(0.0f, encapsulation.min.y - -canvasScaledSize.y, 0.0f);
				if (m_bHideIfInCanvas)
					m_bCorrectedVisible = true;
					m_bArrowIsInside = false;
			}

			if (encapsulation.max.x > canvasScaledSize.x)														//if tooltip is right of half the canvas width
			{
				retval -= new Vector3(encapsulation.max.x - canvasScaledSize.x, 0.0f, 0.0f);
				if (m_bHideIfInCanvas)
					m_bCorrectedVisible = true;
					m_bArrowIsInside = false;
			}

			if (encapsulation.min.x < -canvasScaledSize.x)														//if tooltip is left of negative half the canvas width
			{
				retval -= new Vector3(encapsulation.min.x - -canvasScaledSize.x, 0.0f, 0.0f);
				if (m_bHideIfInCanvas)
					m_bCorrectedVisible = true;
					m_bArrowIsInside = false;
			}
			return retval;
		}

		public void Update()
		{
			if (m_ArrowTarget != null)
			{
				m_ArrowTarget.Update(m_PosSyncer);

				var entityTarget = m_ArrowTarget as CQuickLinkArrowTargetEntity;
				Vector3 arrowPos = m_ArrowTarget.ArrowPosition;
				Vector3 localPos = m_ArrowTarget.LocalPosition;
				Vector3 localRot = m_ArrowTarget.LocalRotation;
				Vector3 localScale = m_ArrowTarget.LocalScale;

				if (entityTarget != null)
				{
					// Entity offsets shrink as the camera zooms out: MinOrthoSize 5 with the
					// camera at 10 gives a factor of 0.5, which halves the offset on all three
					// axes.
					float orthoSize = (float)CStaticDataManager.Instance.GetInt("MinOrthoSize");
					float camSize = CHorseFarmCamera.GridCam.orthographicSize;
					float factor = orthoSize / camSize;
					localPos.x *= factor;
					localPos.y *= factor;
					localPos.z *= factor;
					transform.localPosition = arrowPos + localPos;
					transform.localEulerAngles = localRot;
					transform.localScale = localScale;
				}
				else
				{
					// Screen targets use the world position and scale only the x and y of the
					// offset by the canvas scale factor.
					float factor = GetCanvasScaleFactor();
					localPos.x *= factor;
					localPos.y *= factor;
					transform.position = arrowPos + localPos;
					transform.localEulerAngles = localRot;
					transform.localScale = localScale;
				}

				float contentscale = GetCanvasScaleFactor();				//if this arrow is active in the current frame, transform.parent has a canvas parent
				Transform tooltipTransform = CUnityUtils.FindTransform(transform, "ScreenCollision");

				// Without a ScreenCollision child the arrow keeps its raw placement, and this
				// frame ends before RefreshVisibility.
				if (tooltipTransform == null) return;
				Vector3 originalPosition = transform.position;				//the original position without any corrections

				// Clamps into the canvas pixel rectangle first; m_Canvas was set by the
				// GetCanvasScaleFactor call above if an ancestor Canvas exists.
				transform.position = new Vector3(Mathf.Clamp(transform.position.x, 0.0f, m_Canvas.pixelRect.width), Mathf.Clamp(transform.position.y, 0.0f, m_Canvas.pixelRect.height), 0);

				RectTransform rectTransform = tooltipTransform as RectTransform;
				Vector3[] cornersWS = new Vector3[4];
				Vector2 halfCanvasSize = new Vector2((m_Canvas.pixelRect.width / 2), (m_Canvas.pixelRect.height / 2));
				Vector3 totalPositionCorrection = (transform.position + CalculatePositionCorrectionForScreenBorders(rectTransform, halfCanvasSize));

				// Vector from the corrected position back to where the target placed the arrow.
				Vector3 correctionForCornerVector = (originalPosition - totalPositionCorrection);

				// With under one pixel of correction, the arrow takes the target's fixed offset
				// rotation.
				if (correctionForCornerVector.magnitude > 1.0f)
				{

					Vector3 tempVec = (originalPosition - totalPositionCorrection);
					// Acos of the dot product with the x axis gives 0 to pi; negating it for
					// downward vectors gives the full signed angle.
					float d = Mathf.Acos(Vector2.Dot(((Vector2)tempVec).normalized, new Vector2(1, 0)));
					if (((Vector2)tempVec).y < 0.0f)
					{
						d = -d;
					}

					// The radian angle is converted to degrees plus 90 and approached with a
					// weight of correction length over 100, clamped to 1, so a 50 pixel correction
					// turns the arrow halfway toward it each frame.
					float lerpd = Mathf.LerpAngle(transform.localEulerAngles.z, (57.29578f * d + 90.0f), Mathf.Clamp01((originalPosition - totalPositionCorrection).magnitude / 100.0f));

					transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, transform.localEulerAngles.y, lerpd);
				}
				else
				{
					transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, transform.localEulerAngles.y, m_ArrowTarget.ArrowOffsetRotation);
				}
				// The border check runs again here on the clamped position and its shift is
				// applied; this second call also sets the visibility flags that RefreshVisibility
				// uses.
				transform.position += CalculatePositionCorrectionForScreenBorders(rectTransform, halfCanvasSize);




				RefreshVisibility();
			}
			else
			{
				UpdateArrowVisibility(false);
			}
		}

		/// <summary>
		/// This method is suspected to return the scale of the canvas after its last change.
		/// </summary>
		/// <returns> float - the result interpreted as scale factor. </returns>
		private float GetCanvasScaleFactor()
		{
			// The first Canvas found walking up the parents is cached; when there is none, the
			// factor is 1 and the search repeats on the next call.
			if (m_Canvas == null)
			{
				// this should be enough to get the original base canvas
				for (Transform parentTrans = transform.parent; parentTrans != null; parentTrans = parentTrans.parent)
				{
					Canvas canvas = parentTrans.GetComponent<Canvas>();
					if (canvas != null)
					{
						m_Canvas = canvas;
						break;
					}
				}
			}
			if (m_Canvas != null)
			{
				return m_Canvas.scaleFactor;
			}
			return 1.0f;
		}

	}
}
