/// <summary>
/// Declares shared enums and interfaces for asset categories, alignment anchors, movement event
/// callbacks, a state lifecycle with enter, exit, update and level-loaded hooks, and version-update
/// and download progress states.
/// </summary>
public enum AssetType
{
    TypeNormal = 0,
    TypeScene, // 场景
    TypeUI, // ui
    TypeIcon,
    TypeAtlas,
    TypeEffect, // effect
    TypeAudio, // 音频文件
}

public enum AlignmentType
{
    Center,
    LeftTop,
    RightTop,       
}

public interface IMoveListener
{
    void OnBeginMove();
    void OnStopMove();
    void OnReachTarget();
}

public interface IState
{
    void OnEnter();
    void OnExit();
    void OnUpdate();
    void OnLevelWasLoaded(int level);
}

/// <summary>
/// Members follow an update sequence of version check, apk, code and resource updates, with network
/// anomaly last.
/// </summary>
public enum VersionState
{
    StateNone = 0,
    StateVersion,
    StateApkUpdate, // apk 更新
    StateCodeUpdateBegin,
    StateCodeUpdate, // 代码更新
    StateResUpdateBegin,
    StateResUpdate, // 资源更新
    StateResUpdateFinish,
    StateNetAnomaly,
}

public enum UpdateState
{
    StateNone = 0,
    StateStart,
    StateDownLoad,
    StateFinish,	
    StateError,
    StateNetAnomaly, // 目标文件网络状态异常
}
