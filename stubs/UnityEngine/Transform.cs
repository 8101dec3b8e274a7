// Stand-in for the Unity engine (UnityEngine): plain replacement so the client runs on .NET; not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{

	public class Transform : Component, IEnumerable
	{
		internal Transform m_parent;
		internal readonly List<Transform> m_children = new List<Transform>();
		internal Vector3 m_pos, m_scale = Vector3.one;
		internal Quaternion m_rot = Quaternion.identity;

		public Transform parent { get => m_parent; set => SetParent(value, true); }
		public void SetParent(Transform p) => SetParent(p, true);
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == this || p != null && p.IsChildOf(this)) return;
			if (p == m_parent && p != null) return;
			Vector3 wp = position, ws = lossyScale; Quaternion wr = rotation;
			Unlink();
			m_parent = p;
			p?.m_children.Add(this);
			if (worldPositionStays)
			{
				position = wp; rotation = wr;
				Vector3 ps = p != null ? p.lossyScale : Vector3.one;
				m_scale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
			}
			gameObject.Activate();
		}
		static float Div(float a, float b) => b == 0 ? 0 : a / b;
		internal void Unlink() { m_parent?.m_children.Remove(this); m_parent = null; }
		internal virtual void CopyFrom(Transform t) { m_pos = t.m_pos; m_rot = t.m_rot; m_scale = t.m_scale; }

		public Transform root { get { Transform t = this; while (t.m_parent != null) t = t.m_parent; return t; } }
		public int childCount => m_children.Count;
		public Transform GetChild(int i) => m_children[i];
		public IEnumerator GetEnumerator() => m_children.ToArray().GetEnumerator();
		public bool IsChildOf(Transform p) { for (Transform t = this; t != null; t = t.m_parent) if (t == p) return true; return false; }
		public Transform Find(string n)
		{
			Transform t = this;
			foreach (string part in n.Split('/'))
			{
				Transform f = null;
				foreach (Transform c in t.m_children) if (c.name == part) { f = c; break; }
				if (f == null) return null;
				t = f;
			}
			return t;
		}

		public Vector3 localPosition { get => m_pos; set => m_pos = value; }
		public Quaternion localRotation { get => m_rot; set => m_rot = value.normalized; }
		public Vector3 localScale { get => m_scale; set => m_scale = value; }
		public Vector3 localEulerAngles { get => m_rot.eulerAngles; set => m_rot = Quaternion.Euler(value); }
		public Vector3 position
		{
			get => m_parent == null ? m_pos : m_parent.TransformPoint(m_pos);
			set => m_pos = m_parent == null ? value : m_parent.InverseTransformPoint(value);
		}
		public Quaternion rotation
		{
			get => m_parent == null ? m_rot : m_parent.rotation * m_rot;
			set => m_rot = (m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value).normalized;
		}
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		public Vector3 forward => rotation * Vector3.forward;
		public Vector3 up => rotation * Vector3.up;
		public Vector3 right => rotation * Vector3.right;
		public Vector3 lossyScale => m_parent == null ? m_scale : Vector3.Scale(m_parent.lossyScale, m_scale);
		public Matrix4x4 localToWorldMatrix => m_parent == null ? LocalMatrix : m_parent.localToWorldMatrix * LocalMatrix;
		Matrix4x4 LocalMatrix => Matrix4x4.TRS(m_pos, m_rot, m_scale);

		public Vector3 TransformPoint(Vector3 p) => localToWorldMatrix.MultiplyPoint3x4(p);
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			if (m_parent != null) p = m_parent.InverseTransformPoint(p);
			p = Quaternion.Inverse(m_rot) * (p - m_pos);
			return new Vector3(Div(p.x, m_scale.x), Div(p.y, m_scale.y), Div(p.z, m_scale.z));
		}

		public void Rotate(Vector3 euler) => localRotation = m_rot * Quaternion.Euler(euler);
		public void LookAt(Transform target) => LookAt(target.position);
		public void LookAt(Vector3 p) { Vector3 d = p - position; if (d.sqrMagnitude > 1e-12f) rotation = Quaternion.LookRotation(d); }
	}

	public sealed class RectTransform : Transform
	{
		internal Vector2 m_anchorMin = new Vector2(0.5f, 0.5f), m_anchorMax = new Vector2(0.5f, 0.5f), m_pivot = new Vector2(0.5f, 0.5f), m_sizeDelta = new Vector2(100f, 100f);
		internal Vector2 m_anchored;

		internal void TakeOver(Transform t)
		{
			CopyFrom(t);
			m_parent = t.m_parent;
			if (m_parent != null) m_parent.m_children[m_parent.m_children.IndexOf(t)] = this;
			foreach (Transform c in t.m_children) { c.m_parent = this; m_children.Add(c); }
			t.m_children.Clear(); t.m_parent = null; t.m_destroyed = true;
			m_anchored = (Vector2)m_pos - AnchorRef;
		}
		internal override void CopyFrom(Transform t)
		{
			base.CopyFrom(t);
			if (t is RectTransform r) { m_anchorMin = r.m_anchorMin; m_anchorMax = r.m_anchorMax; m_pivot = r.m_pivot; m_sizeDelta = r.m_sizeDelta; }
		}
		Rect ParentRect => m_parent is RectTransform p ? p.rect : new Rect(0, 0, 0, 0);
		// parent-local point of the anchor reference that anchoredPosition is measured from
		Vector2 AnchorRef
		{
			get
			{
				Rect pr = ParentRect;
				Vector2 a = m_anchorMin + Vector2.Scale(m_anchorMax - m_anchorMin, m_pivot);
				return pr.min + Vector2.Scale(pr.size, a);
			}
		}
		public Vector2 anchoredPosition
		{
			get => (Vector2)m_pos - AnchorRef;
			set { Vector2 p = AnchorRef + value; m_pos = new Vector3(p.x, p.y, m_pos.z); }
		}
		// changes of anchors/pivot keep the anchored position, like Unity's layout
		void Keep(Action change) { Vector2 a = anchoredPosition; change(); anchoredPosition = a; }
		public Vector2 anchorMin { get => m_anchorMin; set => Keep(() => m_anchorMin = value); }
		public Vector2 anchorMax { get => m_anchorMax; set => Keep(() => m_anchorMax = value); }
		public Vector2 pivot { get => m_pivot; set => Keep(() => m_pivot = value); }
		public Vector2 sizeDelta { get => m_sizeDelta; set => m_sizeDelta = value; }
		public Rect rect
		{
			get
			{
				Vector2 size = Vector2.Scale(ParentRect.size, m_anchorMax - m_anchorMin) + m_sizeDelta;
				return new Rect(-Vector2.Scale(m_pivot, size), size);
			}
		}
		public void GetWorldCorners(Vector3[] c)
		{
			Rect r = rect;
			c[0] = new Vector3(r.xMin, r.yMin); c[1] = new Vector3(r.xMin, r.yMax); c[2] = new Vector3(r.xMax, r.yMax); c[3] = new Vector3(r.xMax, r.yMin);
			Matrix4x4 m = localToWorldMatrix;
			for (int i = 0; i < 4; i++) c[i] = m.MultiplyPoint3x4(c[i]);
		}
	}
}
