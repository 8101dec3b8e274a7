/*
 * Shared configuration: state codes, download speed values, resource folder paths, animation and
 * object names, and layer indices and masks resolved from layer names. The fields are static and
 * not const, so any code can reassign them at runtime.
 */
using UnityEngine;

public static class Setup
{
    public static int stateCodeUpdate = 1;
    public static int stateResUpdate = 2;
    public static int stateGame = 3;
    public static int ignoreDownLoadIndex = 999999;

    public static int defaultDownLoadSpeed = 5000;
    public static int maxDownLoadSpeed = 50000;

    public static string modelViewName = "ModelView";

    public static string bundleSuffix = ".bundle";
    public static string shaderSuffix = ".shader";

    public static string scenePath = "scenes/";
    public static string uiRootPath = "uis/prefabs/base/uiroot";
    /// <summary>
    /// Folder paths end in "/" so a name can be appended directly, as in modelPath + name or
    /// soundPath + name.
    /// </summary>
    public static string modelPath = "models/prefabs/";
    public static string commonPath = "uis/prefabs/common";
    public static string effectPath = "effects/prefabs/";
    public static string iconPath = "uis/icons/";
    public static string atlasPath = "uis/atlas/";
    public static string soundPath = "audios/";

    public static string badWordPathName = "txt_BadWord";
    public static string materialMainTex = "_MainTex";
    public static string idle = "idle";
    public static string run = "run";
    public static string die = "die";
    public static string born = "born";
    public static string bornAnim = "bornAnim";
    public static string idleUI = "idle_ui";
    public static string rideRun = "riderun";
    public static string chatAltas = "atlas_expression";

    public static string ground = "Ground";
    public static string sceneObject = "SceneObject";
    public static string modelView = "ModelView";
    public static string cameraRange = "CameraRange";
    public static string minMap = "MinMap";
    public static string sceneObjectWithShadow = "SceneObjectWithShadow";
    public static string shadowReceiver = "ShadowReceiver";

    /// <summary>
    /// Static initializers run in text order, so the layer name strings above are already set.
    /// NameToLayer returns -1 for a name that is not defined in the project.
    /// </summary>
    public static int layerSceneObject = LayerMask.NameToLayer(sceneObject);
    public static int layerModelView = LayerMask.NameToLayer(modelView);
    public static int layerMinMap = LayerMask.NameToLayer(minMap);

    /// <summary>
    /// Each mask sets one bit per named layer: if Ground were layer 8, maskGround would be 1
    /// &lt;&lt; 8 = 256.
    /// </summary>
    public static int maskGround = LayerMask.GetMask(ground);
    public static int maskGroundAndSceneObject = LayerMask.GetMask(ground, sceneObject);
    public static int maskCameraRange = LayerMask.GetMask(cameraRange);
    public static int maskMinMap = LayerMask.GetMask(minMap);
}
