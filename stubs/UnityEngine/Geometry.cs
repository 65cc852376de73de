// Stand-in for UnityEngine.Bounds, Ray, Plane, RaycastHit, Collider, BoxCollider and Physics: geometry values (real math); a raycast tests the ray against the live, enabled colliders (a box by its centre and size in its transform) and gives the nearest hit; no dynamics.
using System;

namespace UnityEngine
{
	[Serializable]
	public partial struct Bounds
	{
		Vector3 m_Center;
		Vector3 m_Extents;

		public Bounds(Vector3 center, Vector3 size)
		{
			m_Center = center;
			m_Extents = size * 0.5f;
		}

		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public Vector3 extents { get { return m_Extents; } set { m_Extents = value; } }
		public Vector3 min { get { return m_Center - m_Extents; } set { SetMinMax(value, max); } }
		public Vector3 max { get { return m_Center + m_Extents; } set { SetMinMax(min, value); } }

		public void SetMinMax(Vector3 min, Vector3 max)
		{
			m_Extents = (max - min) * 0.5f;
			m_Center = min + m_Extents;
		}

		public void Encapsulate(Vector3 point)
		{
			SetMinMax(Vector3.Min(min, point), Vector3.Max(max, point));
		}

		public static bool operator ==(Bounds lhs, Bounds rhs) { return lhs.center == rhs.center && lhs.extents == rhs.extents; }
		public static bool operator !=(Bounds lhs, Bounds rhs) { return !(lhs == rhs); }
		public override bool Equals(object other) { return other is Bounds && this == (Bounds)other; }
		public override int GetHashCode() { return center.GetHashCode() ^ (extents.GetHashCode() << 2); }

		public override string ToString()
		{
			return "Center: " + m_Center + ", Extents: " + m_Extents;
		}
	}

	public partial struct Ray
	{
		Vector3 m_Origin;
		Vector3 m_Direction;

		public Ray(Vector3 origin, Vector3 direction)
		{
			m_Origin = origin;
			m_Direction = direction.normalized;
		}

		public Vector3 origin { get { return m_Origin; } set { m_Origin = value; } }
		public Vector3 direction { get { return m_Direction; } set { m_Direction = value.normalized; } }

		public Vector3 GetPoint(float distance)
		{
			return m_Origin + m_Direction * distance;
		}

		public override string ToString()
		{
			return "Origin: " + m_Origin + ", Dir: " + m_Direction;
		}
	}

	public partial struct Plane
	{
		Vector3 m_Normal;
		float m_Distance;

		public Plane(Vector3 inNormal, Vector3 inPoint)
		{
			m_Normal = inNormal.normalized;
			m_Distance = -Vector3.Dot(m_Normal, inPoint);
		}

		public Plane(Vector3 inNormal, float d)
		{
			m_Normal = inNormal.normalized;
			m_Distance = d;
		}

		public Plane(Vector3 a, Vector3 b, Vector3 c)
		{
			m_Normal = Vector3.Normalize(Vector3.Cross(b - a, c - a));
			m_Distance = -Vector3.Dot(m_Normal, a);
		}

		public float GetDistanceToPoint(Vector3 point)
		{
			return Vector3.Dot(m_Normal, point) + m_Distance;
		}

		public bool Raycast(Ray ray, out float enter)
		{
			float vdot = Vector3.Dot(ray.direction, m_Normal);
			float ndot = -Vector3.Dot(ray.origin, m_Normal) - m_Distance;
			if (Mathf.Approximately(vdot, 0f))
			{
				enter = 0f;
				return false;
			}
			enter = ndot / vdot;
			return enter > 0f;
		}
	}

	public partial struct RaycastHit
	{
		public Collider collider { get; set; }
		public Vector3 point { get; set; }
		public float distance { get; set; }

		public Transform transform
		{
			get { return collider != null ? collider.transform : null; }
		}
	}

	public partial class Collider : Component
	{
		public bool enabled { get; set; } = true;

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			float distance;
			if (!Hit(ray, out distance) || distance > maxDistance)
				return false;
			hitInfo.collider = this;
			hitInfo.point = ray.GetPoint(distance);
			hitInfo.distance = distance;
			return true;
		}

		/// <summary>
		/// A collider type that does not override this is never hit in this stub, whereas in Unity
		/// a raycast meets every kind of collider by its shape.
		/// </summary>
		internal virtual bool Hit(Ray ray, out float distance)
		{
			distance = 0f;
			return false;
		}
	}

	public partial class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		// The ray in the box's own space, cut by the box's three slabs; the distance is measured back in the world.
		internal override bool Hit(Ray ray, out float distance)
		{
			distance = 0f;
			Matrix4x4 toLocal = transform.worldToLocalMatrix;
			Vector3 o = toLocal.MultiplyPoint3x4(ray.origin);
			Vector3 d = toLocal.MultiplyVector(ray.direction);
			Vector3 min = center - size * 0.5f;
			Vector3 max = center + size * 0.5f;
			float enter = float.NegativeInfinity;
			float exit = float.PositiveInfinity;
			for (int i = 0; i < 3; i++)
			{
				if (Mathf.Approximately(d[i], 0f))
				{
					if (o[i] < min[i] || o[i] > max[i])
						return false;
					continue;
				}
				float t1 = (min[i] - o[i]) / d[i];
				float t2 = (max[i] - o[i]) / d[i];
				enter = Math.Max(enter, Math.Min(t1, t2));
				exit = Math.Min(exit, Math.Max(t1, t2));
			}
			if (enter > exit || exit < 0f)
				return false;
			// A ray that starts inside the box hits it here at distance zero, whereas Unity's
			// raycasts do not detect a collider that contains the ray's origin.
			Vector3 local = o + d * Math.Max(enter, 0f);
			distance = (transform.localToWorldMatrix.MultiplyPoint3x4(local) - ray.origin).magnitude;
			return true;
		}
	}

	public partial class Physics
	{
		// The nearest of the live, enabled colliders that the ray meets.
		public static bool Raycast(Ray ray, out RaycastHit hitInfo)
		{
			hitInfo = new RaycastHit();
			bool found = false;
			foreach (GameObject go in GameObject.AllLive())
			{
				if (!go.activeInHierarchy)
					continue;
				foreach (Component c in go.m_Components)
				{
					Collider collider = c as Collider;
					RaycastHit hit;
					// No layer filter is applied here, whereas Unity's Physics.Raycast without a
					// layer mask skips colliders on the Ignore Raycast layer.
					if (collider != null && collider.enabled && !collider.m_Destroyed && collider.Raycast(ray, out hit, float.PositiveInfinity) && (!found || hit.distance < hitInfo.distance))
					{
						hitInfo = hit;
						found = true;
					}
				}
			}
			return found;
		}
	}
}
