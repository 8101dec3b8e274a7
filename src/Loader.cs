using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// One asset bundle managed by ResourceCenter: its request, its reference count, its dependency
/// progress and the handlers waiting for its assets.
/// </summary>
public class Loader
{
    public delegate void LoadHandler(UnityEngine.Object obj);

    public class LoadHandlerData
    {
        public string assetName;
        public LoadHandler handle;
    }

    public string name;
    public string url;
    public AssetType type = AssetType.TypeNormal;
    public int depCount = 0;
    public int finishDepCount = 0;
    public List<LoadHandlerData> handleList = new List<LoadHandlerData>();

    AssetBundle m_bundle = null;
    bool m_done_self = false;
    int m_ref_count = 0;
    bool m_destroyed = false;
    // Assets already taken from the bundle, so the same asset is handed out each time.
    Dictionary<string, UnityEngine.Object> m_assets = new Dictionary<string, UnityEngine.Object>();

    public bool doneSelf
    {
        get { return m_done_self; }
    }

    public bool doneAll
    {
        get { return m_done_self && finishDepCount >= depCount; }
    }

    public int refCount
    {
        get { return m_ref_count; }
    }

    public void Apply()
    {
        m_ref_count++;
    }

    public void Release()
    {
        if (m_ref_count > 0)
        {
            m_ref_count--;
        }
    }

    /// <summary>
    /// Hands each waiting handler its asset once the bundle and all its dependencies are loaded.
    /// The list is taken first, since a handler may apply for this bundle again.
    /// </summary>
    public void OnLoaded()
    {
        if (!doneAll || handleList.Count == 0)
        {
            return;
        }

        List<LoadHandlerData> list = new List<LoadHandlerData>(handleList);
        handleList.Clear();
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].handle != null)
            {
                list[i].handle(GetAsset(list[i].assetName));
            }
        }
    }

    UnityEngine.Object GetAsset(string assetName)
    {
        // Scene bundles hold no assets, and a null name asks for none.
        if (m_bundle == null || string.IsNullOrEmpty(assetName) || type == AssetType.TypeScene || m_bundle.isStreamedSceneAssetBundle)
        {
            return null;
        }

        UnityEngine.Object asset;
        if (!m_assets.TryGetValue(assetName, out asset) || asset == null)
        {
            asset = m_bundle.LoadAsset(assetName);
            if (asset == null)
            {
                Logger.Error("Loader LoadAsset error: bundle = {0}, asset = {1}", name, assetName);
                return null;
            }
            m_assets[assetName] = asset;
        }
        return asset;
    }

    public void Destroy()
    {
        m_destroyed = true;
        m_assets.Clear();
        if (m_bundle != null)
        {
            m_bundle.Unload(true);
            m_bundle = null;
        }
    }

    /// <summary>
    /// Drops the references to assets taken so far; the bundle stays loaded and loads them anew.
    /// </summary>
    public void ReleaseSerialized()
    {
        m_assets.Clear();
    }

    /// <summary>
    /// A failed request still ends as done, with no bundle, so waiting handlers get null.
    /// </summary>
    public IEnumerator Request()
    {
        WWW www = new WWW(url);
        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            Logger.Error("Loader Request error: name = {0}, url = {1}, msg = {2}", name, url, www.error);
        }
        else
        {
            m_bundle = www.assetBundle;
            if (m_bundle == null)
            {
                Logger.Error("Loader Request error: name = {0}, url = {1}, msg = not a bundle", name, url);
            }
        }
        www.Dispose();
        m_done_self = true;
        // destroyed while its request ran: nothing else unloads the bundle
        if (m_destroyed)
        {
            Destroy();
        }
    }
}
