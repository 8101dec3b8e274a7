/*
 * Tracks whether this object is both seen by a camera and within visibleDist of target on x and z,
 * and fires onBecameVisible or onBecameInvisible as that changes. Entering also adds the object to
 * the scene's dynamic shadow targets, and leaving removes it. Errors from either path are logged,
 * not thrown.
 */
using UnityEngine;
using System;

public class EntityAttacher : MonoBehaviour
{
	public Action onBecameVisible;
	public Action onBecameInvisible;

	public Transform target;
	public bool isSelf = false; //player相关的标记为true

	public float visibleDist = 15f;
	public bool castDynamicShadow = true;

	private bool m_isVisible = false;
	private bool m_isInView = false;
	
	public void Initialize()
	{
		// Forces the out-of-view state unless the object is already in view and in range, so
		// listeners hear the current state.
		if(!m_isInView || !CheckInDist())
		{
			DealExitView();
		}
	}
	
	public void Clear()
	{
		onBecameVisible = null;
		onBecameInvisible = null;
	}
	
	void OnDestroy()
	{
		Clear();
	}
	
	void OnApplicationQuit()
	{
		Clear();
	}
	
	void OnBecameVisible()
	{
		m_isVisible = true;
		if(CheckInDist())
		{
			DealEnterView();
		}
		else
		{
			DealExitView();
		}
	}
	
	void OnBecameInvisible()
	{
		m_isVisible = false;
		DealExitView();
	}
	
	void Update()
	{
		if(target == null)
		{
			return;
		}
		// Unity's visibility callbacks fire only on change, so distance is rechecked every frame
		// while the object is visible.
		if(m_isVisible)
		{
			if(CheckInDist())
			{
				if(!m_isInView)
				{
					DealEnterView();
				}
			}
			else
			{
				if(m_isInView)
				{
					DealExitView();
				}
			}
		}
	}

	private void DealEnterView()
	{
		m_isInView = true;
		try
		{
			Singleton<SceneManager>.instance.AddDynamicShadowTarget(transform);
			if(onBecameVisible != null)
			{
				onBecameVisible();
			}
		}
		catch(Exception e)
		{
			Logger.Debug("---- DealEnterView Error : {0}", e.Message);
		}
	}
	
	private void DealExitView()
	{
		m_isInView = false;
		try
		{
			Singleton<SceneManager>.instance.RemoveDynamicShadowTarget(transform);
			if(onBecameInvisible != null)
			{
				onBecameInvisible();
			}
		}
		catch(Exception e)
		{
			Logger.Debug("******* DealExitView Error : {0}", e.Message);
		}
	}

	private bool CheckInDist()
	{
		if(target == null)
		{
			return false;
		}
		if(Math.Abs(transform.position.x - target.position.x) > visibleDist || Math.Abs(transform.position.z - target.position.z) > visibleDist)
		{
			return false;
		}
		return true;
	}
}
