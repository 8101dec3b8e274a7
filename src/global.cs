/*
 * Holds process-wide state: the Main object, the main camera, the network service, the SDK flag
 * and the last network state. It also drives startup, per-frame updates and shutdown. Initialize
 * starts the service and chains ResourceCenter, UIHelper and LuaManager startup through nested
 * callbacks, while the pool and audio managers start at once. OnUpdate polls the service every
 * frame but ticks the other singletons only after initSdk is set. Terminate logs out, closes the
 * background workers and quits the application, and it acts only once.
 */
using UnityEngine;
using System.Threading;
using LuaInterface;

public static class Global
{
    static Main ms_main = null;
    static Camera ms_main_camera = null;
    static bool ms_terminate = false;
    static Service ms_service = null;
    static bool ms_initSdk = false;
    /// <summary>
    /// Last value returned by Service.Process. OnUpdate notifies NetHelper only when a new value
    /// differs from it.
    /// </summary>
    static int ms_net_state = 0;

    public static Main main
    {
        get { return ms_main; }
        set { ms_main = value; }
    }

    public static Camera mainCamera
    {
        get { return ms_main_camera;}
        set { ms_main_camera  = value; }
    }

    public static bool terminate
    {
        get { return ms_terminate; }
    }

    public static Service service
    {
        get { return ms_service; }
    }
    
    public static bool initSdk
    {
        get { return ms_initSdk; }
        set { ms_initSdk = value; }
    }
    
    public static int netState
    {
        get { return ms_net_state; }
        set { ms_net_state = value; }
    }
    
    public static void Initialize()
    {
        ms_service = new Service();
        ms_service.Initialize();

        Singleton<ResourceCenter>.instance.Initialize(delegate()
        {
            UIHelper.Initialize(delegate()
            {
                // Polls every 50 ms until the unzip flag is set, blocking the thread that runs
                // this callback. main must be assigned before this point, because Lua starts on
                // its GameObject.
                while (!LuaZipHelper.unzipFinish)
                {
                    Thread.Sleep(50);
                }

                Utility.SaveToLocal(Singleton<LuaZipHelper>.instance.saveKey, "true");

                Singleton<LuaManager>.instance.Initialize(ms_main.gameObject);
            });
        });
        
        // Runs right after the ResourceCenter call returns, without waiting for its callbacks.
        Singleton<PoolManager>.instance.Initialize();
        Singleton<AudioManager>.instance.Initialize();
    }

    public static void OnLevelWasLoaded(int level)
    {
        Singleton<SceneManager>.instance.OnLevelWasLoaded(level);
    }
    
    public static void OnUpdate()
    {
        if (ms_terminate)
        {
            return;
        }

        // check net state
        if (ms_service != null)
        {
            int state = ms_service.Process();
            // Example: with 0 stored and Process returning 2, the change is logged, 2 is stored
            // and NetHelper is told 2. If Process returns 2 again the next frame, nothing happens.
            if (ms_net_state != state)
            {
                Logger.Debug("---------- net state, preState, state = {0}, {1}", ms_net_state, state);
                ms_net_state = state;
                NetHelper.UpdateNetState(ms_net_state);
            }
        }
        
        // initSdk is set from outside this class; until then only the network poll runs.
        if (ms_initSdk)
        {
            Singleton<Clock>.instance.OnUpdate();
            Utility.OnUpdate();
            Singleton<ResourceCenter>.instance.OnUpdate();
            Singleton<LuaManager>.instance.OnUpdate();
            Singleton<TimerManager>.instance.OnUpdate();
            Singleton<SceneManager>.instance.OnUpdate();
            Singleton<ResUpdateHelper>.instance.Update();
        }
    }

    public static void OnLateUpdate()
    {
        if (ms_initSdk)
        {
            Singleton<LuaManager>.instance.OnLateUpdate();
        }
    }

    public static void OnFixedUpdate()
    {
        if (ms_initSdk)
        {
            Singleton<LuaManager>.instance.OnFixedUpdate();
        }
    }
    
    public static void OnApplicationQuit()
    {
        // support sdk
        if (ms_initSdk)
        {
            // Terminate runs before LuaManager's quit hook.
            Terminate();
            Singleton<LuaManager>.instance.OnApplicationQuit();
        }
    }

    public static void BackToLogin()
    {
        if (ms_service != null)
        {
            ms_service.Close();
        }
        // Resetting to 0 means the next non-zero Process result is reported to NetHelper again.
        // Unlike Terminate, this keeps the service object.
        ms_net_state = 0;
    }
    
    public static void Terminate()
    {
        if (ms_terminate)
        {
            return;
        }

        Logger.Debug("==================== Global::Terminate ------ Quit ====================");

        // The flag is set before logging out, so a re-entrant call and OnUpdate both return at
        // once.
        ms_terminate = true;

        SendLogout();

        // Nulled after SendLogout, so later SendLogout or BackToLogin calls skip the service.
        ms_service = null;

        Singleton<MultiThreadAsyncOperation>.instance.Close();
        Singleton<HttperLimitSpeed>.instance.Close();

        Application.Quit();
    }
    
    public static void SendLogout()
    {
        if (ms_service != null)
        {
            ms_service.Logout();
            ms_service.Terminate();
            // Blocks the caller for one second between Terminate and Close.
            Thread.Sleep(1000);
            ms_service.Close();
            ms_service.Cleanup();
        }
    }
}
