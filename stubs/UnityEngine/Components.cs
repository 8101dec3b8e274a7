// Stand-in for the Unity engine (UnityEngine): plain replacement so the client runs on .NET; not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public abstract class UnityEventBase { }
	public class UnityEvent : UnityEventBase
	{
		readonly List<UnityAction> m_calls = new List<UnityAction>();
		public void AddListener(UnityAction a) => m_calls.Add(a);
		public void RemoveListener(UnityAction a) => m_calls.Remove(a);
		public void Invoke() { foreach (UnityAction a in m_calls.ToArray()) a(); }
	}
	public class UnityEvent<T0> : UnityEventBase
	{
		readonly List<UnityAction<T0>> m_calls = new List<UnityAction<T0>>();
		public void AddListener(UnityAction<T0> a) => m_calls.Add(a);
		public void RemoveListener(UnityAction<T0> a) => m_calls.Remove(a);
		public void Invoke(T0 v) { foreach (UnityAction<T0> a in m_calls.ToArray()) a(v); }
	}
}

namespace UnityEngine
{
	public class SerializeField : Attribute { }
	/// <summary>
	/// The types given are ignored here; Unity adds the required components when the marked
	/// component is added.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute { public RequireComponent(Type t) { } public RequireComponent(Type a, Type b) { } }
	public class AddComponentMenu : Attribute { public AddComponentMenu(string m) { } }
	public class ExecuteInEditMode : Attribute { }

	public sealed class AudioSource : Behaviour
	{
		double m_start = double.NaN;
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;
		public AudioClip clip { get; set; }
		// plays for the clip's length (or forever when looping) from Play
		public bool isPlaying => !double.IsNaN(m_start) && clip != null && isActiveAndEnabled && (loop || Time.s_time - m_start < clip.length);
		public void Play() { if (isActiveAndEnabled) m_start = Time.s_time; }
		public void Stop() => m_start = double.NaN;
		internal override void OnLive(bool on)
		{
			if (on && playOnAwake && clip != null && double.IsNaN(m_start)) m_start = Time.s_time;
			if (!on) m_start = double.NaN;
		}
	}

	public struct AnimatorStateInfo
	{
		internal int m_hash; internal float m_time;
		public bool IsName(string n) => Animator.StringToHash(n) == m_hash;
		public float normalizedTime => m_time;
	}

	// knows its controller's state names (set by tests; the first is the default state), each one second long
	public class Animator : Behaviour
	{
		List<int> m_states = new List<int>();
		int m_current;
		double m_since;
		public float speed { get; set; } = 1f;
		public void SetStates(params string[] names) { m_states = names.Select(StringToHash).ToList(); Rebind(); }
		public static int StringToHash(string name)
		{
			uint h = 2166136261;
			foreach (char c in name ?? "") h = (h ^ c) * 16777619;
			return (int)h;
		}
		public bool HasState(int layer, int hash) => layer == 0 && m_states.Contains(hash);
		/// <summary>
		/// The fade and layer are ignored and the state changes at once, with m_since set back so
		/// that GetCurrentAnimatorStateInfo reports normalizedTime right away; Unity blends into
		/// the new state over the fade.
		/// </summary>
		public void CrossFade(string state, float fade, int layer = -1, float normalizedTime = 0f)
		{
			int h = StringToHash(state);
			if (!m_states.Contains(h)) { Debug.LogWarning("Animator.GotoState: State could not be found"); return; }
			m_current = h; m_since = Time.s_time - normalizedTime / Math.Max(speed, 1e-6f);
		}
		public void Rebind() { m_current = m_states.FirstOrDefault(); m_since = Time.s_time; }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) => new AnimatorStateInfo { m_hash = m_current, m_time = (float)(Time.s_time - m_since) * speed };
		internal override void OnCloned(Component original) { base.OnCloned(original); m_states = new List<int>(m_states); }
	}

	public sealed class AnimationClip : Object { }
	public sealed class AnimationState
	{
		public string name { get; internal set; }
		public float speed { get; set; } = 1f;
	}
	// legacy animation: named states, one playing
	public sealed class Animation : Behaviour
	{
		Dictionary<string, AnimationState> m_states = new Dictionary<string, AnimationState>();
		string m_playing;
		public AnimationState this[string name] => m_states.TryGetValue(name, out var s) ? s : null;
		public void AddClip(AnimationClip c, string name) => m_states[name] = new AnimationState { name = name };
		public bool Play(string name)
		{
			if (!m_states.ContainsKey(name)) return false;
			m_playing = name;
			return true;
		}
		/// <summary>
		/// The fade length is ignored, and a state counts as playing until another is played, since
		/// this stub has no clip lengths; Unity's Animation blends over the fade and stops a clip
		/// that has ended.
		/// </summary>
		public void CrossFade(string name, float fade = 0.3f) => Play(name);
		public bool IsPlaying(string name) => m_playing == name;
		internal override void OnCloned(Component original)
		{
			base.OnCloned(original);
			m_states = m_states.ToDictionary(kv => kv.Key, kv => new AnimationState { name = kv.Value.name, speed = kv.Value.speed });
			m_playing = null;
		}
	}

	public struct Keyframe
	{
		public float time, value, inTangent, outTangent;
		public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = outTangent = 0; }
		public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
	}
	public class AnimationCurve
	{
		public Keyframe[] keys;
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; }
		public static AnimationCurve Linear(float t0, float v0, float t1, float v1)
		{
			float s = t1 == t0 ? 0 : (v1 - v0) / (t1 - t0);
			return new AnimationCurve(new Keyframe(t0, v0, 0, s), new Keyframe(t1, v1, s, 0));
		}
		// cubic Hermite between keys, clamped outside
		public float Evaluate(float t)
		{
			if (keys.Length == 0) return 0;
			if (t <= keys[0].time) return keys[0].value;
			Keyframe last = keys[keys.Length - 1];
			if (t >= last.time) return last.value;
			for (int i = 0; i < keys.Length - 1; i++)
			{
				Keyframe a = keys[i], b = keys[i + 1];
				if (t > b.time) continue;
				float dt = b.time - a.time, u = (t - a.time) / dt, u2 = u * u, u3 = u2 * u;
				return (2 * u3 - 3 * u2 + 1) * a.value + (u3 - 2 * u2 + u) * dt * a.outTangent + (-2 * u3 + 3 * u2) * b.value + (u3 - u2) * dt * b.inTangent;
			}
			return last.value;
		}
	}

	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public float distance { get; set; }
		public Collider collider { get; set; }
		public Transform transform => collider != null ? collider.transform : null;
	}
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		/// <summary>
		/// Only BoxCollider gives hits in this stub, so other collider types never hit, whereas
		/// Unity raycasts against every collider shape.
		/// </summary>
		public virtual bool Raycast(Ray ray, out RaycastHit hit, float maxDistance) { hit = default; return false; }
	}
	public sealed class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
		// the ray is taken into the collider's space, where the box is axis aligned
		public override bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
		{
			hit = default;
			if (!enabled || !gameObject.activeInHierarchy) return false;
			Transform t = transform;
			Vector3 o = t.InverseTransformPoint(ray.origin), d = t.InverseTransformPoint(ray.origin + ray.direction) - o;
			if (!new Bounds(center, size).IntersectRay(new Ray(o, d), out float ld) || d.sqrMagnitude < 1e-20f) return false;
			Vector3 lp = o + d.normalized * ld, wp = t.TransformPoint(lp);
			float dist = Vector3.Distance(ray.origin, wp);
			if (dist > maxDistance) return false;
			hit = new RaycastHit { point = wp, distance = dist, collider = this };
			return true;
		}
	}
	public static class Physics
	{
		public const int DefaultRaycastLayers = ~4, IgnoreRaycastLayer = 4, AllLayers = -1;
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			var hits = new List<RaycastHit>();
			foreach (GameObject go in GameObject.s_all.ToArray())
			{
				if (go.m_destroyed || (layerMask & (1 << go.layer)) == 0 || !go.activeInHierarchy) continue;
				foreach (Component c in go.m_comps)
					if (c is Collider col && col.enabled && col.Raycast(ray, out RaycastHit h, maxDistance)) hits.Add(h);
			}
			// Hits come back nearest first here; Unity's RaycastAll gives them in no set order.
			return hits.OrderBy(h => h.distance).ToArray();
		}
		public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit[] all = RaycastAll(ray, maxDistance, layerMask);
			hit = all.FirstOrDefault();
			return all.Length > 0;
		}
	}
	public class Collider2D : Component
	{
		public bool enabled { get; set; } = true;
	}
	public sealed class PolygonCollider2D : Collider2D
	{
		Vector2[] m_points = { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) };
		public Vector2[] points { get => (Vector2[])m_points.Clone(); set => m_points = (Vector2[])(value ?? new Vector2[0]).Clone(); }
		// even-odd rule in the collider's local plane
		public bool OverlapPoint(Vector2 world)
		{
			if (!enabled || !gameObject.activeInHierarchy) return false;
			Vector2 p = transform.InverseTransformPoint(world);
			bool inside = false;
			for (int i = 0, j = m_points.Length - 1; i < m_points.Length; j = i++)
			{
				Vector2 a = m_points[i], b = m_points[j];
				if ((a.y > p.y) != (b.y > p.y) && p.x < (b.x - a.x) * (p.y - a.y) / (b.y - a.y) + a.x) inside = !inside;
			}
			return inside;
		}
	}
}
