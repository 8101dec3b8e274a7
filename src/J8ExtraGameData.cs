/// <summary>
/// Role and server data that Lua fills and hands to the SDK (SubmitGameData); dataType says which
/// game event it reports, one of the DataType_* names.
/// </summary>
public class J8ExtraGameData
{
	public static string DataType_Server_LoginBefore = "serverLoginBefore";
	public static string DataType_Server_Login = "serverLogin";
	public static string DataType_Role_Created = "roleCreated";
	public static string DataType_Role_LevelUp = "roleLevelUp";
	public static string DataType_Role_Login = "roleLogin";
	public static string DataType_Game_Play = "gamePlay";

	public string dataType;
	public string roleID;
	public string roleName;
	public string roleCTime;
	public string roleLevel;
	public string vipLevel;
	public string guild;
	public int serverID;
	public string serverName;
	public long moneyNum;
	public string roleType;
}
