// Stand-in for ToLua's LuaInterface over KeraLua (Lua 5.4): plain replacement so the client runs on .NET; not ToLua's code.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using KeraLua;

namespace LuaInterface
{
	// C# objects reach Lua as userdata holding an id into s_objs; __gc drops the id. Each object
	// keeps one userdata per state while alive (weak cache in the registry).
	public static class ToLua
	{
		const string CacheKey = "tolua.ubox";
		static readonly Dictionary<int, object> s_objs = new Dictionary<int, object>();
		static readonly Dictionary<object, int> s_ids = new Dictionary<object, int>(ReferenceEqualityComparer.Instance);
		static int s_nextId;
		internal static readonly KeraLua.LuaFunction s_gc = Collect;

		internal static string ClassKey(Type t) => "tolua.class:" + (t.FullName ?? t.Name);

		public static int op_ToString(IntPtr L)
		{
			PushStr(Lua.FromIntPtr(L), ToObject(L, 1)?.ToString() ?? "null");
			return 1;
		}

		public static void PushObject(IntPtr L, object o)
		{
			Lua l = Lua.FromIntPtr(L);
			if (o == null) {
				l.PushNil();
				return;
			}
			if (l.GetField((int)LuaRegistry.Index, CacheKey) != LuaType.Table) {
				l.Pop(1);
				l.NewTable();
				l.NewTable();
				l.PushString("v");
				l.SetField(-2, "__mode");
				l.SetMetaTable(-2);
				l.PushCopy(-1);
				l.SetField((int)LuaRegistry.Index, CacheKey);
			}
			if (s_ids.TryGetValue(o, out int id)) {
				if (l.RawGetInteger(-1, id) == LuaType.UserData) {
					l.Remove(-2);
					return;
				}
				l.Pop(1);
			}
			id = ++s_nextId;
			s_objs[id] = o;
			s_ids[o] = id;
			Marshal.WriteInt32(l.NewUserData(sizeof(int)), id);
			bool found = false;
			for (Type t = o.GetType(); t != null && !found; t = t.BaseType) {
				found = l.GetField((int)LuaRegistry.Index, ClassKey(t)) == LuaType.Table;
				if (!found) {
					l.Pop(1);
				}
			}
			if (!found) {
				l.GetField((int)LuaRegistry.Index, LuaState.GenericKey);
			}
			l.SetMetaTable(-2);
			l.PushCopy(-1);
			l.RawSetInteger(-3, id);
			l.Remove(-2);
		}

		public static object ToObject(IntPtr L, int index)
		{
			return Id(Lua.FromIntPtr(L), index, out int id) && s_objs.TryGetValue(id, out object o) ? o : null;
		}

		public static object CheckObject(IntPtr L, int index, Type type)
		{
			object o = ToObject(L, index);
			if (o == null || !type.IsInstanceOfType(o)) {
				throw ArgError(Lua.FromIntPtr(L), index, type.Name, o?.GetType().Name);
			}
			return o;
		}

		public static void CheckArgsCount(IntPtr L, int count)
		{
			int top = LuaDLL.lua_gettop(L);
			if (top != count) {
				throw new LuaException(string.Format("no overload for method takes '{0}' arguments (expects {1})", top, count));
			}
		}

		public static string CheckString(IntPtr L, int index)
		{
			Lua l = Lua.FromIntPtr(L);
			switch (l.Type(index)) {
				case LuaType.Nil: return null;
				case LuaType.String:
				case LuaType.Number: return ToStr(l, index);
			}
			throw ArgError(l, index, "string", null);
		}

		// a Lua string as its raw bytes
		public static byte[] CheckByteBuffer(IntPtr L, int index)
		{
			Lua l = Lua.FromIntPtr(L);
			if (l.Type(index) != LuaType.String) {
				throw ArgError(l, index, "string", null);
			}
			return l.ToBuffer(index, false);
		}

		internal static LuaException ArgError(Lua l, int index, string expected, string got)
		{
			return new LuaException(string.Format("bad argument #{0} ({1} expected, got {2})", index, expected, got ?? l.TypeName(index)));
		}

		internal static string ToStr(Lua l, int index)
		{
			byte[] b = l.ToBuffer(index, false);
			return b == null ? null : Encoding.UTF8.GetString(b);
		}

		internal static void PushStr(Lua l, string s)
		{
			if (s == null) {
				l.PushNil();
			}
			else {
				l.PushBuffer(Encoding.UTF8.GetBytes(s));
			}
		}

		internal static void Push(Lua l, object o)
		{
			switch (Convert.GetTypeCode(o)) {
				case TypeCode.Empty: l.PushNil(); return;
				case TypeCode.Boolean: l.PushBoolean((bool)o); return;
				case TypeCode.String: PushStr(l, (string)o); return;
				case TypeCode.Single:
				case TypeCode.Double:
				case TypeCode.Decimal: l.PushNumber(Convert.ToDouble(o)); return;
				case TypeCode.UInt64: l.PushInteger(unchecked((long)Convert.ToUInt64(o))); return;
				case TypeCode.SByte:
				case TypeCode.Byte:
				case TypeCode.Int16:
				case TypeCode.UInt16:
				case TypeCode.Int32:
				case TypeCode.UInt32:
				case TypeCode.Int64: l.PushInteger(Convert.ToInt64(o)); return;
			}
			PushObject(l.Handle, o);
		}

		internal static object ToVar(Lua l, int index)
		{
			switch (l.Type(index)) {
				case LuaType.Boolean: return l.ToBoolean(index);
				case LuaType.Number: return l.IsInteger(index) ? l.ToInteger(index) : (object)l.ToNumber(index);
				case LuaType.String: return ToStr(l, index);
				case LuaType.UserData: return ToObject(l.Handle, index);
			}
			return null;
		}

		static bool Id(Lua l, int index, out int id)
		{
			id = 0;
			if (l.Type(index) != LuaType.UserData || !l.GetMetaTable(index)) {
				return false;
			}
			bool ours = LuaState.s_metas.Contains(l.ToPointer(-1));
			l.Pop(1);
			if (ours) {
				id = Marshal.ReadInt32(l.ToUserData(index));
			}
			return ours;
		}

		static int Collect(IntPtr L)
		{
			if (Id(Lua.FromIntPtr(L), 1, out int id) && s_objs.Remove(id, out object o) && s_ids.TryGetValue(o, out int last) && last == id) {
				s_ids.Remove(o);
			}
			return 0;
		}
	}

	public static class LuaDLL
	{
		public static int lua_gettop(IntPtr L) => Lua.FromIntPtr(L).GetTop();

		public static void lua_pushstring(IntPtr L, string s) => ToLua.PushStr(Lua.FromIntPtr(L), s);

		public static void lua_pushlstring(IntPtr L, byte[] str, int size) => Lua.FromIntPtr(L).PushBuffer(str.AsSpan(0, size).ToArray());

		public static void lua_pushinteger(IntPtr L, long n) => Lua.FromIntPtr(L).PushInteger(n);

		// int64 is a plain Lua 5.4 integer here: all 64 bits fit.
		public static void tolua_pushint64(IntPtr L, long n) => Lua.FromIntPtr(L).PushInteger(n);

		public static long tolua_checkint64(IntPtr L, int index)
		{
			Lua l = Lua.FromIntPtr(L);
			long? n = l.ToIntegerX(index);
			if (n == null || l.Type(index) != LuaType.Number) {
				throw ToLua.ArgError(l, index, "int64", null);
			}
			return n.Value;
		}

		public static double luaL_checknumber(IntPtr L, int index)
		{
			Lua l = Lua.FromIntPtr(L);
			double? n = l.ToNumberX(index);
			if (n == null) {
				throw ToLua.ArgError(l, index, "number", null);
			}
			return n.Value;
		}

		// Records the message for the call shim and returns the failure marker (see LuaState).
		public static int toluaL_exception(IntPtr L, Exception e, string msg = null)
		{
			return luaL_throw(L, msg ?? e.Message);
		}

		/// <summary>
		/// This stub only stores the message in LuaState.s_error and returns -1 for the caller to
		/// hand back; ToLua's luaL_throw raises a Lua error and does not return to its caller.
		/// </summary>
		public static int luaL_throw(IntPtr L, string msg)
		{
			LuaState.s_error = msg;
			return -1;
		}
	}
}
