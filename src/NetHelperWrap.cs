using System;
using LuaInterface;

/// <summary>
/// Lets Lua send a message to the game server: NetHelper.Send(data), data a Lua string.
/// </summary>
public class NetHelperWrap
{
	public static void Register(LuaState L)
	{
		L.BeginClass(typeof(NetHelper), typeof(System.Object));
		L.RegFunction("Send", Send);
		L.EndClass();
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int Send(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 1);
			NetHelper.Send(ToLua.CheckByteBuffer(L, 1));
			return 0;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}
}
