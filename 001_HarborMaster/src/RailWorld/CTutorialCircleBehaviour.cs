/*
 * Draws a highlight circle with the shader on a UI Image. AnimateTutorialCircle enables the
 * circle, tweens its radius toward a target and blocks camera input. FadeOutCircle tweens the
 * radius back out to √8 and then disables the circle. Update keeps the centre on the arrow if one
 * is set, or else on the provider. Awake registers the single instance that quest nodes use.
 * Showing and hiding are reported to the logic queue manager as popup activation and deactivation.
 */
using UnityEngine;
using UnityEngine.UI;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins.Core;

namespace RailWorld
{
	public class CTutorialCircleBehaviour : MonoBehaviour, ICanvasRaycastFilter
	{
		private float m_AspectRatio = 1.0f;
		private float m_TargetRadius = 0.0f;
		private Vector2 m_TargetPosition;
		private Image m_TutorialCircle = null;
		private Tweener m_TutorialCircleTweener;

		private ITutorialCircleValueProvider m_Provider;

		private CCMonoBehaviour.CTutorialArrowBehaviour m_ArrowBehavior;

		public CCMonoBehaviour.CTutorialArrowBehaviour ArrowBehavior
		{
			get { return m_ArrowBehavior; }
			set { m_ArrowBehavior = value; }
		}
		public ITutorialCircleValueProvider Provider
		{
			get { return m_Provider; }
			set { m_Provider = value; }
		}

		private float m_TutorialCircleRadius = 1.0f;

		private Canvas m_Canvas = null;

		/// <summary>
		/// Walks up the parents to the first Canvas and caches it; Start calls this so that later
		/// members can read m_Canvas directly.
		/// </summary>
		private Canvas GetCanvas()
		{
			if (m_Canvas == null)
			{
				Transform parentTransform = transform.parent;

				while(parentTransform != null)
				{
					Canvas canvas = parentTransform.GetComponent<Canvas>();

					if (canvas != null)
					{
						m_Canvas = canvas;
						break;
					}

					parentTransform = parentTransform.transform.parent;
				}
			}

			return m_Canvas;
		}
		
		private Image GetImage()
		{
			if (m_TutorialCircle == null)
			{
				m_TutorialCircle = GetComponent<Image>();
			}

			return m_TutorialCircle;
		}

		private static CTutorialCircleBehaviour s_Instance;
		public static CTutorialCircleBehaviour Instance 
		{
			get
			{
				return s_Instance;
			}
		}


		private void Awake() 
		{
			s_Instance = this;
		}

		void Start()
		{
			GetImage();
		    GetCanvas();

	        m_TutorialCircle.enabled = false;

			// √8 ≈ 2.83 is the radius the circle starts at and fades back out to; it equals the
			// diagonal 2√2 of the -1..1 range that the centre is mapped into.
			m_TutorialCircleRadius = Mathf.Sqrt(8);

	        m_TutorialCircle.material.SetFloat("_Radius", m_TutorialCircleRadius);
		}

		public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
		{
			if (CMainGUI.Instance.ProfileMenu.Active)
			{
				return true;
			}

			if (m_TutorialCircle.enabled)
			{
				Vector2 point = Vector2.zero;

				if (m_ArrowBehavior != null)
				{
					Vector3 globalPos = ArrowBehavior.transform.position;
					point = new Vector2(globalPos.x,globalPos.y);
				}
				else if (Provider != null)
				{
					point = new Vector2(Provider.Position.x,Provider.Position.y);
				}

				Vector2 dist = (sp - point) * 2.0f;

				// px is the target radius in pixels, r·√2 times half the canvas width. For a 100
				// px radius on a 1000 px screen and canvas, r = 0.0707, px = 50, and because dist
				// doubles the offset, clicks within 25 px of the centre on each axis are not
				// caught by this image.
				float px = Mathf.Sqrt((m_TargetRadius * 2.0f) * (m_TargetRadius * 2.0f) / 2.0f) * m_Canvas.pixelRect.width / 2.0f;

				if (Mathf.Abs(dist.x) > px || Mathf.Abs(dist.y) > px)
				{
					return true;
				}
			}

			return false;
		}

		private void Update()
		{
			if (m_ArrowBehavior != null)
			{
				Vector3 position = ArrowBehavior.transform.position;
				SetTutorialCirclePosition(new Vector2(position.x,position.y));
			}
			else if (m_Provider != null)
			{
				SetTutorialCirclePosition(new Vector2(m_Provider.Position.x,m_Provider.Position.y));
			}
		}

		public void SetTutorialCirclePosition(Vector2 screenPos)
		{
	        Rect rect = m_Canvas.pixelRect;

	        m_AspectRatio = m_Canvas.pixelRect.height / m_Canvas.pixelRect.width;
	        
	        m_TargetPosition = screenPos;

	        // The screen position is scaled to 0..1 and then to -1..1 for _Center, so x = 750 on a
	        // 1000 px screen gives 0.75 and then 0.5.
	        screenPos = new Vector2(screenPos.x / Screen.width, screenPos.y / Screen.height);

		    m_TutorialCircle.material.SetFloat("_Aspect",m_AspectRatio);
			m_TutorialCircle.material.SetVector("_Center",new Vector4( (screenPos.x - 0.5f) * 2.0f, (screenPos.y - 0.5f) * 2.0f,0,0 ));
		}

		public void FadeOutCircle(float time = 1.0f)
		{
			if (m_TutorialCircleTweener != null)
			{
				m_TutorialCircleTweener.Kill();
			}
			
			if (m_TutorialCircle.enabled)
			{
				// The circle is hidden only when the outward tween completes, and the enabled
				// check lets the deactivation be reported once.
				m_TutorialCircleTweener = HOTween.To(this, time, new TweenParms().Prop("TutorialCircleRadius", new PlugFloat(Mathf.Sqrt(8), EaseType.EaseInExpo, false))
				.OnComplete(delegate() {
					if (m_TutorialCircle.enabled)
					{
						m_TutorialCircle.enabled = false;
						CLogicQueueManager.Instance.PopupLogicDeactivated();
					}
				})
				);
			}		
			
			CDralaviaDebug.Log("On Fade Out Circle");

			CCamera2DSmooth.Instance.SetInputBlocked(CCamera2D.BlockedBy.eBuildingQuest,false);
		}

		public float ScaleFactor
		{
			get { return m_Canvas.scaleFactor; }
		}

		public void AnimateTutorialCircle(Vector2 screenPos, float radius, float width, float time)
		{
			// Popup activation is reported only on the change from hidden to shown, which pairs it
			// with the single deactivation in FadeOutCircle.
			if (!m_TutorialCircle.enabled)
			{
				CLogicQueueManager.Instance.PopupLogicActivated();
			}
			m_TutorialCircle.enabled = true;

			if (m_TutorialCircleTweener != null)
			{
				m_TutorialCircleTweener.Kill();
			}

			// Converts the pixel radius to shader units: radius/width/2, then ×√2, so 100 px on a
			// 1000 px screen gives 0.05 and then about 0.0707.
			m_TargetRadius = radius / Screen.width / 2;

			m_TargetRadius *= Mathf.Sqrt(2);

			m_TutorialCircleTweener = HOTween.To(this, time, new TweenParms().Prop("TutorialCircleRadius", new PlugFloat(m_TargetRadius, EaseType.EaseOutExpo, false)));

			m_TutorialCircle.material.SetFloat("_Width", width);

			SetTutorialCirclePosition(screenPos);	

			CDralaviaDebug.Log("On Animate Circle");

			CCamera2DSmooth.Instance.SetInputBlocked(CCamera2D.BlockedBy.eBuildingQuest,true);
		}

		/// <summary>
		/// HOTween tweens this property by its name string; each set writes the value to the
		/// shader's _Radius.
		/// </summary>
		public float TutorialCircleRadius
		{
			get { return m_TutorialCircleRadius; }
			set 
			{ 
				m_TutorialCircleRadius = value;
				m_TutorialCircle.material.SetFloat("_Radius", m_TutorialCircleRadius);
			}

		}
	}
}
