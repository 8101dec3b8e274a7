/*
 * Boots the engine once, then checks what startup left in place: the service, the UI flag, the
 * saved Lua key, Lua readiness and the pool and audio objects. A small Lua script then reads the
 * global ticks table before and after three frames of 0.05 seconds.
 */
using System.IO;
using System.Linq;
using LuaInterface;
using UnityEngine;
using Xunit;

/// <summary>
/// The game state: Global.Initialize runs to its end, then every frame reaches the ticking parts.
/// </summary>
[Collection("Engine")]
public class GameTests
{
	[Fact]
	public void GameStartsItsPartsThenTicksThemEachFrame()
	{
		TestEnv.Boot();
		Assert.NotNull(Global.service);
		Assert.True(UIHelper.done);
		Assert.Equal("true", PlayerPrefs.GetString(LuaZipHelper.instance.saveKey));
		Assert.True(TestEnv.LuaReady());
		string[] names = Object.FindObjectsOfType<Transform>().Select(t => t.name).ToArray();
		Assert.Contains("GamePool", names);
		Assert.Contains("AudioSourceBackground", names);
		Assert.Contains("AudioSourceUI", names);

		Directory.CreateDirectory(LuaConst.luaDir + "/GameTests");
		File.WriteAllText(LuaConst.luaDir + "/GameTests/GameTicks.lua",
			"function GameTicks() return ticks.OnUpdate or 0, ticks.OnLateUpdate or 0, ticks.OnFixedUpdate or 0 end");
		LuaManager.instance.AddSearchDataPath("/GameTests");
		LuaManager.instance.DoFile("GameTicks");
		object[] before = LuaManager.instance.CallFunction("GameTicks", new object[0]);
		Host.RunFrames(3, 0.05f);
		object[] after = LuaManager.instance.CallFunction("GameTicks", new object[0]);

		// Each of the OnUpdate, OnLateUpdate and OnFixedUpdate counts must grow by exactly one per
		// frame. Counts of 4, 4, 2 must become 7, 7, 5, and a counter that is not set yet reads as
		// 0.
		Assert.Equal(before.Select(n => (long)n + 3), after.Select(n => (long)n));
		Assert.Equal(0.05f, Clock.instance.deltaTimeSec);
		// LuaMain.Main closed the update screen
		Assert.Empty(Object.FindObjectsOfType<UpdateCodeAndResources>());
	}
}
