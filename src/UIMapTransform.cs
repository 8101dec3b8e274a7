using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// UI小地图的点击响应
/// </summary>
public class UIMapTransform : MonoBehaviour
{
    /// <summary>
    /// 点击响应
    /// </summary>
    public delegate void OnclickHandle(bool success, Vector3 groundPos, Vector2 mapLocalPos);

    public OnclickHandle onClickHandle = null;
    /// <summary>
    /// 场景的主摄像机
    /// </summary>
    public Camera sceneMapCamera;
    public Transform sceneLeftBottom;
    public Transform sceneRightTop;

    // ui的摄像机
    private Camera m_ui_camera;
    // 小地图的UI
    private RawImage m_img_map;
    // 场景地图左下角的点
    private Vector3 m_sceneLeftBottom = Vector3.zero;
    // 场景地图右上角的点
    private Vector3 m_sceneRightTop = Vector3.zero;
    // 转换到UI的左下角和右上角位置
    private Vector2 m_uiLeftBottom = Vector2.zero;
    private Vector2 m_uiRightTop = Vector2.zero;
    
    // 小地图的宽和高
    private float m_uiWidth;
    private float m_uiHeight;

    // 右上角和左下角的宽高
    private float m_width;
    private float m_height;
    
    // 场景地图的长宽与小地图的比例，用来算比例的
    private float m_ratio;

    private void Start ()
    {
        // Without a camera set in the inspector, the one on this object is used.
        if (sceneMapCamera == null)
        {
            sceneMapCamera = gameObject.GetComponent<Camera>();
        }
    }

    /// <summary>
    /// 初始化地图参数
    /// </summary>
    /// <param name="img">UI图</param>
    /// <param name="leftBottom">场景地图左下角的点</param>
    /// <param name="rightTop">场景地图右上角的点</param>
    public void Initialize(RawImage img,Vector3 leftBottom,Vector3 rightTop)
    {
        m_img_map = img;
        // Scene marker transforms, when assigned, take priority over the corners passed in.
        if (sceneLeftBottom != null)
        {
            m_sceneLeftBottom = sceneLeftBottom.position;
        }
        else
        {
            m_sceneLeftBottom = leftBottom;
        }
        if (sceneRightTop != null)
        {
            m_sceneRightTop = sceneRightTop.position;
        }
        else
        {
            m_sceneRightTop = rightTop;
        }

        RectTransform rect = img.transform as RectTransform;
        m_uiWidth = rect.rect.width;
        m_uiHeight = rect.rect.height;
        
        InitBigMapSize();
    }

    /// <summary>
    /// 重置地图数据
    /// </summary>
    /// <param name="leftBottom"></param>
    /// <param name="rightTop"></param>
    public void ResetData(Vector3 leftBottom, Vector3 rightTop)
    {
        m_sceneLeftBottom = leftBottom;
        m_sceneRightTop = rightTop;
        InitBigMapSize();
    }

    /// <summary>
    /// 检测点击的地图对应的遮罩中的点
    /// </summary>
    /// <param name="screenPos"></param>
    /// <param name="groundPos"></param>
    /// <param name="mapLocalPos"></param>
    /// <returns></returns>
    public bool CheckClickMapGround(Vector3 screenPos, out Vector3 groundPos, out Vector2 mapLocalPos)
    {
        // 计算在图片中的X，Y
        Vector2 localPos;
        // The local point is relative to the minimap's pivot, so it is returned unscaled through
        // mapLocalPos before being mapped into scene UI space.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(m_img_map.transform as RectTransform, screenPos, UIHelper.uiCamera, out localPos);
        mapLocalPos = localPos;

        // Scale from minimap pixels to the scene map's UI span, then offset by the scene's
        // centre, as GetPointInMap does.
        localPos = m_ratio * localPos + (m_uiLeftBottom + m_uiRightTop) / 2;
        Vector3 sceneScreenPos = UIToScreenPoint(localPos);
        if (CheckPosIsInGround(sceneScreenPos, out groundPos))
        {
            return true;
        }
        else
        {
            // If the point misses the ground, search rings of radius 20, 30 ... 150 outward and
            // take the first ground hit, so a near miss still resolves.
            for (int i = 20; i <= 150; i += 10)
            {
                if (GetRoundPosition(sceneScreenPos, i, out groundPos))
                {
                    return true;
                }
            }
        }
        return false;
    }

    // 检测点是否在遮罩里面
    bool CheckPosIsInGround(Vector3 screenPos, out Vector3 groundPos)
    {
        RaycastHit hit;
        // The ray goes from the scene camera through the screen point and only hits the ground
        // mask within 1000 units.
        Ray ray = sceneMapCamera.ScreenPointToRay(screenPos);
        if (Physics.Raycast(ray, out hit, 1000, Setup.maskGround))
        {
            groundPos = hit.point;
            return true;
        }
        groundPos = Vector3.zero;
        return false;
    }

    /// <summary>
    /// 以某个点为圆心，在一定的半径范围内寻找一个地面上的点
    /// </summary>
    /// <param name="screenCenter"></param>
    /// <param name="r"></param>
    /// <param name="groundPos"></param>
    /// <returns></returns>
    public bool GetRoundPosition(Vector3 screenCenter, int r, out Vector3 groundPos)
    {
        // Twelve samples per ring, every 30 degrees, starting on the positive x axis.
        float subDegree = 30;
        int sampleCount = (int)(360f / subDegree);
        Vector3 screenPos;
        for (int i = 0; i < sampleCount; i++)
        {
            float angle = i * subDegree * Mathf.PI / 180f;
            float x = r * Mathf.Cos(angle);
            float y = r * Mathf.Sin(angle);
            // Offsets are applied in screen x and y; z drops to zero, which ScreenPointToRay
            // ignores.
            screenPos = new Vector3(screenCenter.x + x, screenCenter.y + y);
            if (CheckPosIsInGround(screenPos, out groundPos))
            {
                return true;
            }
        }
        groundPos = Vector3.zero;
        return false;
    }

    /// <summary>
    /// 将大地图里的点转换到地图的坐标点
    /// </summary>
    /// <param name="scnPos"></param>
    /// <returns></returns>
    public Vector3 GetPointInMap(Vector3 scnPos)
    {
        Vector3 pos = WorldToUIPoint(scnPos);
        // Subtract the centre of the scene rectangle so the result is relative to the minimap
        // centre, matching a centred pivot.
        Vector3 centerPos = new Vector3((m_uiLeftBottom.x + m_uiRightTop.x) / 2, (m_uiLeftBottom.y + m_uiRightTop.y) / 2);
        pos -= centerPos;
        // Dividing by m_ratio undoes the scale used on clicks; a ratio of zero gives infinite
        // coordinates.
        return pos / m_ratio;
    }


    /// <summary>
    /// 初始化大地图的大小参数
    /// </summary>
    void InitBigMapSize()
    {
        m_uiLeftBottom = WorldToUIPoint(m_sceneLeftBottom);
        m_uiRightTop = WorldToUIPoint(m_sceneRightTop);
        m_width = m_uiRightTop.x - m_uiLeftBottom.x;
        m_height = m_uiRightTop.y - m_uiLeftBottom.y;
        // Only the height sets the ratio, so width is assumed to keep the same aspect. Example: a
        // scene span of 400 UI units over a 200-pixel minimap gives 2.
        m_ratio = m_height / m_uiHeight;
    }

    /// <summary>
    /// 摄像机坐标系转化官UI坐标系
    /// </summary>
    /// <param name="worldPos">摄像机坐标系</param>
    /// <returns></returns>
    Vector3 WorldToUIPoint(Vector3 worldPos)
    {
        // Without a camera every corner maps to zero, making the ratio zero.
        if (sceneMapCamera == null)
        {
            return Vector3.zero;
        }
        Vector3 screenPos = sceneMapCamera.WorldToScreenPoint(worldPos);
        Vector2 screenPoint = new Vector2(screenPos.x, screenPos.y);
        Vector2 result;
        if(RectTransformUtility.ScreenPointToLocalPointInRectangle(UIHelper.rootCanvas.transform as RectTransform, screenPoint, UIHelper.uiCamera, out result))
        {
            return result;
        }
        return Vector3.zero;
    }

    /// <summary>
    /// UI坐标转换成屏幕坐标
    /// </summary>
    /// <param name="uiPosition"></param>
    /// <returns></returns>
    Vector3 UIToScreenPoint(Vector3 uiPosition)
    {
        return RectTransformUtility.WorldToScreenPoint(UIHelper.uiCamera, UIHelper.uiRootCanvas.transform.TransformPoint(uiPosition));
    }
}
