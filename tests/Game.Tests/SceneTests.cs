/*
 * Drives the client's SceneManager singleton through scene switches and checks the order of Unity
 * level loads and Lua log lines. The constructor boots the shared client before every test.
 * TestBundles registers and serves the scene bundles. LevelProbe is kept alive across loads and
 * records the active scene name on each load, so the test can see a switch pass through EmptyScene
 * first. A log mark taken before each step lets Count look only at the lines written after it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Keeps the name of each scene as it is loaded.
/// </summary>
public class LevelProbe : MonoBehaviour
{
	/// <summary>
	/// Filled in load order and cleared by the test between phases, so an assertion on it covers
	/// only the loads since the last clear.
	/// </summary>
	public List<string> levels = new List<string>();

	/// <summary>
	/// Unity sends this message after each scene load. The index argument is unused; the active
	/// scene's name is stored instead, so assertions compare names.
	/// </summary>
	void OnLevelWasLoaded(int level)
	{
		levels.Add(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
	}
}

/// <summary>
/// The "Engine" collection disables parallel runs, so tests that share the one booted client and
/// the static log never overlap.
/// </summary>
[Collection("Engine")]
public class SceneTests
{
	public SceneTests()
	{
		TestEnv.Boot();
	}

	static string Active => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;

	/// <summary>
	/// Counts exact matches among log lines past index mark. Since mark is Log.Count taken before
	/// an action, only that action's lines are counted: a mark of 120 on a 125-line log checks the
	/// last 5 lines.
	/// </summary>
	static int Count(int mark, string line) => TestEnv.Log.Skip(mark).Count(l => l == line);

	[Fact]
	public void SwitchSceneThroughEmptySceneReplayAndDownload()
	{
		SceneManager scenes = SceneManager.instance;
		using (TestBundles b = new TestBundles())
		{
			b.Add("scenes/resnormal_12/emptyscene/emptyscene.bundle", TestBundles.SceneBundle("EmptyScene"));
			b.Add("scenes/t/town/town.bundle", TestBundles.SceneBundle("Town"));
			b.Add("scenes/t/field/field.bundle", TestBundles.SceneBundle("Field"));
			long cave = b.Add("scenes/t/cave/cave.bundle", TestBundles.SceneBundle("Cave"), 9, false);
			b.Use();
			b.ServeCdn();
			GameObject go = new GameObject("probe");
			// Keeps the probe across scene switches; without this, the first load would destroy it
			// and lose the record.
			Object.DontDestroyOnLoad(go);
			LevelProbe probe = go.AddComponent<LevelProbe>();

			scenes.Clear();
			// Waits until EmptyScene has loaded after Clear, so every later switch starts from the
			// same scene.
			Assert.True(Host.RunUntil(() => probe.levels.Contains("EmptyScene")));
			int mark = TestEnv.Log.Count;
			Assert.True(scenes.SwitchScene("t/town", "Town", 0));
			Assert.True(Host.RunUntil(() => scenes.done));
			Assert.Equal("Town", Active);
			Assert.Equal(1, Count(mark, "LuaMain OnSceneLoaded"));

			probe.levels.Clear();
			mark = TestEnv.Log.Count;
			Assert.True(scenes.SwitchScene("t/field", "Field", 0));
			// SwitchScene returns before loading ends, yet OnSceneDestroy is already logged during
			// the call.
			Assert.False(scenes.done);
			Assert.Equal(1, Count(mark, "LuaMain OnSceneDestroy"));
			Assert.True(Host.RunUntil(() => scenes.done));
			// EmptyScene listed before Field shows that the switch loads the empty scene first.
			Assert.Equal(new[] { "EmptyScene", "Field" }, probe.levels);
			Assert.Equal(1, Count(mark, "LuaMain OnSceneLoaded"));

			// the same bundle: only the events are replayed, the loaded one 0.15 s later
			mark = TestEnv.Log.Count;
			Assert.True(scenes.SwitchScene("t/field", "Field", 0));
			Assert.False(scenes.done);
			Assert.Equal(1, Count(mark, "LuaMain OnSceneDestroy"));
			Host.RunFrames(5);
			// done becomes true between the fifth and seventh frame after the call. probe.levels
			// stays the same because no scene is loaded.
			Assert.False(scenes.done);
			Host.RunFrames(2);
			Assert.True(scenes.done);
			Assert.Equal(1, Count(mark, "LuaMain OnSceneLoaded"));
			Assert.Equal(new[] { "EmptyScene", "Field" }, probe.levels);

			// Both an empty name and EmptyScene as the target are refused and start nothing, so
			// done stays true.
			Assert.False(scenes.SwitchScene("t/town", "", 0));
			Assert.False(scenes.SwitchScene("t/town", "EmptyScene", 0));
			Assert.True(scenes.done);

			// resType 9, bundle not downloaded yet: the type is downloaded, then loaded
			ResPackHelper.ResDownLoadType type = new ResPackHelper.ResDownLoadType { res = new List<ResPackHelper.ResDownLoad>(), totalCount = 1 };
			type.res.Add(new ResPackHelper.ResDownLoad { resType = 9, name = cave, size = ResPackHelper.instance.GetResSize(cave) });
			// Registers one type 9 download entry for the Cave bundle, sized by GetResSize, before
			// switching.
			ResPackHelper.instance.downLoadTypes[9] = type;
			Assert.True(scenes.SwitchScene("t/cave", "Cave", 9));
			Assert.True(Host.RunUntil(() => scenes.done));
			Assert.Equal("Cave", Active);
			// The type counts as finished because the switch downloaded it.
			Assert.True(ResPackHelper.instance.CheckResTypeFinish(9));

			mark = TestEnv.Log.Count;
			scenes.Clear();
			Assert.Equal(1, Count(mark, "LuaMain OnSceneDestroy"));
			Assert.True(Host.RunUntil(() => Active == "EmptyScene"));
			// Two more frames confirm that nothing replaces EmptyScene after Clear.
			Host.RunFrames(2);
			Assert.Equal("EmptyScene", Active);
			// The probe outlives scene loads, so it has to be destroyed by hand.
			Object.Destroy(go);
		}
	}

	[Fact]
	public void CameraFollowAndShadowDirectionReachTheirComponents()
	{
		SceneManager scenes = SceneManager.instance;
		CameraFollow follow = Global.mainCamera.GetComponent<CameraFollow>();
		if (follow == null)
		{
			follow = Global.mainCamera.gameObject.AddComponent<CameraFollow>();
		}
		scenes.EnableCameraFollow(false);
		Assert.False(follow.active);
		scenes.EnableCameraFollow(true);
		Assert.True(follow.active);

		scenes.SetDynamicShadowDirection(new Vector3(50, 30, 0));
		GameObject go = new GameObject("shadow");
		DynamicShadow shadow = go.AddComponent<DynamicShadow>();
		// A direction stored before the shadow existed is applied when the shadow is initialised.
		// A later SetDynamicShadowDirection then reaches the initialised shadow directly.
		scenes.InitDynamicShadow(shadow);
		Assert.Equal(50, go.transform.eulerAngles.x, 2);
		Assert.Equal(30, go.transform.eulerAngles.y, 2);
		scenes.SetDynamicShadowDirection(new Vector3(40, 90, 0));
		Assert.Equal(40, go.transform.eulerAngles.x, 2);
		Assert.Equal(90, go.transform.eulerAngles.y, 2);

		// Removes the component from the main camera whether it was found there or added by this
		// test.
		Object.DestroyImmediate(follow);
		Object.DestroyImmediate(go);
	}
}
