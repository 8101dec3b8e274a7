using UnityEngine;

/// <summary>
/// Game clock: the length of the last frame in seconds, taken once per frame and read by the timers.
/// </summary>
public class Clock : Singleton<Clock>
{
	float m_delta_time_sec = 0.0f;

	public float deltaTimeSec { get { return m_delta_time_sec; } }

	public void OnUpdate()
	{
		m_delta_time_sec = Time.deltaTime;
	}
}
