/*
 * Spins a GameObject at a constant angular rate, either by adding to its local Euler angles or
 * through Transform.Rotate in its own space. OnUpdate applies speed times frame time until the
 * time runs out. EndTween then sets the local angles to the end value, or, when looping, only
 * restarts the timer, so the spin continues in the same direction.
 */
using UnityEngine;
using System;

public class TweenDataRotation : TweenData
{
    private bool m_rotateAround = false;

    public TweenDataRotation(GameObject go, Vector3 begin, Vector3 end, bool isLocal, float time, Action action)
        : base(go, begin, end, isLocal, time, action)
    {

    }
    
    public TweenDataRotation(GameObject go, Vector3 begin, Vector3 end, bool isLocal, float time, Action action, bool loop)
        : base(go, begin, end, isLocal, time, action)
    {
        m_loop = loop;
    }

    public TweenDataRotation(GameObject go, Vector3 begin, Vector3 end, bool isLocal, float time, Action action, bool loop, bool rotateAround)
        : this(go, begin, end, isLocal, time, action, loop)
    {
        m_rotateAround = rotateAround;
    }

    public override void OnUpdate()
    {
        if (m_trans == null)
            return;
        if (m_time > 0)
        {
            m_time -= Time.deltaTime;
            if (!m_rotateAround)
            {
                // For begin 0, end 360 and 2 seconds on one axis, the rate is 180 degrees per
                // second.
                m_trans.localEulerAngles += m_speed * Time.deltaTime;
            }
            else
            {
                m_trans.Rotate(m_speed * Time.deltaTime);
            }
            if (m_time <= 0)
            {
                EndTween(true);
            }
        }
    }

    public override void EndTween(bool execute)
    {
        if (!m_loop)
        {
            if (m_trans != null)
            {
                m_trans.localEulerAngles = m_end;
            }
            m_is_end = true;
            m_time = 0;
        }
        else
        {
            m_is_end = false;
            m_time = m_maxTime;
        }
        if (m_action != null && execute)
        {
			try
			{
	            m_action();
	            // The callback is cleared only after it returns, so a looping rotation calls it
	            // once, while a callback that throws stays set and runs again on the next pass.
	            m_action = null;
			}
			catch (Exception e)
			{
				Logger.Error("TweenDataRotation exe action error : {0}", e.Message);
			}
        }
    }
}
