// Stand-in for UnityEngine.Matrix4x4: a 4x4 transform matrix (real math).
using System;

namespace UnityEngine
{
	[Serializable]
	public partial struct Matrix4x4 : IEquatable<Matrix4x4>
	{
		public float m00, m10, m20, m30;
		public float m01, m11, m21, m31;
		public float m02, m12, m22, m32;
		public float m03, m13, m23, m33;

		public float this[int row, int column]
		{
			get { return this[row + column * 4]; }
			set { this[row + column * 4] = value; }
		}

		public float this[int index]
		{
			get
			{
				switch (index)
				{
					case 0: return m00; case 1: return m10; case 2: return m20; case 3: return m30;
					case 4: return m01; case 5: return m11; case 6: return m21; case 7: return m31;
					case 8: return m02; case 9: return m12; case 10: return m22; case 11: return m32;
					case 12: return m03; case 13: return m13; case 14: return m23; case 15: return m33;
					default: throw new IndexOutOfRangeException("Invalid matrix index!");
				}
			}
			set
			{
				switch (index)
				{
					case 0: m00 = value; break; case 1: m10 = value; break; case 2: m20 = value; break; case 3: m30 = value; break;
					case 4: m01 = value; break; case 5: m11 = value; break; case 6: m21 = value; break; case 7: m31 = value; break;
					case 8: m02 = value; break; case 9: m12 = value; break; case 10: m22 = value; break; case 11: m32 = value; break;
					case 12: m03 = value; break; case 13: m13 = value; break; case 14: m23 = value; break; case 15: m33 = value; break;
					default: throw new IndexOutOfRangeException("Invalid matrix index!");
				}
			}
		}

		/// <summary>
		/// The stub lacks members that Unity's Matrix4x4 has, such as transpose, determinant,
		/// GetRow, SetColumn and SetTRS.
		/// </summary>
		public static Matrix4x4 zero { get { return new Matrix4x4(); } }

		public static Matrix4x4 identity
		{
			get
			{
				Matrix4x4 m = new Matrix4x4();
				m.m00 = m.m11 = m.m22 = m.m33 = 1f;
				return m;
			}
		}

		public Vector4 GetColumn(int index) { return new Vector4(this[0, index], this[1, index], this[2, index], this[3, index]); }

		public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b)
		{
			Matrix4x4 r = new Matrix4x4();
			for (int row = 0; row < 4; row++)
				for (int col = 0; col < 4; col++)
				{
					float s = 0f;
					for (int k = 0; k < 4; k++)
						s += a[row, k] * b[k, col];
					r[row, col] = s;
				}
			return r;
		}

		public static Vector4 operator *(Matrix4x4 m, Vector4 v)
		{
			return new Vector4(
				m.m00 * v.x + m.m01 * v.y + m.m02 * v.z + m.m03 * v.w,
				m.m10 * v.x + m.m11 * v.y + m.m12 * v.z + m.m13 * v.w,
				m.m20 * v.x + m.m21 * v.y + m.m22 * v.z + m.m23 * v.w,
				m.m30 * v.x + m.m31 * v.y + m.m32 * v.z + m.m33 * v.w);
		}

		public static bool operator ==(Matrix4x4 a, Matrix4x4 b)
		{
			// Entries are compared exactly here, so matrices that differ only by rounding are
			// unequal, whereas Unity's operator compares the columns with Vector4's approximate
			// equality.
			for (int i = 0; i < 16; i++)
				if (a[i] != b[i])
					return false;
			return true;
		}

		public static bool operator !=(Matrix4x4 a, Matrix4x4 b)
		{
			return !(a == b);
		}

		public Vector3 MultiplyPoint(Vector3 p)
		{
			float x = m00 * p.x + m01 * p.y + m02 * p.z + m03;
			float y = m10 * p.x + m11 * p.y + m12 * p.z + m13;
			float z = m20 * p.x + m21 * p.y + m22 * p.z + m23;
			float w = m30 * p.x + m31 * p.y + m32 * p.z + m33;
			// When w is 0 the stub returns x, y and z undivided, whereas Unity's MultiplyPoint
			// always divides by w and so gives infinite or NaN components.
			if (w != 0f && w != 1f)
				return new Vector3(x / w, y / w, z / w);
			return new Vector3(x, y, z);
		}

		public Vector3 MultiplyPoint3x4(Vector3 p)
		{
			return new Vector3(
				m00 * p.x + m01 * p.y + m02 * p.z + m03,
				m10 * p.x + m11 * p.y + m12 * p.z + m13,
				m20 * p.x + m21 * p.y + m22 * p.z + m23);
		}

		public Vector3 MultiplyVector(Vector3 v)
		{
			return new Vector3(
				m00 * v.x + m01 * v.y + m02 * v.z,
				m10 * v.x + m11 * v.y + m12 * v.z,
				m20 * v.x + m21 * v.y + m22 * v.z);
		}

		public static Matrix4x4 Scale(Vector3 v)
		{
			Matrix4x4 m = new Matrix4x4();
			m.m00 = v.x;
			m.m11 = v.y;
			m.m22 = v.z;
			m.m33 = 1f;
			return m;
		}

		public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
		{
			Vector3 right = q * new Vector3(s.x, 0f, 0f);
			Vector3 up = q * new Vector3(0f, s.y, 0f);
			Vector3 fwd = q * new Vector3(0f, 0f, s.z);
			Matrix4x4 m = new Matrix4x4();
			m.m00 = right.x; m.m10 = right.y; m.m20 = right.z;
			m.m01 = up.x; m.m11 = up.y; m.m21 = up.z;
			m.m02 = fwd.x; m.m12 = fwd.y; m.m22 = fwd.z;
			m.m03 = pos.x; m.m13 = pos.y; m.m23 = pos.z;
			m.m33 = 1f;
			return m;
		}

		public static Matrix4x4 Ortho(float left, float right, float bottom, float top, float zNear, float zFar)
		{
			Matrix4x4 m = identity;
			m.m00 = 2f / (right - left);
			m.m11 = 2f / (top - bottom);
			m.m22 = -2f / (zFar - zNear);
			m.m03 = -(right + left) / (right - left);
			m.m13 = -(top + bottom) / (top - bottom);
			m.m23 = -(zFar + zNear) / (zFar - zNear);
			return m;
		}

		public static Matrix4x4 Perspective(float fov, float aspect, float zNear, float zFar)
		{
			float f = 1f / (float)Math.Tan(fov * Mathf.Deg2Rad * 0.5f);
			Matrix4x4 m = new Matrix4x4();
			m.m00 = f / aspect;
			m.m11 = f;
			m.m22 = (zFar + zNear) / (zNear - zFar);
			m.m23 = 2f * zFar * zNear / (zNear - zFar);
			m.m32 = -1f;
			return m;
		}

		public Matrix4x4 inverse
		{
			get
			{
				double[,] a = new double[4, 8];
				for (int r = 0; r < 4; r++)
				{
					for (int c = 0; c < 4; c++)
						a[r, c] = this[r, c];
					a[r, r + 4] = 1.0;
				}
				for (int col = 0; col < 4; col++)
				{
					int pivot = col;
					for (int r = col + 1; r < 4; r++)
						if (Math.Abs(a[r, col]) > Math.Abs(a[pivot, col]))
							pivot = r;
					if (Math.Abs(a[pivot, col]) < 1E-12)
						return zero;
					if (pivot != col)
						for (int c = 0; c < 8; c++)
						{
							double t = a[col, c];
							a[col, c] = a[pivot, c];
							a[pivot, c] = t;
						}
					double d = a[col, col];
					for (int c = 0; c < 8; c++)
						a[col, c] /= d;
					for (int r = 0; r < 4; r++)
					{
						if (r == col)
							continue;
						double f = a[r, col];
						if (f == 0.0)
							continue;
						for (int c = 0; c < 8; c++)
							a[r, c] -= f * a[col, c];
					}
				}

				Matrix4x4 result = new Matrix4x4();
				for (int r = 0; r < 4; r++)
					for (int c = 0; c < 4; c++)
						result[r, c] = (float)a[r, c + 4];
				return result;
			}
		}

		public override bool Equals(object other)
		{
			return other is Matrix4x4 && Equals((Matrix4x4)other);
		}

		public bool Equals(Matrix4x4 other)
		{
			return this == other;
		}

		public override int GetHashCode()
		{
			return GetColumn(0).GetHashCode() ^ (GetColumn(1).GetHashCode() << 2) ^ (GetColumn(2).GetHashCode() >> 2) ^ (GetColumn(3).GetHashCode() >> 1);
		}

		public override string ToString()
		{
			return string.Format(System.Globalization.CultureInfo.InvariantCulture,
				"{0:F5}\t{1:F5}\t{2:F5}\t{3:F5}\n{4:F5}\t{5:F5}\t{6:F5}\t{7:F5}\n{8:F5}\t{9:F5}\t{10:F5}\t{11:F5}\n{12:F5}\t{13:F5}\t{14:F5}\t{15:F5}\n",
				m00, m01, m02, m03, m10, m11, m12, m13, m20, m21, m22, m23, m30, m31, m32, m33);
		}
	}
}
