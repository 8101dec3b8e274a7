using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A scene object that fades while it blocks the view of the follow target: registered with
/// Obstacle2TransparentManager while enabled, which calls SetEffect every frame.
/// </summary>
public class Obstacle2Transparent : MonoBehaviour {
	public float transparentAlpha = 0.3f;
	// Part of the way between opaque and transparent covered per second.
	public float fadeSpeed = 4f;

	Collider m_collider;
	List<Material> m_mats;
	List<float> m_alphas;
	float m_factor = 0f;
	float m_target = 0f;

	void OnEnable() {
		Obstacle2TransparentManager.instance.Register(this);
	}

	void OnDisable() {
		Obstacle2TransparentManager.instance.UnRegister(this);
		m_target = 0f;
		m_factor = 0f;
		ApplyAlpha();
	}

	public Collider GetCollider() {
		if (m_collider == null) {
			m_collider = GetComponent<Collider>();
		}
		return m_collider;
	}

	public void SetEffect(bool active) {
		m_target = active ? 1f : 0f;
	}

	void Update() {
		if (m_factor == m_target) {
			return;
		}
		m_factor = Mathf.MoveTowards(m_factor, m_target, fadeSpeed * Time.deltaTime);
		ApplyAlpha();
	}

	// Each material goes from its own alpha (factor 0) to transparentAlpha (factor 1).
	void ApplyAlpha() {
		if (m_mats == null) {
			if (m_factor == 0f) {
				return;
			}
			m_mats = new List<Material>();
			m_alphas = new List<float>();
			Renderer[] renderers = GetComponentsInChildren<Renderer>(true);
			for (int i = 0; i < renderers.Length; i ++) {
				Material[] mats = renderers[i].materials;
				for (int j = 0; j < mats.Length; j ++) {
					m_mats.Add(mats[j]);
					m_alphas.Add(mats[j].color.a);
				}
			}
		}
		for (int i = 0; i < m_mats.Count; i ++) {
			Color color = m_mats[i].color;
			color.a = Mathf.Lerp(m_alphas[i], transparentAlpha, m_factor);
			m_mats[i].color = color;
		}
	}
}
