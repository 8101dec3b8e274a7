/// <summary>
/// Channel values of the 9377 platform for Lua: the referer and the advertising parameter from the
/// game's settings.
/// </summary>
public class Data9377
{
	static readonly Data9377 ms_instance = new Data9377();

	public static Data9377 instance { get { return ms_instance; } }

	public string GetReferer()
	{
		return Singleton<GameSetup>.instance.referer;
	}

	public string GetADParam()
	{
		return Singleton<GameSetup>.instance.adParam;
	}
}
