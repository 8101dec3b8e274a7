/*
 * On entry, starts ResUpdateHelper's update; exit only logs, and the per-frame and level-load
 * callbacks are empty.
 */
using UnityEngine;

public class ResUpdateState : IState {

    public void OnEnter()
    {
        Logger.Debug("----------- ResUpdateState OnEnter");

        //开始更新
        Singleton<ResUpdateHelper>.instance.Start();
    }

    public void OnExit()
    {
        Logger.Debug("----------- ResUpdateState OnExit");
    }

    public void OnUpdate()
    {
    }

    public void OnLevelWasLoaded(int level)
    {
    }

}
