/*
 * Builds test bundles for ResourceCenter and checks load order, concurrency, reference counts,
 * name lookup, re-download and scene loading. TestBundles writes each bundle under its hash. Use
 * then writes the manifest and the file list, gives the list to ResPackHelper, turns updateRes on
 * and waits for ResourceCenter.Initialize. Dispose releases everything and reloads the default
 * settings and manifest. Tests read ResourceCenter's private m_cache, m_loading and m_loaded lists
 * to see where each loader sits.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using UnityEngine;
using Xunit;

/// <summary>
/// Bundles a test makes, in the stand-in's JSON format: listed in a CDN file list that ResPackHelper
/// reads (updateRes on), stored as downloaded copies or only on a CDN stand-in of their own, with
/// their manifest (the "" bundle) loaded by ResourceCenter.Initialize. Dispose puts the client back.
/// </summary>
sealed class TestBundles : IDisposable
{
	/// <summary>
	/// Hash of each bundle by name. Use writes it into the file list, and Dispose uses it to delete
	/// downloaded copies; Use also adds the manifest "" here.
	/// </summary>
	readonly Dictionary<string, long> m_hashes = new Dictionary<string, long>();
	readonly Dictionary<string, string[]> m_deps = new Dictionary<string, string[]>();
	readonly string m_dir = TestEnv.TempDir();
	readonly string m_dataPath = Application.dataPath;
	Process m_cdn;

	public static string PrefabBundle(string name) => Bundle("{\"name\":\"" + name + "\",\"type\":\"GameObject\",\"root\":{\"name\":\"" + name + "\"}}");
	public static string Clip(string name) => "{\"name\":\"" + name + "\",\"type\":\"AudioClip\",\"length\":2}";
	public static string Bundle(params string[] assets) => "{\"assets\":[" + string.Join(",", assets) + "]}";
	public static string SceneBundle(string scene) => "{\"assets\":[],\"scenes\":[\"" + scene + "\"]}";

	// downloaded: a copy in the persistent folder; else only on the CDN stand-in
	public long Add(string name, string json, int type = 0, bool downloaded = true, params string[] deps)
	{
		byte[] data = Encoding.UTF8.GetBytes(json);
		// The CRC of the JSON fills the high 32 bits, the byte length is shifted left by 6 and the
		// type sits in the low bits. A 40-byte bundle of type 1 gets 2561 below the CRC.
		long hash = ((long)Crc.GetCrc(json) << 32) | ((long)data.Length << 6) | (long)type;
		m_hashes[name] = hash;
		m_deps[name] = deps;
		string dir = downloaded ? CHelper.persistentPathPlatform : Path.Combine(m_dir, "res") + "/";
		Directory.CreateDirectory(dir);
		File.WriteAllBytes(dir + hash, data);
		return hash;
	}

	public void Use()
	{
		ResourceCenter.instance.ReleaseAll();
		// Only bundles that have dependencies appear, written as "t/a":["t/b"] inside the
		// manifest's dependencies object.
		string deps = string.Join(",", m_deps.Where(d => d.Value.Length > 0).Select(d => "\"" + d.Key + "\":[" + string.Join(",", d.Value.Select(n => "\"" + n + "\"")) + "]"));
		// The manifest is itself a bundle named "", added before the list is written so that it is
		// counted and listed too.
		Add("", Bundle("{\"name\":\"AssetBundleManifest\",\"type\":\"AssetBundleManifest\",\"dependencies\":{" + deps + "}}"));
		string list = Path.Combine(m_dir, "list");
		using (BinaryWriter w = new BinaryWriter(File.Create(list)))
		{
			// The list holds a count, then for each bundle the CRC of its name followed by its
			// hash.
			w.Write(m_hashes.Count);
			foreach (var e in m_hashes)
			{
				w.Write(Crc.GetCrc(e.Key));
				w.Write(e.Value);
			}
		}
		ResPackHelper.instance.LoadCdnFiles(list, false);
		GameSetup.instance.updateRes = true;
		LoadManifest();
	}

	// serves the CDN-only files with python's http.server, and loads settings naming it
	public void ServeCdn()
	{
		string url;
		m_cdn = TestProcess.Serve(m_dir, out url);
		Settings("cdnUrl=" + url);
	}

	public static void Settings(params string[] lines)
	{
		string saved = Application.dataPath;
		// GameSetup loads from a data folder built from these lines and keeps those values after
		// the path is put back.
		Application.dataPath = TestEnv.DataDir(lines);
		GameSetup.instance.Load();
		Application.dataPath = saved;
	}

	static void LoadManifest()
	{
		bool done = false;
		// Runs frames until Initialize reports done, and fails the test if that never happens.
		ResourceCenter.instance.Initialize(() => done = true);
		Assert.True(Host.RunUntil(() => done));
	}

	public static Loader Loaded(string name) => Queue("m_loaded").FirstOrDefault(l => l.name == name);

	public static List<Loader> Queue(string field)
	{
		return (List<Loader>)typeof(ResourceCenter).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ResourceCenter.instance);
	}

	public void Dispose()
	{
		ResourceCenter.instance.ReleaseAll();
		// The fallback test switches the platform to Android, so the platform is put back here
		// along with the data path, settings and manifest.
		Application.platform = RuntimePlatform.LinuxPlayer;
		Application.dataPath = m_dataPath;
		GameSetup.instance.Load();
		LoadManifest();
		if (m_cdn != null)
		{
			m_cdn.Kill();
			m_cdn.Dispose();
		}
		foreach (long hash in m_hashes.Values)
		{
			File.Delete(CHelper.persistentPathPlatform + hash);
		}
	}
}

[Collection("Engine")]
public class ResourceTests
{
	public ResourceTests()
	{
		TestEnv.Boot();
	}

	[Fact]
	public void DependenciesLoadFirstAndAtMostEightRequestsRun()
	{
		using (TestBundles b = new TestBundles())
		{
			b.Add("t/a", TestBundles.PrefabBundle("a"), 0, true, "t/b");
			b.Add("t/b", TestBundles.PrefabBundle("b"), 0, true, "t/c");
			b.Add("t/c", TestBundles.PrefabBundle("c"));
			for (int i = 0; i < 6; i++)
			{
				b.Add("t/n" + i, TestBundles.PrefabBundle("n" + i));
			}
			b.Use();

			List<string> loadedAtA = null;
			UnityEngine.Object gotA = null;
			// The callback records the loaded list at the moment a arrives, to show that its
			// dependencies b and c finished first.
			ResourceCenter.instance.Apply("t/a", obj => { gotA = obj; loadedAtA = TestBundles.Queue("m_loaded").Select(l => l.name).ToList(); });
			List<string> got = new List<string>();
			for (int i = 0; i < 6; i++)
			{
				ResourceCenter.instance.Apply("t/n" + i, obj => got.Add(obj.name));
			}
			// Seven requests become nine queued loaders, because a also queues b and c.
			Assert.Equal(9, TestBundles.Queue("m_cache").Count);

			Host.Frame();
			// One frame moves eight loaders into loading and leaves one waiting, so at most eight
			// load at a time.
			Assert.Equal(8, TestBundles.Queue("m_loading").Count);
			Assert.Single(TestBundles.Queue("m_cache"));
			Assert.True(Host.RunUntil(() => gotA != null && got.Count == 6));

			Assert.Equal("a", gotA.name);
			Assert.Contains("t/b", loadedAtA);
			Assert.Contains("t/c", loadedAtA);
			Assert.Equal(Enumerable.Range(0, 6).Select(i => "n" + i).OrderBy(n => n), got.OrderBy(n => n));
			// b was loaded only as a's dependency, so it holds a single reference.
			Assert.Equal(1, TestBundles.Loaded("t/b").refCount);
		}
	}

	[Fact]
	public void ApplyCachedLoadingLoadedAndReleases()
	{
		using (TestBundles b = new TestBundles())
		{
			b.Add("t/x", TestBundles.PrefabBundle("x"), 0, true, "t/d");
			b.Add("t/d", TestBundles.PrefabBundle("d"));
			b.Add("t/y", TestBundles.PrefabBundle("y"));
			b.Add("t/i", TestBundles.PrefabBundle("i"), 0, true, "t/y");
			b.Use();

			List<UnityEngine.Object> got = new List<UnityEngine.Object>();
			ResourceCenter.instance.Apply("t/x", obj => got.Add(obj));
			ResourceCenter.instance.Apply("t/x", obj => got.Add(obj));
			Host.Frame();
			// The two requests made before the frame share one loader, and the third, made while
			// it loads, joins it.
			Assert.Single(TestBundles.Queue("m_loading"), l => l.name == "t/x");
			ResourceCenter.instance.Apply("t/x", obj => got.Add(obj));
			Assert.True(Host.RunUntil(() => got.Count == 3));
			ResourceCenter.instance.Apply("t/x", obj => got.Add(obj));
			// Once x is loaded, a request calls back at once without another frame, giving 4. Its
			// dependency d counts 4 as well.
			Assert.Equal(4, got.Count);
			Assert.All(got, o => Assert.Same(got[0], o));
			Loader x = TestBundles.Loaded("t/x");
			Assert.Equal(4, x.refCount);
			Assert.Equal(4, TestBundles.Loaded("t/d").refCount);

			ResourceCenter.instance.ReleaseSerialize("t/x");
			Assert.Same(x, TestBundles.Loaded("t/x"));
			for (int i = 0; i < 3; i++)
			{
				ResourceCenter.instance.Release("t/x");
			}
			Assert.Equal(1, x.refCount);
			Assert.False(got[0] == null);
			// The upper-case name still matches t/x. Dropping the last reference removes x and d
			// from the loaded list and destroys the loaded object.
			ResourceCenter.instance.Release("T/X");
			Assert.Null(TestBundles.Loaded("t/x"));
			Assert.Null(TestBundles.Loaded("t/d"));
			Assert.True(got[0] == null);

			UnityEngine.Object y = null;
			ResourceCenter.instance.Apply("t/y", obj => y = obj);
			Assert.True(Host.RunUntil(() => y != null));
			// an icon bundle takes no reference on its dependency, and gives none back
			UnityEngine.Object icon = null;
			ResourceCenter.instance.Apply("t/i", "i", obj => icon = obj, AssetType.TypeIcon);
			Assert.True(Host.RunUntil(() => icon != null));
			ResourceCenter.instance.Release("t/i");
			Assert.Equal(1, TestBundles.Loaded("t/y").refCount);
			ResourceCenter.instance.ReleaseAll();
			Assert.Empty(TestBundles.Queue("m_loaded"));
			Assert.True(y == null);
		}
	}

	[Fact]
	public void FallbackMissingFileAndReDownload()
	{
		using (TestBundles b = new TestBundles())
		{
			b.Add("t/resupdate_1/f", TestBundles.PrefabBundle("f"));
			long remote = b.Add("t/remote", TestBundles.PrefabBundle("remote"), 0, false);
			b.Use();
			b.ServeCdn();

			UnityEngine.Object f = null;
			// The request names t/ResNormal_1, but it is answered from the bundle added as
			// t/resupdate_1/f.
			Assert.True(ResourceCenter.instance.Apply("t/ResNormal_1/f", obj => f = obj));
			Assert.True(Host.RunUntil(() => f != null));
			Assert.Equal("f", f.name);

			int mark = TestEnv.Log.Count;
			// With no local copy, Apply returns false and logs a load error without trying a
			// re-download.
			Assert.False(ResourceCenter.instance.Apply("t/remote", "remote", obj => { }, false, false));
			Assert.Contains(TestEnv.Log.Skip(mark), l => l.StartsWith("Load bundle error: name = t/remote"));
			Assert.DoesNotContain(TestEnv.Log.Skip(mark), l => l.Contains("ReDownLoadRes"));

			// On Android the same request re-downloads the bundle by its hash from the served
			// folder, loads it and keeps the copy in the persistent folder.
			Application.platform = RuntimePlatform.Android;
			UnityEngine.Object got = null;
			Assert.True(ResourceCenter.instance.Apply("t/remote", "remote", obj => got = obj, false, false));
			Assert.True(Host.RunUntil(() => got != null));
			Assert.Equal("remote", got.name);
			Assert.Contains(TestEnv.Log.Skip(mark), l => l.Contains("ReDownLoadRes name = " + remote));
			Assert.True(File.Exists(CHelper.persistentPathPlatform + remote));
		}
	}

	[Fact]
	public void LoadSceneAsyncLoadsTheBundleThenTheScene()
	{
		using (TestBundles b = new TestBundles())
		{
			b.Add("t/scenes/town", TestBundles.SceneBundle("Town"));
			b.Use();

			// The bundle was added as t/scenes/town but is requested as Town. The scene becomes
			// active once its bundle has loaded.
			ResourceCenter.instance.LoadSceneAsync("t/scenes/Town");
			Assert.True(Host.RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Town"));
		}
	}
}
