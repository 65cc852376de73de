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
		[SerializeField] bool m_RaycastTarget = true;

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

		public virtual Material materialForRendering
		{
			get { return material; }
		}

		public virtual Texture mainTexture
		{
			get { return null; }
		}

		public bool raycastTarget
		{
			get { return m_RaycastTarget; }
			set { m_RaycastTarget = value; }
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

		public int depth
		{
			get { return -1; }
		}

		// Fades are immediate here: the target alpha/colour is set at once (nothing is drawn).
		public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
		{
			canvasRenderer.SetAlpha(alpha);
		}

		public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
		{
			canvasRenderer.SetColor(targetColor);
		}

		public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha, bool useRGB)
		{
			canvasRenderer.SetColor(targetColor);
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

		public virtual void Rebuild(CanvasUpdate update)
		{
		}

		public virtual bool Raycast(Vector2 sp, Camera eventCamera)
		{
			return isActiveAndEnabled;
		}

		protected virtual void OnPopulateMesh(VertexHelper vh)
		{
		}

		[Obsolete("Use OnPopulateMesh instead.", true)]
		protected virtual void OnFillVBO(System.Collections.Generic.List<UIVertex> vbo)
		{
		}

		protected virtual void UpdateGeometry()
		{
		}

		protected virtual void UpdateMaterial()
		{
		}
	}

	public abstract partial class MaskableGraphic : Graphic
	{
		[SerializeField] bool m_Maskable = true;

		public bool maskable
		{
			get { return m_Maskable; }
			set { m_Maskable = value; }
		}

		public virtual Material GetModifiedMaterial(Material baseMaterial)
		{
			return baseMaterial;
		}
	}

	public enum CanvasUpdate
	{
		Prelayout = 0,
		Layout = 1,
		PostLayout = 2,
		PreRender = 3,
		LatePreRender = 4,
		MaxUpdateValue = 5
	}

	public partial class VertexHelper : IDisposable
	{
		public int currentVertCount { get; private set; }
		public int currentIndexCount { get; private set; }

		public void Clear()
		{
			currentVertCount = 0;
			currentIndexCount = 0;
		}

		public void AddVert(UIVertex v)
		{
			currentVertCount++;
		}

		public void AddVert(Vector3 position, Color32 color, Vector2 uv0)
		{
			currentVertCount++;
		}

		public void AddTriangle(int idx0, int idx1, int idx2)
		{
			currentIndexCount += 3;
		}

		public void Dispose()
		{
		}
	}
}
