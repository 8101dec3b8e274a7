/*
 * Maps integer ids to IState objects and tracks one active state; Initialize registers the
 * code-update, resource-update and game states under Setup ids, and SetActiveState calls OnExit on
 * the old state before OnEnter on the new one.
 */
using System.Collections.Generic;

public class StateMachine : Singleton<StateMachine>
{
    Dictionary<int, IState> m_map = new Dictionary<int, IState>();

    private IState m_active_state;  
    public IState activeState
    {
        get { return m_active_state; }
    }

    public void Initialize()
    {
        Register(Setup.stateCodeUpdate, new CodeUpdateState());
        Register(Setup.stateResUpdate, new ResUpdateState());
        Register(Setup.stateGame, new GameState());
    }

    private void Register(int type, IState state)
    {
        // Ids of zero or below and null states are ignored; registering an id that is already
        // present replaces the earlier state.
        if (type <= 0 || state == null)
            return;

        UnRegister(type);

        m_map.Add(type, state);
    }

    private void UnRegister(int type)
    {
        if (type <= 0)
            return;

        if (m_map.ContainsKey(type))
            m_map.Remove(type);
    }

    public IState GetState(int type)
    {
        if (!m_map.ContainsKey(type))
            return null;

        return m_map[type];
    }

    public void SetActiveState(int type)
    {
        // An unknown id keeps the current state and calls neither OnExit nor OnEnter, while the
        // active id itself re-runs both on the same object.
        if (!m_map.ContainsKey(type))
            return;

        if(m_active_state != null)
        {
            m_active_state.OnExit();
        }

        m_active_state = m_map[type];

        m_active_state.OnEnter();
    }

    public void Clear()
    {
        m_map.Clear();
        m_active_state = null;
    }
}
