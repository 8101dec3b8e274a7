/*
 * Holds back an effect. EnableDelay hides the effect's children and turns off any Bullet,
 * AutoDestroy and CameraShake on it. After delayTime it turns them back on, moves the effect to
 * the target's position and plays it.
 */
using UnityEngine;

public class Delay : MonoBehaviour 
{
	public float delayTime = 1;
	
	private GameObject m_target = null;
	private bool m_init = false;
	private Bullet m_bullet = null;
	private AutoDestroy m_destroy = null;
	private CameraShake m_shake = null;
	
	public void EnableDelay(GameObject target)
	{
		// Sibling components are looked up once and reused on later calls.
		if(!m_init)
		{
			m_init = true;
			m_bullet = GetComponent<Bullet>();
			m_destroy = GetComponent<AutoDestroy>();
			m_shake = GetComponent<CameraShake>();
		}
		m_target = target;
		// A delay of zero or less shows the effect at once.
		if(delayTime > 0)
		{
			Invoke("DelayFunc", delayTime);
			SetActiveChildren(false);
		}
		else
		{
			DelayFunc();
		}
	}
	
	private void DelayFunc()
	{
		SetActiveChildren(true);
	}
	
	private void SetActiveChildren(bool active)
	{
		for(int i = 0; i < transform.childCount; ++i)
		{
			transform.GetChild(i).gameObject.SetActive(active);
		}
		SetActiveComp(active);
		if(active)
		{
			if(m_target != null)
			{
				transform.position = m_target.transform.position;
				m_target = null;
			}
			Utility.PlayEffect(gameObject);
		}
	}
	
	private void SetActiveComp(bool enable)
	{
		if(m_bullet != null)
		{
			m_bullet.enabled = enable;
		}
		if(m_destroy != null)
		{
			m_destroy.enabled = enable;
		}
		if(m_shake != null)
		{
			m_shake.enabled = enable;
		}
	}
}
