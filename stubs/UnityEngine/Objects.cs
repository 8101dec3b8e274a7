// Stand-in for the Unity engine (UnityEngine): plain replacement so the client runs on .NET; not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public enum HideFlags { None = 0, DontSave = 52 }

	public class Object
	{
		static int s_nextId;
		internal int m_id = ++s_nextId;
		internal bool m_destroyed;
		string m_name = "";
		internal static readonly List<Object> s_destroyQueue = new List<Object>();

		public virtual string name { get => m_name; set => m_name = value ?? ""; }
		public HideFlags hideFlags { get; set; }
		public int GetInstanceID() => m_id;
		public override string ToString() => name + " (" + GetType().FullName + ")";
		public override int GetHashCode() => m_id;
		public override bool Equals(object o) => o is Object u ? ReferenceEquals(this, u) || (IsNull(this) && IsNull(u)) : o == null && m_destroyed;
		internal static bool IsNull(Object o) => ReferenceEquals(o, null) || o.m_destroyed;
		public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || (IsNull(a) && IsNull(b));
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => !IsNull(o);

		public static void Destroy(Object o) { if (!IsNull(o)) s_destroyQueue.Add(o); }
		public static void DestroyImmediate(Object o) => DestroyImmediate(o, false);
		/// <summary>
		/// allowDestroyingAssets is ignored, so asset objects are destroyed either way. Unity
		/// refuses to destroy an asset and logs an error unless the flag is true.
		/// </summary>
		public static void DestroyImmediate(Object o, bool allowDestroyingAssets)
		{
			if (IsNull(o)) return;
			if (o is GameObject go) go.DestroyTree();
			else if (o is Transform t) Debug.LogError("Destroying the transform component is not permitted; destroy the GameObject instead (" + t.name + ")");
			else if (o is Component c) c.gameObject.RemoveComponent(c);
			else o.OnDestroyAsset();
		}
		internal virtual void OnDestroyAsset() => m_destroyed = true;
		public static void DontDestroyOnLoad(Object o)
		{
			GameObject go = o as GameObject ?? (o as Component)?.gameObject;
			// For a child object this marks its root, so the whole hierarchy survives scene loads.
			// Unity accepts only root GameObjects, or components on them, and only warns for a
			// child.
			if (!IsNull(go)) go.transform.root.gameObject.m_dontDestroy = true;
		}

		public static Object Instantiate(Object original) => Instantiate(original, null, false);
		public static Object Instantiate(Object original, Transform parent) => Instantiate(original, parent, false);
		public static Object Instantiate(Object original, Transform parent, bool worldPositionStays)
		{
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			if (src == null)
			{
				Object c = original.CloneAsset();
				c.m_id = ++s_nextId; c.m_destroyed = false; c.name = original.name + "(Clone)";
				return c;
			}
			var map = new Dictionary<Object, Object>();
			GameObject copy = src.CloneTree(map);
			copy.name = src.name + "(Clone)";
			// Clones start from MemberwiseClone, so every field is carried over, including private
			// non-serialized ones, and Dictionary and HashSet fields get copies of their contents.
			// Unity copies only serialized fields; other fields keep the values set by the
			// constructor and field initializers.
			foreach (var kv in map) if (kv.Value is Component cc && !(cc is Transform)) RemapFields(cc, map);
			copy.transform.SetParent(parent, worldPositionStays);
			copy.Activate();
			return original is Component oc ? (Object)map[oc] : copy;
		}
		public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
		public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiate(original, parent, false);

		internal virtual Object CloneAsset() => (Object)MemberwiseClone();
		internal Object RawClone() => (Object)MemberwiseClone();
		internal static int NextId() => ++s_nextId;

		static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();
		static FieldInfo[] FieldsOf(Type t)
		{
			if (s_fields.TryGetValue(t, out var f)) return f;
			var list = new List<FieldInfo>();
			for (Type b = t; b != null && b != typeof(Object) && b != typeof(object); b = b.BaseType)
				list.AddRange(b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
			return s_fields[t] = list.ToArray();
		}
		// copies got MemberwiseClone'd fields: references into the copied tree go to the copies, collections and
		// [Serializable] objects get copies of their own, UnityEvents start without runtime listeners (as in Unity)
		static readonly MethodInfo s_clone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
		static void RemapFields(object o, Dictionary<Object, Object> map, int depth = 0)
		{
			foreach (FieldInfo f in FieldsOf(o.GetType())) if (!f.FieldType.IsValueType) f.SetValue(o, Copy(f.GetValue(o), map, depth));
		}
		static object Copy(object v, Dictionary<Object, Object> map, int depth)
		{
			if (v is Object u) return map.TryGetValue(u, out var m) ? m : u;
			if (v == null || v is string || v is Delegate || v.GetType().IsValueType || depth > 8) return v;
			Type t = v.GetType();
			if (v is Array a)
			{
				Array c = (Array)a.Clone();
				if (!t.GetElementType().IsValueType) for (int i = 0; i < c.Length; i++) c.SetValue(Copy(c.GetValue(i), map, depth + 1), i);
				return c;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList c = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v) c.Add(Copy(e, map, depth + 1));
				return c;
			}
			if (t.IsGenericType && (t.GetGenericTypeDefinition() == typeof(Dictionary<,>) || t.GetGenericTypeDefinition() == typeof(HashSet<>))) return Activator.CreateInstance(t, v);
			if (v is Events.UnityEventBase) return Activator.CreateInstance(t);
			if (t.GetCustomAttribute<SerializableAttribute>() == null || t.Namespace != null && t.Namespace.StartsWith("System")) return v;
			object k = s_clone.Invoke(v, null);
			RemapFields(k, map, depth + 1);
			return k;
		}

		public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
		public static Object[] FindObjectsOfType(Type t)
		{
			var r = new List<Object>();
			foreach (GameObject go in GameObject.s_all.ToArray())
			{
				if (go.m_destroyed || !go.activeInHierarchy) continue;
				if (t.IsInstanceOfType(go)) r.Add(go);
				foreach (Component c in go.m_comps) if (t.IsInstanceOfType(c)) r.Add(c);
			}
			return r.ToArray();
		}
	}

	public sealed class GameObject : Object
	{
		internal static readonly List<GameObject> s_all = new List<GameObject>();
		internal readonly List<Component> m_comps = new List<Component>();
		internal bool m_activeSelf = true, m_asset, m_dontDestroy, m_dying;
		Transform m_transform;
		public int layer { get; set; }
		/// <summary>
		/// Any string is accepted as a tag here. Unity throws when a tag that is not defined in the
		/// project is assigned.
		/// </summary>
		public string tag { get; set; } = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, null) { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			bool rect = components != null && components.Any(t => t == typeof(RectTransform));
			m_transform = (Transform)Component.Create(rect ? typeof(RectTransform) : typeof(Transform), this);
			m_comps.Add(m_transform);
			s_all.Add(this);
			if (components != null) foreach (Type t in components) if (t != typeof(RectTransform) && t != typeof(Transform)) AddComponent(t);
		}
		// inactive and without messages (prefab/bundle/clone construction)
		internal GameObject(bool rect, string name)
		{
			this.name = name;
			m_activeSelf = false;
			m_transform = (Transform)Component.Create(rect ? typeof(RectTransform) : typeof(Transform), this);
			m_comps.Add(m_transform);
			s_all.Add(this);
		}

		public GameObject gameObject => this;
		public Transform transform => m_transform;
		public bool activeSelf => m_activeSelf;
		public bool activeInHierarchy => !m_destroyed && m_activeSelf && (m_transform.m_parent != null ? m_transform.m_parent.gameObject.activeInHierarchy : !m_asset);
		public void SetActive(bool value)
		{
			if (m_destroyed || m_activeSelf == value) return;
			m_activeSelf = value;
			Activate();
		}

		// brings behaviours of the subtree in line with activeInHierarchy (Awake/OnEnable/OnDisable)
		internal void Activate()
		{
			if (m_destroyed) return;
			foreach (Component c in m_comps.ToArray()) if (c is Behaviour b) b.Sync();
			foreach (Transform t in m_transform.m_children.ToArray()) if (t.m_parent == m_transform) t.gameObject.Activate();
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type t)
		{
			if (m_destroyed) return null;
			if (t == typeof(RectTransform))
			{
				if (m_transform is RectTransform) return m_transform;
				var rt = (RectTransform)Component.Create(t, this);
				rt.TakeOver(m_transform);
				m_comps[0] = m_transform = rt;
				return rt;
			}
			if (t == typeof(Transform)) return m_transform;
			Component c = Component.Create(t, this);
			m_comps.Add(c);
			if (c is Behaviour b) b.Sync();
			return c;
		}
		internal Component AddRaw(Type t)
		{
			Component c = Component.Create(t, this);
			m_comps.Add(c);
			return c;
		}

		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
		public Component GetComponent(Type t) { foreach (Component c in m_comps) if (t.IsInstanceOfType(c)) return c; return null; }
		public T[] GetComponents<T>() => m_comps.OfType<T>().ToArray();
		public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
		public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
		public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
		public T[] GetComponentsInChildren<T>(bool includeInactive) => GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
		public Component[] GetComponentsInChildren(Type t, bool includeInactive = false)
		{
			var r = new List<Component>();
			Collect(t, includeInactive, r);
			return r.ToArray();
		}
		void Collect(Type t, bool inactive, List<Component> r)
		{
			if (!inactive && !m_activeSelf) return;
			foreach (Component c in m_comps) if (t.IsInstanceOfType(c)) r.Add(c);
			foreach (Transform ch in m_transform.m_children) ch.gameObject.Collect(t, inactive, r);
		}
		public T GetComponentInParent<T>() => (T)(object)GetComponentInParent(typeof(T));
		public Component GetComponentInParent(Type t)
		{
			// This walks every ancestor whether active or not. Unity's GetComponentInParent
			// without includeInactive skips components on inactive GameObjects.
			for (Transform p = m_transform; p != null; p = p.m_parent) { Component c = p.gameObject.GetComponent(t); if (c != null) return c; }
			return null;
		}

		public static GameObject FindWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
		/// <summary>
		/// A tag that is not defined just gives an empty array here, and FindWithTag gives null.
		/// Unity throws a UnityException for an undefined tag.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag) => s_all.Where(g => !g.m_destroyed && g.tag == tag && g.activeInHierarchy).ToArray();
		internal void RemoveComponent(Component c)
		{
			if (c.m_destroyed) return;
			if (c is Behaviour b) b.Shut();
			m_comps.RemoveAll(x => ReferenceEquals(x, c));
			c.m_destroyed = true;
		}
		internal void DestroyTree()
		{
			if (m_destroyed || m_dying) return;
			var all = new List<GameObject>();
			Gather(all);
			foreach (GameObject g in all) g.m_dying = true;
			foreach (GameObject g in all) foreach (Component c in g.m_comps.ToArray()) if (c is Behaviour b && b.m_live) { b.m_live = false; Msg.Send(b, "OnDisable"); }
			foreach (GameObject g in all) foreach (Component c in g.m_comps.ToArray()) if (c is Behaviour b) b.Shut();
			m_transform.Unlink();
			foreach (GameObject g in all) { foreach (Component c in g.m_comps) c.m_destroyed = true; g.m_destroyed = true; }
			s_all.RemoveAll(g => g.m_destroyed);
		}
		void Gather(List<GameObject> r) { r.Add(this); foreach (Transform t in m_transform.m_children) t.gameObject.Gather(r); }

		internal GameObject CloneTree(Dictionary<Object, Object> map)
		{
			GameObject g = new GameObject(m_transform is RectTransform, name);
			map[this] = g;
			g.m_activeSelf = m_activeSelf; g.layer = layer; g.tag = tag;
			map[m_transform] = g.m_transform;
			g.m_transform.CopyFrom(m_transform);
			foreach (Component c in m_comps)
			{
				if (c is Transform) continue;
				Component k = (Component)c.RawClone();
				k.m_id = Object.NextId(); k.m_gameObject = g; k.m_destroyed = false;
				k.OnCloned(c);
				g.m_comps.Add(k);
				map[c] = k;
			}
			foreach (Transform ch in m_transform.m_children)
			{
				GameObject cg = ch.gameObject.CloneTree(map);
				cg.m_transform.m_parent = g.m_transform;
				g.m_transform.m_children.Add(cg.m_transform);
			}
			return g;
		}
	}

	public class Component : Object
	{
		[ThreadStatic] static GameObject s_owner;
		internal GameObject m_gameObject;
		protected Component() { m_gameObject = s_owner; }
		internal static Component Create(Type t, GameObject owner)
		{
			GameObject prev = s_owner;
			s_owner = owner;
			try { var c = (Component)Activator.CreateInstance(t, true); c.m_gameObject = owner; return c; }
			finally { s_owner = prev; }
		}
		internal virtual void OnCloned(Component original) { }
		public GameObject gameObject => m_gameObject;
		public Transform transform => m_gameObject?.transform;
		public override string name { get => m_gameObject?.name; set { if (m_gameObject != null) m_gameObject.name = value; } }
		public T GetComponent<T>() => m_gameObject.GetComponent<T>();
		public Component GetComponent(Type t) => m_gameObject.GetComponent(t);
		public T[] GetComponents<T>() => m_gameObject.GetComponents<T>();
		public T GetComponentInChildren<T>() => m_gameObject.GetComponentInChildren<T>();
		public T GetComponentInChildren<T>(bool includeInactive) => m_gameObject.GetComponentInChildren<T>(includeInactive);
		public T[] GetComponentsInChildren<T>() => m_gameObject.GetComponentsInChildren<T>();
		public T[] GetComponentsInChildren<T>(bool includeInactive) => m_gameObject.GetComponentsInChildren<T>(includeInactive);
		public T GetComponentInParent<T>() => m_gameObject.GetComponentInParent<T>();
	}

	public class Behaviour : Component
	{
		internal bool m_enabled = true, m_live, m_awoken, m_started;
		public bool enabled
		{
			get => m_enabled;
			set { if (m_enabled == value) return; m_enabled = value; Sync(); }
		}
		public bool isActiveAndEnabled => m_live && !m_destroyed;
		internal virtual void Sync()
		{
			if (m_destroyed || m_gameObject == null) return;
			bool act = m_gameObject.activeInHierarchy;
			if (act && !m_awoken)
			{
				m_awoken = true;
				if (this is MonoBehaviour mb) { MonoBehaviour.s_all.Add(mb); Msg.Send(mb, "Awake"); }
				if (m_destroyed) return;
				act = m_gameObject.activeInHierarchy;
			}
			bool run = act && m_enabled;
			if (run == m_live) return;
			m_live = run;
			if (!act && this is MonoBehaviour m) m.StopAllCoroutines();
			if (run) { if (!m_started && this is MonoBehaviour) MonoBehaviour.s_startQueue.Add(this); Msg.Send(this, "OnEnable"); OnLive(true); }
			else { Msg.Send(this, "OnDisable"); OnLive(false); }
		}
		internal virtual void OnLive(bool on) { }
		internal void Shut()
		{
			if (m_destroyed) return;
			if (m_live) { m_live = false; Msg.Send(this, "OnDisable"); OnLive(false); }
			if (this is MonoBehaviour mb) { mb.StopAllCoroutines(); mb.CancelInvoke(); if (m_awoken) Msg.Send(mb, "OnDestroy"); }
			m_destroyed = true;
		}
		internal override void OnCloned(Component original) { m_live = m_awoken = m_started = false; }
	}

	public class YieldInstruction { }
	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() => keepWaiting;
		public void Reset() { }
	}
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_seconds;
		public WaitForSeconds(float seconds) { m_seconds = seconds; }
	}
	public class AsyncOperation : YieldInstruction
	{
		/// <summary>
		/// This starts as true, so a coroutine yielding an operation resumes on the next frame.
		/// Unity's operations report false until their work finishes.
		/// </summary>
		public bool isDone { get; internal set; } = true;
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_owner;
		internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
		internal object m_wait;
		internal double m_until;
		internal bool m_done;
		internal static readonly List<Coroutine> s_running = new List<Coroutine>();

		internal bool Ready => m_wait switch
		{
			WaitForSeconds _ => Time.s_time + 1e-6 >= m_until,
			Coroutine c => c.m_done,
			CustomYieldInstruction y => !y.keepWaiting,
			AsyncOperation a => a.isDone,
			_ => true,
		};
		// runs the routine up to its next yield
		internal void Step()
		{
			while (!m_done)
			{
				IEnumerator top = m_stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); m_done = true; return; }
				if (m_done) return;
				if (!more) { m_stack.Pop(); m_done = m_stack.Count == 0; continue; }
				m_wait = top.Current;
				if (m_wait is IEnumerator ie && !(m_wait is CustomYieldInstruction)) { m_stack.Push(ie); continue; }
				if (m_wait is WaitForSeconds ws) m_until = Time.s_time + ws.m_seconds;
				return;
			}
		}
		internal static void RunAll()
		{
			foreach (Coroutine c in s_running.ToArray())
			{
				if (c.m_done) continue;
				if (Object.IsNull(c.m_owner) || !c.m_owner.gameObject.activeInHierarchy) { c.m_done = true; continue; }
				if (c.Ready) c.Step();
			}
			s_running.RemoveAll(c => c.m_done);
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal static readonly List<MonoBehaviour> s_all = new List<MonoBehaviour>();
		internal static readonly List<Behaviour> s_startQueue = new List<Behaviour>();
		internal static readonly List<(MonoBehaviour b, string m, double at)> s_invokes = new List<(MonoBehaviour, string, double)>();

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (m_destroyed || !gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { m_owner = this };
			c.m_stack.Push(routine);
			c.Step();
			if (!c.m_done) Coroutine.s_running.Add(c);
			return c;
		}
		public void StopCoroutine(Coroutine c) { if (c != null && c.m_owner == this) c.m_done = true; }
		public void StopCoroutine(IEnumerator e) { foreach (Coroutine c in Coroutine.s_running) if (c.m_owner == this && c.m_stack.Contains(e)) c.m_done = true; }
		public void StopAllCoroutines() { foreach (Coroutine c in Coroutine.s_running) if (c.m_owner == this) c.m_done = true; }

		public void Invoke(string method, float time) => s_invokes.Add((this, method, Time.s_time + time));
		public void CancelInvoke() => s_invokes.RemoveAll(i => i.b == this);
		public void CancelInvoke(string method) => s_invokes.RemoveAll(i => i.b == this && i.m == method);
		public bool IsInvoking() => s_invokes.Any(i => i.b == this);
		public bool IsInvoking(string method) => s_invokes.Any(i => i.b == this && i.m == method);
		internal static void RunInvokes()
		{
			double now = Time.s_time + 1e-6;
			foreach (var inv in s_invokes.Where(i => i.at <= now).ToArray())
				if (s_invokes.Remove(inv) && !IsNull(inv.b) && inv.b.gameObject.activeInHierarchy) Msg.Send(inv.b, inv.m);
		}
	}

	// Unity messages, found by reflection and cached per type
	internal static class Msg
	{
		static readonly Dictionary<(Type, string), MethodInfo> s_cache = new Dictionary<(Type, string), MethodInfo>();
		internal static MethodInfo Find(Type t, string name)
		{
			if (s_cache.TryGetValue((t, name), out var m)) return m;
			for (Type b = t; b != null && b != typeof(MonoBehaviour) && b != typeof(Behaviour) && b != typeof(Component) && m == null; b = b.BaseType)
				m = b.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethodDefinition).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
			return s_cache[(t, name)] = m;
		}
		internal static bool Has(Object o, string name) => Find(o.GetType(), name) != null;
		// exceptions are logged and the caller goes on, as in Unity; a returned IEnumerator runs as a coroutine
		internal static void Send(Behaviour b, string name, object arg = null)
		{
			MethodInfo m = Find(b.GetType(), name);
			if (m == null) return;
			object r = null;
			try { r = m.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { arg }); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			if (r is IEnumerator e2 && b is MonoBehaviour mb && !mb.m_destroyed && mb.gameObject.activeInHierarchy) mb.StartCoroutine(e2);
		}
	}
}
