/*
 * Ping-pongs a Graphic's color and the transform's uniform scale between begin and end values.
 * Update advances time and counts finished half-cycles, and the Play methods interpolate forward
 * on even counts and backward on odd ones. Disabling restores the begin values and restarts the
 * cycle.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIAnimation : MonoBehaviour
{
	public bool activeAnim = true;
	public bool loop = true;

	public bool activeCol = true;
	public Color colBegin = Color.white;
	public Color colEnd = Color.white;

	public bool activeScale;
	public float beginScale = 1f;
	public float endScale = 1f;
	public float animTime = 0.5f;

	private Graphic m_graphic;

	private float m_elapsed;
	private int m_count;

	// Use this for initialization
	void Awake ()
	{
		m_graphic = GetComponent<Graphic>();
	}

	void OnDisable()
	{
		if(activeCol && m_graphic != null)
		m_graphic.color = colBegin;

		if(activeScale)
		transform.localScale = Vector3.one * beginScale;
		
		if(activeScale || activeCol)
		{
			m_elapsed = 0f;
			m_count = 0;
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(!activeScale && !activeCol)
		return;

		m_elapsed += Time.deltaTime;

		// Crossing animTime ends a half-cycle, and the leftover time is dropped rather than
		// carried over.
		if(m_elapsed > animTime)
		{
			m_count ++;
			m_elapsed = 0f;
		}

		// Without loop, only the first half-cycle (count 0) plays, so the values stay where its
		// last frame left them.
		if(loop || m_count == 0)
		{
			PlayColorAnim();
			PlayScaleAnim();
		}
	}

	void PlayColorAnim()
	{
		if(!activeCol || m_graphic == null)
		return;

		if(m_count % 2 == 0)
		{
			m_graphic.color = colBegin + (colEnd - colBegin) * (m_elapsed / animTime);
		}
		else
		{
			m_graphic.color =  colEnd + (colBegin - colEnd) * (m_elapsed / animTime);
		}
	}

	void PlayScaleAnim()
	{
		if(!activeScale)
		return;

		// With begin 1, end 2, animTime 0.5 and elapsed 0.25, count 0 gives 1.5 on the way up and
		// count 1 gives 1.5 on the way back.
		if(m_count % 2 == 0)
		{
			transform.localScale = Vector3.one * (beginScale + (endScale - beginScale) * (m_elapsed / animTime));
		}
		else
		{
			transform.localScale =  Vector3.one * (endScale + (beginScale - endScale) * (m_elapsed / animTime));
		}
	}
}
