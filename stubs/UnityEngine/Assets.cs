// Stand-in for Unity's asset types (Texture, Texture2D, Sprite, Material, Shader, AudioClip): plain holders of their values, nothing is drawn or played.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum FilterMode
	{
		Point = 0,
		Bilinear = 1,
		Trilinear = 2
	}

	public enum TextureFormat
	{
		Alpha8 = 1,
		ARGB4444 = 2,
		RGB24 = 3,
		RGBA32 = 4,
		ARGB32 = 5,
		RGB565 = 7,
		R16 = 9,
		DXT1 = 10,
		DXT5 = 12,
		RGBA4444 = 13,
		BGRA32 = 14,
		PVRTC_RGB2 = 30,
		PVRTC_RGBA2 = 31,
		PVRTC_RGB4 = 32,
		PVRTC_RGBA4 = 33,
		ETC_RGB4 = 34,
		ETC2_RGBA8 = 47
	}

	public partial class Texture : Object
	{
		internal int m_Width = 2;
		internal int m_Height = 2;

		protected Texture()
		{
		}

		public virtual int width { get { return m_Width; } set { m_Width = value; } }
		public virtual int height { get { return m_Height; } set { m_Height = value; } }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
	}

	public partial class Texture2D : Texture
	{
		Color32[] m_Pixels;

		internal Texture2D()
		{
			m_Pixels = new Color32[m_Width * m_Height];
		}

		public Texture2D(int width, int height)
			: this(width, height, TextureFormat.RGBA32, true)
		{
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			m_Width = width;
			m_Height = height;
			this.format = format;
			m_Pixels = new Color32[Math.Max(0, width * height)];
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear)
			: this(width, height, format, mipmap)
		{
		}

		public TextureFormat format { get; private set; } = TextureFormat.RGBA32;

		public Color32[] GetPixels32()
		{
			return (Color32[])m_Pixels.Clone();
		}

		public void SetPixels32(Color32[] colors)
		{
			for (int i = 0; i < colors.Length && i < m_Pixels.Length; i++)
				m_Pixels[i] = colors[i];
		}

		/// <summary>
		/// Empty here, whereas Unity's Apply uploads the changed pixels to the GPU.
		/// </summary>
		public void Apply()
		{
		}

		public bool Resize(int width, int height)
		{
			m_Width = width;
			m_Height = height;
			m_Pixels = new Color32[width * height];
			return true;
		}

		// Image bytes are kept, not decoded: the size is read from a PNG header when there is one.
		public bool LoadImage(byte[] data)
		{
			// Only the size is read: width and height come big-endian from PNG header bytes 16 to
			// 19 and 20 to 23, so 00 00 01 00 gives 256, and the pixels are cleared. Any other
			// non-empty data returns true and keeps the size, whereas Unity decodes PNG or JPG and
			// returns false on data it cannot read.
			if (data != null && data.Length >= 24 && data[0] == 0x89 && data[1] == (byte)'P' && data[2] == (byte)'N' && data[3] == (byte)'G')
			{
				Resize((data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19], (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23]);
				return true;
			}
			return data != null && data.Length > 0;
		}

		/// <summary>
		/// Empty, so the texture keeps its pixels, whereas Unity copies them from the active render
		/// target.
		/// </summary>
		public void ReadPixels(Rect source, int destX, int destY)
		{
		}
	}

	public enum SpriteMeshType
	{
		FullRect = 0,
		Tight = 1
	}

	public sealed partial class Sprite : Object
	{
		Texture2D m_Texture;
		Rect m_Rect = new Rect(0f, 0f, 2f, 2f);
		Vector2 m_Pivot = new Vector2(1f, 1f);
		float m_PixelsPerUnit = 100f;
		Vector4 m_Border;

		internal Sprite()
		{
		}

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return Create(texture, rect, pivot, 100f, 0, SpriteMeshType.Tight, Vector4.zero);
		}

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType, Vector4 border)
		{
			Sprite s = new Sprite();
			s.m_Texture = texture;
			s.m_Rect = rect;
			s.m_Pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
			s.m_PixelsPerUnit = pixelsPerUnit;
			s.m_Border = border;
			s.name = texture != null ? texture.name : "";
			return s;
		}

		public Texture2D texture { get { return m_Texture; } }
		public Rect rect { get { return m_Rect; } }
		public float pixelsPerUnit { get { return m_PixelsPerUnit; } }
	}

	public partial class Shader : Object
	{
		internal Shader()
		{
		}

		public static Shader Find(string name)
		{
			// Each call returns a new shader for any name, whereas Unity returns null for a shader
			// it cannot find.
			Shader s = new Shader();
			s.name = name;
			return s;
		}

		static readonly Dictionary<string, object> s_Globals = new Dictionary<string, object>();

		public static void SetGlobalVector(string propertyName, Vector4 vec) { s_Globals[propertyName] = vec; }
		public static void SetGlobalTexture(string propertyName, Texture value) { s_Globals[propertyName] = value; }
	}

	public partial class Material : Object
	{
		Dictionary<string, object> m_Values = new Dictionary<string, object>();

		internal Material()
		{
		}

		public Material(Shader shader)
		{
			this.shader = shader;
		}

		public Material(Material source)
		{
			if (source != null)
			{
				shader = source.shader;
				name = source.name;
				renderQueue = source.renderQueue;
				m_Values = new Dictionary<string, object>(source.m_Values);
			}
		}

		public Shader shader { get; set; }
		public int renderQueue { get; set; } = -1;

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public Texture mainTexture
		{
			get { return GetTexture("_MainTex"); }
			set { SetTexture("_MainTex", value); }
		}

		public Vector2 mainTextureOffset
		{
			get { return GetTextureOffset("_MainTex"); }
			set { SetTextureOffset("_MainTex", value); }
		}

		internal override Object CloneAsset()
		{
			Material m = (Material)base.CloneAsset();
			m.m_Values = new Dictionary<string, object>(m_Values);
			return m;
		}

		T Get<T>(string key, T fallback)
		{
			object v;
			return m_Values.TryGetValue(key, out v) && v is T ? (T)v : fallback;
		}

		public void SetColor(string propertyName, Color value) { m_Values[propertyName] = value; }
		public Color GetColor(string propertyName) { return Get(propertyName, Color.white); }
		public void SetFloat(string propertyName, float value) { m_Values[propertyName] = value; }
		public void SetVector(string propertyName, Vector4 value) { m_Values[propertyName] = value; }
		public void SetTexture(string propertyName, Texture value) { m_Values[propertyName] = value; }
		public Texture GetTexture(string propertyName) { return Get<Texture>(propertyName, null); }
		public void SetTextureOffset(string propertyName, Vector2 offset) { m_Values[propertyName + "_ST_Offset"] = offset; }
		public Vector2 GetTextureOffset(string propertyName) { return Get(propertyName + "_ST_Offset", Vector2.zero); }
	}

	public sealed partial class AudioClip : Object
	{
		// A blank clip (art is not part of the stand-in) lasts one second.
		internal AudioClip()
		{
			length = 1f;
			samples = 44100;
		}

		public float length { get; internal set; }
		public int samples { get; internal set; }
	}
}
