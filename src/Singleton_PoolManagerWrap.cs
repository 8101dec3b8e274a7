/*
 * Registers Singleton<PoolManager> for Lua under the name Singleton_PoolManager, exposing only a
 * read-only instance accessor and a string conversion.
 */
using System;
using LuaInterface;

public class Singleton_PoolManagerWrap
{
	public static void Register(LuaState L)
	{
		L.BeginClass(typeof(Singleton<PoolManager>), typeof(System.Object), "Singleton_PoolManager");
		// __tostring lets Lua print or concatenate these objects.
		L.RegFunction("__tostring", ToLua.op_ToString);
		L.RegVar("instance", get_instance, null);
		L.EndClass();
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_instance(IntPtr L)
	{
		try
		{
			ToLua.PushObject(L, Singleton<PoolManager>.instance);
			return 1;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}
}
