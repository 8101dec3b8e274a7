/// <summary>
/// Exposes Data9377 to Lua through ToLua. Register declares the class, binds two string-returning
/// instance methods, and adds a read-only static instance property. Each callback checks the Lua
/// stack, calls the C# member, pushes one result, and hands any exception to toluaL_exception.
/// </summary>
public class Data9377Wrap
{
	public static void Register(LuaInterface.LuaState L)
	{
		L.BeginClass(typeof(Data9377), typeof(object));
		L.RegFunction("GetReferer", GetReferer);
		L.RegFunction("GetADParam", GetADParam);
		L.RegFunction("__tostring", LuaInterface.ToLua.op_ToString);
		// Passing null as the setter makes instance read-only from Lua.
		L.RegVar("instance", get_instance, null);
		L.EndClass();
	}

    [LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int GetReferer(System.IntPtr L)
	{
		try
		{
			// The Data9377 receiver itself is the only argument expected on the stack.
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			Data9377 obj = (Data9377)LuaInterface.ToLua.CheckObject(L, 1, typeof(Data9377));
			string o = obj.GetReferer();
			LuaInterface.LuaDLL.lua_pushstring(L, o);
			// Returning 1 tells Lua that one value was pushed.
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int GetADParam(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			Data9377 obj = (Data9377)LuaInterface.ToLua.CheckObject(L, 1, typeof(Data9377));
			string o = obj.GetADParam();
			LuaInterface.LuaDLL.lua_pushstring(L, o);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int get_instance(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.PushObject(L, Data9377.instance);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}
}
