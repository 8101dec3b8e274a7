using System;
using LuaInterface;

/// <summary>
/// Lets Lua read a received message (LuaManager.ProcessCmd hands it the BufferReader); a read past
/// the end is raised as a Lua error.
/// </summary>
public class BufferReaderWrap
{
	public static void Register(LuaState L)
	{
		L.BeginClass(typeof(BufferReader), typeof(System.Object));
		L.RegFunction("ReadInt32", ReadInt32);
		L.RegFunction("ReadBytes", ReadBytes);
		L.RegFunction("ReadString", ReadString);
		L.RegFunction("__tostring", ToLua.op_ToString);
		L.EndClass();
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ReadInt32(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 1);
			BufferReader obj = (BufferReader)ToLua.CheckObject(L, 1, typeof(BufferReader));
			LuaDLL.lua_pushinteger(L, obj.ReadInt32());
			return 1;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	/// <summary>
	/// The bytes reach Lua as a Lua string.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ReadBytes(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 1);
			BufferReader obj = (BufferReader)ToLua.CheckObject(L, 1, typeof(BufferReader));
			byte[] o = obj.ReadBytes();
			LuaDLL.lua_pushlstring(L, o, o.Length);
			return 1;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ReadString(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 1);
			BufferReader obj = (BufferReader)ToLua.CheckObject(L, 1, typeof(BufferReader));
			LuaDLL.lua_pushstring(L, obj.ReadString());
			return 1;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}
}
