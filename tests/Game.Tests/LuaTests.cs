/*
 * Runs one Lua script against the booted engine and checks how C# objects look from Lua: singleton
 * instances that cannot be assigned, instance methods that need a colon call, J8ExtraGameData
 * fields, shared statics and errors. The script is loaded once per process and every test calls
 * its functions through Call, so Lua globals such as touched and lastCmd carry over between tests.
 */
using System;
using System.IO;
using System.Linq;
using LuaInterface;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class LuaTests
{
	const string Script = @"
function Instances()
	return Singleton_AudioManager.instance, Singleton_Clock.instance, Singleton_GameSetup.instance,
		Singleton_PoolManager.instance, Singleton_SceneManager.instance
end
function AssignInstances()
	local failed = 0
	for _, c in ipairs({Singleton_AudioManager, Singleton_Clock, Singleton_GameSetup, Singleton_PoolManager, Singleton_SceneManager}) do
		if not pcall(function() c.instance = nil end) then failed = failed + 1 end
	end
	return failed
end
function Channel()
	local ok, err = pcall(function() local s = Data9377.instance.GetReferer() return s end)
	return Data9377.instance:GetReferer(), Data9377.instance:GetADParam(), ok, err
end
function NewData()
	local d = J8ExtraGameData.New()
	d.dataType, d.roleID, d.roleName, d.roleCTime = J8ExtraGameData.DataType_Role_Login, 'r1', 'hero', '1700000000'
	d.roleLevel, d.vipLevel, d.guild, d.serverID = '10', '2', 'guild', 7
	d.serverName, d.moneyNum, d.roleType = 's7', 9007199254740993, 'mage'
	return d, d.dataType, d.roleID, d.roleName, d.roleCTime, d.roleLevel, d.vipLevel, d.guild,
		d.serverID, d.serverName, d.moneyNum, d.roleType, math.type(d.moneyNum)
end
function StaticName(v)
	local before = J8ExtraGameData.DataType_Game_Play
	J8ExtraGameData.New().DataType_Game_Play = v
	return before, J8ExtraGameData.DataType_Game_Play
end
function Errors()
	local _, ctor = pcall(J8ExtraGameData.New, 1)
	local _, getter = pcall(function() local n = J8ExtraGameData.roleName return n end)
	return ctor, getter
end
function Sum(a, b) return a + b, 'sum' end
function Touch() touched = (touched or 0) + 1 end
function Touched() return touched end
function LastCmd() return lastCmd end
";
	/// <summary>
	/// Set on the first Lua call so the script is written and run only once; later tests reuse the
	/// functions it defined.
	/// </summary>
	static bool ms_ready = false;

	/// <summary>
	/// Boot runs on every call, but only the first call writes the file, adds its folder to the
	/// search path and runs it.
	/// </summary>
	static LuaManager Lua()
	{
		TestEnv.Boot();
		if (!ms_ready)
		{
			ms_ready = true;
			Directory.CreateDirectory(LuaConst.luaDir + "/LuaTests");
			File.WriteAllText(LuaConst.luaDir + "/LuaTests/LuaTests.lua", Script);
			LuaManager.instance.AddSearchDataPath("/LuaTests");
			LuaManager.instance.DoFile("LuaTests");
		}
		return LuaManager.instance;
	}

	static object[] Call(string func, params object[] args)
	{
		return Lua().CallFunction(func, args);
	}

	[Fact]
	public void SingletonInstancesAreReadOnly()
	{
		object[] r = Call("Instances");
		Assert.Equal(new object[] { AudioManager.instance, Clock.instance, GameSetup.instance, PoolManager.instance, SceneManager.instance }, r);
		// AssignInstances counts failed pcalls, so 5 means that assigning nil to instance failed
		// for all five singleton classes.
		Assert.Equal(new object[] { 5L }, Call("AssignInstances"));
	}

	[Fact]
	public void Data9377GivesSettingsValues()
	{
		object[] r = Call("Channel");
		Assert.False(string.IsNullOrEmpty(GameSetup.instance.referer));
		Assert.Equal(new object[] { GameSetup.instance.referer, GameSetup.instance.adParam, false }, r.Take(3));
		// The dot call passes no self, so the method sees zero arguments and pcall returns false
		// with this message. The colon calls return the GameSetup values.
		Assert.Contains("no overload for method takes '0' arguments", (string)r[3]);
	}

	[Fact]
	public void GameDataFieldsRoundTrip()
	{
		object[] r = Call("NewData");
		J8ExtraGameData d = Assert.IsType<J8ExtraGameData>(r[0]);
		// moneyNum must keep every digit through Lua and back, and math.type must report it as an
		// integer. serverID reaches Lua as the long 7.
		Assert.Equal(9007199254740993L, d.moneyNum);
		Assert.Equal(7, d.serverID);
		Assert.Equal("hero", d.roleName);
		Assert.Equal(new object[] { J8ExtraGameData.DataType_Role_Login, "r1", "hero", "1700000000", "10", "2", "guild",
			7L, "s7", 9007199254740993L, "mage", "integer" }, r.Skip(1));
	}

	[Fact]
	public void StaticDataTypeNameIsShared()
	{
		string old = J8ExtraGameData.DataType_Game_Play;
		try
		{
			// Writing the static through a new instance changes the class value, so Lua reads the
			// old name first and "played" afterwards. The finally block restores the old value for
			// other tests.
			Assert.Equal(new object[] { old, "played" }, Call("StaticName", "played"));
			Assert.Equal("played", J8ExtraGameData.DataType_Game_Play);
		}
		finally
		{
			J8ExtraGameData.DataType_Game_Play = old;
		}
	}

	[Fact]
	public void GameDataErrorsReachLua()
	{
		object[] r = Call("Errors");
		Assert.EndsWith("invalid arguments to ctor method: J8ExtraGameData.New", (string)r[0]);
		Assert.EndsWith("attempt to index roleName on a nil value", (string)r[1]);
	}

	[Fact]
	public void CallFunctionReturnsResults()
	{
		Assert.Equal(new object[] { 5L, "sum" }, Call("Sum", 2, 3));
		// Touch increments the global touched. The count is 1 only because no other test in this
		// shared state calls Touch.
		Lua().CallFunction("Touch");
		Assert.Equal(new object[] { 1L }, Call("Touched"));
		// An unknown function name gives null instead of an exception, with or without arguments.
		// An error inside a real function, here b being nil, comes out as LuaException.
		Assert.Null(Call("NoSuchFunction", 1));
		Lua().CallFunction("NoSuchFunction");
		LuaException e = Assert.Throws<LuaException>(() => Call("Sum", 1));
		Assert.Contains("attempt to perform arithmetic on a nil value", e.Message);
	}

	[Fact]
	public void LuaMainReceivesGameCalls()
	{
		LuaManager lua = Lua();
		int start = TestEnv.Log.Count;
		// The buffer holds a four-byte 7, then a length of 2, then the bytes of "ok". LuaMain logs
		// these as the command id and the text.
		BufferReader reader = new BufferReader(new byte[] { 7, 0, 0, 0, 2, 0, 0, 0, (byte)'o', (byte)'k' });
		lua.ProcessCmd(reader);
		lua.UpdateNetState(3);
		Vector3 pos = new Vector3(10, 20, 0);
		Assert.Equal(new object[] { false }, lua.CheckRaycastUI(pos));
		Assert.Same(reader, Call("LastCmd")[0]);
		var log = TestEnv.Log.Skip(start).ToList();
		Assert.Contains("LuaMain ProcessCmd\t7\tok", log);
		Assert.Contains("LuaMain UpdateNetState\t3", log);
		Assert.Contains("LuaMain CheckRaycastUI\t" + pos, log);
		// Main must appear exactly once in the whole log however many tests have booted. OnUpdate
		// logs its first-call line once, even after more frames.
		Assert.Single(TestEnv.Log, "LuaMain Main");
		Host.RunFrames(2);
		Assert.Single(TestEnv.Log, "LuaMain OnUpdate (first call)");
	}

	[Fact]
	public void DoFileFindsScriptsInAddedPaths()
	{
		LuaManager lua = Lua();
		string dir = CHelper.resPath + "LuaRes";
		Directory.CreateDirectory(dir);
		File.WriteAllText(dir + "/LuaResScript.lua", "resLoaded = 'yes' function ResLoaded() return resLoaded end");
		// The script sits under resPath/LuaRes, which DoFile does not search until
		// AddSearchResPath adds it, so the first attempt throws.
		Assert.Throws<LuaException>(() => lua.DoFile("LuaResScript"));
		lua.AddSearchResPath("LuaRes");
		lua.DoFile("LuaResScript");
		Assert.Equal(new object[] { "yes" }, Call("ResLoaded"));
	}
}
