/*
 * Grows a transform's local scale each frame by the inherited m_speed until time runs out, then
 * snaps to m_end and runs the callback.
 */
using UnityEngine;
using System;

public class TweenDataScale : TweenData
{
	public TweenDataScale(GameObject go, Vector3 begin, Vector3 end, bool isLocal, float time, Action action)
        : base(go, begin, end, isLocal, time, action)
    {
        
    }

    public override void OnUpdate()
    {
        if (m_trans == null)
            return;

        if (m_time > 0)
        {
            m_time -= Time.deltaTime;

            // Any overshoot from the last frame is corrected by EndTween setting m_end exactly.
            m_trans.localScale += m_speed * Time.deltaTime;            

            if (m_time <= 0)
            {
                EndTween(true);
            }
        }
    }

    public override void EndTween(bool execute)
    {
        if (m_trans != null)
            m_trans.localScale = m_end;

        m_is_end = true;
        m_time = 0;

        if (m_action != null && execute)
        {
            try
            {
                m_action();
                // Cleared only after success; if the callback throws, m_action stays set and the
                // error is logged.
                m_action = null;
            }
            catch (Exception e)
            {
                Logger.Error("TweenDataScale exe action error : {0}", e.Message);
            }
        }
    }
}
