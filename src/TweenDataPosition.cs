/*
 * Moves a GameObject's local or world position in a straight line from a start point to an end
 * point at a constant rate. The constructors place the object at the start, OnUpdate steps it by
 * speed times frame time, and EndTween snaps it to the end. When looping, start and end swap, so
 * the object travels back and forth.
 */
using UnityEngine;
using System;

public class TweenDataPosition : TweenData
{
    public TweenDataPosition(GameObject go, Vector3 begin, Vector3 end, bool isLocal, float time, Action action)
        : base(go, begin, end, isLocal, time, action)
    {
        if (isLocal)
        {
            go.transform.localPosition = begin;
        }
        else
        {
            go.transform.position = begin;
        }
    }
    
    public TweenDataPosition(GameObject go, Vector3 begin, Vector3 end, bool isLocal, float time, Action action, bool loop)
        : base(go, begin, end, isLocal, time, action)
    {
        if (isLocal)
        {
            go.transform.localPosition = begin;
        }
        else
        {
            go.transform.position = begin;
        }
        m_loop = loop;
    }

    public override void OnUpdate()
    {
        if (m_trans == null)
            return;
        if (m_time > 0)
        {
            m_time -= Time.deltaTime;
            if (m_is_local)
            {
                // For begin (0,0,0), end (10,0,0) and 2 seconds, the speed is (5,0,0) per second,
                // so a 0.1 second frame moves the object 0.5 units.
                m_trans.localPosition += m_speed * Time.deltaTime;
            }
            else
            {
                m_trans.position += m_speed * Time.deltaTime;
            }
            if (m_time <= 0)
            {
                EndTween(true);
            }
        }
    }

    public override void EndTween(bool execute)
    {
		if (m_trans != null)
		{
			if (m_is_local)
			{
				m_trans.localPosition = m_end;
			}
			else
			{
				m_trans.position = m_end;
			}
        }
        if (!m_loop)
        {
            m_is_end = true;
            m_time = 0;
        }
        else
        {
            // Swapping the ends and negating the speed makes the next pass run in reverse over the
            // same duration.
            m_time = m_maxTime;
            Vector3 temp = m_begin;
            m_begin = m_end;
            m_end = temp;
            m_speed *= -1;
        }
        if (m_action != null && execute)
        {
			try
			{
            	m_action();
                m_action = null;
			}
			catch (Exception e)
			{
				Logger.Error("TweenDataPosition exe action error : {0}", e.Message);
			}
        }
    }
}
