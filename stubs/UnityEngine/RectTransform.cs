// Stand-in for UnityEngine.RectTransform: anchors, pivot, anchoredPosition and sizeDelta kept as
// state; rect computed from them and the parent's rect (the root is the screen).
using System;

namespace UnityEngine
{
	public sealed class RectTransform : Transform
	{
		public enum Edge { Left = 0, Right = 1, Top = 2, Bottom = 3 }

		public enum Axis { Horizontal = 0, Vertical = 1 }

		[NonSerialized] Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
		[NonSerialized] Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
		[NonSerialized] Vector2 m_SizeDelta = new Vector2(100f, 100f);
		[NonSerialized] Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

		internal RectTransform() { }

		internal void CopyRect(RectTransform from)
		{
			m_AnchorMin = from.m_AnchorMin;
			m_AnchorMax = from.m_AnchorMax;
			m_SizeDelta = from.m_SizeDelta;
			m_Pivot = from.m_Pivot;
		}

		public Vector2 anchorMin { get { return m_AnchorMin; } set { m_AnchorMin = value; } }
		public Vector2 anchorMax { get { return m_AnchorMax; } set { m_AnchorMax = value; } }
		public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; } }
		public Vector2 pivot { get { return m_Pivot; } set { m_Pivot = value; } }

		Rect ParentRect
		{
			get
			{
				RectTransform p = parent as RectTransform;
				return p != null ? p.rect : new Rect(-Screen.width / 2f, -Screen.height / 2f, Screen.width, Screen.height);
			}
		}

		// The offset of the pivot from the anchors' reference point (Unity's anchoredPosition).
		public Vector2 anchoredPosition
		{
			get
			{
				Rect pr = ParentRect;
				Vector2 anchorRef = new Vector2(Mathf.LerpUnclamped(m_AnchorMin.x, m_AnchorMax.x, m_Pivot.x), Mathf.LerpUnclamped(m_AnchorMin.y, m_AnchorMax.y, m_Pivot.y));
				Vector2 refPoint = new Vector2(pr.xMin + pr.width * anchorRef.x, pr.yMin + pr.height * anchorRef.y);
				Vector3 lp = localPosition;
				return new Vector2(lp.x - refPoint.x, lp.y - refPoint.y);
			}
			set
			{
				Rect pr = ParentRect;
				Vector2 anchorRef = new Vector2(Mathf.LerpUnclamped(m_AnchorMin.x, m_AnchorMax.x, m_Pivot.x), Mathf.LerpUnclamped(m_AnchorMin.y, m_AnchorMax.y, m_Pivot.y));
				Vector2 refPoint = new Vector2(pr.xMin + pr.width * anchorRef.x, pr.yMin + pr.height * anchorRef.y);
				localPosition = new Vector3(value.x + refPoint.x, value.y + refPoint.y, localPosition.z);
			}
		}

		public Vector3 anchoredPosition3D
		{
			get { Vector2 a = anchoredPosition; return new Vector3(a.x, a.y, localPosition.z); }
			set { anchoredPosition = value; localPosition = new Vector3(localPosition.x, localPosition.y, value.z); }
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

		public Vector2 offsetMin
		{
			get { return anchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot); }
			set
			{
				Vector2 offset = value - (anchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot));
				m_SizeDelta -= offset;
				anchoredPosition += Vector2.Scale(offset, Vector2.one - m_Pivot);
			}
		}

		public Vector2 offsetMax
		{
			get { return anchoredPosition + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot); }
			set
			{
				Vector2 offset = value - (anchoredPosition + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot));
				m_SizeDelta += offset;
				anchoredPosition += Vector2.Scale(offset, m_Pivot);
			}
		}

		public void SetSizeWithCurrentAnchors(Axis axis, float size)
		{
			Rect pr = ParentRect;
			int i = (int)axis;
			Vector2 sd = m_SizeDelta;
			sd[i] = size - (i == 0 ? pr.width : pr.height) * (m_AnchorMax[i] - m_AnchorMin[i]);
			m_SizeDelta = sd;
		}

		public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size)
		{
			int axis = edge == Edge.Top || edge == Edge.Bottom ? 1 : 0;
			bool end = edge == Edge.Top || edge == Edge.Right;
			float anchor = end ? 1f : 0f;
			Vector2 v = m_AnchorMin; v[axis] = anchor; m_AnchorMin = v;
			v = m_AnchorMax; v[axis] = anchor; m_AnchorMax = v;
			Vector2 sd = m_SizeDelta; sd[axis] = size; m_SizeDelta = sd;
			Vector2 ap = anchoredPosition;
			ap[axis] = end ? -inset - size * (1f - m_Pivot[axis]) : inset + size * m_Pivot[axis];
			anchoredPosition = ap;
		}

		public void GetWorldCorners(Vector3[] fourCornersArray)
		{
			Rect r = rect;
			// A null array or one with fewer than four elements throws in this stub, where Unity
			// logs an error and returns.
			fourCornersArray[0] = TransformPoint(new Vector3(r.xMin, r.yMin, 0f));
			fourCornersArray[1] = TransformPoint(new Vector3(r.xMin, r.yMax, 0f));
			fourCornersArray[2] = TransformPoint(new Vector3(r.xMax, r.yMax, 0f));
			fourCornersArray[3] = TransformPoint(new Vector3(r.xMax, r.yMin, 0f));
		}

		public void GetLocalCorners(Vector3[] fourCornersArray)
		{
			Rect r = rect;
			// A null array or one with fewer than four elements throws in this stub, where Unity
			// logs an error and returns.
			fourCornersArray[0] = new Vector3(r.xMin, r.yMin, 0f);
			fourCornersArray[1] = new Vector3(r.xMin, r.yMax, 0f);
			fourCornersArray[2] = new Vector3(r.xMax, r.yMax, 0f);
			fourCornersArray[3] = new Vector3(r.xMax, r.yMin, 0f);
		}
	}
}
