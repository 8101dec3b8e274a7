// Stand-in for Unity's UI system (UnityEngine.UI, EventSystems): plain replacement so the client runs on .NET; not Unity's code.
using System;

namespace UnityEngine
{
	public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

	public interface ICanvasRaycastFilter
	{
		bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
	}

	// A root canvas in a screen-space mode places and sizes its RectTransform to cover the screen
	// (overlay: screen pixels at z 0; camera: planeDistance in front of worldCamera, filling its view).
	public sealed class Canvas : Behaviour
	{
		RenderMode m_mode;
		Camera m_cam;
		float m_plane = 100f, m_scale = 1f;
		public int sortingOrder { get; set; }
		public bool overrideSorting { get; set; }
		public RenderMode renderMode { get => m_mode; set { m_mode = value; Place(); } }
		public Camera worldCamera { get => m_cam; set { m_cam = value; Place(); } }
		public float planeDistance { get => m_plane; set { m_plane = value; Place(); } }
		public float scaleFactor { get => m_scale; set { m_scale = Mathf.Max(value, 0.0001f); Place(); } }
		public bool isRootCanvas { get { Transform p = transform.parent; return p == null || p.GetComponentInParent<Canvas>() == null; } }
		public Canvas rootCanvas
		{
			get
			{
				Canvas r = this;
				for (Transform t = transform.parent; t != null; t = t.parent) { Canvas c = t.GetComponent<Canvas>(); if (c != null) r = c; }
				return r;
			}
		}
		internal Camera ScreenCamera => m_mode == RenderMode.ScreenSpaceCamera ? m_cam : null;

		internal override void OnLive(bool on)
		{
			if (!(transform is RectTransform)) gameObject.AddComponent<RectTransform>();
			if (on) Place();
		}

		// the CanvasScaler, when present, decides the scale; then the root rect is driven
		internal void Place()
		{
			if (m_destroyed || !isActiveAndEnabled || m_mode == RenderMode.WorldSpace || !(transform is RectTransform rt) || !isRootCanvas) return;
			var scaler = GetComponent<UI.CanvasScaler>();
			if (scaler != null && scaler.isActiveAndEnabled) m_scale = scaler.ComputeScale();
			float w = Screen.width, h = Screen.height, s = m_scale;
			rt.m_anchorMin = rt.m_anchorMax = rt.m_pivot = new Vector2(0.5f, 0.5f);
			rt.sizeDelta = new Vector2(w / s, h / s);
			Camera cam = ScreenCamera;
			if (cam == null)
			{
				rt.position = new Vector3(w / 2f, h / 2f, 0f);
				rt.rotation = Quaternion.identity;
				rt.localScale = Vector3.one * s;
				return;
			}
			Transform ct = cam.transform;
			float worldH = cam.orthographic ? 2f * cam.orthographicSize : 2f * m_plane * Mathf.Tan(cam.fieldOfView * 0.5f * Mathf.Deg2Rad);
			rt.position = ct.position + ct.forward * m_plane;
			rt.rotation = ct.rotation;
			rt.localScale = Vector3.one * (worldH / Mathf.Max(h, 1f) * s);
		}
		internal static void PlaceRootOf(Component c)
		{
			Canvas cv = c != null ? c.GetComponentInParent<Canvas>() : null;
			if (cv != null) cv.rootCanvas.Place();
		}
	}

	public sealed class CanvasGroup : Behaviour, ICanvasRaycastFilter
	{
		public float alpha { get; set; } = 1f;
		public bool interactable { get; set; } = true;
		public bool blocksRaycasts { get; set; } = true;
		public bool ignoreParentGroups { get; set; }
		public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera) => blocksRaycasts;
	}

	public static class RectTransformUtility
	{
		static Ray ScreenPointToRay(Camera cam, Vector2 screenPos)
			=> cam != null ? cam.ScreenPointToRay(screenPos) : new Ray(new Vector3(screenPos.x, screenPos.y, -100f), Vector3.forward);

		public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
		{
			worldPoint = Vector3.zero;
			if (rect == null) return false;
			// Re-places the root canvas before the test so its rect matches the current screen;
			// Unity's utility only reads the transform and does no canvas layout of its own.
			Canvas.PlaceRootOf(rect);
			Ray ray = ScreenPointToRay(cam, screenPoint);
			Vector3 n = rect.rotation * Vector3.back;
			float den = Vector3.Dot(ray.direction, n);
			if (Mathf.Abs(den) < 1e-8f) return false;
			float t = Vector3.Dot(rect.position - ray.origin, n) / den;
			if (t < 0) return false;
			worldPoint = ray.GetPoint(t);
			return true;
		}

		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			localPoint = Vector2.zero;
			if (!ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out Vector3 w)) return false;
			localPoint = rect.InverseTransformPoint(w);
			return true;
		}

		public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
			=> cam == null ? new Vector2(worldPoint.x, worldPoint.y) : (Vector2)cam.WorldToScreenPoint(worldPoint);

		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
			=> ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out Vector2 p) && rect.rect.Contains(p);
	}
}
