/// <summary>
/// Hands network state changes (see Service) on to Lua.
/// </summary>
public static class NetHelper
{
    public static void UpdateNetState(int state)
    {
        Singleton<LuaManager>.instance.UpdateNetState(state);
    }
}
