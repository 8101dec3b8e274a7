// Stand-in for the Unity engine (UnityEngine): plain replacement so the client runs on .NET; not Unity's code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWW : CustomYieldInstruction, IDisposable
	{
		/// <summary>
		/// Every request here gives up after ten seconds and reports "Request timeout"; Unity's WWW
		/// sets no such time limit of its own.
		/// </summary>
		static readonly HttpClient s_http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		readonly string m_url;
		volatile bool m_done;
		byte[] m_bytes;
		string m_error;
		AssetBundle m_bundle;
		bool m_bundleRead;

		public WWW(string url)
		{
			m_url = url;
			Task.Run(Fetch);
		}
		async Task Fetch()
		{
			try
			{
				if (m_url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || m_url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
				{
					using (HttpResponseMessage r = await s_http.GetAsync(m_url))
					{
						byte[] b = await r.Content.ReadAsByteArrayAsync();
						if (r.IsSuccessStatusCode) m_bytes = b;
						else m_error = (int)r.StatusCode + " " + r.ReasonPhrase;
					}
				}
				else
				{
					string path = m_url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? Uri.UnescapeDataString(m_url.Substring(7)) : m_url;
					m_bytes = File.ReadAllBytes(path);
				}
			}
			catch (Exception e) { m_error = e is TaskCanceledException ? "Request timeout" : e.Message; }
			finally { m_done = true; }
		}
		public bool isDone => m_done;
		public override bool keepWaiting => !m_done;
		/// <summary>
		/// Progress jumps from 0 straight to 1 when the fetch ends; Unity's WWW reports download
		/// progress in between.
		/// </summary>
		public float progress => m_done ? 1f : 0f;
		public string error => m_done ? m_error : null;
		public byte[] bytes => m_done && m_error == null && m_bytes != null ? m_bytes : new byte[0];
		public string text => Bundles.Utf8(bytes);
		public AssetBundle assetBundle
		{
			get
			{
				if (!m_done || m_error != null) return null;
				if (!m_bundleRead) { m_bundleRead = true; m_bundle = AssetBundle.LoadFromMemory(m_bytes); }
				return m_bundle;
			}
		}
		public void Dispose() { m_bytes = null; }
	}

	public sealed class AudioClip : Object
	{
		public float length { get; internal set; }
	}

	public sealed class AssetBundle : Object
	{
		internal static readonly List<AssetBundle> s_loaded = new List<AssetBundle>();
		internal readonly List<Object> m_assets = new List<Object>();
		internal readonly List<string> m_scenes = new List<string>();

		/// <summary>
		/// Bundle data here is a JSON document with "assets" and "scenes" lists, not Unity's binary
		/// bundle format; a document that fails to parse logs an error and gives null.
		/// </summary>
		internal static AssetBundle LoadFromMemory(byte[] data)
		{
			AssetBundle b = new AssetBundle();
			try
			{
				using (JsonDocument doc = JsonDocument.Parse(data))
				{
					JsonElement root = doc.RootElement;
					if (root.TryGetProperty("assets", out JsonElement assets))
						foreach (JsonElement a in assets.EnumerateArray()) { Object o = Bundles.Asset(a); if (o != null) b.m_assets.Add(o); }
					if (root.TryGetProperty("scenes", out JsonElement sc))
						foreach (JsonElement s in sc.EnumerateArray()) b.m_scenes.Add(s.GetString());
				}
			}
			catch (Exception e)
			{
				Debug.LogError("AssetBundle data is not valid: " + e.Message);
				return null;
			}
			b.name = b.m_scenes.FirstOrDefault() ?? b.m_assets.FirstOrDefault()?.name ?? "";
			s_loaded.Add(b);
			return b;
		}
		public bool isStreamedSceneAssetBundle => m_scenes.Count > 0 && m_assets.Count == 0;
		/// <summary>
		/// Paths are built from each scene's name under a fixed Assets/Scenes folder, while Unity
		/// returns the path each scene had in the project.
		/// </summary>
		public string[] GetAllScenePaths() => m_scenes.Select(s => "Assets/Scenes/" + s + ".unity").ToArray();
		Object Find(string name, Type t) => m_destroyed ? null : m_assets.FirstOrDefault(a => !IsNull(a) && t.IsInstanceOfType(a) && (Same(a.name, name) || Same(a.name, Path.GetFileNameWithoutExtension(name))));
		static bool Same(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
		public Object LoadAsset(string name) => Find(name, typeof(Object));
		public Object LoadAsset(string name, Type t) => Find(name, t);
		public T LoadAsset<T>(string name) where T : Object => (T)Find(name, typeof(T));
		public Object[] LoadAllAssets() => m_assets.Where(a => !IsNull(a)).ToArray();
		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects) foreach (Object a in m_assets) DestroyImmediate(a, true);
			m_assets.Clear();
			s_loaded.Remove(this);
			m_destroyed = true;
		}
	}

	public sealed class AssetBundleManifest : Object
	{
		internal readonly Dictionary<string, string[]> m_deps = new Dictionary<string, string[]>();
		public string[] GetDirectDependencies(string name) => m_deps.TryGetValue(name, out var d) ? (string[])d.Clone() : new string[0];
		public string[] GetAllDependencies(string name)
		{
			var r = new List<string>();
			void Visit(string n, HashSet<string> path)
			{
				foreach (string d in GetDirectDependencies(n))
				{
					if (r.Contains(d) || !path.Add(d)) continue;
					Visit(d, path);
					if (!r.Contains(d)) r.Add(d);
				}
			}
			Visit(name, new HashSet<string> { name });
			return r.ToArray();
		}
	}

	internal static class Bundles
	{
		internal static string Utf8(byte[] b)
		{
			if (b == null) return "";
			int o = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
			return Encoding.UTF8.GetString(b, o, b.Length - o);
		}
		static float F(JsonElement e, string p, float d = 0) => e.TryGetProperty(p, out var v) && v.ValueKind == JsonValueKind.Number ? v.GetSingle() : d;
		static string S(JsonElement e, string p) => e.TryGetProperty(p, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : null;
		internal static Object Asset(JsonElement a)
		{
			string name = S(a, "name") ?? "", type = S(a, "type");
			Object o;
			switch (type)
			{
				case "GameObject":
					var canvases = new List<(Canvas, string)>();
					GameObject g = Node(a.GetProperty("root"), null, canvases); g.m_asset = true; o = g;
					foreach (var (cv, cam) in canvases) cv.worldCamera = g.GetComponentsInChildren<Camera>(true).FirstOrDefault(c => c.name == cam);
					break;
				case "TextAsset":
					string b64 = S(a, "base64");
					o = new TextAsset(name, b64 != null ? Convert.FromBase64String(b64) : Encoding.UTF8.GetBytes(S(a, "text") ?? "")); break;
				case "AudioClip": o = new AudioClip { length = F(a, "length") }; break;
				case "Texture2D": o = new Texture2D((int)F(a, "width", 2), (int)F(a, "height", 2)); break;
				case "Sprite":
					Rect r = a.TryGetProperty("rect", out var re) && re.ValueKind == JsonValueKind.Array && re.GetArrayLength() == 4
						? new Rect(re[0].GetSingle(), re[1].GetSingle(), re[2].GetSingle(), re[3].GetSingle()) : new Rect(0, 0, 2, 2);
					o = Sprite.Create(new Texture2D((int)r.width, (int)r.height) { name = name }, r, new Vector2(0.5f, 0.5f)); break;
				case "AssetBundleManifest":
					var m = new AssetBundleManifest();
					if (a.TryGetProperty("dependencies", out var deps))
						foreach (JsonProperty p in deps.EnumerateObject()) m.m_deps[p.Name] = p.Value.EnumerateArray().Select(x => x.GetString()).ToArray();
					o = m; break;
				default: Debug.LogWarning("AssetBundle: unknown asset type " + type); return null;
			}
			o.name = name;
			return o;
		}
		// a Canvas node may carry its renderMode and worldCamera (a camera node's name in the same prefab)
		static GameObject Node(JsonElement n, Transform parent, List<(Canvas, string)> canvases)
		{
			string[] comps = n.TryGetProperty("components", out var cs) ? cs.EnumerateArray().Select(c => c.GetString()).ToArray() : new string[0];
			GameObject g = new GameObject(comps.Contains("RectTransform"), S(n, "name") ?? "GameObject");
			g.m_activeSelf = !n.TryGetProperty("active", out var act) || act.GetBoolean();
			g.layer = (int)F(n, "layer");
			g.tag = S(n, "tag") ?? "Untagged";
			if (n.TryGetProperty("position", out var pos)) g.transform.m_pos = new Vector3(pos[0].GetSingle(), pos[1].GetSingle(), pos[2].GetSingle());
			if (parent != null) { g.transform.m_parent = parent; parent.m_children.Add(g.transform); }
			foreach (string c in comps)
			{
				if (c == "RectTransform" || c == "Transform") continue;
				Type t = ComponentType(c);
				if (t == null) Debug.LogWarning("AssetBundle: no component type " + c);
				else g.AddRaw(t);
			}
			if (S(n, "renderMode") is string mode)
			{
				Canvas cv = g.GetComponent<Canvas>();
				cv.renderMode = Enum.Parse<RenderMode>(mode);
				if (S(n, "worldCamera") is string cam) canvases.Add((cv, cam));
			}
			if (n.TryGetProperty("children", out var ch)) foreach (JsonElement c in ch.EnumerateArray()) Node(c, g.transform, canvases);
			return g;
		}
		static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>();
		internal static Type ComponentType(string name)
		{
			if (s_types.TryGetValue(name, out Type t)) return t;
			var all = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch { return new Type[0]; } })
				.Where(x => typeof(Component).IsAssignableFrom(x) && !x.IsAbstract).ToArray();
			t = all.FirstOrDefault(x => x.FullName == name) ?? all.FirstOrDefault(x => x.FullName == "UnityEngine." + name)
				?? all.FirstOrDefault(x => x.FullName == "UnityEngine.UI." + name) ?? all.FirstOrDefault(x => x.Name == name);
			if (t != null) s_types[name] = t;
			return t;
		}
	}
}
