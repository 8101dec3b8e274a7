/*
 * Switches scenes loaded from asset bundles, passing through an empty scene when leaving a loaded
 * one so the old bundle is released first. SwitchScene records the target bundle and name.
 * OnLevelWasLoaded loads the target once the empty scene is active, then sets m_done and notifies
 * Lua when the real scene arrives. Missing bundles with a positive resource type are downloaded
 * before loading. Camera-follow, dynamic shadow and highlighting calls are forwarded to their
 * components.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using LuaInterface;

public class SceneManager : Singleton<SceneManager> {
	bool                    m_done = false;
	int                     m_resType = 0;
	CameraFollow            m_camera_follow;
	DynamicShadow           m_dynamicShadow;
	HighlightingSystem.HighlightingRenderer m_highLighting;
	string                  m_empty_scene = "EmptyScene";
	string                  m_empty_bundle = Setup.scenePath + "ResNormal_12/EmptyScene/" + "EmptyScene" + Setup.bundleSuffix;
	string                  m_current_bundle = string.Empty;
	string                  m_current_scene = string.Empty;
	Vector3                 m_dynamicShadowDir = Vector3.zero;

	public Camera   sceneCamera { get { return Global.mainCamera; } }
	[NoToLua]
	public bool     done { get { return m_done; } }

	public bool SwitchScene(string scenePath, string sceneName, int resType) {
		// The empty scene is reserved for transitions, so it cannot be a target.
		if (string.IsNullOrEmpty(sceneName) || sceneName == m_empty_scene) {
			Logger.Error("C# Switch Scene error, sceneName = {0}", sceneName);
			return false;
		}

		m_resType = resType;
		string fullPath = Setup.scenePath + scenePath + "/" + sceneName + Setup.bundleSuffix;
		if (m_current_bundle == fullPath) {
			// 相同场景在当前场景重现
			m_current_scene = sceneName;
			// When already done, Lua gets OnSceneDestroy and, 0.15 s later, OnSceneLoaded without
			// a reload; the name check drops the callback if another scene was requested
			// meanwhile.
			if (m_done) {
				m_done = false;
				OnSceneDestroy();
				Utility.AddTimer(0.15f, ()=> {
					if (m_current_scene == sceneName) {
						m_done = true;
						OnSceneLoaded();
					}
				});
				return true;
			} else {
				// Still loading: only the name changes, and OnLevelWasLoaded finishes against it.
				m_done = false;
			}
		}else{
			// 不同场景切换
			if (!string.IsNullOrEmpty(m_current_scene)) {
				m_done = false;
				// The old scene is released here; the target load is started from OnLevelWasLoaded
				// once the empty scene is active.
				DestroyScene(m_current_bundle);
				m_current_bundle = fullPath;
				m_current_scene = sceneName;
				SwitchEmptyScene();
			} else {
				m_done = false;
				m_current_bundle = fullPath;
				m_current_scene = sceneName;
				// When Apply returns false and m_resType is positive, the resources are downloaded
				// and Apply retried; otherwise nothing is loaded.
				if (!ResourceCenter.instance.Apply(fullPath, null, (UnityEngine.Object obj)=> {
					UnityEngine.SceneManagement.SceneManager.LoadScene(m_current_scene);
				}, AssetType.TypeScene)) {
					if (m_resType > 0) {
						ResUpdateHelper.instance.DownLoadResDirect(m_resType, (object param)=> {
							ResourceCenter.instance.Apply(fullPath, null, (UnityEngine.Object obj)=> {
								UnityEngine.SceneManagement.SceneManager.LoadScene(m_current_scene);
							}, AssetType.TypeScene);
						});
					}
				}
			}
		}
		return true;
	}

	void SwitchEmptyScene() {
		ResourceCenter.instance.Apply(m_empty_bundle, null, (UnityEngine.Object obj)=> {
			UnityEngine.SceneManagement.SceneManager.LoadScene(m_empty_scene);
		}, AssetType.TypeScene);
	}

	[NoToLua]
	public void OnLevelWasLoaded(int level) {
		string lvName = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
		if (lvName == m_empty_scene) {
			// empty scene: load the target scene
			if (!string.IsNullOrEmpty(m_current_bundle)) {
				if (!ResourceCenter.instance.Apply(m_current_bundle, null, (UnityEngine.Object obj)=> {
					UnityEngine.SceneManagement.SceneManager.LoadScene(m_current_scene);
				}, AssetType.TypeScene)) {
					if (m_resType > 0) {
						ResUpdateHelper.instance.DownLoadResDirect(m_resType, (object param)=> {
							ResourceCenter.instance.Apply(m_current_bundle, null, (UnityEngine.Object obj)=> {
								UnityEngine.SceneManagement.SceneManager.LoadScene(m_current_scene);
							}, AssetType.TypeScene);
						});
						return;
					}
				}
			}
		} else {
			// real scene
			if (lvName != m_current_scene) {
				// Loads of any other scene are ignored, so m_done and OnSceneLoaded follow only
				// the requested one.
				return;
			}
			m_done = true;
			OnSceneLoaded();
		}
	}

	void DestroyScene(string bundle) {
		OnSceneDestroy();
		AudioManager.instance.StopBgm();
		AudioManager.instance.ReleaseBgm();
		ResourceCenter.instance.Release(bundle);
		// Both the ResNormal and ResUpdate forms of the path are released, e.g. a path under
		// ResNormal_12 is also released under ResUpdate_12.
		if (bundle.Contains("ResNormal")) {
			bundle = bundle.Replace("ResNormal", "ResUpdate");
		} else if (bundle.Contains("ResUpdate")) {
			bundle = bundle.Replace("ResUpdate", "ResNormal");
		}
		ResourceCenter.instance.Release(bundle);
		Resources.UnloadUnusedAssets();
	}

	[NoToLua]
	public void OnSceneLoaded() {
		// Off mobile, each shared material's shader is replaced by the one Shader.Find returns for
		// the same name.
		if (Application.platform != RuntimePlatform.Android && Application.platform != RuntimePlatform.IPhonePlayer) {
			ReBindShader();
		}
		LuaManager.instance.OnSceneLoaded();
	}

	public void OnSceneDestroy() {
		LuaManager.instance.OnSceneDestroy();
	}

	public void OnUpdate() {
		Obstacle2TransparentManager.instance.OnUpdate();
	}

	public void Clear() {
		if (!string.IsNullOrEmpty(m_current_bundle)) {
			DestroyScene(m_current_bundle);
			m_current_bundle = string.Empty;
			m_current_scene = string.Empty;
		}
		// Runs even with nothing loaded; m_current_bundle is then empty, so OnLevelWasLoaded loads
		// nothing after the empty scene.
		SwitchEmptyScene();
	}

	void ReBindShader() {
		Renderer[] renderers = GameObject.FindObjectsOfType<Renderer>();
		for (int i = 0; i < renderers.Length; i ++) {
			Material[] mats = renderers[i].sharedMaterials;
			for (int j = 0; j < mats.Length; j ++) {
				if (mats[j] != null && mats[j].shader != null) {
					Shader shader = Shader.Find(mats[j].shader.name);
					if (shader != null) {
						mats[j].shader = shader;
					}
				}
			}
		}
	}

	[NoToLua]
	public void EnableCameraFollow(bool active) {
		if (sceneCamera == null) {
			return;
		}
		if (m_camera_follow == null) {
			m_camera_follow = sceneCamera.GetComponent<CameraFollow>();
		}
		if (m_camera_follow != null) {
			m_camera_follow.active = active;
		}
	}

	[NoToLua]
	public Transform GetCameraFollowTarget() {
		if (m_camera_follow == null) {
			// The CameraFollow component is looked up once and then cached.
			m_camera_follow = sceneCamera.GetComponent<CameraFollow>();
		}
		if (m_camera_follow != null) {
			return m_camera_follow.target;
		}
		return null;
	}

	public void SetDynamicShadowDirection(Vector3 dir) {
		if (m_dynamicShadow != null) {
			m_dynamicShadow.SetDirection(dir);
		}
		// Stored so a DynamicShadow passed later to InitDynamicShadow starts with this direction.
		m_dynamicShadowDir = dir;
	}

	[NoToLua]
	public void InitDynamicShadow(DynamicShadow ds) {
		m_dynamicShadow = ds;
		m_dynamicShadow.SetDirection(m_dynamicShadowDir);
	}

	[NoToLua]
	public void AddDynamicShadowTarget(Transform trans) {
		if (m_dynamicShadow != null) {
			m_dynamicShadow.AddTarget(trans);
		}
	}

	[NoToLua]
	public void RemoveDynamicShadowTarget(Transform trans) {
		if (m_dynamicShadow != null) {
			m_dynamicShadow.RemoveTarget(trans);
		}
	}

	[NoToLua]
	public void ActiveHighLighting(bool active) {
		if (active) {
			if (m_highLighting == null) {
				// Added to the camera once, then only enabled or disabled.
				m_highLighting = sceneCamera.gameObject.AddComponent<HighlightingSystem.HighlightingRenderer>();
			}
			m_highLighting.enabled = true;
		} else {
			if (m_highLighting != null) {
				m_highLighting.enabled = false;
			}
		}
	}
}
