/*
 * Gives Lua scripts the Singleton_Clock class, whose instance getter returns
 * Singleton<Clock>.instance.
 */
using System;
using LuaInterface;

public class Singleton_ClockWrap
{
	public static void Register(LuaState L)
	{
		L.BeginClass(typeof(Singleton<Clock>), typeof(System.Object), "Singleton_Clock");
		L.RegFunction("__tostring", ToLua.op_ToString);
		L.RegVar("instance", get_instance, null);
		L.EndClass();
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_instance(IntPtr L)
	{
		try
		{
			ToLua.PushObject(L, Singleton<Clock>.instance);
			// Returning 1 tells Lua that one value, the pushed instance, is the result.
			return 1;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}
}
