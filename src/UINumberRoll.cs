/*
 * Rolls a Text's number up digit by digit. PlayNumberRollAnim splits the absolute value into
 * digits, then the PlayAnim coroutine counts each digit from 0 to its value, lowest digit first,
 * one step every 0.06 seconds. GetNum builds each shown value from the counting digit and the
 * digits already fixed. isEnd turns true once the final value is written.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class UINumberRoll : MonoBehaviour {

    private int m_num;
    private Text m_text;
    /// <summary>
    /// Digits are stored least significant first, and PlayAnim takes them from the front.
    /// </summary>
    private List<int> m_nums = new List<int>();
    private List<int> m_fixedDigits = new List<int>();
    public bool isEnd = false;
    void Awake()
    {
        m_text = GetComponent<Text>();
    }

    public void PlayNumberRollAnim(int num,int offset)
    {
        if (m_text == null)
        {
            return;
        }
        num += offset;
        // A total of zero shows "0" at once, without stopping a running roll and without touching
        // isEnd.
        if (num == 0)
        {
            m_text.text = num.ToString();
            return;
        }
        isEnd = false;
        // The sign is dropped, so -23 rolls and ends as 23.
        m_num = Mathf.Abs(num);
        AddNums();
        StopAllCoroutines();
        StartCoroutine(PlayAnim());
    }

    /// <summary>
    /// 将数字分开添加到列表中
    /// </summary>
    void AddNums()
    {
        m_nums.Clear();
        m_fixedDigits.Clear();
        int n = m_num;
        while(n>=10)
        {
            m_nums.Add(n % 10);
            n /= 10;
        }
        m_nums.Add(n);
    }


    IEnumerator PlayAnim()
    {
        WaitForSeconds wfs = new WaitForSeconds(0.06f);
        int digit = 0;
        int shown = 0;
        while (m_nums.Count > 0)
        {
            // Example for 23 (digits 3, 2): it shows 0, 1, 2, 3, then fixes 3 and shows 3, 13, 23;
            // the list empties and the text is set to 23.
            shown = GetNum(digit);
            m_text.text= shown.ToString();
            yield return wfs;
            if (digit < m_nums[0])
            {
                digit += 1;
            }
            else
            {
                m_fixedDigits.Add(m_nums[0]);
                digit = 0;
                m_nums.RemoveAt(0);
            }
        }
        m_text.text = m_num.ToString();
        isEnd = true;
    }

    int GetNum(int digit)
    {
        // The counting digit sits above the digits already fixed; m_fixedDigits[i] holds the digit
        // for 10^i.
        int value = digit * (int)(System.Math.Pow(10, m_fixedDigits.Count));
        for(int i= m_fixedDigits.Count-1;i>=0;i--)
        {
            value += m_fixedDigits[i] * (int)(System.Math.Pow(10, i));
        }
        return value;
    }

}
