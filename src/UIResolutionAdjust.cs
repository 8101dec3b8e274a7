/*
 * Runs once in Awake and sets the CanvasScaler on this object to match height when the screen is
 * wider than refWidth:refHeight, and width otherwise. For 2340x1080 (2.17 against 1.78) it matches
 * height; at exactly 16:9 it matches width. Later screen size changes are not followed.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// UI根据实际分辨率大小自适应改变界面大小
/// </summary>
public class UIResolutionAdjust : MonoBehaviour
{
    private CanvasScaler m_scaler;

    public int refWidth = 1280;
    public int refHeight = 720;

    void Awake()
    {
        if (m_scaler == null)
        {
            m_scaler = transform.GetComponent<CanvasScaler>();
        }
        Adjust();
    }

    /// <summary>
    /// 自适应修改
    /// </summary>
    void Adjust()
    {
        int w = Screen.width;
        int h = Screen.height;

        float refR = (float)refWidth / refHeight;
        float curR = (float)w / h;

        // 按比例自动修改canvas的scale大小
        if (curR > refR)
        {
            m_scaler.matchWidthOrHeight = 1;
        }
        else
        {
            m_scaler.matchWidthOrHeight = 0;
        }
    }

}
