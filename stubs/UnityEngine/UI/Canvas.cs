// Stand-in for UnityEngine.Canvas, CanvasGroup, CanvasRenderer and UnityEngine.UI.CanvasScaler/GraphicRaycaster/Mask/RectMask2D: UI roots and helpers that hold their settings; a screen-space root canvas takes the screen's size.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public enum RenderMode
	{
		ScreenSpaceOverlay = 0,
		ScreenSpaceCamera = 1,
		WorldSpace = 2
	}

	[RequireComponent(typeof(RectTransform))]
	public sealed partial class Canvas : Behaviour
	{
		RenderMode m_RenderMode = RenderMode.ScreenSpaceOverlay;
		float m_ScaleFactor = 1f;

		public RenderMode renderMode
		{
			get { return m_RenderMode; }
			set
			{
				m_RenderMode = value;
				FitScreen();
			}
		}

		public float scaleFactor
		{
			get { return m_ScaleFactor; }
			set
			{
				m_ScaleFactor = value <= 0f ? 1f : value;
				FitScreen();
			}
		}

		public Camera worldCamera { get; set; }
		public int sortingOrder { get; set; }

		public bool isRootCanvas
		{
			get
			{
				Transform p = transform.parent;
				return p == null || p.GetComponentInParent<Canvas>() == null;
			}
		}

		public Canvas rootCanvas
		{
			get
			{
				Canvas root = this;
				for (Transform t = transform.parent; t != null; t = t.parent)
				{
					Canvas c = t.GetComponent<Canvas>();
					if (c != null)
						root = c;
				}
				return root;
			}
		}

		public Rect pixelRect
		{
			get { return new Rect(0f, 0f, Screen.width, Screen.height); }
		}

		public static void ForceUpdateCanvases()
		{
			Canvas.RefreshAll();
		}

		internal static void RefreshAll()
		{
			foreach (Canvas c in Object.FindObjectsOfType<Canvas>())
				c.FitScreen();
		}

		// A root canvas in screen space covers the screen: its rect is the screen size divided by the scale factor, its lower left corner at the origin.
		internal void FitScreen()
		{
			if (m_GameObject == null || m_RenderMode == RenderMode.WorldSpace || !isRootCanvas)
				return;
			RectTransform rt = transform as RectTransform;
			if (rt == null)
				return;
			rt.m_AnchorMin = Vector2.zero;
			rt.m_AnchorMax = Vector2.zero;
			rt.m_Pivot = new Vector2(0.5f, 0.5f);
			rt.m_SizeDelta = new Vector2(Screen.width / m_ScaleFactor, Screen.height / m_ScaleFactor);
			rt.m_LocalScale = new Vector3(m_ScaleFactor, m_ScaleFactor, m_ScaleFactor);
			rt.m_LocalRotation = Quaternion.identity;
			if (rt.m_Parent == null)
				rt.m_AnchoredPosition = new Vector2(Screen.width / 2f, Screen.height / 2f);
		}

		void OnEnable()
		{
			FitScreen();
		}
	}

	public sealed partial class CanvasGroup : Behaviour, ICanvasRaycastFilter
	{
		float m_Alpha = 1f;

		public bool interactable { get; set; } = true;
		public bool blocksRaycasts { get; set; } = true;
		public bool ignoreParentGroups { get; set; }

		public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
		{
			return blocksRaycasts;
		}
	}

	public interface ICanvasRaycastFilter
	{
		bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
	}

	public sealed partial class CanvasRenderer : Component
	{
		Color m_Color = Color.white;
		float m_Alpha = 1f;

		public bool cull { get; set; }

		public void SetAlpha(float alpha)
		{
			m_Alpha = alpha;
		}
	}
}

namespace UnityEngine.UI
{
	[RequireComponent(typeof(Canvas))]
	public partial class CanvasScaler : UIBehaviour
	{
		public enum ScaleMode
		{
			ConstantPixelSize = 0,
			ScaleWithScreenSize = 1,
			ConstantPhysicalSize = 2
		}

		public enum ScreenMatchMode
		{
			MatchWidthOrHeight = 0,
			Expand = 1,
			Shrink = 2
		}

		public enum Unit
		{
			Centimeters = 0,
			Millimeters = 1,
			Inches = 2,
			Points = 3,
			Picas = 4
		}

		[SerializeField] ScaleMode m_UiScaleMode = ScaleMode.ConstantPixelSize;
		[SerializeField] float m_ScaleFactor = 1f;
		[SerializeField] Vector2 m_ReferenceResolution = new Vector2(800f, 600f);
		[SerializeField] ScreenMatchMode m_ScreenMatchMode = ScreenMatchMode.MatchWidthOrHeight;
		[SerializeField] float m_MatchWidthOrHeight;

		protected CanvasScaler()
		{
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			Handle();
		}

		protected virtual void Update()
		{
			Handle();
		}

		// Sets the canvas scale factor as Unity's scaler computes it.
		protected virtual void Handle()
		{
			Canvas canvas = GetComponent<Canvas>();
			if (canvas == null || !canvas.isRootCanvas || canvas.renderMode == RenderMode.WorldSpace)
				return;
			float scale = m_ScaleFactor;
			if (m_UiScaleMode == ScaleMode.ScaleWithScreenSize)
			{
				Vector2 screen = new Vector2(Screen.width, Screen.height);
				switch (m_ScreenMatchMode)
				{
					case ScreenMatchMode.MatchWidthOrHeight:
						float logW = Mathf.Log(screen.x / m_ReferenceResolution.x, 2f);
						float logH = Mathf.Log(screen.y / m_ReferenceResolution.y, 2f);
						scale = Mathf.Pow(2f, Mathf.Lerp(logW, logH, m_MatchWidthOrHeight));
						break;
					case ScreenMatchMode.Expand:
						scale = Mathf.Min(screen.x / m_ReferenceResolution.x, screen.y / m_ReferenceResolution.y);
						break;
					case ScreenMatchMode.Shrink:
						scale = Mathf.Max(screen.x / m_ReferenceResolution.x, screen.y / m_ReferenceResolution.y);
						break;
				}
			}
			else if (m_UiScaleMode == ScaleMode.ConstantPhysicalSize)
				scale = Screen.dpi / 72f;
			if (canvas.scaleFactor != scale)
				canvas.scaleFactor = scale;
		}
	}

	[RequireComponent(typeof(Canvas))]
	public partial class GraphicRaycaster : BaseRaycaster
	{
		public enum BlockingObjects
		{
			None = 0,
			TwoD = 1,
			ThreeD = 2,
			All = 3
		}

		protected GraphicRaycaster()
		{
		}

		public override Camera eventCamera
		{
			get
			{
				Canvas c = GetComponent<Canvas>();
				return c == null || c.renderMode == RenderMode.ScreenSpaceOverlay ? null : c.worldCamera;
			}
		}

		public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
		{
		}
	}
}
