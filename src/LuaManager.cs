using UnityEngine;
using LuaInterface;

public class LuaManager : Singleton<LuaManager> {
	LuaState         m_state = new LuaState();
	bool             m_init = false;
	LuaLooper        m_looper = null;
	LuaFunction      m_func_onLoginGateway;
	LuaFunction      m_func_sendLogout;
	LuaFunction      m_func_onLevelWasLoaded;
	LuaFunction      m_func_onUpdate;
	LuaFunction      m_func_onLateUpdate;
	LuaFunction      m_func_onFixedUpdate;
	LuaFunction      m_func_onApplicationQuit;
	LuaFunction      m_func_onSceneLoaded;
	LuaFunction      m_func_onSceneDestroy;
	LuaFunction      m_func_processCmd;
	LuaFunction      m_func_updateNetState;
	LuaFunction      m_func_raycastUI;
	string           m_str_onLoginGateway = "OnLoginGateway";
	string           m_str_sendLogout = "SendLogout";
	string           m_str_onLevelWasLoaded = "OnLevelWasLoaded";
	string           m_str_onUpdate = "OnUpdate";
	string           m_str_onLateUpdate = "OnLateUpdate";
	string           m_str_onFixedUpdate = "OnFixedUpdate";
	string           m_str_onApplicationQuit = "OnApplicationQuit";
	string           m_str_onSceneLoaded = "OnSceneLoaded";
	string           m_str_onSceneDestroy = "OnSceneDestroy";
	string           m_str_processCmd = "ProcessCmd";
	string           m_str_updateNetState = "UpdateNetState";
	string           m_str_raycastUI = "CheckRaycastUI";

	public void Initialize(GameObject go) {
		#if UNITY_IPHONE || UNITY_ANDROID
			LuaInterface.Debugger.useLog = false;
		#endif
		m_state.AddSearchPath(Application.dataPath);
		m_state.AddSearchPath(Application.dataPath + "/Lua");
		m_state.AddSearchPath(LuaConst.luaDir + "/Base");
		m_state.Start();

		LuaBinder.Bind(m_state);
		m_looper = go.AddComponent<LuaLooper>();
		m_looper.luaState = m_state;

		DoFile("LuaMain");
		CallFunction("Main");
		m_init = true;
	}

	public void AddSearchDataPath(string path) {
		m_state.AddSearchPath(LuaConst.luaDir + path);
	}

	public void AddSearchResPath(string path) {
		m_state.AddSearchPath(CHelper.resPath + path);
	}

	public void OnLevelWasLoaded(int level) {
		if (!m_init) {
			return;
		}

		if (m_func_onLevelWasLoaded == null) {
			m_func_onLevelWasLoaded = m_state.GetFunction(m_str_onLevelWasLoaded);
		}
		if (m_func_onLevelWasLoaded != null) {
			m_func_onLevelWasLoaded.Call(level);
		}
	}

	public void OnUpdate() {
		if (!m_init) {
			return;
		}

		if (m_func_onUpdate == null) {
			m_func_onUpdate = m_state.GetFunction(m_str_onUpdate);
		}
		if (m_func_onUpdate != null) {
			m_func_onUpdate.Call();
		}
	}

	public void OnLateUpdate() {
		if (!m_init) {
			return;
		}

		if (m_func_onLateUpdate == null) {
			m_func_onLateUpdate = m_state.GetFunction(m_str_onLateUpdate);
		}
		if (m_func_onLateUpdate != null) {
			m_func_onLateUpdate.Call();
		}
	}

	public void OnFixedUpdate() {
		if (!m_init) {
			return;
		}

		if (m_func_onFixedUpdate == null) {
			m_func_onFixedUpdate = m_state.GetFunction(m_str_onFixedUpdate);
		}
		if (m_func_onFixedUpdate != null) {
			m_func_onFixedUpdate.Call();
		}
	}

	public void OnApplicationQuit() {
		if (!m_init) {
			return;
		}

		if (m_func_onApplicationQuit == null) {
			m_func_onApplicationQuit = m_state.GetFunction(m_str_onApplicationQuit);
		}
		if (m_func_onApplicationQuit != null) {
			m_func_onApplicationQuit.Call();
		}
		m_state.Dispose();
	}

	public void OnSceneLoaded() {
		if (!m_init) {
			return;
		}

		if (m_func_onSceneLoaded == null) {
			m_func_onSceneLoaded = m_state.GetFunction(m_str_onSceneLoaded);
		}
		if (m_func_onSceneLoaded != null) {
			m_func_onSceneLoaded.Call();
		}
	}

	public void OnSceneDestroy() {
		if (!m_init) {
			return;
		}

		if (m_func_onSceneDestroy == null) {
			m_func_onSceneDestroy = m_state.GetFunction(m_str_onSceneDestroy);
		}
		if (m_func_onSceneDestroy != null) {
			m_func_onSceneDestroy.Call();
		}
	}

	public void ProcessCmd(BufferReader reader) {
		if (!m_init) {
			return;
		}

		if (m_func_processCmd == null) {
			m_func_processCmd = m_state.GetFunction(m_str_processCmd);
		}
		if (m_func_processCmd != null) {
			m_func_processCmd.Call(reader);
		}
	}

	public void UpdateNetState(int state) {
		if (!m_init) {
			return;
		}

		if (m_func_updateNetState == null) {
			m_func_updateNetState = m_state.GetFunction(m_str_updateNetState);
		}
		if (m_func_updateNetState != null) {
			m_func_updateNetState.Call(state);
		}
	}

	public object[] CheckRaycastUI(Vector3 pos) {
		if (!m_init) {
			return null;
		}
		
		if (m_func_raycastUI == null) {
			m_func_raycastUI = m_state.GetFunction(m_str_raycastUI);
		}
		if (m_func_raycastUI != null) {
			return m_func_raycastUI.Call(pos);
		}

		return null;
	}

	public void DoFile(string file)
    {
		m_state.DoFile(file);
    }

	public void OnLoginGateway() {
		if (!m_init) {
			return;
		}

		if (m_func_onLoginGateway == null) {
			m_func_onLoginGateway = m_state.GetFunction(m_str_onLoginGateway);
		}
		if (m_func_onLoginGateway != null) {
			m_func_onLoginGateway.Call();
		}
	}

	public void SendLogout() {
		if (!m_init) {
			return;
		}

		if (m_func_sendLogout == null) {
			m_func_sendLogout = m_state.GetFunction(m_str_sendLogout);
		}
		if (m_func_sendLogout != null) {
			m_func_sendLogout.Call();
		}
	}

	public void CallFunction(string func) {
		LuaFunction luaFunc = m_state.GetFunction(func);
		if (luaFunc != null) {
			luaFunc.Call();
			luaFunc.Dispose();
		}
	}

	public object[] CallFunction(string func, params object[] param) {
		LuaFunction luaFunc = m_state.GetFunction(func);
		if (luaFunc != null) {
			object[] ret = luaFunc.Call(param);
			luaFunc.Dispose();
			return ret;
		}
		return null;
	}
}
