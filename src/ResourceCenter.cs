using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using RC4Crypto;

public class ResourceCenter : Singleton<ResourceCenter>
{
    //////////////////////////////////////////////////////////////////////////
    //description:使用AssetBundleManifest信息，管理bundle依赖关系，处理Assetbundle资源的加载
    //////////////////////////////////////////////////////////////////////////

    const int m_max_request = 8;                        // The max number of requests in every progress

    AssetBundleManifest m_manifest; 

    // All loaded bundles
    List<Loader> m_loaded = new List<Loader>();

    // All prepare loader
    List<Loader> m_loading = new List<Loader>();

    // All cache loader
    List<Loader> m_cache = new List<Loader>();

    Dictionary<string, string[]> m_cache_deps = new Dictionary<string, string[]>();

    Dictionary<string, string> m_cache_names = new Dictionary<string, string>();


    //密钥存在多处（代码，资源打包工具）记得同步
    private static string m_secret_key = "YOUR_SECRET_KEY" ;

    public static string secretKey
    {
        get {  return m_secret_key;  }
    }

    public byte[] LoadFile(string fileName)
    {
        string name = Singleton<CodePackHelper>.instance.GetFileName(Crc.GetCrc(Path.GetFileNameWithoutExtension(fileName)));
        bool outSide;
        string path = CHelper.GetFileUrl(fileName, name, out outSide);

        if (outSide)
        {
            return ReadFile(path);
        }
        else
        {
            TextAsset t = Resources.Load(name) as TextAsset;
            if(t == null)
            {
                Logger.Error("-------- ResourceCenter LoadFile error, fileName, path = {0}, {1}, {2}", fileName, name, path);
                return null;
            }

            return DecryptExDatas(t.bytes);

        }
    }

    public string LoadFileAsString(string fileName)
    {
        return Utility.ByteToString(LoadFile(fileName));
    }


    public static byte[] ReadFile(string fileName)
    {
        return DecryptExDatas(CHelper.ReadFile(fileName));
    }

    public static byte[] DecryptExDatas(byte[] datas)
    {
        return RC4.DecryptEx(datas, m_secret_key);
    }

    //////////////////////////////////////////////////////////////////////////

    public void Initialize(System.Action handle)
    {
        m_cache_deps.Clear();
        m_cache_names.Clear();

        Global.main.StartCoroutine(RequestManifest(handle));
    }

    string GetPlatformFolder()
    {
        string ret = string.Empty;
        #if UNITY_ANDROID
        ret = "android";
        #endif

        return ret;
    }

    /// <summary>
    /// Coroutine of 请求Manifest,用于bundle依赖处理
    /// </summary>
    IEnumerator RequestManifest(System.Action handle)
    {

        string path = GetFileUrl(GetPlatformFolder());

        WWW www = new WWW(path);

        yield return www;
        if(!string.IsNullOrEmpty(www.error))
        {
            Logger.Error("ResourceCenter Load Manifest error path, msg = {0}, {1}", path, www.error);
            www.Dispose();
        }
        else
        {
            AssetBundle bundle = www.assetBundle;
            m_manifest = (AssetBundleManifest)bundle.LoadAsset("AssetBundleManifest");
            bundle.Unload(false);
            www.Dispose();
        }

        if(handle != null)
        {
            handle();
        }
    }
    //////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// 检查文件是否存在，1.文件直接存在 2.在压缩包中存在
    /// </summary>
    /// <param name="path">发布下载中的路径.file ID</param>
    /// <param name="name">资源版下载中的名字</param>
    public bool CheckFileExist(string path, string name)
    {
        if (File.Exists(path))
            return true;

        if (Singleton<ResPackHelper>.instance.CheckFileInPackage(Crc.GetCrc(name)))
        {
            return true;
        }

        return false;
    }

    //////////////////////////////////////////////////////////////////////////
    public string GetFileUrl(string name)
    {
        return CHelper.GetBundleUrl(name, GetFileCrc(name));
    }

    public string GetFilePath(string name)
    {
        return CHelper.GetBundlePath(name, GetFileCrc(name));
    }

    public string GetFileCrc(string name)
    {
        return Singleton<ResPackHelper>.instance.GetFileName(Crc.GetCrc(name));
    }

    //////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// 通过给定名字，寻找Loader
    /// </summary>
    Loader FindLoader(string name, List<Loader> data)
    {
        for (int i = 0; i < data.Count; i++)
        {
            if (name == data[i].name)
                return data[i];
        }
        return null;
    }

    /// <summary>
    /// 通过给定名字，寻找Loader,并返回找到的Loader所在队列
    /// </summary>
    Loader FindLoader(string name, out List<Loader> data)
    {
        Loader loader = null;
        data = null;

        loader = FindLoader(name, m_loaded);
        if (loader != null)
        {
            data = m_loaded;
            return loader;
        }

        loader = FindLoader(name, m_loading);
        if (loader != null)
        {
            data = m_loading;
            return loader;
        }

        loader = FindLoader(name, m_cache);
        if (loader != null)
        {
            data = m_cache;
            return loader;
        }

        return loader;
    }

    /// <summary>
    /// 根据Loader加载该依赖所对应的bundle
    /// </summary>
    void ApplyDependency(Loader loader, string name, AssetType type)
    {
        //取得依赖列表
        if(!m_cache_deps.ContainsKey(name))
        {
            m_cache_deps.Add(name, m_manifest.GetAllDependencies(name));
        }

        string[] deps = m_cache_deps[name];

        loader.depCount = deps.Length;
        for (int i = 0; i < deps.Length; i++)
        {
            string depName = deps[i];

            Apply(depName, null, delegate(UnityEngine.Object obj) {
                if (loader != null)
                {
                    loader.finishDepCount++;

                    if (loader.doneAll)
                    {
                        loader.OnLoaded();
                    }
                }
            }, false, false, type == AssetType.TypeScene ? type : AssetType.TypeNormal);

        }
    }

    void ApplyDependencyRef(Loader loader, string name, AssetType type)
    {
        if (type == AssetType.TypeAudio || type == AssetType.TypeIcon || type == AssetType.TypeAtlas)
            return;

        //取得依赖列表
        if (!m_cache_deps.ContainsKey(name))
        {
            m_cache_deps.Add(name, m_manifest.GetAllDependencies(name));
        }

        string[] deps = m_cache_deps[name];

        loader.depCount = deps.Length;
        for (int i = 0; i < deps.Length; i++)
        {
            string depName = deps[i];

            Apply(depName, null, null, false, false, type);

        }
    }

    /// <summary>
    /// 设置某个bundle的加载信息
    /// 1. 当该bundle已经加载完毕(loaded队列里)
    /// 2. 当该bundle正在加载中(loading队列里)
    /// 3. 当该bundle在Loader缓存队列(cache里)
    /// 4. 创建新的Loader
    /// </summary>
    public bool Apply(string name, string assetName, Loader.LoadHandler handler, bool applyDep, bool toLower)
    {
        bool found = Apply(name, assetName, handler, applyDep, toLower, AssetType.TypeNormal);
        if (found)
        {
            return found;
        }

        if (name.Contains("ResNormal"))
        {
            name = name.Replace("ResNormal", "ResUpdate");
            return Apply(name, assetName, handler, true, true, AssetType.TypeNormal);
        }
        else if (name.Contains("ResUpdate"))
        {
            name = name.Replace("ResUpdate", "ResNormal");
            return Apply(name, assetName, handler, true, true, AssetType.TypeNormal);
        }


        return false;

    }

    public bool Apply(string name, string assetName, Loader.LoadHandler handler, bool applyDep, bool toLower = true, AssetType type = AssetType.TypeNormal)
    {
        if(toLower && applyDep && !string.IsNullOrEmpty(name))
        {
            if(!m_cache_names.ContainsKey(name))
            {
                m_cache_names.Add(name, name.ToLower());
            }

            name = m_cache_names[name];
        }

        Loader loader = FindLoader(name, m_loaded);
        Loader.LoadHandlerData handleData = new Loader.LoadHandlerData();
        if (loader != null)
        {
            handleData.assetName = assetName;
            handleData.handle = handler;
            loader.handleList.Add(handleData);
            loader.Apply();
            if (applyDep)
            {
                ApplyDependencyRef(loader, name, type);
            }
            loader.OnLoaded();
            return true;
        }

        loader = FindLoader(name, m_loading);
        if (loader != null)
        {
            handleData.assetName = assetName;
            handleData.handle = handler;
            loader.handleList.Add(handleData);
            loader.Apply();
            if (applyDep)
            {
                ApplyDependencyRef(loader, name, type);
            }
            return true;
        }

        loader = FindLoader(name, m_cache);
        if (loader != null)
        {
            handleData.assetName = assetName;
            handleData.handle = handler;
            loader.handleList.Add(handleData);
            loader.Apply();
            if (applyDep)
            {
                ApplyDependencyRef(loader, name, type);
            }
            return true;
        }

        //本地资源不存在的时候
        if (!CheckFileExist(GetFilePath(name), name))
        {
            if (!applyDep)
            {
                Logger.Error("Load bundle error: name = {0}, msg = {1}", name, "资源不存在");
            }

            if ((!applyDep || type == AssetType.TypeScene))
            {
                //这里编辑器模式和pc模式不执行
                if (!Utility.IsEditor() && !Utility.IsPC())
                {
                    //重新下载
                    string fileCrc = GetFileCrc(name);
                    Singleton<HttperLimitSpeed>.instance.AddIgnoreFiles(fileCrc);

                    Singleton<ResUpdateHelper>.instance.ReDownLoadRes(fileCrc, delegate(object obj) {
                        CreateLoader(name, assetName, handler, applyDep, type);
                    });

                    return true;
                }

                return false;
            }


            return false;
        }

        CreateLoader(name, assetName, handler, applyDep, type);



        return true;
    }

    void CreateLoader(string name, string assetName, Loader.LoadHandler handler, bool applyDep, AssetType type)
    {
        Loader loader = new Loader();
        Loader.LoadHandlerData handleData = new Loader.LoadHandlerData();
        loader.type = type;
        loader.name = name;
        loader.url = GetFileUrl(name);
        loader.Apply();

        handleData.assetName = assetName;
        handleData.handle = handler;
        loader.handleList.Add(handleData);

        m_cache.Add(loader);

        if (applyDep && type != AssetType.TypeIcon && type != AssetType.TypeAudio && type != AssetType.TypeAtlas)
        {
            ApplyDependency(loader, name, type);
        }
    }

    public bool Apply(string name, Loader.LoadHandler handler, AssetType type = AssetType.TypeNormal)
    {
        string assetName = name.Remove(0, name.LastIndexOf('/') + 1);

        bool found = Apply(name, assetName, handler, true, true, type);
        if (found) return true;

        if(name.Contains("ResNormal"))
        {
            name = name.Replace("ResNormal", "ResUpdate");
            found = Apply(name, assetName, handler, true, true, type);
        }
        else if(name.Contains("ResUpdate"))
        {
            name = name.Replace("ResUpdate", "ResNormal");
            found = Apply(name, assetName, handler, true, true, type);
        }

        if (!found)
        {
            Logger.Error("Load bundle error: name = {0}, msg = {1}", name, "资源不存在");
        }

        return found;
    }

    public bool Apply(string bundleName, string assetName, Loader.LoadHandler handler, AssetType type = AssetType.TypeNormal)
    {
        bool found = Apply(bundleName, assetName, handler, true, true, type);
        if (found) return true;

        if (bundleName.Contains("ResNormal"))
        {
            bundleName = bundleName.Replace("ResNormal", "ResUpdate");
            found = Apply(bundleName, assetName, handler, true, true, type);
        }
        else if (bundleName.Contains("ResUpdate"))
        {
            bundleName = bundleName.Replace("ResUpdate", "ResNormal");
            found = Apply(bundleName, assetName, handler, true, true, type);
        }

        if (!found)
        {
            Logger.Error("Load bundle error: name = {0}, msg = {1}", bundleName, "资源不存在");
        }

        return found;
    }

    /// <summary>
    /// 加载一个新的场景
    /// </summary>
    public void LoadSceneAsync(string name)
    {
        string scene = name.Substring(name.LastIndexOf("/") + 1);

        Apply(name, delegate(UnityEngine.Object obj) 
            {
                UnityEngine.SceneManagement.SceneManager.LoadScene(scene);
            }, AssetType.TypeScene);
    }

    /// <summary>
    /// 注销某个bundle的依赖bundle引用，如果引用计数等于0.则销毁
    /// </summary>
    private void ReleaseDependency(string name)
    {
        string[] deps = m_manifest.GetAllDependencies(name);
        List<Loader> data = null;
        for (int i = 0; i < deps.Length; i++)
        {
            Loader loader = FindLoader(deps[i], out data);
            if (loader != null)
            {
                loader.Release();
                if (loader.refCount == 0)
                {
                    loader.Destroy();
                    if(data != null)
                        data.Remove(loader);

                    loader = null;
                }
            }
        }
    }

    /// <summary>
    /// 注销某个bundle的引用，如果引用计数等于0.则销毁
    /// </summary>
    public void Release(string name)
    {
        if (string.IsNullOrEmpty(name))
            return;

        name = name.ToLower();
        Loader loader = FindLoader(name, m_loaded);
        if (loader != null)
        {
            // audio, icon and atlas bundles never reference their dependencies
            if (loader.type != AssetType.TypeAudio && loader.type != AssetType.TypeIcon && loader.type != AssetType.TypeAtlas)
                ReleaseDependency(name);

            loader.Release();
            if (loader.refCount == 0)
            {
                loader.Destroy();
                m_loaded.Remove(loader);
                loader = null;
            }
        }
    }

    /// <summary>
    /// 销毁所有已加载的bundle，不管使用计数，并清空所有队列
    /// </summary>
    public void ReleaseAll()
    {
        for (int i = 0; i < m_loaded.Count; i++)
            m_loaded[i].Destroy();
        for (int i = 0; i < m_loading.Count; i++)
            m_loading[i].Destroy();

        m_loaded.Clear();
        m_loading.Clear();
        m_cache.Clear();
    }

    /// <summary>
    /// 注销物体身上资源的引用，但不销毁bundle
    /// </summary>
    public void ReleaseSerialize(string name)
    {
        if (string.IsNullOrEmpty(name))
            return;

        name = name.ToLower();

        Loader loader = FindLoader(name, m_loaded);
        if (loader != null)
        {
            loader.ReleaseSerialized();
        }
    }

    //////////////////////////////////////////////////////////////////////////

    ///<summary>
    /// 处理加载队列，从缓存队列发起新的bundle请求
    ///</summary>
    public void OnUpdate()
    {
        for (int i = 0; i < m_loading.Count; i++)
        {
            Loader loader = m_loading[i];
            if (loader.doneSelf)
            {
                if (FindLoader(loader.name, m_loaded) == null)
                    m_loaded.Add(loader);
                m_loading.RemoveAt(i);
                loader.OnLoaded();
                i--;
            }
        }

        for (int i = m_max_request - m_loading.Count, j = 0; i > 0 && j < m_cache.Count; i--, j++)
        {
            Loader loader = m_cache[j];
            m_loading.Add(loader);
            m_cache.RemoveAt(j);
            j--;
            Global.main.StartCoroutine(loader.Request());
        }
    }
}
