/*
 * On entry, loads version information through VersionHelper and then starts CodeUpdateHelper's
 * update; exit only logs, and the per-frame and level-load callbacks do nothing.
 */
using UnityEngine;

public class CodeUpdateState : IState {

    public void OnEnter()
    {
        Logger.Debug("----------- CodeUpdateState OnEnter");

        //加载版本信息
        Singleton<VersionHelper>.instance.LoadVersions();

        //开始更新
        Singleton<CodeUpdateHelper>.instance.Start();
    }

    public void OnExit()
    {
        Logger.Debug("----------- CodeUpdateState OnExit");
    }

    public void OnUpdate()
    {
    }

    public void OnLevelWasLoaded(int level)
    {
    }

}
