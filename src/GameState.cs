/*
 * Game-phase state that calls Global.Initialize on entry and passes each frame update and each
 * loaded level index on to Global; exit only logs.
 */
using UnityEngine;

public class GameState : IState {

    public void OnEnter()
    {
        Logger.Debug("----------- GameState OnEnter");

        Global.Initialize();
    }

    public void OnExit()
    {
        Logger.Debug("----------- GameState OnExit");
    }

    public void OnUpdate()
    {
        Global.OnUpdate();
    }

    public void OnLevelWasLoaded(int level)
    {
        Global.OnLevelWasLoaded(level);
    }
}
