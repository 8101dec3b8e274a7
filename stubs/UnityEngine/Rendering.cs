// Stand-in for the Unity engine (UnityEngine): plain replacement so the client runs on .NET; not Unity's code.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode { Off, On }
}

namespace UnityEngine
{
	public enum RenderTextureFormat { ARGB32 = 0, Default = 7 }

	public class Camera : Behaviour
	{
		public float fieldOfView { get; set; } = 60f;
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;
		public RenderTexture targetTexture { get; set; }
		public int pixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
		public int pixelHeight => targetTexture != null ? targetTexture.height : Screen.height;
		public float aspect => (float)pixelWidth / Math.Max(1, pixelHeight);

		public static Camera main => GameObject.FindGameObjectsWithTag("MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.isActiveAndEnabled);

		// OpenGL-style camera space: the camera looks down -z
		public Matrix4x4 worldToCameraMatrix => Matrix4x4.Scale(new Vector3(1, 1, -1)) * Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse;
		public Matrix4x4 cameraToWorldMatrix => worldToCameraMatrix.inverse;
		public Matrix4x4 projectionMatrix
		{
			get
			{
				if (!orthographic) return Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);
				float h = orthographicSize, w = h * aspect;
				return Matrix4x4.Ortho(-w, w, -h, h, nearClipPlane, farClipPlane);
			}
		}

		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 v = worldToCameraMatrix.MultiplyPoint3x4(p);
			Vector4 c = projectionMatrix * new Vector4(v.x, v.y, v.z, 1);
			float w = Math.Abs(c.w) < 1e-12f ? 1e-12f : c.w;
			return new Vector3(c.x / w * 0.5f + 0.5f, c.y / w * 0.5f + 0.5f, -v.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 v = WorldToViewportPoint(p);
			return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
		}
		// z of the input is the distance in front of the camera, as in Unity
		public Vector3 ViewportToWorldPoint(Vector3 vp)
		{
			GetRay(vp, out Vector3 a, out Vector3 b);
			Matrix4x4 view = worldToCameraMatrix;
			float da = -view.MultiplyPoint3x4(a).z, db = -view.MultiplyPoint3x4(b).z;
			return Vector3.LerpUnclamped(a, b, Math.Abs(db - da) < 1e-12f ? 0 : (vp.z - da) / (db - da));
		}
		public Vector3 ScreenToViewportPoint(Vector3 p) => new Vector3(p.x / pixelWidth, p.y / pixelHeight, p.z);
		public Vector3 ScreenToWorldPoint(Vector3 p) => ViewportToWorldPoint(ScreenToViewportPoint(p));
		public Ray ViewportPointToRay(Vector3 vp) { GetRay(vp, out Vector3 a, out Vector3 b); return new Ray(a, b - a); }
		public Ray ScreenPointToRay(Vector3 p) => ViewportPointToRay(ScreenToViewportPoint(p));
		// near- and far-plane points under a viewport position
		void GetRay(Vector3 vp, out Vector3 near, out Vector3 far)
		{
			Matrix4x4 inv = (projectionMatrix * worldToCameraMatrix).inverse;
			float x = vp.x * 2f - 1f, y = vp.y * 2f - 1f;
			near = inv.MultiplyPoint(new Vector3(x, y, -1f));
			far = inv.MultiplyPoint(new Vector3(x, y, 1f));
		}
	}

	public static class GL
	{
		/// <summary>
		/// Returns the projection unchanged in this stub, whereas Unity converts it to the graphics
		/// API's conventions (such as reversed depth or a flipped y on some platforms), so results
		/// match only OpenGL-style output.
		/// </summary>
		public static Matrix4x4 GetGPUProjectionMatrix(Matrix4x4 proj, bool renderIntoTexture) => proj;
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();
		internal readonly HashSet<string> m_props = new HashSet<string> { "_Color", "_MainTex" };
		public static Shader Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			// Any non-empty name yields a shader, which is created and cached on first request,
			// whereas Unity returns null when no shader of that name exists.
			if (!s_shaders.TryGetValue(name, out Shader s) || IsNull(s)) s_shaders[name] = s = new Shader { name = name };
			return s;
		}
	}

	public class Material : Object
	{
		Shader m_shader;
		int m_queue = -1;
		Dictionary<string, object> m_values = new Dictionary<string, object>();
		public Material(Shader shader) { m_shader = shader; name = shader?.name ?? ""; }
		public Material(Material source)
		{
			m_shader = source.m_shader; m_queue = source.m_queue; name = source.name;
			m_values = new Dictionary<string, object>(source.m_values);
		}
		internal override Object CloneAsset() => new Material(this);
		public Shader shader { get => m_shader; set => m_shader = value; }
		/// <summary>
		/// An unset queue reads as a fixed 2000 here, whereas Unity reports the queue that the
		/// material's shader sets.
		/// </summary>
		public int renderQueue { get => m_queue >= 0 ? m_queue : 2000; set => m_queue = value; }
		public bool HasProperty(string n) => m_values.ContainsKey(n) || m_shader != null && m_shader.m_props.Contains(n);
		T Get<T>(string n, T def) => m_values.TryGetValue(n, out object v) && v is T t ? t : def;
		public void SetColor(string n, Color c) => m_values[n] = c;
		public Color GetColor(string n) => Get(n, Color.white);
		public void SetFloat(string n, float f) => m_values[n] = f;
		public float GetFloat(string n) => Get(n, 0f);
		public void SetInt(string n, int i) => m_values[n] = (float)i;
		public int GetInt(string n) => (int)Get(n, 0f);
		public void SetMatrix(string n, Matrix4x4 m) => m_values[n] = m;
		public Matrix4x4 GetMatrix(string n) => Get(n, Matrix4x4.identity);
		public void SetTexture(string n, Texture t) => m_values[n] = t;
		public Texture GetTexture(string n) => Get<Texture>(n, null);
		public void SetTextureOffset(string n, Vector2 v) => m_values[n + "_ST.offset"] = v;
		public Vector2 GetTextureOffset(string n) => Get(n + "_ST.offset", Vector2.zero);
		public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
		public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
		public Vector2 mainTextureOffset { get => GetTextureOffset("_MainTex"); set => SetTextureOffset("_MainTex", value); }
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}
	public sealed class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}
	public sealed class RenderTexture : Texture
	{
		static readonly List<RenderTexture> s_pool = new List<RenderTexture>();
		bool m_inUse;
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format = RenderTextureFormat.Default)
		{ this.width = width; this.height = height; this.depth = depth; this.format = format; }
		public int depth { get; set; }
		public RenderTextureFormat format { get; set; }
		public bool isPowerOfTwo { get; set; }
		/// <summary>
		/// Does nothing in this stub, whereas Unity frees the texture's GPU memory here.
		/// </summary>
		public void Release() { }
		public static RenderTexture GetTemporary(int w, int h, int depth = 0, RenderTextureFormat format = RenderTextureFormat.Default)
		{
			// The pool only grows: entries come back through ReleaseTemporary and are reused on an
			// exact size, depth and format match, but are never discarded, whereas Unity destroys
			// temporaries that stay unused for some frames.
			RenderTexture t = s_pool.FirstOrDefault(r => !r.m_inUse && !IsNull(r) && r.width == w && r.height == h && r.depth == depth && r.format == format);
			if (t == null) s_pool.Add(t = new RenderTexture(w, h, depth, format));
			t.m_inUse = true;
			return t;
		}
		public static void ReleaseTemporary(RenderTexture t) { if (t != null) t.m_inUse = false; }
	}
	public sealed class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Vector2 pivot { get; private set; }
		public static Sprite Create(Texture2D t, Rect r, Vector2 pivot) => new Sprite { texture = t, rect = r, pivot = Vector2.Scale(pivot, r.size), name = t?.name ?? "" };
	}

	public class Renderer : Component
	{
		Material[] m_shared = new Material[0];
		bool[] m_own = new bool[0];
		bool m_visible;
		public bool enabled { get; set; } = true;
		// tests flip visibility; the change is told to the object's behaviours like Unity's culling would
		public bool isVisible
		{
			get => m_visible;
			// Unity's isVisible is read-only; this setter exists only in the stub.
			set
			{
				if (m_visible == value) return;
				m_visible = value;
				foreach (Component c in gameObject.m_comps.ToArray())
					if (c is MonoBehaviour b && b.isActiveAndEnabled) Msg.Send(b, value ? "OnBecameVisible" : "OnBecameInvisible");
			}
		}
		internal override void OnCloned(Component original) { m_shared = (Material[])m_shared.Clone(); m_own = new bool[m_shared.Length]; m_visible = false; }
		public Material sharedMaterial { get => m_shared.Length > 0 ? m_shared[0] : null; set => sharedMaterials = new[] { value }; }
		public Material[] sharedMaterials { get => (Material[])m_shared.Clone(); set { m_shared = (Material[])(value ?? new Material[0]).Clone(); m_own = new bool[m_shared.Length]; } }
		Material Own(int i)
		{
			if (!m_own[i] && m_shared[i] != null)
			{
				m_shared[i] = new Material(m_shared[i]) { name = m_shared[i].name + " (Instance)" };
				m_own[i] = true;
			}
			return m_shared[i];
		}
		public Material material
		{
			get => m_shared.Length > 0 ? Own(0) : null;
			set { if (m_shared.Length == 0) sharedMaterial = value; m_shared[0] = value; m_own[0] = true; }
		}
		public Material[] materials
		{
			get { for (int i = 0; i < m_shared.Length; i++) Own(i); return (Material[])m_shared.Clone(); }
			set { sharedMaterials = value; for (int i = 0; i < m_own.Length; i++) m_own[i] = true; }
		}
	}
	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }

	public class Projector : Behaviour
	{
		public Material material { get; set; }
	}
}
