/*
 * Registers Singleton<AudioManager> with Lua as Singleton_AudioManager, exposing a read-only
 * instance property that pushes the shared object.
 */
using System;
using LuaInterface;

public class Singleton_AudioManagerWrap
{
	public static void Register(LuaState L)
	{
		L.BeginClass(typeof(Singleton<AudioManager>), typeof(System.Object), "Singleton_AudioManager");
		L.RegFunction("__tostring", ToLua.op_ToString);
		// A null setter makes instance read-only from Lua.
		L.RegVar("instance", get_instance, null);
		L.EndClass();
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_instance(IntPtr L)
	{
		try
		{
			ToLua.PushObject(L, Singleton<AudioManager>.instance);
			return 1;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}
}
