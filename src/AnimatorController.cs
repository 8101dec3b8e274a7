/*
 * Plays named animation states on a child Animator, or on a legacy Animation when no Animator is
 * found, and holds back run states until the sibling NavMoveController reports ready. PlayAnim
 * either stores the request in the cache fields and raises m_isDelay, or plays it at once. Update
 * polls OnUpdateDelay, which replays the cached request once the controller is ready, and
 * ClearCache resets it.
 */
using UnityEngine;

public class AnimatorController : MonoBehaviour {
	const float   m_fade_time = 0.1f;
	Animator      m_animator;
	Animation     m_animation;
	NavMoveController m_navMove;
	bool          m_isDelay = false;
	string        m_current_state = string.Empty;
	string        m_cacheState = string.Empty;
	float         m_cacheSpeed = 1.0f;
	bool          m_cacheForce = false;
	public Animator animator { get { return m_animator; } }

	void Awake() {
		m_animator = GetComponentInChildren<Animator>(true);
		if (m_animator == null) {
			m_animation = GetComponentInChildren<Animation>(true);
		}
		m_navMove = GetComponent<NavMoveController>();
	}

	void Update() {
		OnUpdateDelay();
	}

	public void PlayAnim(string state, bool force, float speed) {
		// A later call that is not delayed clears m_isDelay and the cache, so only the newest
		// request survives.
		m_isDelay = CheckDelay(state);
		if (m_isDelay) {
			m_cacheState = state;
			m_cacheForce = force;
			m_cacheSpeed = speed;
			return;
		}
		ClearCache();
		if (m_animator != null && Utility.CheckAnimHasState(m_animator, state)) {
			// Replays the same state if layer 0 is no longer in it.
			if (m_current_state != state || !m_animator.GetCurrentAnimatorStateInfo(0).IsName(state)) {
				m_current_state = state;
				m_animator.speed = speed;
				// force gives a zero-length crossfade, an instant switch; otherwise it fades over
				// m_fade_time of normalized transition time.
				m_animator.CrossFade(state, force?0:m_fade_time, 0, 0.0f);
			}
		} else if (m_animation != null && m_current_state != state && m_animation[state] != null) {
			// On the legacy path a repeat of the current state is always skipped, and speed is
			// only applied when force is set.
			m_current_state = state;
			if (force) {
				m_animation[state].speed = speed;
				m_animation.Play(state);
			} else {
				m_animation.CrossFade(state, m_fade_time);
			}
		}
	}

	void PlayAnimByDelay() {
		if (string.IsNullOrEmpty(m_cacheState)) {
			ClearCache();
			return;
		}
		PlayAnim(m_cacheState, m_cacheForce, m_cacheSpeed);
		ClearCache();
	}

	void ClearCache() {
		m_isDelay = false;
		m_cacheState = string.Empty;
		m_cacheForce = false;
		m_cacheSpeed = 1.0f;
	}

	bool CheckDelay(string state) {
		if (state == Setup.run || state == Setup.rideRun) {
			// Only run states can wait, and only when a NavMoveController exists.
			if (m_navMove != null && !m_navMove.CheckReady()) {
				return true;
			}
			return false;
		} else {
			return false;
		}
	}

	void OnUpdateDelay() {
		if (m_isDelay && m_navMove != null && m_navMove.CheckReady()) {
			PlayAnimByDelay();
			return;
		}
	}
}
