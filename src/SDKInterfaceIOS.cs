/*
 * Bridges the shared J8SDKInterface API to native iOS functions linked into the app binary. Most
 * overrides log a warning and pass their arguments straight to a matching extern function. Pay
 * first flattens J8PayParams into one JSON object string with MiniJSON, so the native purchase
 * call takes a single argument. The Valvavio methods are extra public entry points outside the
 * base interface that forward server, level and role values to the TGGame and TGYueYuGame externs.
 * Every bool override returns false whatever the native side did, and QuitApplication,
 * LoginCustom, SDKExit, FirstTimeExperience, Retention, openNanoo, openCafe, EnablePushService,
 * ApplyMsgKey and SetClipboard call no native code.
 */
using System.Runtime.InteropServices;
using System.Collections.Generic;
using MiniJSON;

public class SDKInterfaceIOS : J8SDKInterface
{

    /// <summary>
    /// "__Internal" makes each extern below resolve to a symbol linked into the app binary itself.
    /// A build without the matching native function fails when the method is first called, not at
    /// load time.
    /// </summary>
    [DllImport("__Internal")]
    private static extern void CSGame_Init();

    [DllImport("__Internal")]
    private static extern void CSGame_Login(string gameId);

    [DllImport("__Internal")]
    private static extern void CSGame_Logout();

    [DllImport("__Internal")]
    private static extern void CSGame_Pay();

    [DllImport("__Internal")]
    private static extern string CSGame_GetChannelID();

    [DllImport("__Internal")]
    private static extern void CSGame_IAPBuy(string dataJson);

    [DllImport("__Internal")]
    private static extern void CSGame_SwitchLogin();

    [DllImport("__Internal")]
    private static extern void CSGame_MonitorPhoneStatus();

    [DllImport("__Internal")]
    private static extern void CSGame_ShowAccountCenter();

    [DllImport("__Internal")]
    private static extern void TGGame_BeforeGetSeverId(string serverId);

    [DllImport("__Internal")]
    private static extern void TGGame_GetSeverIdAndLv(string serverId, string Lv);

    [DllImport("__Internal")]
    private static extern void TGGame_GetSeverIdAndID(string serverId, string ID);

    [DllImport("__Internal")]
    private static extern void TGGame_GetLvAndID(string Lv, string ID);

    [DllImport("__Internal")]
    private static extern void TGGame_EnterGame(string ID);

    [DllImport("__Internal")]
    private static extern void TGYueYuGame_TYYGetInfo(string RoleId, string RoleName, string RoleLv, string ServerId, string ServerName,string Attach);

    /// <summary>
    /// Every value crosses as a string in this fixed order. SubmitGameData below fills the
    /// parameters by position, so reordering them here would shift values on the native side
    /// without any compile error.
    /// </summary>
    [DllImport("__Internal")]
    private static extern void CSGame_SubmitGameData
        (string serverId, 
        string serverName, 
        string roleId, 
        string roleName, 
        string level, 
        string vip, 
        string partyName,
        string action);
    [DllImport("__Internal")]
    private static extern void CSGame_StartRecord();
    [DllImport("__Internal")]
    private static extern string CSGame_StopRecord();
    [DllImport("__Internal")]
    private static extern void CSGame_UploadVoice(string recordingPath);
    [DllImport("__Internal")]
    private static extern void CSGame_DownloadVoice(string fileID);
    [DllImport("__Internal")]
    private static extern void CSGame_PlayVoice(string recordingPath);
    [DllImport("__Internal")]
    private static extern void CSGame_StopPlayVoice();
    [DllImport("__Internal")]
    private static extern void CSGame_SpeechToText(string recordingPath);
    [DllImport("__Internal")]
    private static extern string CSGame_GetSeconds(string recordingPath);
    [DllImport("__Internal")]
    private static extern void CSGame_SetClipboard(string str);

    /// <summary>
    /// These wrappers make the private TGGame and TGYueYuGame externs callable from outside the
    /// class, with no logging or checks. They are not on J8SDKInterface, so code holding only the
    /// base type must cast to SDKInterfaceIOS to reach them.
    /// </summary>
    public void ValvavioYueYuTYYGetInfo(string RoleId, string RoleName, string RoleLv, string ServerId, string ServerName, string Attach)
    {
        TGYueYuGame_TYYGetInfo(RoleId, RoleName, RoleLv, ServerId, ServerName, Attach);
    }

    public void ValvavioBeforeGetSeverId(string serverId)
    {
        TGGame_BeforeGetSeverId(serverId);
    }

    public void ValvavioGetSeverIdAndLv(string serverId, string Lv)
    {
        TGGame_GetSeverIdAndLv(serverId, Lv);
    }

    public void ValvavioGetSeverIdAndID(string serverId, string ID)
    {
        TGGame_GetSeverIdAndID(serverId, ID);
    }

    public void ValvavioGetLvAndID(string Lv, string ID)
    {
        TGGame_GetLvAndID(Lv, ID);
    }

    public void ValvavioEnterGame(string ID)
    {
        TGGame_EnterGame(ID);
    }

    public override int GetChannelID()
    {
        // The log line makes its own native call, so the native channel function runs twice
        // whenever the platform flag is set.
        Logger.Warning("CSGame_GetChannelID--------" + CSGame_GetChannelID());
        // The channel ID is parsed only when GameSetup.platform is true; otherwise the result is
        // 0, the same as the default implementation. int.Parse throws if the native string is not
        // a plain integer, so "12" gives 12 but "abc" throws a FormatException.
        if (Singleton<GameSetup>.instance.platform)
            return int.Parse(CSGame_GetChannelID());

        return 0;
    }

    public override void MonitorPhoneStatus()
    {
        CSGame_MonitorPhoneStatus();
        Logger.Warning("MonitorPhoneStatus from SDKInterfaceIOS");
    }

    public override void QuitApplication()
    {
        Logger.Warning("QuitApplication from SDKInterfaceIOS");
    }

    public override void Init()
    {
        Logger.Warning("Init from SDKInterfaceIOS");
        CSGame_Init();
    }

    public override void Login()
    {
        Logger.Warning("Login from SDKInterfaceIOS");
        CSGame_Login(string.Empty);
    }

    public override void LoginCustom(string customData)
    {
        Logger.Warning("LoginCustom from SDKInterfaceIOS");
    }

    public override void SwitchLogin()
    {
        Logger.Warning("SwitchLogin from SDKInterfaceIOS");
        CSGame_SwitchLogin();
    }

    public override bool Logout()
    {
        Logger.Warning("Logout from SDKInterfaceIOS");
        // The native logout is requested, but no result comes back from it, so false is returned
        // even when the request went through.
        CSGame_Logout();

        return false;
    }

    public override bool ShowAccountCenter()
    {
        Logger.Warning("ShowAccountCenter from SDKInterfaceIOS");
        CSGame_ShowAccountCenter();

        return false;
    }

    public override void SubmitGameData(J8ExtraGameData data)
    {
        Logger.Warning("SubmitGameData from SDKInterfaceIOS");

        // Adding string.Empty turns serverID into its string form (null becomes an empty string),
        // because the extern accepts only strings. The last argument passes data.dataType in the
        // native action position.
        CSGame_SubmitGameData(data.serverID + string.Empty, data.serverName, data.roleID, data.roleName, data.roleLevel, data.vipLevel, data.guild, data.dataType);
    }

    public override void openNanoo()
    {

    }
    public override void openCafe()
    {

    }

    public override bool SDKExit()
    {
        Logger.Warning("SDKExit from SDKInterfaceIOS");

        return false;
    }

    public override void Pay(J8PayParams data)
    {
        Logger.Warning("Pay from SDKInterfaceIOS");

        // The whole purchase request travels as one JSON string, so CSGame_Pay is not used on this
        // path.
        string jsonString = encodePayParams(data);

        CSGame_IAPBuy(jsonString);
    }

    public override bool IsSupportExit()
    {
        Logger.Warning("IsSupportExit from SDKInterfaceIOS");

        return false;
    }

    public override bool IsSupportAccountCenter()
    {
        Logger.Warning("IsSupportAccountCenter from SDKInterfaceIOS");

        return false;
    }

    public override bool IsSupportLogout()
    {
        Logger.Warning("IsSupportLogout from SDKInterfaceIOS");

        return false;
    }

    public override void EnablePushService(bool enable)
    {

    }

    public override void FirstTimeExperience(string parameter)
    {
        Logger.Warning("FirstTimeExperience");
    }

    public override void Retention(string parameter)
    {
        Logger.Warning("Retention");
    }

    /// <summary>
    /// Builds a JSON object keyed by the J8ExtraGameData field names. MiniJSON writes each value
    /// according to its runtime type.
    /// </summary>
    private string encodeGameData(J8ExtraGameData data)
    {
        Dictionary<string, object> info = new Dictionary<string, object>();
        info.Add("dataType", data.dataType);
        info.Add("roleID", data.roleID);
        info.Add("roleName", data.roleName);
        info.Add("roleCTime", data.roleCTime);
        info.Add("roleLevel", data.roleLevel);
        info.Add("vipLevel", data.vipLevel);
        info.Add("guild", data.guild);
        info.Add("serverID", data.serverID);
        info.Add("serverName", data.serverName);
        info.Add("moneyNum", data.moneyNum);
        return Json.Serialize(info);
    }

    /// <summary>
    /// Writes seventeen fixed keys from J8PayParams into one JSON object. The key spellings, such
    /// as orderID next to serverId, are exactly what the native IAP call receives, so renaming a
    /// key changes the payload.
    /// </summary>
    private string encodePayParams(J8PayParams data)
    {
        Dictionary<string, object> info = new Dictionary<string, object>();
        info.Add("productId", data.productId);
        info.Add("productName", data.productName);
        info.Add("productDesc", data.productDesc);
        info.Add("price", data.price);
        info.Add("ratio", data.ratio);
        info.Add("buyNum", data.buyNum);
        info.Add("coinNum", data.coinNum);
        info.Add("serverId", data.serverId);
        info.Add("serverName", data.serverName);
        info.Add("roleId", data.roleId);
        info.Add("roleName", data.roleName);
        info.Add("roleLevel", data.roleLevel);
        info.Add("vip", data.vip);
        info.Add("guild", data.guild);
        info.Add("balance", data.balance);
        info.Add("orderID", data.orderID);
        info.Add("extension", data.extension);
        return Json.Serialize(info);
    }

    public override void ApplyMsgKey(string id)
    {
    }

    public override void StartRecord()
    {
        CSGame_StartRecord();
    }

    /// <summary>
    /// The string from the native recorder is returned as given, with no checking here.
    /// </summary>
    public override string StopRecord()
    {
        return CSGame_StopRecord();
    }
    public override void UploadVoice(string recordingPath)
    {
        CSGame_UploadVoice(recordingPath);
    }
    public override void DownloadVoice(string fileID)
    {
        CSGame_DownloadVoice(fileID);
    }
    public override void PlayVoice(string recordingPath)
    {
        CSGame_PlayVoice(recordingPath);
    }
    public override void StopPlayVoice()
    {
        CSGame_StopPlayVoice();
    }
    /// <summary>
    /// The parameter is named fileID here, but the value is passed through unchanged to
    /// CSGame_SpeechToText.
    /// </summary>
    public override void SpeechToText(string fileID)
    {
        CSGame_SpeechToText(fileID);
    }
    /// <summary>
    /// The native result is returned as a string, with no parsing into a number.
    /// </summary>
    public override string GetSeconds(string recordingPath)
    {
        return CSGame_GetSeconds(recordingPath);
    }

    public override void SetClipboard(string str)
    {
    }
}
