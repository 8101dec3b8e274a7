// Stand-in for ToLua's LuaInterface over KeraLua (Lua 5.4): plain replacement so the client runs on .NET; not ToLua's code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using KeraLua;

namespace LuaInterface
{
	public delegate int LuaCSFunction(IntPtr L);

	[AttributeUsage(AttributeTargets.Method)]
	public sealed class MonoPInvokeCallbackAttribute : Attribute
	{
		public MonoPInvokeCallbackAttribute(Type type) { }
	}

	[AttributeUsage(AttributeTargets.All)]
	public sealed class NoToLuaAttribute : Attribute { }

	public class LuaException : Exception
	{
		public LuaException(string msg) : base(msg) { }
	}

	public static class Debugger
	{
		public static bool useLog = true;
	}

	public static class LuaConst
	{
		public static string luaDir => UnityEngine.Application.persistentDataPath + "/Lua";
	}

	/// <summary>
	/// Holds the state only and runs nothing per frame, unlike ToLua's LuaLooper, which drives
	/// Lua's update events from Update, LateUpdate and FixedUpdate.
	/// </summary>
	public class LuaLooper : UnityEngine.MonoBehaviour
	{
		public LuaState luaState;
	}

	// C# callbacks never raise Lua errors (lua_error would unwind through .NET frames): a failing
	// callback returns -1 and the shim hands (MARK, message) back to the Lua wrapper, which raises it.
	public class LuaState : IDisposable
	{
		const string Prelude = @"
local MARK, log, gc, tostr = ...
local error, rawget, rawset, select, tostring, concat = error, rawget, rawset, select, tostring, table.concat
local function check(a, ...)
	if a == MARK then error((...), 2) end
	return a, ...
end
local function wrap(f) return function(...) return check(f(...)) end end
log = wrap(log)
print = function(...)
	local n, t = select('#', ...), {...}
	for i = 1, n do t[i] = tostring(t[i]) end
	log(concat(t, '\t', 1, n))
end
local function newclass(name)
	local cls, gets, sets = {}, {}, {}
	local function index(self, k)
		local v = rawget(cls, k)
		if v ~= nil then return v end
		local g = gets[k]
		if g then return g(self) end
	end
	local function newindex(self, k, v)
		local s = sets[k]
		if s then return s(self, v) end
		if gets[k] then error('property ' .. name .. '.' .. tostring(k) .. ' is read-only', 2) end
		if self ~= cls then error('field or property ' .. tostring(k) .. ' does not exist in ' .. name, 2) end
		rawset(cls, k, v)
	end
	cls.__index, cls.__newindex, cls.__gc, cls.__name = index, newindex, gc, name
	setmetatable(cls, {__index = index, __newindex = newindex})
	_G[name] = cls
	return cls, function(k, f) rawset(cls, k, wrap(f)) end,
		function(k, g, s) gets[k] = g and wrap(g); sets[k] = s and wrap(s) end
end
return newclass, {__tostring = wrap(tostr), __gc = gc, __name = 'object'}";

		internal const string GenericKey = "tolua.object";
		internal static readonly HashSet<IntPtr> s_metas = new HashSet<IntPtr>();
		static readonly List<LuaCSFunction> s_funcs = new List<LuaCSFunction>();
		static readonly Dictionary<LuaCSFunction, int> s_funcIds = new Dictionary<LuaCSFunction, int>();
		static readonly KeraLua.LuaFunction s_invoke = Invoke;
		[ThreadStatic] internal static string s_error;

		Lua m_lua = new Lua();
		readonly List<string> m_paths = new List<string>();
		readonly List<IntPtr> m_metas = new List<IntPtr>();
		readonly string m_basePath;
		int m_newclass;
		int m_classTop;

		public LuaState()
		{
			m_lua.Encoding = System.Text.Encoding.UTF8;
			m_lua.GetGlobal("package");
			m_lua.GetField(-1, "path");
			m_basePath = m_lua.ToString(-1, false);
			m_lua.Pop(2);
		}

		public void AddSearchPath(string path)
		{
			path = path.Replace('\\', '/').TrimEnd('/');
			if (m_paths.Contains(path)) {
				return;
			}
			m_paths.Add(path);
			Lua l = Alive();
			l.GetGlobal("package");
			l.PushString(string.Concat(m_paths.Select(p => p + "/?.lua;")) + m_basePath);
			l.SetField(-2, "path");
			l.Pop(1);
		}

		public void Start()
		{
			Lua l = Alive();
			Check(l.LoadString(Prelude, "=tolua"));
			l.PushLightUserData((IntPtr)1);
			PushFunction(l, Log);
			l.PushCFunction(ToLua.s_gc);
			PushFunction(l, ToLua.op_ToString);
			Check(l.PCall(4, 2, 0));
			AddMeta(l);
			l.SetField((int)LuaRegistry.Index, GenericKey);
			m_newclass = l.Ref(LuaRegistry.Index);
		}

		public void DoFile(string name)
		{
			Lua l = Alive();
			string file = name.EndsWith(".lua") ? name : name + ".lua";
			string path = Path.IsPathRooted(file) && File.Exists(file) ? file : m_paths.Select(p => p + "/" + file).FirstOrDefault(File.Exists);
			if (path == null) {
				throw new LuaException("cannot open " + file + ": not found in the search paths");
			}
			int top = l.GetTop();
			try {
				Check(l.LoadBuffer(File.ReadAllBytes(path), "@" + file));
				Check(l.PCall(0, 0, 0));
			}
			finally {
				l.SetTop(top);
			}
		}

		/// <summary>
		/// Looks up a global name only and returns null silently on a miss. ToLua's GetFunction
		/// also resolves dotted names such as a.b and logs the missing function.
		/// </summary>
		public LuaFunction GetFunction(string name)
		{
			Lua l = Alive();
			if (l.GetGlobal(name) != LuaType.Function) {
				l.Pop(1);
				return null;
			}
			return new LuaFunction(this, l.Ref(LuaRegistry.Index));
		}

		public void BeginClass(Type t, Type baseType, string name = null)
		{
			Lua l = Alive();
			if (m_newclass == 0) {
				throw new LuaException("LuaState.Start must run before BeginClass");
			}
			m_classTop = l.GetTop();
			l.RawGetInteger(LuaRegistry.Index, m_newclass);
			l.PushString(name ?? t.Name);
			Check(l.PCall(1, 3, 0));
			l.PushCopy(-3);
			AddMeta(l);
			l.SetField((int)LuaRegistry.Index, ToLua.ClassKey(t));
		}

		public void RegFunction(string name, LuaCSFunction func)
		{
			Lua l = Alive();
			l.PushCopy(m_classTop + 2);
			l.PushString(name);
			PushFunction(l, func);
			Check(l.PCall(2, 0, 0));
		}

		public void RegVar(string name, LuaCSFunction get, LuaCSFunction set)
		{
			Lua l = Alive();
			l.PushCopy(m_classTop + 3);
			l.PushString(name);
			PushFunction(l, get);
			PushFunction(l, set);
			Check(l.PCall(3, 0, 0));
		}

		public void EndClass()
		{
			Alive().SetTop(m_classTop);
		}

		public void Dispose()
		{
			if (m_lua == null) {
				return;
			}
			m_lua.Dispose();
			m_lua = null;
			foreach (IntPtr p in m_metas) {
				s_metas.Remove(p);
			}
		}

		internal object[] Call(int reference, object[] args)
		{
			Lua l = Alive();
			if (reference == 0) {
				throw new LuaException("the LuaFunction is disposed");
			}
			int top = l.GetTop();
			l.RawGetInteger(LuaRegistry.Index, reference);
			int n = args == null ? 0 : args.Length;
			for (int i = 0; i < n; i++) {
				ToLua.Push(l, args[i]);
			}
			try {
				Check(l.PCall(n, -1, 0));
				int count = l.GetTop() - top;
				if (count == 0) {
					return null;
				}
				object[] results = new object[count];
				for (int i = 0; i < count; i++) {
					results[i] = ToLua.ToVar(l, top + 1 + i);
				}
				return results;
			}
			finally {
				l.SetTop(top);
			}
		}

		internal void Unref(int reference)
		{
			if (m_lua != null && reference != 0) {
				m_lua.Unref(LuaRegistry.Index, reference);
			}
		}

		Lua Alive()
		{
			if (m_lua == null) {
				throw new LuaException("the LuaState is disposed");
			}
			return m_lua;
		}

		void AddMeta(Lua l)
		{
			IntPtr p = l.ToPointer(-1);
			m_metas.Add(p);
			s_metas.Add(p);
		}

		void Check(LuaStatus status)
		{
			if (status != LuaStatus.OK) {
				string msg = ToLua.ToStr(m_lua, -1) ?? "error object is a " + m_lua.TypeName(-1);
				m_lua.Pop(1);
				throw new LuaException(msg);
			}
		}

		static void PushFunction(Lua l, LuaCSFunction f)
		{
			if (f == null) {
				l.PushNil();
				return;
			}
			if (!s_funcIds.TryGetValue(f, out int id)) {
				id = s_funcs.Count;
				s_funcs.Add(f);
				s_funcIds[f] = id;
			}
			l.PushInteger(id);
			l.PushCClosure(s_invoke, 1);
		}

		static int Invoke(IntPtr L)
		{
			Lua l = Lua.FromIntPtr(L);
			LuaCSFunction f = s_funcs[(int)l.ToInteger(Lua.UpValueIndex(1))];
			int n;
			s_error = null;
			try {
				n = f(L);
			}
			catch (Exception e) {
				s_error = e.Message;
				n = -1;
			}
			if (n >= 0) {
				return n;
			}
			string msg = s_error ?? "error in a C# function";
			s_error = null;
			l.SetTop(0);
			l.PushLightUserData((IntPtr)1);
			ToLua.PushStr(l, msg);
			return 2;
		}

		static int Log(IntPtr L)
		{
			if (Debugger.useLog) {
				UnityEngine.Debug.Log(ToLua.ToStr(Lua.FromIntPtr(L), 1));
			}
			return 0;
		}
	}

	public class LuaFunction : IDisposable
	{
		readonly LuaState m_state;
		int m_ref;

		internal LuaFunction(LuaState state, int reference)
		{
			m_state = state;
			m_ref = reference;
		}

		public object[] Call(params object[] args) => m_state.Call(m_ref, args);

		public void Dispose()
		{
			m_state.Unref(m_ref);
			m_ref = 0;
		}
	}
}
