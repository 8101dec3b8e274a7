using System;
using LuaInterface;

/// <summary>
/// Lets Lua close the update screen once the game is up: Main.DestroyPreloadGameObject().
/// </summary>
public class MainWrap
{
	public static void Register(LuaState L)
	{
		L.BeginClass(typeof(Main), typeof(UnityEngine.MonoBehaviour));
		L.RegFunction("DestroyPreloadGameObject", DestroyPreloadGameObject);
		L.EndClass();
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int DestroyPreloadGameObject(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 0);
			Main.DestroyPreloadGameObject();
			return 0;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}
}
