/*
 * Every Get overload ends in the five-argument one, which finds or adds the component and
 * overwrites all four settings. A later shorter Get therefore turns drag, scroll and cooldown back
 * off and drops the image. Update counts the cooldown down by frame time and redraws the fill
 * until it reaches zero.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Hands the UI events of its object to delegates the Lua side sets. A click starts the cooldown,
/// during which clicks are ignored and cdImg's fill shows the part left; drag and scroll events
/// are handed on only when asked for in Get.
/// </summary>
public class UIEventListener : MonoBehaviour, IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler
{
	public delegate void VoidDelegate(GameObject go);
	public delegate void VectorDelegate(GameObject go, Vector2 delta);

	public VoidDelegate onClick;
	public VectorDelegate onBeginDrag;
	public VectorDelegate onDrag;
	public VectorDelegate onEndDrag;
	public VectorDelegate onScroll;

	bool m_drag = false;
	bool m_scroll = false;
	float m_cd = 0f;
	/// <summary>
	/// Seconds of cooldown left; while above zero, clicks are dropped. Example: cd 2, 0.5 s after a
	/// click, 1.5 is left and the fill is 0.75.
	/// </summary>
	float m_cd_left = 0f;
	Image m_cd_img = null;

	public static UIEventListener Get(GameObject go)
	{
		return Get(go, false, false, 0f, null);
	}

	public static UIEventListener Get(GameObject go, bool drag)
	{
		return Get(go, drag, false, 0f, null);
	}

	public static UIEventListener Get(GameObject go, bool drag, bool scroll)
	{
		return Get(go, drag, scroll, 0f, null);
	}

	public static UIEventListener Get(GameObject go, bool drag, bool scroll, float cd)
	{
		return Get(go, drag, scroll, cd, null);
	}

	public static UIEventListener Get(GameObject go, bool drag, bool scroll, float cd, Image cdImg)
	{
		UIEventListener listener = go.GetComponent<UIEventListener>();
		if (listener == null)
		{
			listener = go.AddComponent<UIEventListener>();
		}
		listener.m_drag = drag;
		listener.m_scroll = scroll;
		listener.m_cd = cd;
		listener.m_cd_img = cdImg;
		return listener;
	}

	void Update()
	{
		// At zero there is nothing to count, so the fill is left alone between cooldowns.
		if (m_cd_left <= 0f)
		{
			return;
		}
		m_cd_left -= Time.deltaTime;
		// Clamped so the last frame of a cooldown sets the fill to exactly 0, not a negative
		// amount.
		if (m_cd_left < 0f)
		{
			m_cd_left = 0f;
		}
		SetCdFill();
	}

	void SetCdFill()
	{
		if (m_cd_img != null)
		{
			// A cd of 0 would divide by zero, so the fill is 0 then.
			m_cd_img.fillAmount = m_cd > 0f ? m_cd_left / m_cd : 0f;
		}
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		if (m_cd_left > 0f)
		{
			return;
		}
		// With cd 0, m_cd_left stays 0, so no click is dropped. The fill is set before onClick
		// runs.
		m_cd_left = m_cd;
		SetCdFill();
		if (onClick != null)
		{
			onClick(gameObject);
		}
	}

	public void OnBeginDrag(PointerEventData eventData)
	{
		if (m_drag && onBeginDrag != null)
		{
			// delta is the pointer's movement since the previous event, not since the drag began.
			onBeginDrag(gameObject, eventData.delta);
		}
	}

	public void OnDrag(PointerEventData eventData)
	{
		if (m_drag && onDrag != null)
		{
			onDrag(gameObject, eventData.delta);
		}
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		if (m_drag && onEndDrag != null)
		{
			onEndDrag(gameObject, eventData.delta);
		}
	}

	public void OnScroll(PointerEventData eventData)
	{
		if (m_scroll && onScroll != null)
		{
			onScroll(gameObject, eventData.scrollDelta);
		}
	}
}
