/*
 * Tests camera follow, pinch zoom, roll-back and shake, and the world effect components, by
 * building GameObjects and components in the booted engine. Touches are set through
 * Input.SetTouches, and time is advanced with Host.Frame, RunFrames and RunUntil. Every object or
 * component made through Go or OnCamera is recorded, and Dispose destroys them all. Dispose also
 * clears the touches and resets the shared main camera's position, rotation and field of view, so
 * each test starts from the same camera.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using LuaInterface;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// Camera follow and shake, and the world effects, on objects built here around the
/// booted client's scene camera, run through the stand-in's frames.
/// </summary>
[Collection("Engine")]
public class WorldTests : IDisposable
{
	/// <summary>
	/// Objects and components to destroy in Dispose.
	/// </summary>
	readonly List<Object> m_made = new List<Object>();
	readonly Camera m_cam;

	public WorldTests()
	{
		TestEnv.Boot();
		// This is the one main camera that every test in the collection shares.
		m_cam = Global.mainCamera;
	}

	public void Dispose()
	{
		// Clears the touches so none carry into the next test.
		Input.SetTouches();
		foreach (Object o in m_made) Object.DestroyImmediate(o);
		m_cam.transform.position = Vector3.zero;
		m_cam.transform.rotation = Quaternion.identity;
		// The pinch test's expected values start from a field of view of 60.
		m_cam.fieldOfView = 60;
	}

	GameObject Go(string name, params Type[] comps)
	{
		GameObject go = new GameObject(name, comps);
		m_made.Add(go);
		return go;
	}

	T OnCamera<T>() where T : Component
	{
		T c = m_cam.gameObject.AddComponent<T>();
		m_made.Add(c);
		return c;
	}

	static void Near(Vector3 expected, Vector3 actual, float tol = 0.002f) => Assert.True(Vector3.Distance(expected, actual) <= tol, "expected " + expected + ", got " + actual);

	static void Touches(params (float x, float y, float dx, float dy, TouchPhase phase)[] touches)
	{
		// Each touch's fingerId is its index in the array, and one frame runs after the touches
		// are set.
		Input.SetTouches(touches.Select((t, i) => new Touch { fingerId = i, position = new Vector2(t.x, t.y), deltaPosition = new Vector2(t.dx, t.dy), phase = t.phase }).ToArray());
		Host.Frame();
	}

	// follows a player at (5, 0, 5) from 10 up and 10 back, pitched 45 degrees
	CameraFollow Follow(out Transform player)
	{
		player = Go("Player").transform;
		player.position = new Vector3(5, 0, 5);
		CameraFollow follow = OnCamera<CameraFollow>();
		// The camera starts at (5, 10, -5), which is a distance of sqrt(200), about 14.14, from
		// the player.
		follow.InitFollowParam(player, m_cam.transform, new Vector3(0, 10, -10), new Vector3(45, 0, 0));
		return follow;
	}

	// a dynamic shadow over the camera's follow target at the origin; its camera looks straight down
	Transform Shadow(out DynamicShadow shadow)
	{
		Transform player = Go("Player").transform;
		OnCamera<CameraFollow>().target = player;
		GameObject go = Go("Shadow");
		// Built inactive so the shadow's enable-time code runs only after its camera, projector
		// and receiver are assigned.
		go.SetActive(false);
		shadow = go.AddComponent<DynamicShadow>();
		shadow.cameraShadow = Go("ShadowCamera", typeof(Camera)).GetComponent<Camera>();
		shadow.cameraShadow.transform.eulerAngles = new Vector3(90, 0, 0);
		shadow.proj = Go("Projector", typeof(Projector)).GetComponent<Projector>();
		shadow.proj.material = new Material(Shader.Find("Projector/Shadow"));
		shadow.receiver = Go("Receiver").transform;
		go.SetActive(true);
		// Three frames let the shadow camera settle.
		Host.RunFrames(3);
		return player;
	}

	static void ForgetRaycastFunction()
	{
		// Clears LuaManager's private m_func_raycastUI field through reflection, so the cached
		// function is not reused after the Lua global is swapped.
		typeof(LuaManager).GetField("m_func_raycastUI", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(LuaManager.instance, null);
	}

	[Fact]
	public void CameraFollowsAndDragOrbitsWithPitchClamped()
	{
		CameraFollow follow = Follow(out Transform player);
		// (5, 0, 5) plus the (0, 10, -10) offset.
		Near(new Vector3(5, 10, -5), m_cam.transform.position);
		player.position = new Vector3(6, 0, 5);
		Touches((100, 100, 0, 0, TouchPhase.Began));
		// After the first 20 px move the camera has only followed the player's step to x = 6, with
		// no rotation yet.
		Touches((120, 100, 20, 0, TouchPhase.Moved));
		Near(new Vector3(6, 10, -5), m_cam.transform.position);
		Touches((140, 100, 20, 0, TouchPhase.Moved));
		// The second 20 px move turns the yaw to 60 degrees, and the camera orbits at the same
		// distance around the player.
		Near(new Vector3(45, 60, 0), m_cam.transform.eulerAngles);
		Near(player.position + Quaternion.Euler(45, 60, 0) * new Vector3(0, 0, -Mathf.Sqrt(200)), m_cam.transform.position);
		// A 100 px vertical drag would pitch past the limit; the pitch stops at 60.
		Touches((140, 0, 0, -100, TouchPhase.Moved));
		Near(new Vector3(60, 60, 0), m_cam.transform.eulerAngles);
		Touches((140, 0, 0, 0, TouchPhase.Ended));
		Vector3 offset = m_cam.transform.position - player.position;
		player.position = Vector3.zero;
		Touches();
		// After the drag ends, the camera keeps its orbited offset when the player moves to the
		// origin.
		Near(offset, m_cam.transform.position);
		// Restores the initial offset and angles around the player, who is now at the origin.
		follow.ResetToDefault();
		Near(new Vector3(0, 10, -10), m_cam.transform.position);
		Near(new Vector3(45, 0, 0), m_cam.transform.eulerAngles);
	}

	[Fact]
	public void PinchChangesFieldOfViewWithin30To80()
	{
		Follow(out _);
		var seen = new List<float>();
		// Two fingers start 200 px apart.
		Touches((100, 100, 0, 0, TouchPhase.Began), (300, 100, 0, 0, TouchPhase.Began));
		foreach (float d in new[] { 10f, 100f, -100f })
		{
			// Each step places the fingers d px out from their start positions: spreading by 10
			// gives 50, spreading by 100 stops at 30, and moving them together stops at 80.
			Touches((100 - d, 100, -d, 0, TouchPhase.Moved), (300 + d, 100, d, 0, TouchPhase.Moved));
			seen.Add(m_cam.fieldOfView);
		}
		Assert.Equal(new[] { 50f, 30f, 80f }, seen);
	}

	[Fact]
	public void TouchOverUIIsIgnored()
	{
		string dir = LuaConst.luaDir + "/WorldTests";
		Directory.CreateDirectory(dir);
		// The script replaces the global CheckRaycastUI with one that always reports UI, and keeps
		// the old one for RestoreRaycastUI.
		File.WriteAllText(dir + "/WorldTestsOverUI.lua",
			"local saved = CheckRaycastUI\nfunction CheckRaycastUI(pos) return true end\nfunction RestoreRaycastUI() CheckRaycastUI = saved end\n");
		LuaManager lua = Singleton<LuaManager>.instance;
		lua.AddSearchDataPath("/WorldTests");
		lua.DoFile("WorldTestsOverUI");
		ForgetRaycastFunction();
		try
		{
			Follow(out Transform player);
			Touches((100, 100, 0, 0, TouchPhase.Began));
			Touches((300, 100, 200, 0, TouchPhase.Moved));
			// A 200 px drag over UI leaves the camera where Follow put it.
			Near(new Vector3(5, 10, -5), m_cam.transform.position);
		}
		finally
		{
			// Restores the real check and drops the cached function again for later tests.
			lua.CallFunction("RestoreRaycastUI");
			ForgetRaycastFunction();
		}
	}

	[Fact]
	public void RollBackTargetThenFollowsAgain()
	{
		CameraFollow follow = Follow(out _);
		follow.SetRollBackTarget(new Vector3(20, 0, 20), 5);
		Host.Frame();
		// After one frame the camera is one eighth of the way from (5, 10, -5) to the target plus
		// the offset, which is (6.875, 10, -3.125).
		Near(Vector3.Lerp(new Vector3(5, 10, -5), new Vector3(20, 10, 10), 0.125f), m_cam.transform.position);
		// The roll-back is over once rollBackTarget is reset to zero, which must happen within 200
		// frames.
		Assert.True(Host.RunUntil(() => follow.rollBackTarget == Vector3.zero, 200));
		Assert.InRange(Vector3.Distance(new Vector3(20, 10, 10), m_cam.transform.position), 0f, 1.5f);
		Host.Frame();
		// The next frame goes back to following the player.
		Near(new Vector3(5, 10, -5), m_cam.transform.position);
	}

	[Fact]
	public void CameraShakeDelayHeightAndFollow()
	{
		CameraFollow follow = OnCamera<CameraFollow>();
		m_cam.transform.position = new Vector3(0, 5, 0);
		GameObject go = Go("Shake");
		go.SetActive(false);
		CameraShake shake = go.AddComponent<CameraShake>();
		shake.shakeDelay = 0.1f;
		shake.shakeTime = 0.2f;
		go.SetActive(true);
		shake.SetCameraShake(true);
		Host.Frame(0.05f);
		// Halfway through the 0.1 s delay, following is still on and the height has not changed.
		Assert.Equal((true, 5f), (follow.active, m_cam.transform.position.y));
		Host.Frame(0.05f);
		Assert.False(follow.active);
		// Once the delay has passed, following stops and the shake lifts the camera by at most
		// 0.5.
		Assert.InRange(m_cam.transform.position.y, 5f, 5.5f);
		Assert.True(Host.RunUntil(() => !shake.activeShake, 10, 0.05f));
		// When the 0.2 s shake ends, following resumes and the camera is back at its start.
		Assert.Equal((true, new Vector3(0, 5, 0)), (follow.active, m_cam.transform.position));

		// a Delay longer than shakeDelay has passed already: follow stops at once
		GameObject late = Go("LateShake");
		late.SetActive(false);
		// The Delay of 0.5 s is longer than the shakeDelay of 0.1 s.
		late.AddComponent<Delay>().delayTime = 0.5f;
		shake = late.AddComponent<CameraShake>();
		shake.shakeDelay = 0.1f;
		shake.shakeTime = 1f;
		late.SetActive(true);
		shake.SetCameraShake(true);
		Assert.False(follow.active);
		Host.Frame(0.05f);
		// stopped mid-shake: back in place and following
		shake.SetCameraShake(false);
		Assert.Equal((true, new Vector3(0, 5, 0)), (follow.active, m_cam.transform.position));
	}

	[Fact]
	public void BulletFliesToHeightPointThenPools()
	{
		Transform target = Go("Target").transform;
		target.position = new Vector3(4, 0, 2);
		GameObject go = Go("fx_bullet");
		int calls = 0;
		go.AddComponent<Bullet>().Initialize(target, 1, 2, () => calls++);
		Host.Frame(0.5f);
		// After 0.5 s the bullet is a quarter of the way to (4, 0, 2) across the ground and 0.25
		// up.
		Near(new Vector3(1, 0.25f, 0.5f), go.transform.position);
		Assert.True(Host.RunUntil(() => calls > 0, 20, 0.5f));
		Host.RunFrames(3);
		Assert.Equal((1, false, "GamePool"), (calls, go.activeSelf, go.transform.parent.name));
		// The callback ran once, and the bullet was deactivated and parented under GamePool;
		// spawning its name then returns the same object.
		Assert.Same(go, PoolManager.instance.Spawn(PoolManager.PoolType.TypeEffect, "fx_bullet"));
	}

	[Fact]
	public void DelayHidesChildrenUntilItEnds()
	{
		GameObject target = Go("Target");
		target.transform.position = new Vector3(3, 0, 4);
		GameObject go = Go("fx_delay");
		GameObject part = Go("Part");
		part.transform.SetParent(go.transform);
		AutoDestroy auto = go.AddComponent<AutoDestroy>();
		go.AddComponent<Delay>().delayTime = 0.5f;
		go.GetComponent<Delay>().EnableDelay(target);
		Host.Frame(0.25f);
		// At 0.25 s of the 0.5 s delay, the children are hidden, AutoDestroy is off and the object
		// has not moved.
		Assert.Equal((false, false, Vector3.zero), (part.activeSelf, auto.enabled, go.transform.position));
		Host.Frame(0.25f);
		// At 0.5 s, the children show, AutoDestroy is enabled and the object jumps to the target.
		Assert.Equal((true, true, new Vector3(3, 0, 4)), (part.activeSelf, auto.enabled, go.transform.position));
	}

	[Fact]
	public void AutoDestroyAndForceDestroy()
	{
		var made = new List<GameObject>();
		foreach (bool collect in new[] { true, false })
		{
			GameObject go = Go("fx_auto");
			go.SetActive(false);
			AutoDestroy auto = go.AddComponent<AutoDestroy>();
			auto.time = 0.5f;
			auto.collect = collect;
			go.SetActive(true);
			made.Add(go);
		}
		GameObject model = Go("Model", typeof(ForceDestroy));
		// Two 0.25 s frames leave both effects alive.
		Host.RunFrames(2, 0.25f);
		Assert.True(made[0].activeSelf && made[1] != null);
		model.SetActive(false);
		Host.Frame(0.25f);
		// After a third frame with the ForceDestroy model deactivated, the collected effect is
		// pooled and the other effect and the model are destroyed; Unity's == reports destroyed
		// objects as null.
		Assert.Equal((false, "GamePool", true, true), (made[0].activeSelf, made[0].transform.parent.name, made[1] == null, model == null));
		Assert.Same(made[0], PoolManager.instance.Spawn(PoolManager.PoolType.TypeEffect, "fx_auto"));
	}

	[Fact]
	public void EntityAttacherViewAndShadow()
	{
		Transform player = Shadow(out DynamicShadow shadow);
		GameObject go = Go("Monster", typeof(MeshRenderer));
		go.transform.position = new Vector3(12, 0, 0);
		EntityAttacher attacher = go.AddComponent<EntityAttacher>();
		attacher.target = player;
		var seen = new List<string>();
		attacher.onBecameVisible = () => seen.Add("in");
		attacher.onBecameInvisible = () => seen.Add("out");
		attacher.Initialize();
		MeshRenderer r = go.GetComponent<MeshRenderer>();
		r.isVisible = true;
		Host.RunFrames(3);
		// The monster at x = 12 from the player at the origin widens the shadow camera to 12.
		Assert.InRange(shadow.cameraShadow.orthographicSize, 11.99f, 12.01f);
		go.transform.position = new Vector3(20, 0, 0);
		Host.RunFrames(4);
		// At x = 20 the monster no longer counts, and the size falls back to 5, the value it has
		// with only the player.
		Assert.Equal(5f, shadow.cameraShadow.orthographicSize);
		go.transform.position = new Vector3(12, 0, 0);
		Host.Frame();
		r.isVisible = false;
		// Each visibility change is reported once and in order, giving five alternating callbacks.
		Assert.Equal(new[] { "out", "in", "out", "in", "out" }, seen);
	}

	[Fact]
	public void DynamicShadowAddsOnceAndRemoves()
	{
		Shadow(out DynamicShadow shadow);
		Assert.Equal(5f, shadow.cameraShadow.orthographicSize);
		Transform other = Go("Other").transform;
		other.position = new Vector3(12, 0, 0);
		shadow.AddTarget(other);
		// The second add of the same target is ignored, so a single RemoveTarget later is enough
		// to drop it.
		shadow.AddTarget(other);
		Host.RunFrames(3);
		Assert.InRange(shadow.cameraShadow.orthographicSize, 11.99f, 12.01f);
		shadow.RemoveTarget(other);
		Host.RunFrames(3);
		Assert.Equal(5f, shadow.cameraShadow.orthographicSize);
	}

	[Fact]
	public void AnimatorControllerRunWaitsForMover()
	{
		GameObject go = Go("Hero");
		Animator animator = Go("Model", typeof(Animator)).GetComponent<Animator>();
		animator.transform.SetParent(go.transform);
		animator.SetStates(Setup.idle, Setup.run);
		go.AddComponent<NavMoveController>();
		AnimatorController ctrl = go.AddComponent<AnimatorController>();
		ctrl.PlayAnim(Setup.run, false, 2);
		// The state does not change at the call; the switch to run at speed 2 shows up on the next
		// frame.
		Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName(Setup.idle));
		Host.Frame();
		Assert.Equal((true, 2f), (animator.GetCurrentAnimatorStateInfo(0).IsName(Setup.run), animator.speed));

		// a legacy Animation skips a forced state it has no clip for
		GameObject legacy = Go("Legacy");
		Animation anim = Go("Model", typeof(Animation)).GetComponent<Animation>();
		anim.transform.SetParent(legacy.transform);
		// The legacy Animation only has a clip for idle.
		anim.AddClip(null, Setup.idle);
		ctrl = legacy.AddComponent<AnimatorController>();
		// A forced play of a clip it lacks is ignored, so idle then plays at speed 2.
		ctrl.PlayAnim("missing", true, 1);
		ctrl.PlayAnim(Setup.idle, true, 2);
		Assert.Equal((true, 2f), (anim.IsPlaying(Setup.idle), anim[Setup.idle].speed));
	}

	[Fact]
	public void BehitHighLightingFlashesAndClears()
	{
		GameObject go = Go("Hit", typeof(BehitHighLighting));
		SkinnedMeshRenderer body = Go("Body", typeof(SkinnedMeshRenderer)).GetComponent<SkinnedMeshRenderer>();
		body.transform.SetParent(go.transform);
		body.sharedMaterial = new Material(Shader.Find("Rim"));
		body.sharedMaterial.SetColor("_RimColor", new Color(1, 0, 0, 0.2f));
		BehitHighLighting hit = go.GetComponent<BehitHighLighting>();
		hit.SetActiveHighLighting(true, 0.1f);
		// body.material is the renderer's own material instance, which holds the flash color.
		Material mat = body.material;
		// The flash sets the rim alpha to 1 at once.
		Assert.Equal(new Color(1, 0, 0, 1), mat.GetColor("_RimColor"));
		Host.RunFrames(5);
		// Five frames clear the 0.1 s flash to white with alpha 0.
		Assert.Equal(new Color(1, 1, 1, 0), mat.GetColor("_RimColor"));
		hit.SetActiveHighLighting(true, 1f);
		go.SetActive(false);
		// Deactivating mid-flash leaves the cleared color.
		Assert.Equal(new Color(1, 1, 1, 0), mat.GetColor("_RimColor"));
	}

	[Fact]
	public void ObstacleBlockingViewFadesAndRestores()
	{
		OnCamera<CameraFollow>().target = Go("Player").transform;
		m_cam.transform.position = new Vector3(0, 10, -10);
		var walls = new List<MeshRenderer>();
		foreach (float x in new[] { 0f, 10f })
		{
			GameObject go = Go("Wall", typeof(BoxCollider), typeof(MeshRenderer), typeof(Obstacle2Transparent));
			// The wall at x = 0 spans the line from the camera at (0, 10, -10) to the player at
			// the origin; the wall at x = 10 does not.
			go.transform.position = new Vector3(x, 5.5f, -5);
			walls.Add(go.GetComponent<MeshRenderer>());
			walls.Last().sharedMaterial = new Material(Shader.Find("Standard"));
		}
		// Alphas are rounded to three places so exact equality holds after fading.
		Func<float[]> alphas = () => walls.Select(w => (float)Math.Round(w.material.color.a, 3)).ToArray();
		Host.RunFrames(20);
		Assert.Equal(new[] { 0.3f, 1f }, alphas());
		walls[0].transform.position = new Vector3(-10, 5.5f, -5);
		Host.RunFrames(20);
		// Once the first wall moves off the line, it returns to full alpha.
		Assert.Equal(new[] { 1f, 1f }, alphas());
	}

	[Fact]
	public void ActiveHighLightingSwitchesOneRenderer()
	{
		SceneManager scenes = Singleton<SceneManager>.instance;
		scenes.ActiveHighLighting(true);
		var renderer = m_cam.GetComponent<HighlightingSystem.HighlightingRenderer>();
		// Recorded so Dispose removes the component added to the shared camera.
		m_made.Add(renderer);
		Assert.True(renderer.enabled);
		scenes.ActiveHighLighting(false);
		Assert.False(renderer.enabled);
		scenes.ActiveHighLighting(true);
		// Enabling again reuses the same renderer and does not add a second one.
		Assert.Equal((true, 1), (renderer.enabled, m_cam.GetComponents<HighlightingSystem.HighlightingRenderer>().Length));
	}
}
