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
    public delegate void OnclickHandle(bool success, Vector3 vect3, Vector2 vect2);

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
    /// <param name="leftButtom">场景地图左下角的点</param>
    /// <param name="rightTop">场景地图右上角的点</param>
    public void Initialize(RawImage img,Vector3 leftButtom,Vector3 rightTop)
    {
        m_img_map = img;
        // Scene marker transforms, when assigned, take priority over the corners passed in.
        if (sceneLeftBottom != null)
        {
            m_sceneLeftBottom = sceneLeftBottom.position;
        }
        else
        {
            m_sceneLeftBottom = leftButtom;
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
        
        InitBigMapSzie();
    }

    /// <summary>
    /// 重置地图数据
    /// </summary>
    /// <param name="leftButtom"></param>
    /// <param name="rightTop"></param>
    public void ResetData(Vector3 leftButtom, Vector3 rightTop)
    {
        m_sceneLeftBottom = leftButtom;
        m_sceneRightTop = rightTop;
        InitBigMapSzie();
    }

    /// <summary>
    /// 检测点击的地图对应的遮罩中的点
    /// </summary>
    /// <param name="screenPos"></param>
    /// <param name="vect3"></param>
    /// <param name="vect2"></param>
    /// <returns></returns>
    public bool CheckClickMapGround(Vector3 screenPos, out Vector3 vect3, out Vector2 vect2)
    {
        // 计算在图片中的X，Y
        Vector2 backPos;
        // The local point is relative to the minimap's pivot, so it is returned unscaled through
        // vect2 before being mapped into scene UI space.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(m_img_map.transform as UnityEngine.RectTransform, screenPos, UIHelper.uiCamera, out backPos);
        vect2 = backPos;

        // Scale from minimap pixels to the scene map's UI span, then offset by the scene's
        // centre, as GetPointInMap does.
        backPos = m_ratio * backPos + (m_uiLeftBottom + m_uiRightTop) / 2;
        Vector3 pos = UIScreenToWorldPoint(backPos);
        if (CheckPosIsInGround(pos, out vect3))
        {
            return true;
        }
        else
        {
            // If the point misses the ground, search rings of radius 20, 30 ... 150 outward and
            // take the first ground hit, so a near miss still resolves.
            for (int i = 20; i <= 150; i += 10)
            {
                if (GetRoundPosition(pos, i, out vect3))
                {
                    return true;
                }
            }
        }
        return false;
    }

    // 检测点是否在遮罩里面
    bool CheckPosIsInGround(Vector3 scenePos, out Vector3 vect3)
    {
        RaycastHit hit;
        // scenePos is a screen point here; the ray goes from the scene camera through it and only
        // hits the ground mask within 1000 units.
        Ray ray = sceneMapCamera.ScreenPointToRay(scenePos);
        if (Physics.Raycast(ray, out hit, 1000, Setup.maskGround))
        {
            vect3 = hit.point;
            return true;
        }
        vect3 = Vector3.zero;
        return false;
    }

    /// <summary>
    /// 以某个点为圆心，在一定的半径范围内寻找一个地面上的点
    /// </summary>
    /// <param name="vect3"></param>
    /// <param name="r"></param>
    /// <param name="groundPos"></param>
    /// <returns></returns>
    public bool GetRoundPosition(Vector3 vect3, int r, out Vector3 groundPos)
    {
        // Twelve samples per ring, every 30 degrees, starting on the positive x axis.
        float subDegree = 30;
        int num = (int)(360f / subDegree);
        Vector3 scenePos = Vector3.one;
        for (int i = 0; i < num; i++)
        {
            float angle = i * subDegree * Mathf.PI / 180f;
            float x = r * Mathf.Cos(angle);
            float y = r * Mathf.Sin(angle);
            // Offsets are applied in screen x and y; z drops to zero, which ScreenPointToRay
            // ignores.
            scenePos = new Vector3(vect3.x + x, vect3.y + y);
            if (CheckPosIsInGround(scenePos, out groundPos))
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
        Vector3 newPos = pos / m_ratio;
        return newPos;
    }


    /// <summary>
    /// 初始化大地图的大小参数
    /// </summary>
    void InitBigMapSzie()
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
    /// <param name="vect3">摄像机坐标系</param>
    /// <returns></returns>
    Vector3 WorldToUIPoint(Vector3 vect3)
    {
        // Without a camera every corner maps to zero, making the ratio zero.
        if (sceneMapCamera == null)
        {
            return Vector3.zero;
        }
        Vector3 tempVect = sceneMapCamera.WorldToScreenPoint(vect3);
        Vector2 vect = new Vector2(tempVect.x, tempVect.y);
        Vector2 result;
        if(RectTransformUtility.ScreenPointToLocalPointInRectangle(UIHelper.rootCanvas.transform as RectTransform, vect, UIHelper.uiCamera, out result))
        {
            return result;
        }
        return Vector3.zero;
    }

    /// <summary>
    /// UI坐标转换成屏幕坐标
    /// </summary>
    /// <param name="uiPostion"></param>
    /// <returns></returns>
    Vector3 UIScreenToWorldPoint(Vector3 uiPostion)
    {
        return RectTransformUtility.WorldToScreenPoint(UIHelper.uiCamera, UIHelper.uiRootCanvas.transform.TransformPoint(uiPostion));
    }
}
