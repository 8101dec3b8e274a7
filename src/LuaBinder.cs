using LuaInterface;

/// <summary>
/// Registers the C# classes Lua scripts may use; runs once after the Lua state has started.
/// </summary>
public static class LuaBinder
{
	public static void Bind(LuaState L)
	{
		Singleton_AudioManagerWrap.Register(L);
		Singleton_ClockWrap.Register(L);
		Singleton_GameSetupWrap.Register(L);
		Singleton_PoolManagerWrap.Register(L);
		Singleton_SceneManagerWrap.Register(L);
		Data9377Wrap.Register(L);
		J8ExtraGameDataWrap.Register(L);
		BufferReaderWrap.Register(L);
		NetHelperWrap.Register(L);
		MainWrap.Register(L);
	}
}
