// Stand-in for UnityEngine.Bounds, Ray, Plane and RaycastHit: geometry values (real math).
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
		public Vector3 size { get { return m_Extents * 2f; } set { m_Extents = value * 0.5f; } }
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

		public void Encapsulate(Bounds bounds)
		{
			Encapsulate(bounds.center - bounds.extents);
			Encapsulate(bounds.center + bounds.extents);
		}

		public void Expand(float amount)
		{
			amount *= 0.5f;
			m_Extents += new Vector3(amount, amount, amount);
		}

		public void Expand(Vector3 amount)
		{
			m_Extents += amount * 0.5f;
		}

		public bool Contains(Vector3 point)
		{
			Vector3 mn = min, mx = max;
			return point.x >= mn.x && point.y >= mn.y && point.z >= mn.z && point.x <= mx.x && point.y <= mx.y && point.z <= mx.z;
		}

		public bool Intersects(Bounds bounds)
		{
			Vector3 amin = min, amax = max, bmin = bounds.min, bmax = bounds.max;
			return amin.x <= bmax.x && amax.x >= bmin.x && amin.y <= bmax.y && amax.y >= bmin.y && amin.z <= bmax.z && amax.z >= bmin.z;
		}

		public bool IntersectRay(Ray ray)
		{
			float d;
			return IntersectRay(ray, out d);
		}

		public bool IntersectRay(Ray ray, out float distance)
		{
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			Vector3 mn = min, mx = max;
			for (int i = 0; i < 3; i++)
			{
				float o = ray.origin[i], d = ray.direction[i];
				if (Math.Abs(d) < 1E-12f)
				{
					if (o < mn[i] || o > mx[i])
					{
						distance = 0f;
						return false;
					}
					continue;
				}
				float t1 = (mn[i] - o) / d, t2 = (mx[i] - o) / d;
				if (t1 > t2)
				{
					float t = t1;
					t1 = t2;
					t2 = t;
				}
				tmin = Math.Max(tmin, t1);
				tmax = Math.Min(tmax, t2);
			}
			if (tmax < Math.Max(tmin, 0f))
			{
				distance = 0f;
				return false;
			}
			distance = Math.Max(tmin, 0f);
			return true;
		}

		public Vector3 ClosestPoint(Vector3 point)
		{
			return Vector3.Max(min, Vector3.Min(max, point));
		}

		public float SqrDistance(Vector3 point)
		{
			return (ClosestPoint(point) - point).sqrMagnitude;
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

		public Vector3 normal { get { return m_Normal; } set { m_Normal = value; } }
		public float distance { get { return m_Distance; } set { m_Distance = value; } }

		public void SetNormalAndPosition(Vector3 inNormal, Vector3 inPoint)
		{
			m_Normal = inNormal.normalized;
			m_Distance = -Vector3.Dot(m_Normal, inPoint);
		}

		public float GetDistanceToPoint(Vector3 point)
		{
			return Vector3.Dot(m_Normal, point) + m_Distance;
		}

		public bool GetSide(Vector3 point)
		{
			return GetDistanceToPoint(point) > 0f;
		}

		public Vector3 ClosestPointOnPlane(Vector3 point)
		{
			return point - m_Normal * GetDistanceToPoint(point);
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
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get; set; }
		public Vector2 textureCoord { get; set; }
		public int triangleIndex { get; set; }

		public Transform transform
		{
			get { return collider != null ? collider.transform : null; }
		}

		public Rigidbody rigidbody
		{
			get { return collider != null ? collider.GetComponent<Rigidbody>() : null; }
		}
	}

	// No physics in the stand-in: nothing is ever hit.
	public partial class Physics
	{
		public const int DefaultRaycastLayers = -5;
		public const int AllLayers = -1;
		public const int IgnoreRaycastLayer = 4;

		public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

		public static bool Raycast(Ray ray) { return false; }
		public static bool Raycast(Ray ray, float maxDistance) { return false; }
		public static bool Raycast(Ray ray, float maxDistance, int layerMask) { return false; }

		public static bool Raycast(Ray ray, out RaycastHit hitInfo)
		{
			hitInfo = new RaycastHit();
			return false;
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			return false;
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit();
			return false;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction) { return false; }
		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance) { return false; }
		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask) { return false; }

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			return false;
		}

		public static RaycastHit[] RaycastAll(Ray ray) { return new RaycastHit[0]; }
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance) { return new RaycastHit[0]; }
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask) { return new RaycastHit[0]; }
	}
}
