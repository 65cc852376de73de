// Stand-in for Unity's asset types (Texture, Texture2D, Sprite, Material, Shader, Font, AudioClip, ScriptableObject): plain holders of their values, nothing is drawn or played.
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

	public enum TextureWrapMode
	{
		Repeat = 0,
		Clamp = 1,
		Mirror = 2,
		MirrorOnce = 3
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
		public TextureWrapMode wrapMode { get; set; }
		public int anisoLevel { get; set; } = 1;
		public float mipMapBias { get; set; }

		public IntPtr GetNativeTexturePtr()
		{
			return IntPtr.Zero;
		}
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
		public int mipmapCount { get { return 1; } }

		public static Texture2D whiteTexture
		{
			get
			{
				Texture2D t = new Texture2D(4, 4);
				for (int i = 0; i < t.m_Pixels.Length; i++)
					t.m_Pixels[i] = new Color32(255, 255, 255, 255);
				return t;
			}
		}

		public static Texture2D blackTexture
		{
			get { return new Texture2D(4, 4); }
		}

		public Color GetPixel(int x, int y)
		{
			if (m_Width == 0 || m_Height == 0)
				return Color.clear;
			x = Mathf.Clamp(x, 0, m_Width - 1);
			y = Mathf.Clamp(y, 0, m_Height - 1);
			return m_Pixels[y * m_Width + x];
		}

		public Color GetPixelBilinear(float u, float v)
		{
			return GetPixel((int)(u * m_Width), (int)(v * m_Height));
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (x < 0 || y < 0 || x >= m_Width || y >= m_Height)
				return;
			m_Pixels[y * m_Width + x] = color;
		}

		public Color[] GetPixels()
		{
			Color[] result = new Color[m_Pixels.Length];
			for (int i = 0; i < result.Length; i++)
				result[i] = m_Pixels[i];
			return result;
		}

		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
		{
			Color[] result = new Color[blockWidth * blockHeight];
			for (int j = 0; j < blockHeight; j++)
				for (int i = 0; i < blockWidth; i++)
					result[j * blockWidth + i] = GetPixel(x + i, y + j);
			return result;
		}

		public Color32[] GetPixels32()
		{
			return (Color32[])m_Pixels.Clone();
		}

		public void SetPixels(Color[] colors)
		{
			for (int i = 0; i < colors.Length && i < m_Pixels.Length; i++)
				m_Pixels[i] = colors[i];
		}

		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
		{
			for (int j = 0; j < blockHeight; j++)
				for (int i = 0; i < blockWidth; i++)
					SetPixel(x + i, y + j, colors[j * blockWidth + i]);
		}

		public void SetPixels32(Color32[] colors)
		{
			for (int i = 0; i < colors.Length && i < m_Pixels.Length; i++)
				m_Pixels[i] = colors[i];
		}

		public void Apply()
		{
		}

		public void Apply(bool updateMipmaps)
		{
		}

		public void Apply(bool updateMipmaps, bool makeNoLongerReadable)
		{
		}

		public bool Resize(int width, int height)
		{
			m_Width = width;
			m_Height = height;
			m_Pixels = new Color32[width * height];
			return true;
		}

		public bool Resize(int width, int height, TextureFormat format, bool hasMipMap)
		{
			this.format = format;
			return Resize(width, height);
		}

		// Image bytes are kept, not decoded: the size is read from a PNG header when there is one.
		public bool LoadImage(byte[] data)
		{
			if (data != null && data.Length >= 24 && data[0] == 0x89 && data[1] == (byte)'P' && data[2] == (byte)'N' && data[3] == (byte)'G')
			{
				Resize((data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19], (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23]);
				return true;
			}
			return data != null && data.Length > 0;
		}

		public void ReadPixels(Rect source, int destX, int destY)
		{
		}

		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
		{
		}

		public byte[] EncodeToPNG()
		{
			return new byte[0];
		}

		public byte[] EncodeToJPG()
		{
			return new byte[0];
		}

		public byte[] EncodeToJPG(int quality)
		{
			return new byte[0];
		}
	}

	public enum SpriteMeshType
	{
		FullRect = 0,
		Tight = 1
	}

	public enum SpritePackingMode
	{
		Tight = 0,
		Rectangle = 1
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

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			return Create(texture, rect, pivot, pixelsPerUnit, 0, SpriteMeshType.Tight, Vector4.zero);
		}

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude)
		{
			return Create(texture, rect, pivot, pixelsPerUnit, extrude, SpriteMeshType.Tight, Vector4.zero);
		}

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType)
		{
			return Create(texture, rect, pivot, pixelsPerUnit, extrude, meshType, Vector4.zero);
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
		public Rect textureRect { get { return m_Rect; } }
		public Vector2 textureRectOffset { get { return Vector2.zero; } }
		public Vector2 pivot { get { return m_Pivot; } }
		public float pixelsPerUnit { get { return m_PixelsPerUnit; } }
		public Vector4 border { get { return m_Border; } }
		public bool packed { get { return false; } }

		public Bounds bounds
		{
			get
			{
				Vector3 size = new Vector3(m_Rect.width / m_PixelsPerUnit, m_Rect.height / m_PixelsPerUnit, 0f);
				Vector3 center = new Vector3((m_Rect.width / 2f - m_Pivot.x) / m_PixelsPerUnit, (m_Rect.height / 2f - m_Pivot.y) / m_PixelsPerUnit, 0f);
				return new Bounds(center, size);
			}
		}
	}

	public partial class Shader : Object
	{
		internal Shader()
		{
		}

		public static Shader Find(string name)
		{
			Shader s = new Shader();
			s.name = name;
			return s;
		}

		public static int PropertyToID(string name)
		{
			return name == null ? 0 : name.GetHashCode();
		}

		public bool isSupported { get { return true; } }

		static readonly Dictionary<string, object> s_Globals = new Dictionary<string, object>();

		public static void SetGlobalVector(string propertyName, Vector4 vec) { s_Globals[propertyName] = vec; }
		public static Vector4 GetGlobalVector(string propertyName) { object v; return s_Globals.TryGetValue(propertyName, out v) && v is Vector4 ? (Vector4)v : Vector4.zero; }
		public static void SetGlobalFloat(string propertyName, float value) { s_Globals[propertyName] = value; }
		public static float GetGlobalFloat(string propertyName) { object v; return s_Globals.TryGetValue(propertyName, out v) && v is float ? (float)v : 0f; }
		public static void SetGlobalColor(string propertyName, Color value) { s_Globals[propertyName] = value; }
		public static void SetGlobalTexture(string propertyName, Texture value) { s_Globals[propertyName] = value; }
		public static Texture GetGlobalTexture(string propertyName) { object v; return s_Globals.TryGetValue(propertyName, out v) ? v as Texture : null; }
		public int renderQueue { get { return 2000; } }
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
		public string[] shaderKeywords { get; set; } = new string[0];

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

		public Vector2 mainTextureScale
		{
			get { return GetTextureScale("_MainTex"); }
			set { SetTextureScale("_MainTex", value); }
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

		public bool HasProperty(string propertyName) { return m_Values.ContainsKey(propertyName); }
		public void SetColor(string propertyName, Color value) { m_Values[propertyName] = value; }
		public Color GetColor(string propertyName) { return Get(propertyName, Color.white); }
		public void SetFloat(string propertyName, float value) { m_Values[propertyName] = value; }
		public float GetFloat(string propertyName) { return Get(propertyName, 0f); }
		public void SetInt(string propertyName, int value) { m_Values[propertyName] = (float)value; }
		public int GetInt(string propertyName) { return (int)Get(propertyName, 0f); }
		public void SetVector(string propertyName, Vector4 value) { m_Values[propertyName] = value; }
		public Vector4 GetVector(string propertyName) { return Get(propertyName, Vector4.zero); }
		public void SetTexture(string propertyName, Texture value) { m_Values[propertyName] = value; }
		public Texture GetTexture(string propertyName) { return Get<Texture>(propertyName, null); }
		public void SetMatrix(string propertyName, Matrix4x4 value) { m_Values[propertyName] = value; }
		public Matrix4x4 GetMatrix(string propertyName) { return Get(propertyName, Matrix4x4.identity); }
		public void SetTextureOffset(string propertyName, Vector2 offset) { m_Values[propertyName + "_ST_Offset"] = offset; }
		public Vector2 GetTextureOffset(string propertyName) { return Get(propertyName + "_ST_Offset", Vector2.zero); }
		public void SetTextureScale(string propertyName, Vector2 scale) { m_Values[propertyName + "_ST_Scale"] = scale; }
		public Vector2 GetTextureScale(string propertyName) { return Get(propertyName + "_ST_Scale", Vector2.one); }
		public void EnableKeyword(string keyword) { m_Values["#" + keyword] = true; }
		public void DisableKeyword(string keyword) { m_Values.Remove("#" + keyword); }
		public bool IsKeywordEnabled(string keyword) { return m_Values.ContainsKey("#" + keyword); }

		public void CopyPropertiesFromMaterial(Material mat)
		{
			if (mat != null)
				m_Values = new Dictionary<string, object>(mat.m_Values);
		}

		public bool SetPass(int pass)
		{
			return true;
		}
	}

	public sealed partial class Font : Object
	{
		public Font()
		{
		}

		public Font(string name)
		{
			this.name = name;
		}

		public Material material { get; set; }
		public string[] fontNames { get; set; } = new string[0];
		public bool dynamic { get { return true; } }
		public int fontSize { get { return 16; } }
		public int lineHeight { get { return 16; } }

		public bool HasCharacter(char c)
		{
			return true;
		}

		public void RequestCharactersInTexture(string characters)
		{
		}

		public void RequestCharactersInTexture(string characters, int size)
		{
		}

		public void RequestCharactersInTexture(string characters, int size, FontStyle style)
		{
		}

		public static Font CreateDynamicFontFromOSFont(string fontname, int size)
		{
			return new Font(fontname);
		}
	}

	public enum FontStyle
	{
		Normal = 0,
		Bold = 1,
		Italic = 2,
		BoldAndItalic = 3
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
		public int channels { get; internal set; } = 1;
		public int frequency { get; internal set; } = 44100;

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			AudioClip c = new AudioClip();
			c.name = name;
			c.samples = lengthSamples;
			c.channels = channels;
			c.frequency = frequency;
			c.length = frequency > 0 ? (float)lengthSamples / frequency : 0f;
			return c;
		}
	}

	public partial class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(string className)
		{
			foreach (System.Reflection.Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				foreach (Type t in a.GetTypes())
					if (t.Name == className && typeof(ScriptableObject).IsAssignableFrom(t))
						return CreateInstance(t);
			}
			return null;
		}

		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
			System.Reflection.MethodInfo awake = Messages.Find(type, "Awake");
			if (awake != null)
				Messages.Call(so, awake, null);
			System.Reflection.MethodInfo enable = Messages.Find(type, "OnEnable");
			if (enable != null)
				Messages.Call(so, enable, null);
			return so;
		}

		public static T CreateInstance<T>() where T : ScriptableObject
		{
			return (T)CreateInstance(typeof(T));
		}
	}
}
