/*
 * Exposes Singleton<SceneManager> to Lua as Singleton_SceneManager with a read-only instance
 * field.
 */
using System;
using LuaInterface;

public class Singleton_SceneManagerWrap
{
	public static void Register(LuaState L)
	{
		L.BeginClass(typeof(Singleton<SceneManager>), typeof(System.Object), "Singleton_SceneManager");
		L.RegFunction("__tostring", ToLua.op_ToString);
		L.RegVar("instance", get_instance, null);
		L.EndClass();
	}

	/// <summary>
	/// Marks this static method as a callback that native Lua code can invoke.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_instance(IntPtr L)
	{
		try
		{
			ToLua.PushObject(L, Singleton<SceneManager>.instance);
			return 1;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}
}
