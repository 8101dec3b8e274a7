/*
 * Every member is static and keeps no state. The hierarchy helpers return null, false or nothing
 * on a null object. The asset loaders pass ResourceCenter a path built from a Setup prefix and a
 * callback, so their results arrive later.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text;

/// <summary>
/// Small helpers shared by the client: local saves, timers, platform checks, bundle-backed audio,
/// icons and sprites, and hierarchy walks.
/// </summary>
public static class Utility
{
    /// <summary>
    /// Used as the work item of MultiThreadAsyncOperation and as the after-load callback of SetIcon
    /// and SetImage.
    /// </summary>
    public delegate void ObjectHandler(object param);

    public static void SaveToLocal(string key, string value)
    {
        PlayerPrefs.SetString(key, value);
        // Save writes the preferences to disk at once rather than leaving it to Unity, which
        // otherwise saves on quit.
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Per-frame hook called by Global; nothing here needs a tick yet.
    /// </summary>
    public static void OnUpdate()
    {
    }

    public static void AddTimer(float time, System.Action handle, bool loop = false, int count = -1)
    {
        Singleton<TimerManager>.instance.AddTimer(time, handle, loop, count);
    }

    public static string ByteToString(byte[] data)
    {
        // Encoding.GetString throws on null, so null is turned into an empty result first.
        if (data == null)
        {
            return string.Empty;
        }
        return Encoding.UTF8.GetString(data);
    }

    public static bool IsEditor()
    {
        RuntimePlatform p = Application.platform;
        // The editor and player checks don't overlap: running in the editor, IsPC is false.
        return p == RuntimePlatform.WindowsEditor || p == RuntimePlatform.OSXEditor || p == RuntimePlatform.LinuxEditor;
    }

    public static bool IsPC()
    {
        RuntimePlatform p = Application.platform;
        return p == RuntimePlatform.WindowsPlayer || p == RuntimePlatform.OSXPlayer || p == RuntimePlatform.LinuxPlayer;
    }

    public static bool IsIos()
    {
        return Application.platform == RuntimePlatform.IPhonePlayer;
    }

    public static void LoadAudio(string name, Loader.LoadHandler handler)
    {
        // name is joined to Setup.soundPath with no separator added.
        Singleton<ResourceCenter>.instance.Apply(Setup.soundPath + name, handler, AssetType.TypeAudio);
    }

    /// <summary>
    /// In front of the main camera and inside its viewport.
    /// </summary>
    public static bool CheckInScreen(GameObject go)
    {
        Camera camera = Global.mainCamera;
        if (go == null || camera == null)
        {
            return false;
        }
        Vector3 pos = camera.WorldToViewportPoint(go.transform.position);
        // x and y lie between 0 and 1 across the view, and z is the depth in front of the camera.
        // z above 0 rules out points behind it, which can still map into the 0 to 1 range. Only
        // the pivot is tested, so an object partly visible with its pivot outside counts as off
        // screen.
        return pos.z > 0 && pos.x >= 0 && pos.x <= 1 && pos.y >= 0 && pos.y <= 1;
    }

    /// <summary>
    /// Depth first through every descendant, inactive ones included; the object itself is not matched.
    /// </summary>
    public static Transform FindTransform(GameObject go, string name)
    {
        if (go == null)
        {
            return null;
        }
        return FindChild(go.transform, name);
    }

    static Transform FindChild(Transform parent, string name)
    {
        // Each child's name is checked before its own children, and siblings go in order, so the
        // first match down an earlier branch wins over a shallower one in a later branch. Example:
        // with A/B/Target and C/Target, A/B/Target is returned.
        for (int i = 0; i < parent.childCount; i++)
        {
            Transform child = parent.GetChild(i);
            if (child.name == name)
            {
                return child;
            }
            Transform found = FindChild(child, name);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }

    public static GameObject FindGameObject(GameObject go, string name)
    {
        Transform trans = FindTransform(go, name);
        return trans == null ? null : trans.gameObject;
    }

    public static GameObject Instantiate(GameObject src)
    {
        if (src == null)
        {
            return null;
        }
        return Object.Instantiate(src) as GameObject;
    }

    /// <summary>
    /// Chosen for arguments typed as Object. The result is null unless the clone is a GameObject.
    /// </summary>
    public static GameObject Instantiate(Object src)
    {
        if (src == null)
        {
            return null;
        }
        return Object.Instantiate(src) as GameObject;
    }

    public static void SetLayer(GameObject go, int layer)
    {
        if (go == null)
        {
            return;
        }
        go.layer = layer;
        Transform trans = go.transform;
        // GetChild lists inactive children too, so every descendant gets the layer.
        for (int i = 0; i < trans.childCount; i++)
        {
            SetLayer(trans.GetChild(i).gameObject, layer);
        }
    }

    public static void SetActive(GameObject go, bool active)
    {
        // activeSelf is the object's own flag, so a child under an inactive parent is still
        // switched here.
        if (go != null && go.activeSelf != active)
        {
            go.SetActive(active);
        }
    }

    public static void SetUIAlpha(GameObject go, float alpha)
    {
        if (go == null)
        {
            return;
        }
        // The same alpha replaces each graphic's own, inactive ones included, so any earlier
        // differences in alpha between them are lost.
        Graphic[] graphics = go.GetComponentsInChildren<Graphic>(true);
        for (int i = 0; i < graphics.Length; i++)
        {
            Color color = graphics[i].color;
            color.a = alpha;
            graphics[i].color = color;
        }
    }

    /// <summary>
    /// The handler runs with the image once its texture is set; a destroyed image gets nothing.
    /// </summary>
    public static void SetIcon(RawImage img, string icon, ObjectHandler handle)
    {
        Singleton<ResourceCenter>.instance.Apply(Setup.iconPath + icon, delegate(Object obj)
        {
            if (img == null)
            {
                return;
            }
            // An asset that is not a Texture2D leaves the texture null, and the handler still
            // runs.
            img.texture = obj as Texture2D;
            if (handle != null)
            {
                handle(img);
            }
        }, AssetType.TypeIcon);
    }

    public static void SetImage(Image img, string atlasName, string spriteName, ObjectHandler handle)
    {
        // The atlas path and the sprite name together pick one sprite; the destroyed-image guard
        // matches SetIcon.
        Singleton<ResourceCenter>.instance.Apply(Setup.atlasPath + atlasName, spriteName, delegate(Object obj)
        {
            if (img == null)
            {
                return;
            }
            img.sprite = obj as Sprite;
            if (handle != null)
            {
                handle(img);
            }
        }, AssetType.TypeAtlas);
    }

    /// <summary>
    /// Restarts the animators under the effect from their first state.
    /// </summary>
    public static void PlayEffect(GameObject go)
    {
        if (go == null)
        {
            return;
        }
        // Without true, animators on inactive children are not reset.
        Animator[] animators = go.GetComponentsInChildren<Animator>();
        for (int i = 0; i < animators.Length; i++)
        {
            animators[i].Rebind();
        }
    }

    /// <summary>
    /// Rebinds each material's shader to the local shader of the same name, as SceneManager does.
    /// </summary>
    public static void ReBindShader(GameObject go)
    {
        if (go == null)
        {
            return;
        }
        Renderer[] renderers = go.GetComponentsInChildren<Renderer>(true);
        for (int i = 0; i < renderers.Length; i++)
        {
            // sharedMaterials are the material assets, so every renderer using one sees the new
            // shader. A shader with no local match by name keeps the loaded one.
            Material[] mats = renderers[i].sharedMaterials;
            for (int j = 0; j < mats.Length; j++)
            {
                if (mats[j] != null && mats[j].shader != null)
                {
                    Shader shader = Shader.Find(mats[j].shader.name);
                    if (shader != null)
                    {
                        mats[j].shader = shader;
                    }
                }
            }
        }
    }

    public static bool CheckAnimHasState(Animator animator, string state)
    {
        if (animator == null || string.IsNullOrEmpty(state))
        {
            return false;
        }
        // Only layer 0, the base layer, is searched; a state on any other layer gives false.
        return animator.HasState(0, Animator.StringToHash(state));
    }
}
