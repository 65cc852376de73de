// Stand-in for UnityEngine.RectTransform: a UI transform with anchors, pivot, size and the resulting rect (real layout math, no rendering).
using System;

namespace UnityEngine
{
	public sealed partial class RectTransform : Transform
	{
		public enum Axis
		{
			Horizontal = 0,
			Vertical = 1
		}

		public enum Edge
		{
			Left = 0,
			Right = 1,
			Top = 2,
			Bottom = 3
		}

		internal Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
		internal Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
		internal Vector2 m_AnchoredPosition;
		internal Vector2 m_SizeDelta = new Vector2(100f, 100f);
		internal Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

		internal RectTransform()
		{
		}

		Rect ParentRect
		{
			get
			{
				RectTransform p = m_Parent as RectTransform;
				return p != null ? p.rect : new Rect(0f, 0f, 0f, 0f);
			}
		}

		Vector2 AnchorReference
		{
			get
			{
				Rect pr = ParentRect;
				Vector2 a = new Vector2(Mathf.LerpUnclamped(m_AnchorMin.x, m_AnchorMax.x, m_Pivot.x), Mathf.LerpUnclamped(m_AnchorMin.y, m_AnchorMax.y, m_Pivot.y));
				return new Vector2(pr.xMin + a.x * pr.width, pr.yMin + a.y * pr.height);
			}
		}

		internal override Vector3 GetLocalPosition()
		{
			Vector2 r = AnchorReference + m_AnchoredPosition;
			return new Vector3(r.x, r.y, m_LocalPosition.z);
		}

		internal override void SetLocalPosition(Vector3 value)
		{
			m_AnchoredPosition = new Vector2(value.x, value.y) - AnchorReference;
			m_LocalPosition = value;
		}

		internal override void TakeOver(Transform old)
		{
			base.TakeOver(old);
		}

		public Rect rect
		{
			get
			{
				Rect pr = ParentRect;
				Vector2 size = new Vector2(pr.width * (m_AnchorMax.x - m_AnchorMin.x) + m_SizeDelta.x, pr.height * (m_AnchorMax.y - m_AnchorMin.y) + m_SizeDelta.y);
				return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
			}
		}

		public Vector2 anchorMin
		{
			get { return m_AnchorMin; }
			set { m_AnchorMin = value; }
		}

		public Vector2 anchorMax
		{
			get { return m_AnchorMax; }
			set { m_AnchorMax = value; }
		}

		public Vector2 sizeDelta
		{
			get { return m_SizeDelta; }
			set { m_SizeDelta = value; }
		}

		public Vector2 pivot
		{
			get { return m_Pivot; }
			set { m_Pivot = value; }
		}

		public Vector2 offsetMin
		{
			get { return m_AnchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot); }
			set
			{
				Vector2 offset = value - (m_AnchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot));
				m_SizeDelta -= offset;
				m_AnchoredPosition += Vector2.Scale(offset, Vector2.one - m_Pivot);
			}
		}

		public void SetSizeWithCurrentAnchors(Axis axis, float size)
		{
			int i = (int)axis;
			Rect pr = ParentRect;
			float parentSize = i == 0 ? pr.width : pr.height;
			Vector2 sd = m_SizeDelta;
			sd[i] = size - parentSize * (m_AnchorMax[i] - m_AnchorMin[i]);
			m_SizeDelta = sd;
		}

		public void GetLocalCorners(Vector3[] fourCornersArray)
		{
			if (fourCornersArray == null || fourCornersArray.Length < 4)
			{
				Debug.LogError("Calling GetLocalCorners with an array that is null or has less than 4 elements.");
				return;
			}

			Rect r = rect;
			fourCornersArray[0] = new Vector3(r.xMin, r.yMin, 0f);
			fourCornersArray[1] = new Vector3(r.xMin, r.yMax, 0f);
			fourCornersArray[2] = new Vector3(r.xMax, r.yMax, 0f);
			fourCornersArray[3] = new Vector3(r.xMax, r.yMin, 0f);
		}

		public void GetWorldCorners(Vector3[] fourCornersArray)
		{
			if (fourCornersArray == null || fourCornersArray.Length < 4)
			{
				Debug.LogError("Calling GetWorldCorners with an array that is null or has less than 4 elements.");
				return;
			}
			GetLocalCorners(fourCornersArray);
			Matrix4x4 m = localToWorldMatrix;
			for (int i = 0; i < 4; i++)
				fourCornersArray[i] = m.MultiplyPoint3x4(fourCornersArray[i]);
		}
	}
}
