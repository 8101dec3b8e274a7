/*
 * Loads the persistent UI root prefab and exposes its canvas, camera, HUD and title containers as
 * static properties, which stay null until loading completes. Initialize also records whether the
 * screen is nearer 16:9 or 4:3. It calls its handler only after every container has been looked
 * up. The other members are thin wrappers over Utility, UIEventListener and ResourceCenter for
 * event registration, child lookup, instancing, icons and images.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using LuaInterface;

public class UIHelper
{
    static Transform ms_ui_root = null;
    static Transform ms_ui_root_canvas = null;
    static Canvas ms_root_canvas = null;
    static Camera ms_ui_camera = null;
    static Transform ms_huds_root = null;
    static Transform ms_title_root_active = null;
    static Transform ms_title_root_hide = null;
    static bool ms_done = false;

    static bool ms_is_16X9 = true;

    public static Transform uiRoot
    {
        get { return ms_ui_root; }
    }

    public static Transform uiRootCanvas
    {
        get { return ms_ui_root_canvas; }
    }

    public static Canvas rootCanvas
    {
        get { return ms_root_canvas; }
    }

    public static Camera uiCamera
    {
        get { return ms_ui_camera; }
    }

    public static Transform hudsRoot
    {
        get { return ms_huds_root; }
    }

    public static Transform titleRootActive
    {
        get { return ms_title_root_active; }
    }

    public static Transform titleRootHide
    {
        get { return ms_title_root_hide; }
    }

    [NoToLua]
    public static bool done
    {
        get { return ms_done; }
    }

    public static bool is16X9
    {
        get { return ms_is_16X9; }
    }

    [NoToLua]
    public static void Initialize(Action handle)
    {
        // Measured once here, so is16X9 does not follow later resolution changes.
        ms_is_16X9 = CheckIs16X9();
        Singleton<ResourceCenter>.instance.Apply(Setup.uiRootPath, delegate(UnityEngine.Object obj)
        {
            // The loaded prefab is instanced and marked DontDestroyOnLoad, so the UI root persists
            // across scene loads.
            GameObject go = Instantiate(obj as GameObject);
            GameObject.DontDestroyOnLoad(go);

            ms_ui_root = go.transform;
            ms_ui_root_canvas = Utility.FindTransform(go, "Canvas");
            ms_root_canvas = ms_ui_root_canvas.GetComponent<Canvas>();
            ms_ui_camera = Utility.FindGameObject(go, "Camera").GetComponent<Camera>();

            ms_huds_root = Utility.FindTransform(ms_ui_root_canvas.gameObject, "Huds");
            ms_title_root_active = Utility.FindTransform(ms_ui_root_canvas.gameObject, "Titles");
            ms_title_root_hide = Utility.FindTransform(ms_ui_root_canvas.gameObject, "TitlesHide");

            // done is set before the handler runs, so code inside the handler already sees it as
            // true.
            ms_done = true;
            if (handle != null)
            {
                handle.Invoke();
            }
        }, AssetType.TypeNormal);
    }

    [NoToLua]
    public static void ResetUICameraType(bool orthographic)
    {
        if (orthographic)
        {
            ResetUICameraOrthographic();
        }
        else
        {
            ResetUICameraPerspective();
        }
    }

    static void ResetUICameraOrthographic()
    {
        // Returns when the camera is already orthographic, so the fixed values below are applied
        // only on a switch and replace any values set by hand.
        if (ms_ui_camera.orthographic)
        {
            return;
        }

        ms_ui_camera.orthographic = true;
        ms_ui_camera.orthographicSize = 5.0f;
        ms_ui_camera.nearClipPlane = -50.0f;
        ms_ui_camera.farClipPlane = 50.0f;
        // Plane distance 0 lies between the near plane at -50 and the far plane at 50.
        ms_root_canvas.planeDistance = 0f;
    }

    static void ResetUICameraPerspective()
    {
        if (!ms_ui_camera.orthographic)
        {
            return;
        }

        ms_ui_camera.orthographic = false;
        ms_ui_camera.fieldOfView = 60f;
        ms_ui_camera.nearClipPlane = 0.01f;
        ms_ui_camera.farClipPlane = 600f;
        // The canvas is placed 100 units out, inside the 0.01 to 600 clip range set above.
        ms_root_canvas.planeDistance = 100;
    }

    static public bool CheckIs16X9()
    {
        float ratio169 = 16.0f / 9.0f;
        float ratio43 = 4.0f / 3.0f;

        float ratio = (float)Screen.width / (float)Screen.height;
        // Picks the nearer of the two ratios. 1920x1080 gives 1.778, so true; 1024x768 gives
        // 1.333, so false. 16:10 gives 1.6, which is 0.178 from 16:9 and 0.267 from 4:3, so true.
        // A tie also returns true.
        if (Math.Abs(ratio - ratio169) > Math.Abs(ratio - ratio43))
        {
            return false;
        }
        return true;
    }

    static public bool CheckRaycastUI(GraphicRaycaster caster, PointerEventData eventData)
    {
        if (caster == null || eventData == null)
        {
            return false;
        }

        System.Collections.Generic.List<RaycastResult> results = new System.Collections.Generic.List<RaycastResult>();
        caster.Raycast(eventData, results);
        // True when this raycaster hits any graphic under the pointer.
        return results.Count > 0;
    }

    public static GameObject Instantiate(GameObject src)
    {
        return Utility.Instantiate(src);
    }

    public static GameObject Instantiate(UnityEngine.Object src)
    {
        return Utility.Instantiate(src);
    }

    public static void ReleaseWindow(string bundleName)
    {
        Singleton<ResourceCenter>.instance.Release(bundleName);
    }

    public static void ReleaseIcon(string bundleName)
    {
        Singleton<ResourceCenter>.instance.Release(Setup.iconPath + bundleName);
    }

    public static Transform FindTrans(GameObject go, string name)
    {
        return Utility.FindTransform(go, name);
    }

    public static GameObject FindGameObject(GameObject go, string name)
    {
        return Utility.FindGameObject(go, name);
    }

    public static GameObject AddChildGameObject(GameObject parent, GameObject go)
    {
        if (parent == null || go == null)
        {
            Logger.Debug("go  or parent is null");
            return null;
        }

        // The source is copied, not moved, and the copy is what gets returned.
        Transform child = Instantiate(go).transform;

        // Passing false keeps the local values instead of the world position; the local transform
        // is then reset to identity under the parent.
        child.SetParent(parent.transform, false);
        child.gameObject.SetActive(true);

        child.localPosition = Vector3.zero;
        child.localRotation = Quaternion.identity;
        child.localScale = Vector3.one;

        // The copy takes the parent's layer.
        Utility.SetLayer(child.gameObject, parent.layer);

        return child.gameObject;
    }

    public static Transform FindTransform(GameObject go, string name)
    {
        return Utility.FindTransform(go, name);
    }

    public static void SetActive(GameObject go, bool active)
    {
        Utility.SetActive(go, active);
    }

    public static void SetUIAlpha(GameObject go, float alpha)
    {
        Utility.SetUIAlpha(go, alpha);
    }

    public static UIEventListener Register(GameObject parent, string name)
    {
        if (parent == null)
        {
            return null;
        }

        // Looks up the named child first; a missing child makes the next overload return null.
        GameObject go = FindGameObject(parent, name);
        return Register(go);
    }

    public static UIEventListener Register(GameObject go)
    {
        if (go == null)
        {
            return null;
        }

        return UIEventListener.Get(go);
    }

    public static UIEventListener Register(GameObject go, bool drag)
    {
        // Each Register overload returns null for a null object instead of calling
        // UIEventListener.Get.
        if (go == null)
        {
            return null;
        }

        return UIEventListener.Get(go, drag);
    }

    public static UIEventListener Register(GameObject go, bool drag, bool scroll)
    {
        if (go == null)
        {
            return null;
        }

        return UIEventListener.Get(go, drag, scroll);
    }

    public static UIEventListener Register(GameObject go, bool drag, bool scroll, float cd)
    {
        if (go == null)
        {
            return null;
        }

        return UIEventListener.Get(go, drag, scroll, cd);
    }

    public static UIEventListener Register(GameObject go, bool drag, bool scroll, float cd, Image cdImg)
    {
        if (go == null)
        {
            return null;
        }

        return UIEventListener.Get(go, drag, scroll, cd, cdImg);
    }

    public static void SetIcon(RawImage img, string icon, Utility.ObjectHandler handle = null)
    {
        Utility.SetIcon(img, icon, handle);
    }

    public static void SetImage(Image img, string atlasName, string name, Utility.ObjectHandler handle = null)
    {
        Utility.SetImage(img, atlasName, name, handle);
    }
}
