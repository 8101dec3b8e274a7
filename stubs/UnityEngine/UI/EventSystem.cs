// Stand-in for Unity's UI system (UnityEngine.UI, EventSystems): plain replacement so the client runs on .NET; not Unity's code.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		protected virtual void Awake() { }
		protected virtual void OnEnable() { }
		protected virtual void Start() { }
		protected virtual void OnDisable() { }
		protected virtual void OnDestroy() { }
		public virtual bool IsActive() => isActiveAndEnabled;
		public bool IsDestroyed() => this == null;
	}

	public interface IEventSystemHandler { }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
	public interface IScrollHandler : IEventSystemHandler { void OnScroll(PointerEventData eventData); }

	public abstract class AbstractEventData
	{
		protected bool m_Used;
		public virtual void Reset() => m_Used = false;
		public virtual void Use() => m_Used = true;
		public virtual bool used => m_Used;
	}
	public class BaseEventData : AbstractEventData
	{
		/// <summary>
		/// The event system argument is dropped in this stub; Unity's BaseEventData stores it and
		/// reaches the current input module and selected object through it.
		/// </summary>
		public BaseEventData(EventSystem eventSystem) { }
	}

	public class PointerEventData : BaseEventData
	{
		public enum InputButton { Left, Right, Middle }
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
		public int pointerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 delta { get; set; }
		public Vector2 pressPosition { get; set; }
		public Vector2 scrollDelta { get; set; }
		public InputButton button { get; set; }
	}

	public struct RaycastResult
	{
		public GameObject gameObject { get; set; }
		public BaseRaycaster module;
		public float distance, index;
		public int depth, sortingLayer, sortingOrder;
		public Vector3 worldPosition, worldNormal;
		public Vector2 screenPosition;
		public bool isValid => module != null && gameObject != null;
	}

	public abstract class BaseRaycaster : UIBehaviour
	{
		internal static readonly List<BaseRaycaster> s_all = new List<BaseRaycaster>();
		public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);
		public abstract Camera eventCamera { get; }
		protected override void OnEnable() { base.OnEnable(); s_all.Add(this); }
		protected override void OnDisable() { s_all.Remove(this); base.OnDisable(); }
	}

	public class EventSystem : UIBehaviour
	{
		static EventSystem s_current;
		public static EventSystem current { get => s_current != null ? s_current : null; set => s_current = value; }
		protected override void OnEnable() { base.OnEnable(); if (current == null) s_current = this; }
		protected override void OnDisable() { if (s_current == this) s_current = null; base.OnDisable(); }

		// every enabled raycaster's hits, frontmost first: higher canvas sorting order, then greater depth, then nearer
		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
		{
			raycastResults.Clear();
			BaseRaycaster.s_all.RemoveAll(r => r == null);
			foreach (BaseRaycaster r in BaseRaycaster.s_all.ToArray()) if (r.IsActive()) r.Raycast(eventData, raycastResults);
			// This comparer weighs only sorting order, depth, distance and index; Unity's also
			// compares the raycasters' camera depth and priorities and the sorting layer before
			// these.
			raycastResults.Sort((a, b) =>
				a.sortingOrder != b.sortingOrder ? b.sortingOrder.CompareTo(a.sortingOrder)
				: a.depth != b.depth ? b.depth.CompareTo(a.depth)
				: a.distance != b.distance ? a.distance.CompareTo(b.distance) : a.index.CompareTo(b.index));
		}
	}
}
