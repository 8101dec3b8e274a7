/*
 * Keeps inactive GameObjects for reuse, grouped by pool type and then by resource name, and
 * parented under a persistent "GamePool" object made in Initialize. Despawn parks an object, and
 * Spawn hands back the oldest parked one for that type and name. When none is parked, Spawn
 * returns null and the caller must create the object. The int overloads cast plain numbers to the
 * enum. The Clear methods destroy pooled objects and differ in which pool types also release their
 * resources through ResourceCenter.
 */
using UnityEngine;
using System.Collections.Generic;
using LuaInterface;

public class PoolManager : Singleton<PoolManager>
{
    public enum PoolType
    {
        TypeNormal = 1,
        TypeEffect = 2,
        TypeShadow = 3,
        TypeMonster = 4,
        TypeModelView = 5,
    }

    GameObject m_pool_obj = null;
    /// <summary>
    /// Maps pool type to resource name to parked objects, oldest first.
    /// </summary>
    Dictionary<PoolType, Dictionary<string, List<GameObject>>> m_map =
        new Dictionary<PoolType, Dictionary<string, List<GameObject>>>();

    [NoToLua]
    public void Initialize()
    {
        // Clearing first destroys anything parked by a previous Initialize.
        Clear();
        m_pool_obj = new GameObject("GamePool");
        GameObject.DontDestroyOnLoad(m_pool_obj);
    }

    public GameObject Spawn(int type, string resName)
    {
        // Any int casts, including values outside 1–5. Such a value gets its own bucket in
        // Despawn, and only ClearPool with that same value empties it.
        return Spawn((PoolType)type, resName);
    }

    [NoToLua]
    public GameObject CheckHasCache(PoolType type, string resName)
    {
        Dictionary<string, List<GameObject>> pools;
        if (!m_map.TryGetValue(type, out pools))
        {
            return null;
        }
        List<GameObject> list;
        if (!pools.TryGetValue(resName, out list))
        {
            return null;
        }
        if (list.Count > 0)
        {
            return list[0];
        }
        return null;
    }

    [NoToLua]
    public GameObject Spawn(PoolType type, string resName)
    {
        Dictionary<string, List<GameObject>> pools;
        if (!m_map.TryGetValue(type, out pools))
        {
            return null;
        }
        List<GameObject> list;
        if (!pools.TryGetValue(resName, out list))
        {
            return null;
        }
        if (list.Count == 0)
        {
            return null;
        }

        // First in, first out: after Despawn of A then B, Spawn returns A. The object is still
        // inactive and under the pool root, so the caller must reactivate and reparent it.
        GameObject go = list[0];
        list.RemoveAt(0);

        return go;
    }

    public void Despawn(int type, string resName, GameObject go)
    {
        Despawn((PoolType)type, resName, go);
    }

    [NoToLua]
    public void Despawn(PoolType type, string resName, GameObject go)
    {
        // Without Initialize there is no pool root, and the object is left untouched.
        if (go == null || string.IsNullOrEmpty(resName) || m_pool_obj == null)
        {
            return;
        }

        go.transform.SetParent(m_pool_obj.transform);
        // Resets the world position and deactivates the object before storing it, so a spawned
        // object starts hidden at the origin.
        go.transform.position = Vector3.zero;
        go.SetActive(false);
        
        Dictionary<string, List<GameObject>> pools;
        if (!m_map.TryGetValue(type, out pools))
        {
            pools = new Dictionary<string, List<GameObject>>();
            m_map.Add(type, pools);
        }
        List<GameObject> list;
        if (!pools.TryGetValue(resName, out list))
        {
            list = new List<GameObject>();
            pools.Add(resName, list);
        }
        list.Add(go);
    }

    public void Clear()
    {
        ClearPool(PoolType.TypeNormal);
        ClearPool(PoolType.TypeEffect);
        ClearPool(PoolType.TypeShadow);
        ClearPool(PoolType.TypeModelView);
        ClearPool(PoolType.TypeMonster);
    }

    public void ClearAndRelease()
    {
        ClearPool(PoolType.TypeNormal);
        ClearPool(PoolType.TypeEffect);
        ClearPool(PoolType.TypeShadow);
        ClearPool(PoolType.TypeModelView);
        // Only monsters release their resources here.
        ClearPool(PoolType.TypeMonster, false, true);
    }

    public void ClearAndReleaseAll()
    {
        ClearPool(PoolType.TypeNormal, false, true);
        ClearPool(PoolType.TypeEffect, false, true);
        ClearPool(PoolType.TypeShadow, false, true);
        ClearPool(PoolType.TypeModelView, false, true);
        ClearPool(PoolType.TypeMonster, false, true);
    }

    public void ClearAndReleasePool(int type)
    {
        ClearPool((PoolType)type, false, true);
    }

    public void ClearPool(int type, bool unload = false)
    {
        // This overload never releases resources.
        ClearPool((PoolType)type, unload);
    }

    [NoToLua]
    public void ClearPool(PoolType type, bool unload = false, bool release = false)
    {
        if (!m_map.ContainsKey(type))
        {
            return;
        }

        var it = m_map[type].GetEnumerator();
        while (it.MoveNext())
        {
            string resName = it.Current.Key;
            List<GameObject> list = it.Current.Value;
            // Items are removed from the list, not from the dictionary, which keeps the enumerator
            // valid. The dictionary is cleared after the loop.
            if (list != null)
            {
                for (int i = list.Count - 1; i >= 0; --i)
                {
                    GameObject go = list[i];
                    if (type == PoolType.TypeModelView)
                    {
                        // A model-view entry may carry a camera; its render texture is released
                        // before the object is destroyed.
                        Camera camera = go.GetComponent<Camera>();
                        if (camera != null)
                        {
                            if (camera.targetTexture != null)
                            {
                                camera.targetTexture.Release();
                            }
                            camera.targetTexture = null;
                        }
                    }
                    GameObject.Destroy(go);
                    if (release)
                    {
                        // Release runs once per destroyed instance: three parked "fx_hit" effects
                        // release "effects/prefabs/fx_hit" three times.
                        Singleton<ResourceCenter>.instance.Release(GetPoolTypePrefix(type) + resName);
                    }
                    list.RemoveAt(i);
                }
            }
        }
        m_map[type].Clear();

        if (unload)
        {
            // Runs after every object of this type is destroyed, so the freed assets can be
            // unloaded.
            Resources.UnloadUnusedAssets();
        }
    }

    private string GetPoolTypePrefix(PoolType type)
    {
        switch (type)
        {
            case PoolType.TypeEffect:
                return Setup.effectPath;
            case PoolType.TypeMonster:
                return Setup.modelPath;
            case PoolType.TypeNormal:
                return Setup.effectPath;
            case PoolType.TypeShadow:
                return Setup.effectPath;
        }
        // TypeModelView and any other value get no prefix, so their release path is the bare
        // resource name.
        return string.Empty;
    }
}
