/*
 * Binds Singleton<GameSetup> into Lua as Singleton_GameSetup with a getter-only instance field.
 */
using System;
using LuaInterface;

public class Singleton_GameSetupWrap
{
	public static void Register(LuaState L)
	{
		L.BeginClass(typeof(Singleton<GameSetup>), typeof(System.Object), "Singleton_GameSetup");
		L.RegFunction("__tostring", ToLua.op_ToString);
		L.RegVar("instance", get_instance, null);
		L.EndClass();
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_instance(IntPtr L)
	{
		try
		{
			ToLua.PushObject(L, Singleton<GameSetup>.instance);
			return 1;
		}
		catch(Exception e)
		{
			// Reports a thrown C# exception to Lua as an error instead of letting it escape.
			return LuaDLL.toluaL_exception(L, e);
		}
	}
}
