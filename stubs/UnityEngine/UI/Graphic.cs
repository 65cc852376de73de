// Stand-in for UnityEngine.UI.Graphic and MaskableGraphic: the base of UI visuals; holds colour, material and raycast flag, draws nothing.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public abstract partial class Graphic : UIBehaviour
	{
		[SerializeField] protected Color m_Color = Color.white;
		[SerializeField] protected Material m_Material;

		public static Material defaultGraphicMaterial
		{
			get
			{
				if (s_Default == null)
				{
					s_Default = new Material(Shader.Find("UI/Default"));
					s_Default.name = "Default UI Material";
				}
				return s_Default;
			}
		}

		static Material s_Default;

		public virtual Color color
		{
			get { return m_Color; }
			set { m_Color = value; }
		}

		public virtual Material material
		{
			get { return m_Material != null ? m_Material : defaultGraphicMaterial; }
			set { m_Material = value; }
		}

		public RectTransform rectTransform
		{
			get { return (RectTransform)transform; }
		}

		public Canvas canvas
		{
			get { return GetComponentInParent<Canvas>(); }
		}

		public CanvasRenderer canvasRenderer
		{
			get
			{
				CanvasRenderer cr = GetComponent<CanvasRenderer>();
				if (cr == null)
					cr = gameObject.AddComponent<CanvasRenderer>();
				return cr;
			}
		}

		/// <summary>
		/// This is always -1 here. In Unity it is -1 only until the canvas has processed the
		/// graphic.
		/// </summary>
		public int depth
		{
			get { return -1; }
		}

		// Fades are immediate here: the target alpha/colour is set at once (nothing is drawn).
		public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
		{
			canvasRenderer.SetAlpha(alpha);
		}

		public virtual void SetAllDirty()
		{
		}

		public virtual void SetLayoutDirty()
		{
		}

		public virtual void SetVerticesDirty()
		{
		}

		public virtual void SetMaterialDirty()
		{
		}

		public virtual void SetNativeSize()
		{
		}

		/// <summary>
		/// This ignores the point and any ICanvasRaycastFilter above, such as a CanvasGroup.
		/// Unity's Graphic.Raycast consults those filters.
		/// </summary>
		public virtual bool Raycast(Vector2 sp, Camera eventCamera)
		{
			return isActiveAndEnabled;
		}

		[Obsolete("Use OnPopulateMesh instead.", true)]
		protected virtual void OnFillVBO(System.Collections.Generic.List<UIVertex> vbo)
		{
		}
	}

	public abstract partial class MaskableGraphic : Graphic
	{
	}
}
