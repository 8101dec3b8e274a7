/// <summary>
/// SDK bridge contract: SDKInterfaceDefault (no SDK) and SDKInterfaceIOS (native iOS SDK) implement it.
/// </summary>
public abstract class J8SDKInterface
{
    /// <summary>
    /// Every member is abstract, so each implementer must supply all of them, including ones its
    /// SDK has no use for.
    /// </summary>
    public abstract int GetChannelID();
    public abstract void MonitorPhoneStatus();
    public abstract void QuitApplication();
    public abstract void Init();
    public abstract void Login();
    public abstract void LoginCustom(string customData);
    public abstract void SwitchLogin();
    public abstract bool Logout();
    public abstract bool ShowAccountCenter();
    public abstract void SubmitGameData(J8ExtraGameData data);
    public abstract bool SDKExit();
    public abstract void Pay(J8PayParams data);
    public abstract void openNanoo();
    public abstract void openCafe();
    public abstract bool IsSupportExit();
    public abstract bool IsSupportAccountCenter();
    public abstract bool IsSupportLogout();
    public abstract void EnablePushService(bool enable);
    public abstract void FirstTimeExperience(string parameter);
    public abstract void Retention(string parameter);
    public abstract void ApplyMsgKey(string id);
    public abstract void StartRecord();
    public abstract string StopRecord();
    public abstract void UploadVoice(string recordingPath);
    public abstract void DownloadVoice(string fileID);
    public abstract void PlayVoice(string recordingPath);
    public abstract void StopPlayVoice();
    public abstract void SpeechToText(string recordingPath);
    public abstract string GetSeconds(string recordingPath);
    public abstract void SetClipboard(string str);
}
