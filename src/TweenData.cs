/*
 * Holds shared state for one tween of a GameObject: transform, start and end values, remaining and
 * full time, callback and loop flag. Subclasses advance it in OnUpdate and finish it in EndTween,
 * and CheckEnd tells the caller when the tween can be dropped.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
//分离出tween数据类型，继承统一的接口实现类型用于tween管理
public class TweenData
{
    protected GameObject m_go;
    protected Vector3 m_begin;
    protected Vector3 m_end;
    protected bool m_is_local;
    protected float m_time;
    protected float m_maxTime;
    protected Action m_action;
    protected bool m_loop;

    protected Transform m_trans;
    protected Vector3 m_speed;
    protected bool m_is_end = false;

	//position
    public TweenData(GameObject go, Vector3 begin, Vector3 end, bool isLocal, float time, Action action)
    {
        m_go = go;
        m_begin = begin;
        m_end = end;
        m_is_local = isLocal;
        m_maxTime = time;
        m_time = time;
        m_action = action;
        // Zero or negative time becomes one second, which also keeps the speed division below from
        // dividing by zero.
        if (m_time <= 0) m_time = m_maxTime = 1;
        m_trans = go.transform;
        m_speed = (end - begin) / m_time;
    }
	//alpha
	public TweenData(GameObject go, float end, float time, Action action)
	{
		m_go = go;
		m_trans = go.transform;

		m_time = time;
		m_action = action;
		if (m_time <= 0) m_time = 1;
	}

    public GameObject gameObject
    {
        get
        {
            return m_go;
        }
    }

    public bool CheckEnd()
    {
        // Destroyed Unity objects compare equal to null, so a tween whose object is gone counts as
        // finished too.
        if (m_trans == null || (m_is_end && !m_loop)) return true;
        return false;
    }

    public virtual void OnUpdate()
    {

    }

    public virtual void EndTween(bool execute)
    {
        
    }
}
