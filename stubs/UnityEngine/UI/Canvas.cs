// Stand-in for UnityEngine.Canvas, CanvasGroup and CanvasRenderer: UI roots and helpers that hold their settings; a screen-space root canvas takes the screen's size.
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

		/// <summary>
		/// Here this only refits root screen-space canvases to the screen size. Unity's
		/// ForceUpdateCanvases instead runs the pending layout and graphic rebuilds of all
		/// canvases.
		/// </summary>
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
}
