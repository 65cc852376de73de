// Stand-in for UnityEngine.UI.Image and Text (with TextAnchor and UIVertex): UI visuals that hold their values (sprite, fill, text, font size, ...), nothing is drawn.
using System;

namespace UnityEngine.UI
{
	public partial class Image : MaskableGraphic
	{
		public enum Type
		{
			Simple = 0,
			Sliced = 1,
			Tiled = 2,
			Filled = 3
		}

		public enum FillMethod
		{
			Horizontal = 0,
			Vertical = 1,
			Radial90 = 2,
			Radial180 = 3,
			Radial360 = 4
		}

		public enum OriginHorizontal { Left = 0, Right = 1 }
		public enum OriginVertical { Bottom = 0, Top = 1 }
		public enum Origin90 { BottomLeft = 0, TopLeft = 1, TopRight = 2, BottomRight = 3 }
		public enum Origin180 { Bottom = 0, Left = 1, Top = 2, Right = 3 }
		public enum Origin360 { Bottom = 0, Right = 1, Top = 2, Left = 3 }

		[SerializeField] Sprite m_Sprite;
		[SerializeField] Sprite m_OverrideSprite;
		[SerializeField] Type m_Type = Type.Simple;
		[SerializeField] bool m_PreserveAspect;
		[SerializeField] float m_FillAmount = 1f;

		protected Image()
		{
		}

		public Sprite sprite
		{
			get { return m_Sprite; }
			set { m_Sprite = value; }
		}

		public Sprite overrideSprite
		{
			get { return m_OverrideSprite != null ? m_OverrideSprite : m_Sprite; }
			set { m_OverrideSprite = value; }
		}

		public Type type
		{
			get { return m_Type; }
			set { m_Type = value; }
		}

		public bool preserveAspect
		{
			get { return m_PreserveAspect; }
			set { m_PreserveAspect = value; }
		}

		public float fillAmount
		{
			get { return m_FillAmount; }
			set { m_FillAmount = Mathf.Clamp01(value); }
		}

		public float pixelsPerUnit
		{
			// This divides by a fixed 100, where Unity uses the canvas's referencePixelsPerUnit.
			// For example, a 200 ppu sprite gives 2.
			get { return overrideSprite != null ? overrideSprite.pixelsPerUnit / 100f : 1f; }
		}

		public float preferredWidth
		{
			get { return overrideSprite != null ? overrideSprite.rect.width / pixelsPerUnit : 0f; }
		}

		public float preferredHeight
		{
			get { return overrideSprite != null ? overrideSprite.rect.height / pixelsPerUnit : 0f; }
		}

		public override void SetNativeSize()
		{
			if (overrideSprite == null)
				return;
			rectTransform.anchorMax = rectTransform.anchorMin;
			rectTransform.sizeDelta = new Vector2(preferredWidth, preferredHeight);
		}
	}

	public enum HorizontalWrapMode
	{
		Wrap = 0,
		Overflow = 1
	}

	public partial class Text : MaskableGraphic
	{
		[SerializeField] protected string m_Text = "";
		[SerializeField] int m_FontSize = 14;
		[SerializeField] float m_LineSpacing = 1f;
		[SerializeField] HorizontalWrapMode m_HorizontalOverflow = HorizontalWrapMode.Wrap;

		protected Text()
		{
		}

		public virtual string text
		{
			get { return m_Text; }
			set { m_Text = value ?? ""; }
		}

		public virtual float preferredHeight
		{
			get
			{
				int lines = 1;
				float width = rectTransform.rect.width;
				foreach (string line in StripTags(m_Text).Split('\n'))
				{
					float w = line.Length * m_FontSize * 0.55f;
					if (m_HorizontalOverflow == HorizontalWrapMode.Wrap && width > 0f && w > width)
						lines += Mathf.CeilToInt(w / width) - 1;
				}
				lines += StripTags(m_Text).Split('\n').Length - 1;
				return lines * m_FontSize * 1.15f * m_LineSpacing;
			}
		}

		static string StripTags(string s)
		{
			if (s == null)
				return "";
			return System.Text.RegularExpressions.Regex.Replace(s, "<[^>]*>", "");
		}
	}
}

namespace UnityEngine
{
	public enum TextAnchor
	{
		UpperLeft = 0,
		UpperCenter = 1,
		UpperRight = 2,
		MiddleLeft = 3,
		MiddleCenter = 4,
		MiddleRight = 5,
		LowerLeft = 6,
		LowerCenter = 7,
		LowerRight = 8
	}

	[Serializable]
	public partial struct UIVertex
	{
	}
}
