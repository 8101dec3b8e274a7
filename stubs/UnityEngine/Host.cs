// Stand-in for the Unity engine (UnityEngine): plain replacement so the client runs on .NET; not Unity's code.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace UnityEngine
{
	// drives the stand-in engine: the host program or a test calls Frame like Unity's player loop
	public static class Host
	{
		public static void Reset()
		{
			foreach (GameObject go in GameObject.s_all.ToArray())
			{
				foreach (Component c in go.m_comps) c.m_destroyed = true;
				go.m_destroyed = true;
			}
			GameObject.s_all.Clear();
			MonoBehaviour.s_all.Clear(); MonoBehaviour.s_startQueue.Clear(); MonoBehaviour.s_invokes.Clear();
			Coroutine.s_running.Clear(); Object.s_destroyQueue.Clear();
			Scenes.Reset(); AssetBundle.s_loaded.Clear();
			Input.SetTouches();
			Application.quitRequested = false;
			Time.s_time = 0; Time.deltaTime = 0; Time.frameCount = 0;
			PlayerPrefs.s_data = null;
		}

		public static void Frame(float dt = 0.025f)
		{
			Time.deltaTime = dt; Time.s_time += dt; Time.frameCount++;
			MonoBehaviour.s_all.RemoveAll(b => b.m_destroyed);
			foreach (Behaviour b in MonoBehaviour.s_startQueue.ToArray())
			{
				if (b.m_destroyed) { MonoBehaviour.s_startQueue.Remove(b); continue; }
				if (!b.m_live || b.m_started) continue;
				b.m_started = true;
				MonoBehaviour.s_startQueue.Remove(b);
				Msg.Send(b, "Start");
			}
			MonoBehaviour[] all = MonoBehaviour.s_all.ToArray();
			Each(all, "FixedUpdate");
			Each(all, "Update");
			Coroutine.RunAll();
			MonoBehaviour.RunInvokes();
			Each(all, "LateUpdate");
			Object[] due = Object.s_destroyQueue.ToArray();
			Object.s_destroyQueue.Clear();
			foreach (Object o in due) Object.DestroyImmediate(o);
			Scenes.EndOfFrame();
		}
		static void Each(MonoBehaviour[] all, string msg)
		{
			foreach (MonoBehaviour b in all)
				if (b.m_live && b.m_started && !b.m_destroyed && Msg.Has(b, msg)) Msg.Send(b, msg);
		}

		public static void RunFrames(int n, float dt = 0.025f) { for (int i = 0; i < n; i++) Frame(dt); }
		public static bool RunUntil(Func<bool> done, int maxFrames = 4000, float dt = 0.025f)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (done()) return true;
				Frame(dt);
				Thread.Sleep(1);
			}
			return done();
		}
		public static void Quit()
		{
			foreach (MonoBehaviour b in MonoBehaviour.s_all.ToArray()) if (!b.m_destroyed) Msg.Send(b, "OnApplicationQuit");
		}
	}

	// scene bookkeeping behind SceneManagement.SceneManager
	internal static class Scenes
	{
		internal static string s_active = "";
		internal static int s_index;
		internal static string s_pending;
		internal static readonly List<string> s_known = new List<string>();
		internal static void Reset() { s_active = ""; s_index = 0; s_pending = null; s_known.Clear(); }
		internal static bool Known(string n) => AssetBundle.s_loaded.Any(b => b.m_scenes.Any(s => string.Equals(s, n, StringComparison.OrdinalIgnoreCase))) || s_known.Contains(n);
		internal static void EndOfFrame()
		{
			if (s_pending == null) return;
			string n = s_pending; s_pending = null;
			foreach (GameObject go in GameObject.s_all.ToArray())
				if (!go.m_destroyed && go.transform.m_parent == null && !go.m_asset && !go.m_dontDestroy) go.DestroyTree();
			s_active = n; s_index++;
			// Passes the count of scene loads since Reset, starting at 1. Unity's OnLevelWasLoaded
			// receives the build index of the loaded scene instead.
			foreach (MonoBehaviour b in MonoBehaviour.s_all.ToArray()) if (!b.m_destroyed && b.m_awoken) Msg.Send(b, "OnLevelWasLoaded", s_index);
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		internal string m_name;
		public string name => m_name;
	}
	public static class SceneManager
	{
		public static Scene GetActiveScene() => new Scene { m_name = Scenes.s_active };
		public static void LoadScene(string name)
		{
			if (!Scenes.Known(name)) { Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded."); return; }
			Scenes.s_pending = name;
		}
	}
}
