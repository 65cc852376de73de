// Stand-in for small Unity services with nothing to show on this desktop player: GUIText, Gizmos, Graphics, GL, QualitySettings, RenderSettings, SystemInfo, ISerializationCallbackReceiver, RectTransformUtility (real math).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public interface ISerializationCallbackReceiver
	{
		void OnBeforeSerialize();
		void OnAfterDeserialize();
	}

	public partial class GUIElement : Behaviour
	{
	}

	public sealed partial class GUIText : GUIElement
	{
		public string text { get; set; } = "";
	}

	public sealed partial class Gizmos
	{
		public static Color color { get; set; } = Color.white;

		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawCube(Vector3 center, Vector3 size) { }
		public static void DrawIcon(Vector3 center, string name, bool allowScaling) { }
	}

	public partial class Graphics
	{
		/// <summary>
		/// These draw calls do nothing in the stub, whereas Unity's Graphics.DrawMesh queues the
		/// mesh for rendering and Blit copies the source into dest through the material.
		/// </summary>
		public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer, Camera camera) { }
		public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer, Camera camera, int submeshIndex) { }
		public static void Blit(Texture source, RenderTexture dest, Material mat) { }
	}

	public sealed partial class GL
	{
		/// <summary>
		/// Nothing is cleared here, unlike Unity, which clears the active render target.
		/// </summary>
		public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
	}

	public sealed partial class QualitySettings
	{
		static int s_Level = 2;
		static readonly string[] s_Names = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };

		public static string[] names
		{
			get { return (string[])s_Names.Clone(); }
		}

		public static void SetQualityLevel(int index)
		{
			SetQualityLevel(index, true);
		}

		public static void SetQualityLevel(int index, bool applyExpensiveChanges)
		{
			s_Level = Mathf.Clamp(index, 0, s_Names.Length - 1);
		}
	}

	public sealed partial class RenderSettings
	{
		public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);
	}

	public sealed partial class SystemInfo
	{
		static string s_DeviceId, s_DeviceIdFolder;

		// A stable id for this machine and user (kept in persistentDataPath; another folder, another user).
		public static string deviceUniqueIdentifier
		{
			get
			{
				if (s_DeviceId == null || s_DeviceIdFolder != Application.persistentDataPath)
				{
					s_DeviceId = null;
					s_DeviceIdFolder = Application.persistentDataPath;
					string path = Application.persistentDataPath.Length > 0 ? System.IO.Path.Combine(Application.persistentDataPath, "device_id.txt") : null;
					if (path != null && System.IO.File.Exists(path))
						s_DeviceId = System.IO.File.ReadAllText(path).Trim();
					if (string.IsNullOrEmpty(s_DeviceId))
					{
						s_DeviceId = Guid.NewGuid().ToString("N");
						if (path != null)
							System.IO.File.WriteAllText(path, s_DeviceId);
					}
				}
				return s_DeviceId;
			}
		}
	}

	public sealed partial class RectTransformUtility
	{
		static Vector3 ScreenToWorld(Camera cam, Vector2 screenPoint, Transform plane, out bool hit)
		{
			hit = true;
			if (cam == null)
				return new Vector3(screenPoint.x, screenPoint.y, plane.position.z);
			Ray ray = cam.ScreenPointToRay(screenPoint);
			Plane p = new Plane(plane.rotation * Vector3.back, plane.position);
			float enter;
			if (!p.Raycast(ray, out enter))
			{
				hit = Mathf.Approximately(p.GetDistanceToPoint(ray.origin), 0f);
				return ray.origin;
			}
			return ray.GetPoint(enter);
		}

		public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
		{
			bool hit;
			worldPoint = ScreenToWorld(cam, screenPoint, rect, out hit);
			return hit;
		}

		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			Vector3 world;
			if (ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out world))
			{
				localPoint = rect.InverseTransformPoint(world);
				return true;
			}
			localPoint = Vector2.zero;
			return false;
		}

		public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
		{
			if (cam == null)
				return new Vector2(worldPoint.x, worldPoint.y);
			return cam.WorldToScreenPoint(worldPoint);
		}
	}
}

namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode
	{
		Off = 0,
		On = 1,
		TwoSided = 2,
		ShadowsOnly = 3
	}
}
