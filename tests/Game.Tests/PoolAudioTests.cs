/*
 * Checks PoolManager and AudioManager on the booted engine. The pool tests park objects with
 * Despawn and take them back with Spawn, then count through TestBundles how each clear method
 * releases bundle references. The audio test loads clips from test bundles and plays them on the
 * shared background and UI sources and on objects' own sources. It then follows their volumes
 * through ShieldVoice.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using PoolType = PoolManager.PoolType;

[Collection("Engine")]
public class PoolAudioTests
{
	public PoolAudioTests()
	{
		TestEnv.Boot();
	}

	[Fact]
	public void PoolSpawnsOldestFirstPerTypeAndName()
	{
		PoolManager pool = PoolManager.instance;
		// Clearing first keeps objects cached by other tests out of these spawns.
		pool.Clear();
		GameObject a = new GameObject("fx"), b = new GameObject("fx");
		a.transform.position = new Vector3(3, 1, 0);
		pool.Despawn(PoolType.TypeEffect, "fx", a);
		// The enum and int overloads reach the same pool, so b queues behind a under the effect
		// type and the name fx.
		pool.Despawn((int)PoolType.TypeEffect, "fx", b);
		Assert.False(a.activeSelf);
		Assert.Equal("GamePool", a.transform.parent.name);
		// Despawn deactivates the object, moves it under GamePool and resets its position, here
		// from (3, 1, 0) to zero.
		Assert.Equal(Vector3.zero, a.transform.position);
		// CheckHasCache returns the oldest cached object without removing it, because the next
		// Spawn still returns a.
		Assert.Same(a, pool.CheckHasCache(PoolType.TypeEffect, "fx"));
		// Pools are keyed by both type and name, so the normal type and the name smoke each find
		// nothing.
		Assert.Null(pool.Spawn(PoolType.TypeNormal, "fx"));
		Assert.Null(pool.Spawn(PoolType.TypeEffect, "smoke"));
		Assert.Same(a, pool.Spawn((int)PoolType.TypeEffect, "fx"));
		Assert.Same(b, pool.Spawn(PoolType.TypeEffect, "fx"));
		Assert.Null(pool.Spawn(PoolType.TypeEffect, "fx"));
		Assert.Null(pool.CheckHasCache(PoolType.TypeEffect, "fx"));
		Object.Destroy(a);
		Object.Destroy(b);
	}

	[Fact]
	public void PoolClearsAndReleasesPerVariant()
	{
		PoolManager pool = PoolManager.instance;
		using (TestBundles bundles = new TestBundles())
		{
			bundles.Add("effects/prefabs/fx", TestBundles.PrefabBundle("fx"));
			bundles.Add("models/prefabs/mon", TestBundles.PrefabBundle("mon"));
			bundles.Use();
			GameObject fx = null, mon = null;
			// Four requests per bundle leave each loader at refCount 4, which is the base for the
			// counts below.
			for (int i = 0; i < 4; i++)
			{
				ResourceCenter.instance.Apply("effects/prefabs/fx", obj => fx = (GameObject)obj);
				ResourceCenter.instance.Apply("models/prefabs/mon", obj => mon = (GameObject)obj);
			}
			Assert.True(Host.RunUntil(() => fx != null && mon != null));
			Loader fxLoader = TestBundles.Loaded("effects/prefabs/fx");
			for (int i = 0; i < 2; i++)
			{
				pool.Despawn(PoolType.TypeEffect, "fx", Utility.Instantiate(fx));
				pool.Despawn(PoolType.TypeMonster, "mon", Utility.Instantiate(mon));
			}

			// only monsters release their bundle, once per pooled copy
			pool.ClearAndRelease();
			Assert.Null(pool.CheckHasCache(PoolType.TypeEffect, "fx"));
			// The fx count stays at 4 while its pool is emptied, and mon drops from 4 to 2.
			Assert.Equal(4, fxLoader.refCount);
			Assert.Equal(2, TestBundles.Loaded("models/prefabs/mon").refCount);

			pool.Despawn(PoolType.TypeEffect, "fx", Utility.Instantiate(fx));
			pool.Despawn(PoolType.TypeShadow, "fx", Utility.Instantiate(fx));
			// Clearing only the effect pool does release: fx falls from 4 to 3, while the fx copy
			// pooled as shadow stays.
			pool.ClearAndReleasePool((int)PoolType.TypeEffect);
			Assert.Equal(3, fxLoader.refCount);
			Assert.NotNull(pool.CheckHasCache(PoolType.TypeShadow, "fx"));
			pool.Despawn(PoolType.TypeMonster, "mon", Utility.Instantiate(mon));
			// Also releases the shadow copy and the monster, so fx goes from 3 to 2 and mon from 2
			// to 1.
			pool.ClearAndReleaseAll();
			Assert.Equal(2, fxLoader.refCount);
			Assert.Equal(1, TestBundles.Loaded("models/prefabs/mon").refCount);

			pool.Despawn(PoolType.TypeNormal, "fx", Utility.Instantiate(fx));
			GameObject view = new GameObject("view");
			Camera camera = view.AddComponent<Camera>();
			camera.targetTexture = new RenderTexture(64, 64, 16);
			pool.Despawn(PoolType.TypeModelView, "view", view);
			// With true, clearing the model-view pool removes the camera's target texture and
			// leaves the normal pool alone.
			pool.ClearPool((int)PoolType.TypeModelView, true);
			Assert.Null(camera.targetTexture);
			Assert.NotNull(pool.CheckHasCache(PoolType.TypeNormal, "fx"));
			pool.Clear();
			Assert.Null(pool.CheckHasCache(PoolType.TypeNormal, "fx"));
			// Clear empties the pools without releasing, so fx stays at 2. The view is destroyed,
			// and Unity completes that only after a frame.
			Assert.Equal(2, fxLoader.refCount);
			Host.Frame();
			Assert.True(view == null);
		}
	}

	static AudioSource Source(string name) => Object.FindObjectsOfType<AudioSource>().First(s => s.gameObject.name == name);

	[Fact]
	public void AudioPlaysBundlesAndShieldsVoices()
	{
		AudioManager audio = AudioManager.instance;
		audio.StopBgm();
		AudioSource bg = Source("AudioSourceBackground"), ui = Source("AudioSourceUI");
		using (TestBundles bundles = new TestBundles())
		{
			bundles.Add("audios/bgm_t", TestBundles.Bundle(TestBundles.Clip("bgm_t")));
			bundles.Add("audios/ui_t", TestBundles.Bundle(TestBundles.Clip("ui_t")));
			bundles.Add("audios/npc_t", TestBundles.Bundle(TestBundles.Clip("npc_t")));
			bundles.Use();

			audio.PlayBgmByName("bgm_t");
			Assert.True(Host.RunUntil(() => bg.isPlaying));
			Assert.Equal("bgm_t", bg.clip.name);
			Assert.True(bg.loop);
			// Asking again for the track that is playing takes no second reference and keeps it
			// playing.
			audio.PlayBgmByName("bgm_t");
			Assert.Equal(1, TestBundles.Loaded("audios/bgm_t").refCount);
			Assert.True(bg.isPlaying);

			audio.SetSourceBgVolume(0.5f);
			audio.SetScourceUIVolume(0.25f);
			Assert.Equal(0.5f, bg.volume);
			Assert.Equal(0.25f, audio.GetSourceUIVolume());
			audio.PlayUISoundByName("ui_t");
			Assert.True(Host.RunUntil(() => ui.isPlaying));
			Assert.Equal("ui_t", ui.clip.name);

			GameObject npc = new GameObject("npc");
			audio.PlayUINpcSound(npc, "npc_t");
			Assert.True(Host.RunUntil(() => npc.GetComponent<AudioSource>() != null));
			AudioSource npcSource = npc.GetComponent<AudioSource>();
			Assert.True(npcSource.isPlaying);
			// The NPC source gets the UI volume set above.
			Assert.Equal(0.25f, npcSource.volume);
			GameObject front = new GameObject("front"), behind = new GameObject("behind");
			front.transform.position = Global.mainCamera.transform.position + Global.mainCamera.transform.forward * 10;
			behind.transform.position = Global.mainCamera.transform.position - Global.mainCamera.transform.forward * 10;
			audio.PlaySound(front, npcSource.clip);
			audio.PlaySound(behind, npcSource.clip);
			Assert.True(front.GetComponent<AudioSource>().isPlaying);
			// Nothing plays for an object behind the main camera, but passing true with a volume
			// plays there anyway at that volume.
			Assert.Null(behind.GetComponent<AudioSource>());
			audio.PlaySound(behind, npcSource.clip, true, 0.8f);
			Assert.Equal(0.8f, behind.GetComponent<AudioSource>().volume);

			audio.ShieldVoice(true);
			Assert.All(new[] { bg, ui, npcSource, front.GetComponent<AudioSource>() }, s => Assert.Equal(0f, s.volume));
			// started while shielded: silent too
			audio.PlayBgm();
			GameObject late = new GameObject("late");
			audio.PlaySoundDirect(late, npcSource.clip);
			audio.PlaySound(behind, npcSource.clip, true, 0.8f);
			Assert.All(new[] { bg, late.GetComponent<AudioSource>(), behind.GetComponent<AudioSource>() }, s => Assert.Equal(0f, s.volume));
			audio.ShieldVoice(false);
			Assert.Equal(0.5f, bg.volume);
			// Unshielding gives the background its 0.5 and the other sources the UI volume, so the
			// behind source started at 0.8 comes back at 0.25.
			Assert.All(new[] { ui, npcSource, behind.GetComponent<AudioSource>() }, s => Assert.Equal(0.25f, s.volume));

			audio.ReleaseBgm();
			// ReleaseBgm removes the bgm loader; StopBgm then stops the source and clears its
			// clip.
			Assert.Null(TestBundles.Loaded("audios/bgm_t"));
			audio.StopBgm();
			Assert.False(bg.isPlaying);
			Assert.Null(bg.clip);

			// Volumes go back to 1 because the manager and its sources carry over into other
			// tests.
			audio.SetSourceBgVolume(1f);
			audio.SetScourceUIVolume(1f);
			ui.Stop();
			Object.Destroy(npc);
			Object.Destroy(front);
			Object.Destroy(behind);
			Object.Destroy(late);
		}
	}
}
