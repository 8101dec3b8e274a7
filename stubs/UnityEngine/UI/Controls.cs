// Stand-in for Unity's UI system (UnityEngine.UI, EventSystems): plain replacement so the client runs on .NET; not Unity's code.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour
	{
		public bool interactable { get; set; } = true;
		public virtual bool IsInteractable()
		{
			if (!interactable) return false;
			for (Transform t = transform; t != null; t = t.parent)
				foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
				{
					if (g.isActiveAndEnabled && !g.interactable) return false;
					if (g.ignoreParentGroups) return true;
				}
			return true;
		}
	}

	public class Toggle : Selectable, IPointerClickHandler
	{
		[Serializable] public class ToggleEvent : UnityEvent<bool> { }
		public ToggleEvent onValueChanged = new ToggleEvent();
		[SerializeField] ToggleGroup m_Group;
		ToggleGroup m_Registered;
		[SerializeField] bool m_IsOn;

		public ToggleGroup group { get => m_Group; set { m_Group = value; SetToggleGroup(value); } }
		public bool isOn
		{
			get => m_IsOn;
			set
			{
				// in a group one toggle stays on unless the group allows switching all off
				if (m_IsOn == value) return;
				m_IsOn = value;
				if (m_Group != null && m_Group.isActiveAndEnabled && IsActive() && (m_IsOn || !m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff))
				{
					m_IsOn = true;
					m_Group.NotifyToggleOn(this);
				}
				onValueChanged.Invoke(m_IsOn);
			}
		}

		protected override void OnEnable() { base.OnEnable(); SetToggleGroup(m_Group); }
		protected override void OnDisable() { SetToggleGroup(null); base.OnDisable(); }

		void SetToggleGroup(ToggleGroup g)
		{
			m_Registered?.UnregisterToggle(this);
			m_Registered = null;
			if (g == null || !IsActive()) return;
			g.RegisterToggle(this);
			m_Registered = g;
			if (m_IsOn) g.NotifyToggleOn(this);
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable()) return;
			isOn = !isOn;
		}
	}

	public class ToggleGroup : UIBehaviour
	{
		readonly List<Toggle> m_Toggles = new List<Toggle>();
		public bool allowSwitchOff { get; set; }
		public void RegisterToggle(Toggle toggle) { if (!m_Toggles.Contains(toggle)) m_Toggles.Add(toggle); }
		public void UnregisterToggle(Toggle toggle) => m_Toggles.Remove(toggle);
		/// <summary>
		/// Accepts a toggle that was never registered and simply turns off the others, whereas
		/// Unity throws an ArgumentException for a toggle outside the group.
		/// </summary>
		public void NotifyToggleOn(Toggle toggle) { foreach (Toggle t in m_Toggles.ToArray()) if (t != toggle) t.isOn = false; }
		public bool AnyTogglesOn() => m_Toggles.Exists(t => t.isOn);
	}

	public class Mask : UIBehaviour, ICanvasRaycastFilter
	{
		public bool showMaskGraphic { get; set; } = true;
		public RectTransform rectTransform => transform as RectTransform;
		public virtual bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
			=> !isActiveAndEnabled || RectTransformUtility.RectangleContainsScreenPoint(rectTransform, sp, eventCamera);
	}

	public class ScrollRect : UIBehaviour
	{
		/// <summary>
		/// Holds only the content and viewport references and the axis flags; none of the dragging,
		/// scrolling or clamping that Unity's ScrollRect performs happens in this stub.
		/// </summary>
		public RectTransform content, viewport;
		public bool horizontal = true, vertical = true;
	}

	// computes the root canvas's scaleFactor (the canvas applies it when it places itself)
	[RequireComponent(typeof(Canvas))]
	public class CanvasScaler : UIBehaviour
	{
		public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }
		public enum ScreenMatchMode { MatchWidthOrHeight, Expand, Shrink }
		public ScaleMode uiScaleMode = ScaleMode.ConstantPixelSize;
		public float scaleFactor = 1f;
		public Vector2 referenceResolution = new Vector2(800, 600);
		public ScreenMatchMode screenMatchMode = ScreenMatchMode.MatchWidthOrHeight;
		public float matchWidthOrHeight;
		internal float ComputeScale()
		{
			// ConstantPhysicalSize falls back to the fixed scaleFactor here, whereas Unity derives
			// that mode's scale from the screen's DPI.
			if (uiScaleMode != ScaleMode.ScaleWithScreenSize) return scaleFactor;
			float sx = Screen.width / referenceResolution.x, sy = Screen.height / referenceResolution.y;
			switch (screenMatchMode)
			{
				case ScreenMatchMode.Expand: return Mathf.Min(sx, sy);
				case ScreenMatchMode.Shrink: return Mathf.Max(sx, sy);
				default: return Mathf.Pow(2f, Mathf.Lerp(Mathf.Log(sx) / Mathf.Log(2f), Mathf.Log(sy) / Mathf.Log(2f), matchWidthOrHeight));
			}
		}
		protected override void OnEnable() { base.OnEnable(); Refresh(); }
		protected virtual void Update() => Refresh();
		void Refresh() { Canvas c = GetComponent<Canvas>(); if (c != null) c.Place(); }
	}

	// hits every raycast-target graphic of this canvas under the pointer, frontmost (drawn last) first
	[RequireComponent(typeof(Canvas))]
	public class GraphicRaycaster : BaseRaycaster
	{
		public bool ignoreReversedGraphics = true;
		Canvas canvas => GetComponent<Canvas>();
		public override Camera eventCamera
		{
			get
			{
				Canvas c = canvas;
				if (c == null || c.renderMode == RenderMode.ScreenSpaceOverlay || c.renderMode == RenderMode.ScreenSpaceCamera && c.worldCamera == null) return null;
				return c.worldCamera != null ? c.worldCamera : Camera.main;
			}
		}

		public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
		{
			Canvas c = canvas;
			if (c == null || eventData == null) return;
			// Placing the root canvas first keeps hit tests in step with the current screen size;
			// Unity's raycaster does no layout of its own.
			c.rootCanvas.Place();
			Camera cam = eventCamera;
			Vector2 p = eventData.position;
			Graphic[] all = c.GetComponentsInChildren<Graphic>();
			var hits = new List<(Graphic g, int depth)>();
			for (int i = 0; i < all.Length; i++)
			{
				Graphic g = all[i];
				if (!g.raycastTarget || !g.isActiveAndEnabled || g.canvas != c) continue;
				if (!RectTransformUtility.RectangleContainsScreenPoint(g.rectTransform, p, cam) || !g.Raycast(p, cam)) continue;
				if (cam != null && ignoreReversedGraphics && Vector3.Dot(cam.transform.forward, g.transform.rotation * Vector3.forward) <= 0) continue;
				hits.Add((g, i));
			}
			hits.Sort((a, b) => b.depth.CompareTo(a.depth));
			foreach (var (g, depth) in hits)
			{
				float dist = 0f;
				Vector3 wp = g.transform.position;
				if (cam != null) { RectTransformUtility.ScreenPointToWorldPointInRectangle(g.rectTransform, p, cam, out wp); dist = Vector3.Distance(cam.transform.position, wp); }
				resultAppendList.Add(new RaycastResult
				{
					gameObject = g.gameObject, module = this, distance = dist, index = resultAppendList.Count, depth = depth,
					sortingOrder = c.sortingOrder, screenPosition = p, worldPosition = wp, worldNormal = -g.transform.forward,
				});
			}
		}
	}
}
