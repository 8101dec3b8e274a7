// Stand-in for the Unity engine (UnityEngine): plain replacement so the client runs on .NET; not Unity's code.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
	public enum LogType { Error, Assert, Warning, Log, Exception }
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }
	public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5 }
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public static class SleepTimeout { public const int NeverSleep = -1, SystemSetting = -2; }

	public static class Debug
	{
		static readonly object s_lock = new object();
		static void Emit(LogType type, string tag, object msg, string stack = "")
		{
			string s = msg?.ToString() ?? "Null";
			lock (s_lock) Console.Out.WriteLine("[" + tag + "] " + s + (stack != "" ? "\n" + stack : ""));
			Application.Raise(s, stack, type);
		}
		public static void Log(object msg) => Emit(LogType.Log, "Log", msg);
		public static void LogWarning(object msg) => Emit(LogType.Warning, "Warning", msg);
		public static void LogError(object msg) => Emit(LogType.Error, "Error", msg);
		public static void LogException(Exception e) => Emit(LogType.Exception, "Error", e.GetType().FullName + ": " + e.Message, e.StackTrace ?? "");
	}

	public static class Time
	{
		internal static double s_time;
		public static float time => (float)s_time;
		public static float deltaTime { get; internal set; }
		public static int frameCount { get; internal set; }
	}

	public static class Screen
	{
		/// <summary>
		/// Width and height can be set here; in Unity they are read-only and follow the real
		/// window.
		/// </summary>
		public static int width { get; set; } = 1280;
		public static int height { get; set; } = 720;
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		public static event LogCallback logMessageReceived;
		internal static void Raise(string c, string s, LogType t)
		{
			try { logMessageReceived?.Invoke(c, s, t); } catch (Exception e) { Console.Out.WriteLine("[Error] log handler: " + e.Message); }
		}
		public static string dataPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "Data");
		public static string streamingAssetsPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "Data", "StreamingAssets");
		static string s_persistent = Path.Combine(Path.GetTempPath(), "unity-standin-persistent");
		/// <summary>
		/// The path can be set here, and setting it drops the cached PlayerPrefs so they are read
		/// again from the new folder; Unity's path is read-only.
		/// </summary>
		public static string persistentDataPath { get => s_persistent; set { s_persistent = value; PlayerPrefs.s_data = null; } }
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
		public static bool isPlaying => true;
		public static int targetFrameRate { get; set; } = -1;
		public static bool runInBackground { get; set; }
		public static bool quitRequested { get; set; }
		public static void Quit() { quitRequested = true; Debug.Log("Application.Quit"); }
	}

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		static Touch[] s_touches = new Touch[0];
		public static void SetTouches(params Touch[] touches) => s_touches = touches ?? new Touch[0];
		public static int touchCount => s_touches.Length;
		public static Touch[] touches => (Touch[])s_touches.Clone();
		public static Touch GetTouch(int i) => s_touches[i];
	}

	public struct LayerMask
	{
		internal static readonly string[] s_names = new string[32];
		static LayerMask()
		{
			string[] builtin = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };
			Array.Copy(builtin, s_names, builtin.Length);
			string[] own = { "Ground", "SceneObject", "ModelView", "CameraRange", "MinMap", "SceneObjectWithShadow", "ShadowReceiver" };
			Array.Copy(own, 0, s_names, 8, own.Length);
		}
		int m_mask;
		public int value { get => m_mask; set => m_mask = value; }
		public static implicit operator int(LayerMask m) => m.m_mask;
		public static implicit operator LayerMask(int i) => new LayerMask { m_mask = i };
		public static int NameToLayer(string n) => Array.IndexOf(s_names, n);
		public static string LayerToName(int l) => l >= 0 && l < 32 ? s_names[l] ?? "" : "";
		public static int GetMask(params string[] names) { int m = 0; foreach (string n in names) { int l = NameToLayer(n); if (l >= 0) m |= 1 << l; } return m; }
	}

	public static class PlayerPrefs
	{
		internal static Dictionary<string, string> s_data;
		static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");
		static Dictionary<string, string> Data
		{
			get
			{
				if (s_data != null) return s_data;
				try { if (File.Exists(FilePath)) s_data = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)); }
				catch (Exception e) { Debug.LogWarning("PlayerPrefs: " + e.Message); }
				return s_data ??= new Dictionary<string, string>();
			}
		}
		/// <summary>
		/// Every set rewrites the whole file at once; Unity keeps changes in memory until Save or
		/// quit.
		/// </summary>
		static void Put(string k, string v) { Data[k] = v; Save(); }
		public static void Save()
		{
			try { Directory.CreateDirectory(Application.persistentDataPath); File.WriteAllText(FilePath, JsonSerializer.Serialize(Data)); }
			catch (Exception e) { Debug.LogWarning("PlayerPrefs: " + e.Message); }
		}
		public static string GetString(string k) => GetString(k, "");
		public static string GetString(string k, string def) => Data.TryGetValue(k, out var v) ? v : def;
		public static void SetString(string k, string v) => Put(k, v ?? "");
		public static int GetInt(string k, int def = 0) => Data.TryGetValue(k, out var v) && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i) ? i : def;
		public static void SetInt(string k, int v) => Put(k, v.ToString(CultureInfo.InvariantCulture));
		public static float GetFloat(string k, float def = 0f) => Data.TryGetValue(k, out var v) && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : def;
		public static void SetFloat(string k, float v) => Put(k, v.ToString("R", CultureInfo.InvariantCulture));
		public static bool HasKey(string k) => Data.ContainsKey(k);
		public static void DeleteKey(string k) { if (Data.Remove(k)) Save(); }
		public static void DeleteAll() { Data.Clear(); Save(); }
	}

	public class TextAsset : Object
	{
		internal byte[] m_bytes;
		internal TextAsset(string name, byte[] bytes) { this.name = name; m_bytes = bytes; }
		public byte[] bytes => m_bytes;
		public string text => Bundles.Utf8(m_bytes);
		public override string ToString() => text;
	}

	public static class Resources
	{
		public static Object Load(string path) => Load(path, typeof(Object));
		public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
		public static Object Load(string path, Type type)
		{
			string dir = Path.Combine(Application.dataPath, "Resources"), full = Path.Combine(dir, path);
			string d = Path.GetDirectoryName(full), n = Path.GetFileName(full);
			if (!Directory.Exists(d)) return null;
			string file = null;
			foreach (string ext in new[] { ".bytes", ".txt" }) if (File.Exists(full + ext)) { file = full + ext; break; }
			file ??= Directory.EnumerateFiles(d, n + ".*").Where(f => Path.GetFileNameWithoutExtension(f) == n && !f.EndsWith(".meta")).OrderBy(f => f).FirstOrDefault();
			if (file == null && File.Exists(full)) file = full;
			if (file == null) return null;
			// Only a TextAsset is ever returned here, read from a file under Data/Resources with
			// .bytes or .txt tried first, and a request for any other type gives null; Unity loads
			// any asset type from the project's Resources folders.
			if (type != typeof(Object) && !type.IsAssignableFrom(typeof(TextAsset))) return null;
			return new TextAsset(n, File.ReadAllBytes(file));
		}
		public static AsyncOperation UnloadUnusedAssets() { GC.Collect(); return new AsyncOperation(); }
	}
}
