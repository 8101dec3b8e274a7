/*
 * Keeps a list of registered Obstacle2Transparent objects. On each OnUpdate it casts a ray from
 * the scene camera toward a point one unit above the camera follow target, and turns each object's
 * effect on if its collider is hit and off otherwise.
 */
using System.Collections.Generic;
using UnityEngine;

public class Obstacle2TransparentManager : Singleton<Obstacle2TransparentManager> {
	RaycastHit m_hit;
	List<Obstacle2Transparent> m_list = new List<Obstacle2Transparent>();
	int m_layerMask = LayerMask.GetMask("Default");

	public Obstacle2Transparent Find(Obstacle2Transparent target) {
		for (int i = 0; i < m_list.Count; i ++) {
			if (m_list[i] == target) {
				return m_list[i];
			}
		}
		return null;
	}

	public void Register(Obstacle2Transparent target) {
		// Duplicates are ignored, so one UnRegister removes an object fully.
		if (Find(target) == null) {
			m_list.Add(target);
		}
	}

	public void UnRegister(Obstacle2Transparent target) {
		m_list.Remove(target);
	}

	public void OnUpdate() {
		if (m_list.Count == 0) {
			return;
		}

		Transform t = SceneManager.instance.GetCameraFollowTarget();
		// Without a follow target no object is updated, so effects keep their last state.
		if (t == null) {
			return;
		}

		Vector3 cam_pos = SceneManager.instance.sceneCamera.transform.position;
		Vector3 t_pos = t.position + Vector3.up;
		Ray ray = new Ray(cam_pos, t_pos - cam_pos);

		for (int i = 0; i < m_list.Count; i ++) {
			// The ray is tested against each collider directly, so the layer mask is not used
			// here; it reaches the target, at most 100 units.
			if (m_list[i].GetCollider().Raycast(ray, out m_hit, Mathf.Min((t_pos - cam_pos).magnitude, 100.0f))) {
				m_list[i].SetEffect(true);
			} else {
				m_list[i].SetEffect(false);
			}
		}
	}
}
