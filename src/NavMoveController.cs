using UnityEngine;

/// <summary>
/// The entity's ground mover: ready once its Start has run, so AnimatorController holds a run state
/// back until the mover is set up.
/// </summary>
public class NavMoveController : MonoBehaviour {
	bool m_ready = false;

	void Start() {
		m_ready = true;
	}

	public bool CheckReady() {
		return m_ready;
	}
}
