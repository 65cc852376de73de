// Stand-in for UnityEngine.Camera and RenderTexture: hold their settings; screen/world/viewport conversions use its orthographic (or perspective) projection over the screen; nothing is rendered.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum CameraClearFlags
	{
		Skybox = 1,
		Color = 2,
		SolidColor = 2,
		Depth = 3,
		Nothing = 4
	}

	public enum TransparencySortMode
	{
		Default = 0,
		Perspective = 1,
		Orthographic = 2,
		CustomAxis = 3
	}

	public sealed partial class Camera : Behaviour
	{
		static readonly List<Camera> s_Cameras = new List<Camera>();

		Matrix4x4? m_CustomProjection;
		Matrix4x4? m_CustomWorldToCamera;
		Rect m_Rect = new Rect(0f, 0f, 1f, 1f);

		public static Camera current { get; internal set; }

		public static Camera main
		{
			get
			{
				foreach (Camera c in s_Cameras)
					if (c.isActiveAndEnabled && c.CompareTag("MainCamera"))
						return c;
				return null;
			}
		}

		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;

		[Obsolete("use Camera.nearClipPlane instead.")]
		public float near
		{
			get { return nearClipPlane; }
			set { nearClipPlane = value; }
		}

		public float farClipPlane { get; set; } = 1000f;
		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
		public RenderTexture targetTexture { get; set; }
		public TransparencySortMode transparencySortMode { get; set; }

		public Rect pixelRect
		{
			get { return new Rect(m_Rect.x * ScreenW, m_Rect.y * ScreenH, m_Rect.width * ScreenW, m_Rect.height * ScreenH); }
			set { m_Rect = new Rect(value.x / ScreenW, value.y / ScreenH, value.width / ScreenW, value.height / ScreenH); }
		}

		float ScreenW
		{
			get { return targetTexture != null ? targetTexture.width : Screen.width; }
		}

		float ScreenH
		{
			get { return targetTexture != null ? targetTexture.height : Screen.height; }
		}

		public float aspect
		{
			get { return pixelRect.height > 0f ? pixelRect.width / pixelRect.height : 1f; }
			// A set aspect is ignored and the ratio always follows the pixel rect, whereas Unity
			// keeps the set value for the projection until ResetAspect.
			set { }
		}

		public Matrix4x4 projectionMatrix
		{
			get
			{
				if (m_CustomProjection.HasValue)
					return m_CustomProjection.Value;
				if (orthographic)
					return Matrix4x4.Ortho(-orthographicSize * aspect, orthographicSize * aspect, -orthographicSize, orthographicSize, nearClipPlane, farClipPlane);
				return Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);
			}
			set { m_CustomProjection = value; }
		}

		// Unity's camera space looks down -z: the world-to-camera matrix flips z.
		public Matrix4x4 worldToCameraMatrix
		{
			get
			{
				if (m_CustomWorldToCamera.HasValue)
					return m_CustomWorldToCamera.Value;
				return Matrix4x4.Scale(new Vector3(1f, 1f, -1f)) * Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse;
			}
			set { m_CustomWorldToCamera = value; }
		}

		public Matrix4x4 cameraToWorldMatrix
		{
			get { return worldToCameraMatrix.inverse; }
		}

		public void ResetProjectionMatrix()
		{
			m_CustomProjection = null;
		}

		public void ResetWorldToCameraMatrix()
		{
			m_CustomWorldToCamera = null;
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 cam = worldToCameraMatrix.MultiplyPoint3x4(position);
			Vector4 clip = projectionMatrix * new Vector4(cam.x, cam.y, cam.z, 1f);
			float w = clip.w == 0f ? 1f : clip.w;
			return new Vector3((clip.x / w + 1f) * 0.5f, (clip.y / w + 1f) * 0.5f, -cam.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Matrix4x4 inv = (projectionMatrix * worldToCameraMatrix).inverse;
			float ndcX = position.x * 2f - 1f;
			float ndcY = position.y * 2f - 1f;
			Vector3 camPoint;
			// Only an orthographic camera without a custom projection is unprojected with
			// orthographicSize. Every other case, a custom projection included, spreads the point
			// by fieldOfView, aspect and distance z, whereas Unity unprojects through the
			// projection matrix itself.
			if (orthographic && !m_CustomProjection.HasValue)
			{
				camPoint = new Vector3(ndcX * orthographicSize * aspect, ndcY * orthographicSize, -position.z);
			}
			else
			{
				float tan = (float)Math.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f);
				camPoint = new Vector3(ndcX * tan * aspect * position.z, ndcY * tan * position.z, -position.z);
			}
			return cameraToWorldMatrix.MultiplyPoint3x4(camPoint);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			Rect pr = pixelRect;
			return new Vector3(pr.x + v.x * pr.width, pr.y + v.y * pr.height, v.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return ViewportToWorldPoint(ScreenToViewportPoint(position));
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			Rect pr = pixelRect;
			return new Vector3((position.x - pr.x) / pr.width, (position.y - pr.y) / pr.height, position.z);
		}

		public Ray ViewportPointToRay(Vector3 position)
		{
			Vector3 near = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			Vector3 far = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane + 1f));
			return new Ray(near, far - near);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			return ViewportPointToRay(ScreenToViewportPoint(position));
		}

		public void Render()
		{
		}

		void OnEnable()
		{
			if (!s_Cameras.Contains(this))
				s_Cameras.Add(this);
		}

		void OnDisable()
		{
			s_Cameras.Remove(this);
		}

		internal static void ResetAll()
		{
			s_Cameras.Clear();
			current = null;
		}
	}

	public partial class RenderTexture : Texture
	{
		internal RenderTexture()
		{
		}

		public RenderTexture(int width, int height, int depth)
		{
			m_Width = width;
			m_Height = height;
			this.depth = depth;
		}

		public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
			: this(width, height, depth)
		{
			this.format = format;
		}

		public static RenderTexture active { get; set; }
		public int depth { get; set; }
		public RenderTextureFormat format { get; set; }
		public int antiAliasing { get; set; } = 1;
		public bool isCreated { get; private set; }

		public bool Create()
		{
			isCreated = true;
			return true;
		}

		public bool IsCreated()
		{
			return isCreated;
		}

		public void DiscardContents()
		{
		}

		public void MarkRestoreExpected()
		{
		}

		[Obsolete("SetGlobalShaderProperty was removed from RenderTexture; use Shader.SetGlobalTexture instead.")]
		public void SetGlobalShaderProperty(string propertyName)
		{
			Shader.SetGlobalTexture(propertyName, this);
		}
	}

	public enum RenderTextureFormat
	{
		ARGB32 = 0,
		Depth = 1,
		ARGBHalf = 2,
		Shadowmap = 3,
		RGB565 = 4,
		ARGB4444 = 5,
		ARGB1555 = 6,
		Default = 7,
		ARGB2101010 = 8,
		DefaultHDR = 9,
		ARGBFloat = 11,
		RGFloat = 12,
		RGHalf = 13,
		RFloat = 14,
		RHalf = 15,
		R8 = 16
	}
}
