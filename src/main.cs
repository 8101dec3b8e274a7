using UnityEngine;
using UnityEngine.SceneManagement;

public class Main : MonoBehaviour {
	public  static Main main { get { return ms_main; } }
	public  static UpdateCodeAndResources destroyPreload { set { ms_destroy_preload = value; } get { return ms_destroy_preload; } }

	static Main              ms_main = null;
	static UpdateCodeAndResources ms_destroy_preload = null;

	void Awake() {
		Logger.Debug("-------- Main Awake ----------");
		Application.targetFrameRate = 40;
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		Application.runInBackground = true;
		ms_main = this;

		Global.mainCamera = GameObject.FindWithTag("MainCamera").GetComponent<Camera>();
		Global.main       = this;

		DontDestroyOnLoad(this);
		DontDestroyOnLoad(Global.mainCamera);

		GameSetup.instance.Load();
		CHelper.Initialize();
		Httper.instance.Start(this);
		HttperLimitSpeed.instance.Start();

		StateMachine.instance.Initialize();

		if (GameSetup.instance.platform) {
			#if UNITY_ANDROID
				J8SDKCallback.Initialize();
			#endif
		}
		if (!GameSetup.instance.platform) {
			Global.initSdk = true;
			StateMachine.instance.SetActiveState(Setup.stateCodeUpdate);
		}
	}

	void Start() {
		MultiThreadAsyncOperation.instance.Start();
		LuaZipHelper.instance.UnZipLuas();
	}

	void OnLevelWasLoaded(int level) {
		if (StateMachine.instance.activeState != null) {
			StateMachine.instance.activeState.OnLevelWasLoaded(level);
		}
	}

	void Update() {
		Httper.instance.Loop();

		if (StateMachine.instance.activeState != null) {
			StateMachine.instance.activeState.OnUpdate();
		}

		VersionHelper.instance.OnUpdate();
	}

	void FixedUpdate() {
		Global.OnFixedUpdate();
	}

	void LateUpdate() {
		Global.OnLateUpdate();
	}

	void OnApplicationQuit() {
		Global.OnApplicationQuit();
	}

	public static void DestroyPreloadGameObject() {
		if (ms_destroy_preload != null) {
			ms_destroy_preload.destroy = true;
		}
		ms_destroy_preload = null;
	}
}
