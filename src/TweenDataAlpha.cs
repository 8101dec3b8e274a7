/*
 * Fades the alpha of every MaskableGraphic under a GameObject towards one target value over a set
 * time. Each graphic gets its own per-second rate from its alpha at construction. OnUpdate applies
 * that rate each frame, and EndTween snaps all graphics to the target and runs the callback.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class TweenDataAlpha : TweenData 
{
	private float m_end_alpha;

	private float[] m_speed_alphas;

	private MaskableGraphic[] m_graphics;

	public TweenDataAlpha(GameObject go, float end, float time, Action action)
		: base(go, end, time, action)
	{
		if (m_go != null)
		{
			m_graphics = m_go.GetComponentsInChildren<MaskableGraphic>();
			m_speed_alphas = new float[m_graphics.Length];
			for (int i = 0; i < m_graphics.Length; i++)
			{
				// Fading alpha from 1 to 0 over 0.5 seconds gives a rate of -2 per second, so a
				// 0.1 second frame lowers alpha by 0.2.
				m_speed_alphas[i] = (end - m_graphics[i].color.a) / m_time;
			}
			
		}
		m_end_alpha = end;
	}

    public override void OnUpdate()
    {
        if (m_trans == null)
            return;
        if (m_time > 0)
        {
            m_time -= Time.deltaTime;
            ChangeAlpha(Time.deltaTime, true);
            if (m_time <= 0)
            {
                EndTween(true);
            }
        }
    }

    public override void EndTween(bool execute)
    {
		// Snapping to the exact target removes any overshoot left by the last frame.
		ChangeAlpha(m_end_alpha, false);

		m_is_end = true;
		m_time = 0;
        if (m_action != null && execute)
		{
			try 
			{
				m_action();
				m_action = null;
			}
			catch (Exception e)
			{
				Logger.Error("TweenDataAlpha exe action error : {0}", e.Message);
			}
		}
    }

	private void ChangeAlpha(float alpha, bool add)
    {
        if (m_graphics != null)
        {
            for (int i = 0; i < m_graphics.Length; i++)
            {
				Color color = m_graphics[i].color;
                if (add)
                {
					m_graphics[i].color = new Color(color.r, color.g, color.b, color.a + alpha * m_speed_alphas[i]);
                }
                else
                {
					m_graphics[i].color = new Color(color.r, color.g, color.b, alpha);
                }
            }
        }
    }
}
