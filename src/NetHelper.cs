/// <summary>
/// Hands network state changes (see Service) on to Lua, and Lua's messages on to the server.
/// </summary>
public static class NetHelper
{
    public static void UpdateNetState(int state)
    {
        Singleton<LuaManager>.instance.UpdateNetState(state);
    }

    public static void Send(byte[] data)
    {
        if (Global.service != null)
        {
            Global.service.Send(data);
        }
    }
}
