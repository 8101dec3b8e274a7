/// <summary>
/// Exposes J8ExtraGameData to Lua through ToLua. Register declares the class in a Lua state and
/// attaches a no-argument constructor, a tostring metamethod, and getter/setter pairs for six
/// static string fields and eleven instance fields. Each callback reads its inputs from the Lua
/// stack by index, writes or pushes one value, and returns how many results it left for Lua.
/// Instance accessors expect the object at index 1 and, for setters, the new value at index 2. Any
/// .NET exception is caught and turned into a Lua error, so none escapes across the native
/// boundary.
/// </summary>
public class J8ExtraGameDataWrap
{
	public static void Register(LuaInterface.LuaState L)
	{
		// Everything registered between BeginClass and EndClass is attached to this class's table,
		// so EndClass must come after the last RegVar or the later entries would land elsewhere.
		L.BeginClass(typeof(J8ExtraGameData), typeof(object));
		// Lua builds instances with J8ExtraGameData.New(), which maps to _CreateJ8ExtraGameData
		// below.
		L.RegFunction("New", _CreateJ8ExtraGameData);
		L.RegFunction("__tostring", LuaInterface.ToLua.op_ToString);
		// The DataType_ entries are static fields registered as variables, so a Lua write goes
		// straight to the one shared C# value that every instance and all C# code see.
		L.RegVar("DataType_Server_LoginBefore", get_DataType_Server_LoginBefore, set_DataType_Server_LoginBefore);
		L.RegVar("DataType_Server_Login", get_DataType_Server_Login, set_DataType_Server_Login);
		L.RegVar("DataType_Role_Created", get_DataType_Role_Created, set_DataType_Role_Created);
		L.RegVar("DataType_Role_LevelUp", get_DataType_Role_LevelUp, set_DataType_Role_LevelUp);
		L.RegVar("DataType_Role_Login", get_DataType_Role_Login, set_DataType_Role_Login);
		L.RegVar("DataType_Game_Play", get_DataType_Game_Play, set_DataType_Game_Play);
		// From here on the entries are per-instance fields, and their callbacks take the target
		// object from stack index 1.
		L.RegVar("dataType", get_dataType, set_dataType);
		L.RegVar("roleID", get_roleID, set_roleID);
		L.RegVar("roleName", get_roleName, set_roleName);
		L.RegVar("roleCTime", get_roleCTime, set_roleCTime);
		L.RegVar("roleLevel", get_roleLevel, set_roleLevel);
		L.RegVar("vipLevel", get_vipLevel, set_vipLevel);
		L.RegVar("guild", get_guild, set_guild);
		// serverID is the one int field and moneyNum the one long; every other registered field is
		// a string, and each type uses its own push and check calls.
		L.RegVar("serverID", get_serverID, set_serverID);
		L.RegVar("serverName", get_serverName, set_serverName);
		L.RegVar("moneyNum", get_moneyNum, set_moneyNum);
		L.RegVar("roleType", get_roleType, set_roleType);
		L.EndClass();
	}

	/// <summary>
	/// Marks the static method so it can be handed to native Lua as a callback on ahead-of-time
	/// compiled platforms.
	/// </summary>
	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int _CreateJ8ExtraGameData(System.IntPtr L)
	{
		try
		{
			// lua_gettop gives the number of arguments passed. J8ExtraGameData.New() yields 0, but
			// J8ExtraGameData:New() also passes the class table, which gives 1 and takes the error
			// branch.
			int count = LuaInterface.LuaDLL.lua_gettop(L);

			if (count == 0)
			{
				J8ExtraGameData obj = new J8ExtraGameData();
				LuaInterface.ToLua.PushObject(L, obj);
				// Returning 1 tells Lua that one result, the new object, is on the stack.
				return 1;
			}
			else
			{
				// Any argument count other than zero raises a Lua error instead of choosing
				// another constructor, because only the parameterless one is mapped.
				return LuaInterface.LuaDLL.luaL_throw(L, "invalid arguments to ctor method: J8ExtraGameData.New");
			}
		}
		catch (System.Exception e)
		{
			// The exception is turned into a Lua error so it doesn't unwind through the native Lua
			// call frames.
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int get_DataType_Server_LoginBefore(System.IntPtr L)
	{
		try
		{
			// Static getters never read the stack; they just push the current shared value.
			LuaInterface.LuaDLL.lua_pushstring(L, J8ExtraGameData.DataType_Server_LoginBefore);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int get_DataType_Server_Login(System.IntPtr L)
	{
		try
		{
			LuaInterface.LuaDLL.lua_pushstring(L, J8ExtraGameData.DataType_Server_Login);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int get_DataType_Role_Created(System.IntPtr L)
	{
		try
		{
			LuaInterface.LuaDLL.lua_pushstring(L, J8ExtraGameData.DataType_Role_Created);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int get_DataType_Role_LevelUp(System.IntPtr L)
	{
		try
		{
			LuaInterface.LuaDLL.lua_pushstring(L, J8ExtraGameData.DataType_Role_LevelUp);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int get_DataType_Role_Login(System.IntPtr L)
	{
		try
		{
			LuaInterface.LuaDLL.lua_pushstring(L, J8ExtraGameData.DataType_Role_Login);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int get_DataType_Game_Play(System.IntPtr L)
	{
		try
		{
			LuaInterface.LuaDLL.lua_pushstring(L, J8ExtraGameData.DataType_Game_Play);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int get_dataType(System.IntPtr L)
	{
		// obj is declared outside the try so the catch can tell a missing target from other
		// failures.
		object obj = null;

		try
		{
			// ToObject fetches whatever managed object is at index 1; a nil there leaves obj null.
			obj = LuaInterface.ToLua.ToObject(L, 1);
			// If index 1 holds another type, this cast throws InvalidCastException; since obj is
			// then non-null, the catch passes on e.Message. With a null obj the cast succeeds, the
			// field read below throws, and the catch reports the nil-index message.
			J8ExtraGameData o = (J8ExtraGameData)obj;
			string ret = o.dataType;
			LuaInterface.LuaDLL.lua_pushstring(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			// The choice between the two messages depends only on whether obj was set: null gives
			// "attempt to index dataType on a nil value", anything else keeps the exception text.
			return LuaInterface.LuaDLL.toluaL_exception(L, e, obj == null ? "attempt to index dataType on a nil value" : e.Message);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int get_roleID(System.IntPtr L)
	{
		object obj = null;

		try
		{
			obj = LuaInterface.ToLua.ToObject(L, 1);
			J8ExtraGameData o = (J8ExtraGameData)obj;
			string ret = o.roleID;
			LuaInterface.LuaDLL.lua_pushstring(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			// Same message rule as the dataType getter. The remaining string getters differ only
			// in the field they read.
			return LuaInterface.LuaDLL.toluaL_exception(L, e, obj == null ? "attempt to index roleID on a nil value" : e.Message);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int get_roleName(System.IntPtr L)
	{
		object obj = null;

		try
		{
			obj = LuaInterface.ToLua.ToObject(L, 1);
			J8ExtraGameData o = (J8ExtraGameData)obj;
			string ret = o.roleName;
			LuaInterface.LuaDLL.lua_pushstring(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, obj == null ? "attempt to index roleName on a nil value" : e.Message);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int get_roleCTime(System.IntPtr L)
	{
		object obj = null;

		try
		{
			obj = LuaInterface.ToLua.ToObject(L, 1);
			J8ExtraGameData o = (J8ExtraGameData)obj;
			string ret = o.roleCTime;
			LuaInterface.LuaDLL.lua_pushstring(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			// Like the other getters, a failure here raises a Lua error rather than returning nil.
			return LuaInterface.LuaDLL.toluaL_exception(L, e, obj == null ? "attempt to index roleCTime on a nil value" : e.Message);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int get_roleLevel(System.IntPtr L)
	{
		object obj = null;

		try
		{
			obj = LuaInterface.ToLua.ToObject(L, 1);
			J8ExtraGameData o = (J8ExtraGameData)obj;
			// roleLevel is a string field, so Lua receives a string, not a number; comparing it
			// with a number in Lua needs tonumber first.
			string ret = o.roleLevel;
			LuaInterface.LuaDLL.lua_pushstring(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, obj == null ? "attempt to index roleLevel on a nil value" : e.Message);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int get_vipLevel(System.IntPtr L)
	{
		object obj = null;

		try
		{
			obj = LuaInterface.ToLua.ToObject(L, 1);
			J8ExtraGameData o = (J8ExtraGameData)obj;
			// vipLevel is stored and pushed as a string, the same as roleLevel.
			string ret = o.vipLevel;
			LuaInterface.LuaDLL.lua_pushstring(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, obj == null ? "attempt to index vipLevel on a nil value" : e.Message);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int get_guild(System.IntPtr L)
	{
		object obj = null;

		try
		{
			obj = LuaInterface.ToLua.ToObject(L, 1);
			J8ExtraGameData o = (J8ExtraGameData)obj;
			string ret = o.guild;
			LuaInterface.LuaDLL.lua_pushstring(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, obj == null ? "attempt to index guild on a nil value" : e.Message);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int get_serverID(System.IntPtr L)
	{
		object obj = null;

		try
		{
			obj = LuaInterface.ToLua.ToObject(L, 1);
			J8ExtraGameData o = (J8ExtraGameData)obj;
			// The int is widened to a Lua integer and pushed as it is.
			int ret = o.serverID;
			// lua_pushinteger is used here because serverID is an int; the string fields use
			// lua_pushstring.
			LuaInterface.LuaDLL.lua_pushinteger(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, obj == null ? "attempt to index serverID on a nil value" : e.Message);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int get_serverName(System.IntPtr L)
	{
		object obj = null;

		try
		{
			obj = LuaInterface.ToLua.ToObject(L, 1);
			J8ExtraGameData o = (J8ExtraGameData)obj;
			string ret = o.serverName;
			LuaInterface.LuaDLL.lua_pushstring(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, obj == null ? "attempt to index serverName on a nil value" : e.Message);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int get_moneyNum(System.IntPtr L)
	{
		object obj = null;

		try
		{
			obj = LuaInterface.ToLua.ToObject(L, 1);
			J8ExtraGameData o = (J8ExtraGameData)obj;
			// moneyNum is a long, so it takes the int64 path and not the plain number path.
			long ret = o.moneyNum;
			// tolua_pushint64 keeps the full 64-bit value rather than turning it into a double,
			// which would lose exactness above 2^53.
			LuaInterface.LuaDLL.tolua_pushint64(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, obj == null ? "attempt to index moneyNum on a nil value" : e.Message);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int get_roleType(System.IntPtr L)
	{
		object obj = null;

		try
		{
			obj = LuaInterface.ToLua.ToObject(L, 1);
			J8ExtraGameData o = (J8ExtraGameData)obj;
			// Same pattern as the other string getters, and the last getter in this type.
			string ret = o.roleType;
			LuaInterface.LuaDLL.lua_pushstring(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, obj == null ? "attempt to index roleType on a nil value" : e.Message);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int set_DataType_Server_LoginBefore(System.IntPtr L)
	{
		try
		{
			// For static setters the new value is at index 2; index 1 is not used.
			string arg0 = LuaInterface.ToLua.CheckString(L, 2);
			J8ExtraGameData.DataType_Server_LoginBefore = arg0;
			// Setters return 0 because they push nothing back to Lua.
			return 0;
		}
		catch (System.Exception e)
		{
			// Static setters have no target object, so they use the plain exception overload with
			// no nil-index message.
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int set_DataType_Server_Login(System.IntPtr L)
	{
		try
		{
			string arg0 = LuaInterface.ToLua.CheckString(L, 2);
			J8ExtraGameData.DataType_Server_Login = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int set_DataType_Role_Created(System.IntPtr L)
	{
		try
		{
			string arg0 = LuaInterface.ToLua.CheckString(L, 2);
			J8ExtraGameData.DataType_Role_Created = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int set_DataType_Role_LevelUp(System.IntPtr L)
	{
		try
		{
			string arg0 = LuaInterface.ToLua.CheckString(L, 2);
			J8ExtraGameData.DataType_Role_LevelUp = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int set_DataType_Role_Login(System.IntPtr L)
	{
		try
		{
			string arg0 = LuaInterface.ToLua.CheckString(L, 2);
			// Changing this shared value from Lua affects every later reader of
			// J8ExtraGameData.DataType_Role_Login, both in Lua and in C#.
			J8ExtraGameData.DataType_Role_Login = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int set_DataType_Game_Play(System.IntPtr L)
	{
		try
		{
			string arg0 = LuaInterface.ToLua.CheckString(L, 2);
			J8ExtraGameData.DataType_Game_Play = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int set_dataType(System.IntPtr L)
	{
		object obj = null;

		try
		{
			// The target is read before the value so that, if the value check fails, obj is
			// already set and the catch keeps the real error text.
			obj = LuaInterface.ToLua.ToObject(L, 1);
			J8ExtraGameData o = (J8ExtraGameData)obj;
			// CheckString reads the value at index 2; if it can't be read as a string, the error
			// goes to the catch below.
			string arg0 = LuaInterface.ToLua.CheckString(L, 2);
			// The field is written only after both stack reads succeed, so a bad argument leaves
			// the old value in place.
			o.dataType = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, obj == null ? "attempt to index dataType on a nil value" : e.Message);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int set_roleID(System.IntPtr L)
	{
		object obj = null;

		try
		{
			obj = LuaInterface.ToLua.ToObject(L, 1);
			J8ExtraGameData o = (J8ExtraGameData)obj;
			string arg0 = LuaInterface.ToLua.CheckString(L, 2);
			// roleID is stored as a string, so a numeric ID has to be passed as a string or be
			// accepted by CheckString.
			o.roleID = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, obj == null ? "attempt to index roleID on a nil value" : e.Message);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int set_roleName(System.IntPtr L)
	{
		object obj = null;

		try
		{
			obj = LuaInterface.ToLua.ToObject(L, 1);
			J8ExtraGameData o = (J8ExtraGameData)obj;
			string arg0 = LuaInterface.ToLua.CheckString(L, 2);
			o.roleName = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, obj == null ? "attempt to index roleName on a nil value" : e.Message);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int set_roleCTime(System.IntPtr L)
	{
		object obj = null;

		try
		{
			obj = LuaInterface.ToLua.ToObject(L, 1);
			J8ExtraGameData o = (J8ExtraGameData)obj;
			string arg0 = LuaInterface.ToLua.CheckString(L, 2);
			o.roleCTime = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, obj == null ? "attempt to index roleCTime on a nil value" : e.Message);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int set_roleLevel(System.IntPtr L)
	{
		object obj = null;

		try
		{
			obj = LuaInterface.ToLua.ToObject(L, 1);
			J8ExtraGameData o = (J8ExtraGameData)obj;
			string arg0 = LuaInterface.ToLua.CheckString(L, 2);
			// roleLevel takes a string even though level-like values are numeric, in line with its
			// string getter.
			o.roleLevel = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, obj == null ? "attempt to index roleLevel on a nil value" : e.Message);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int set_vipLevel(System.IntPtr L)
	{
		object obj = null;

		try
		{
			obj = LuaInterface.ToLua.ToObject(L, 1);
			J8ExtraGameData o = (J8ExtraGameData)obj;
			string arg0 = LuaInterface.ToLua.CheckString(L, 2);
			o.vipLevel = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, obj == null ? "attempt to index vipLevel on a nil value" : e.Message);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int set_guild(System.IntPtr L)
	{
		object obj = null;

		try
		{
			obj = LuaInterface.ToLua.ToObject(L, 1);
			J8ExtraGameData o = (J8ExtraGameData)obj;
			string arg0 = LuaInterface.ToLua.CheckString(L, 2);
			o.guild = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, obj == null ? "attempt to index guild on a nil value" : e.Message);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int set_serverID(System.IntPtr L)
	{
		object obj = null;

		try
		{
			obj = LuaInterface.ToLua.ToObject(L, 1);
			J8ExtraGameData o = (J8ExtraGameData)obj;
			// luaL_checknumber returns a double and the cast truncates toward zero, so 3.9 stores
			// 3 and -2.5 stores -2.
			int arg0 = (int)LuaInterface.LuaDLL.luaL_checknumber(L, 2);
			// serverID is the only setter that goes through a double-to-int cast; the others store
			// what they read directly.
			o.serverID = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, obj == null ? "attempt to index serverID on a nil value" : e.Message);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int set_serverName(System.IntPtr L)
	{
		object obj = null;

		try
		{
			obj = LuaInterface.ToLua.ToObject(L, 1);
			J8ExtraGameData o = (J8ExtraGameData)obj;
			string arg0 = LuaInterface.ToLua.CheckString(L, 2);
			o.serverName = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, obj == null ? "attempt to index serverName on a nil value" : e.Message);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int set_moneyNum(System.IntPtr L)
	{
		object obj = null;

		try
		{
			obj = LuaInterface.ToLua.ToObject(L, 1);
			J8ExtraGameData o = (J8ExtraGameData)obj;
			// tolua_checkint64 reads the argument as a full 64-bit value, matching tolua_pushint64
			// in the getter, so a round trip keeps large amounts exact.
			long arg0 = LuaInterface.LuaDLL.tolua_checkint64(L, 2);
			// moneyNum is overwritten as a whole; nothing here adds to or checks the previous
			// amount.
			o.moneyNum = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, obj == null ? "attempt to index moneyNum on a nil value" : e.Message);
		}
	}

	[LuaInterface.MonoPInvokeCallback(typeof(LuaInterface.LuaCSFunction))]
	static int set_roleType(System.IntPtr L)
	{
		object obj = null;

		try
		{
			obj = LuaInterface.ToLua.ToObject(L, 1);
			J8ExtraGameData o = (J8ExtraGameData)obj;
			// Like the other string setters, this reads index 2 with CheckString and writes it to
			// the object taken from index 1.
			string arg0 = LuaInterface.ToLua.CheckString(L, 2);
			o.roleType = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			// The last setter uses the same nil-index message rule as every other instance
			// accessor in this type.
			return LuaInterface.LuaDLL.toluaL_exception(L, e, obj == null ? "attempt to index roleType on a nil value" : e.Message);
		}
	}
}
