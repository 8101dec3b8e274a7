/*
 * Scrolls a ScrollRect's content so a chosen grid item lines up. Awake records the content's start
 * position, shifted past the ingnoreFront items. LocalizeIndex then moves the content from there
 * by (index - 1) * gridLength + offset along the chosen axis.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// ScrollView定位
/// </summary>
public class UIScrollRectLocalize : MonoBehaviour {
    private RectTransform m_content;
    public enum LayoutType
    {
        Horizontal,
        Vertical,
    }
    public LayoutType type;
    public ScrollRect scrollRect;

    public List<RectTransform> ingnoreFront = new List<RectTransform>();
    public int gridLength;
    public int index;
    public int offset;
    private Vector3 m_beginPos = Vector3.zero;

    void Awake()
    {
        if (m_content == null)
        {
            // scrollRect must be assigned. The start position is read only here, so later layout
            // changes are not picked up.
            m_content = scrollRect.content;
        }

        m_beginPos = m_content.localPosition;
        //总的偏移量

        for (int i = 0; i < ingnoreFront.Count;i++)
        {
            m_beginPos += GetLengthSize(ingnoreFront[i]);
        }

    }

    public void LocalizeIndex(int i)
    {
        index = i;
        SetPosition();
    }

    private void SetPosition()
    {
        if (type == LayoutType.Horizontal)
        {
            DealHorizontal();
        }
        else
        {
            DealVertical();
        }
    }

    private void DealHorizontal()
    {
        // Example: gridLength 100, offset 0 and index 3 move the content 200 left of the start;
        // index 1 leaves it at the start.
        m_content.localPosition = m_beginPos - new Vector3(GetGridPos(index - 1), 0, 0);
    }

    private void DealVertical()
    {
        m_content.localPosition = m_beginPos + new Vector3(0, GetGridPos(index - 1), 0);
    }

    float GetGridPos(int step)
    {
         // Content moves left (negative x) for horizontal and up (positive y) for vertical.
         return step * gridLength+offset;
    }

    Vector3 GetLengthSize(RectTransform trans)
    {
        if (type == LayoutType.Horizontal)
        {
            return new Vector3(-trans.rect.width, 0, 0);
        }
        else
        {
            return new Vector3(0, trans.rect.height,0);
        }
    }
}
