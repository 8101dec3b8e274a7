/*
 * Counts down time seconds from each enable, then returns the object to the effect pool under its
 * name, or destroys it when collect is false.
 */
using UnityEngine;

public class AutoDestroy : MonoBehaviour {
	float m_leftTime;
	public float time = 1.0f;
	public bool collect = true;

	void Update() {
		m_leftTime = m_leftTime - Time.deltaTime;
		if (m_leftTime < 0) {
			m_leftTime = 0;
			CollectEffect();
		}
	}

	public void OnEnable() {
		m_leftTime = time;
	}

	public void CollectEffect() {
		if (collect) {
			PoolManager.instance.Despawn(PoolManager.PoolType.TypeEffect, gameObject.name, gameObject);
		} else {
			GameObject.Destroy(gameObject);
		}
	}
}
