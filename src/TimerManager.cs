/*
 * Countdown timers: AddTimer runs a zero-delay handler at once and otherwise stores a Timer, and
 * TimerManager.OnUpdate subtracts the Clock's frame delta from each timer, runs it once its time
 * is zero or below, then rearms looping ones or removes the rest.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class Timer
{
    public float maxTime;               //最大时间
    public float time;                  //剩余时间
    public Action handle;               //操作
    public bool loop;                   //是否循环
    public int loopCount = -1;           //执行次数 -1 无限个 0 不执行 > 0 具体个数

    public void Update()
    {
        time -= Singleton<Clock>.instance.deltaTimeSec;
    }

    public bool CheckExecute()
    {
        if (time > 0.0f)
            return false;

        return true;
    }

    public void Execute()
    {
        if (handle != null)
        {
            try
            {
                handle();

                if (!loop)
                {
                    handle = null;
                }
            }
            catch (Exception e)
            {
                // Turning loop off makes OnUpdate remove a timer whose handler threw.
                loop = false;
                handle = null;
                Logger.Error("----- Timer execute error, msg = {0}", e.Message);
            }
        }
    }
}
    
public class TimerManager : Singleton<TimerManager>
{
    List<Timer> m_timers = new List<Timer>();

    public void AddTimer(float time, Action handle, bool loop = false, int count = -1)
    {
        if (handle == null)
            return;

        // Only an exact zero runs immediately with no Timer stored; a negative delay is stored and
        // fires on the next update.
        if(time == 0)
        {
            try
            {
                handle();
            }
            catch (Exception e)
            {
                Logger.Error("----- Timer execute error, msg = {0}", e.Message);
            }
            return;
        }

        Timer timer = new Timer();
        timer.maxTime = time;
        timer.time = time;
        timer.handle = handle;
        timer.loop = loop;
        timer.loopCount = count;

        m_timers.Add(timer);
    }

    public void OnUpdate()
    {
        for (int i = 0; i < m_timers.Count; i++)
        {
            m_timers[i].Update();
            if (m_timers[i].CheckExecute())
            {
                if(m_timers[i].loopCount != 0)
                    m_timers[i].Execute();

                // Example: a looping timer with count 2 runs at its first two expiries (2→1→0) and
                // is removed unrun at the third.
                if (m_timers[i].loop && m_timers[i].loopCount != 0)
                {
                    m_timers[i].time = m_timers[i].maxTime;
                    if(m_timers[i].loopCount > 0)
                        m_timers[i].loopCount--;
                }
                else
                {
                    m_timers.RemoveAt(i);
                    // Step back so the timer shifted into slot i is not skipped.
                    i--;
                }
            }
        }
    }
}
