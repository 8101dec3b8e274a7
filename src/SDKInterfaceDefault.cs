/// <summary>
/// Implements every J8SDKInterface member with a neutral result and no platform SDK behind it.
/// GetChannelID reports channel 0. Every bool method returns false, and StopRecord and GetSeconds
/// return string.Empty. The remaining actions do nothing, apart from openNanoo, openCafe,
/// FirstTimeExperience and Retention, which only write a debug log line so their calls still show
/// up. Callers can use these values to mean that a feature is not available.
/// </summary>
public class SDKInterfaceDefault : J8SDKInterface
{
    public override int GetChannelID()
    {
        return 0;
    }

    public override void MonitorPhoneStatus()
    {
    }

    public override void QuitApplication()
    {
    }

    public override void Init()
    {
    }

    public override void Login()
    {
    }

    public override void LoginCustom(string customData)
    {
    }

    public override void SwitchLogin()
    {
    }

    /// <summary>
    /// False tells callers that no logout took place, which agrees with IsSupportLogout also
    /// returning false.
    /// </summary>
    public override bool Logout()
    {
        return false;
    }

    public override bool ShowAccountCenter()
    {
        return false;
    }

    public override void SubmitGameData(J8ExtraGameData data)
    {
    }

    public override bool SDKExit()
    {
        return false;
    }

    public override void Pay(J8PayParams data)
    {
    }

    public override void openNanoo()
    {
        Logger.Debug("openNanoo");
    }

    public override void openCafe()
    {
        Logger.Debug("openCafe");
    }

    public override bool IsSupportExit()
    {
        return false;
    }

    public override bool IsSupportAccountCenter()
    {
        return false;
    }

    public override bool IsSupportLogout()
    {
        return false;
    }

    public override void EnablePushService(bool enable)
    {
    }

    public override void FirstTimeExperience(string parameter)
    {
        Logger.Debug("FirstTimeExperience " + parameter);
    }

    public override void Retention(string parameter)
    {
        Logger.Debug("Retention " + parameter);
    }

    public override void ApplyMsgKey(string id)
    {
    }


    public override void StartRecord()
    {

    }

    /// <summary>
    /// Nothing is recorded here, so there is no recording to name and string.Empty is returned
    /// instead.
    /// </summary>
    public override string StopRecord()
    {
        return string.Empty;
    }

    public override void UploadVoice(string recordingPath)
    {

    }
    public override void DownloadVoice(string fileID)
    {

    }
    public override void PlayVoice(string recordingPath)
    {

    }
    public override void StopPlayVoice()
    {

    }
    public override void SpeechToText(string recordingPath)
    {

    }
    public override string GetSeconds(string recordingPath)
    {
        return string.Empty;
    }

    public override void SetClipboard(string str)
    {

    }
}
