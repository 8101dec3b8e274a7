/*
 * SetState writes a static field, so any code can set it without a reference to this object. Each
 * Update compares that state and the progress text with what it last logged, and writes a line
 * only on a change. Awake clears the static state, so a state set before this object awakes is
 * lost. Awake also registers the object as Main.destroyPreload; setting destroy removes it on its
 * next Update.
 */
using UnityEngine;

/// <summary>
/// The update screen of the start scene: shows the version check's outcome and the download
/// progress (here as log lines).
/// </summary>
public class UpdateCodeAndResources : MonoBehaviour
{
	public enum State
	{
		StateConfirmUpdateApk,
		StateNetError,
		StateUpdateCode,
		StateUpdateResource,
	}

	private static State? ms_state = null;

	public bool destroy = false;

	private State? m_shown = null;
	private string m_progress = null;

	public static void SetState(State state)
	{
		ms_state = state;
	}

	void Awake()
	{
		ms_state = null;
		Main.destroyPreload = this;
	}

	void Update()
	{
		if (destroy)
		{
			Destroy (gameObject);
			return;
		}

		if (ms_state != null && ms_state != m_shown)
		{
			m_shown = ms_state;
			Logger.Debug ("UpdateCodeAndResources: {0}", Text (ms_state.Value));
		}

		string progress = Progress ();
		if (progress != m_progress)
		{
			m_progress = progress;
			if (progress != null)
			{
				Logger.Debug ("UpdateCodeAndResources: {0}", progress);
			}
		}
	}

	private static string Text(State state)
	{
		switch (state)
		{
		case State.StateConfirmUpdateApk: return "a new version of the app is out, please update the app";
		case State.StateNetError: return "network error, please check the connection";
		case State.StateUpdateCode: return "updating code";
		// StateUpdateResource and any value outside the first three fall here.
		default: return "updating resources";
		}
	}

	private static string Progress()
	{
		// Rebuilt every frame from the helpers' counters. In other states it gives null, which
		// logs nothing but resets m_progress, so the next text is logged again.
		if (ms_state == State.StateUpdateCode)
		{
			CodePackHelper code = Singleton<CodePackHelper>.instance;
			return string.Format ("code files {0}/{1}", code.finish, code.total);
		}
		if (ms_state == State.StateUpdateResource)
		{
			ResPackHelper res = Singleton<ResPackHelper>.instance;
			return string.Format ("resource files {0}/{1}, {2}/{3} bytes", res.finish, res.total, res.finishSize, res.downLoadSize);
		}
		return null;
	}
}
