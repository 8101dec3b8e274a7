using UnityEngine;
using System;

//子弹运动
public class Bullet : MonoBehaviour 
{
	private Transform m_target;
	private float m_height = 1f;
	private float m_speed = 1f;
	private float m_time_left = 0f;
	private Vector3 m_heightPos = Vector3.zero;
	private Action m_handle = null;

	public void Initialize(Transform target, float height, float speed, Action handle)
	{
		m_target = target;
		m_height = height;
		m_speed = speed;
		m_handle = handle;
		m_heightPos = new Vector3(0, m_height, 0);
		transform.LookAt(GetTargetPos());
	}

	private Vector3 GetTargetPos()
	{
		if(m_target == null)
		{
			return Vector3.zero;
		}
		return m_target.position + m_heightPos;
	}

	void Update()
	{
		if(m_target != null)
		{
			// Time left is the larger of the x and z gaps divided by speed, e.g. gaps of 4 and 2
			// at speed 2 give 2 seconds; height is ignored.
			m_time_left = Math.Max(Math.Abs(m_target.position.x - transform.position.x) / m_speed, 
				Math.Abs(m_target.position.z - transform.position.z) / m_speed);
			Vector3 forward = GetTargetPos() - transform.position;

			// Each frame moves deltaTime/time left of the remaining vector, so the bullet covers the
			// rest of the way at a steady rate.
			float progress = Time.deltaTime / m_time_left;
			Vector3 pos = transform.position + forward * progress;

			// When the time left is zero progress is not a number, so rotation and position are left
			// alone and the distance check ends the flight.
			if(m_time_left != 0)
			{
				transform.LookAt(pos);
				transform.position += forward * progress;
			}

			// Arrival is tested on x and z only, within 0.3 units of the target's feet.
			if(CheckDistance(transform.position, m_target.position, 0.3f))
			{
				FlyComplete();
			}
		}
		else
		{
			FlyComplete();
		}
	}

	/// <summary>
	/// Returns the object to the effect pool before running the callback; the callback runs at most
	/// once because it is nulled afterwards.
	/// </summary>
	public void FlyComplete()
	{
		Singleton<PoolManager>.instance.Despawn(PoolManager.PoolType.TypeEffect, gameObject.name, gameObject);
		m_target = null;
		if(m_handle != null)
		{
			m_handle();
			m_handle = null;
		}
	}

	private bool CheckDistance(Vector3 src, Vector3 dst, float offset)
	{
		if(Mathf.Abs(src.x - dst.x) <= offset && Mathf.Abs(src.z - dst.z) <= offset)
		{
			return true;
		}
		return false;
	}
}
