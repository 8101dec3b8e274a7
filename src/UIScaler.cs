/*
 * Runs once in Awake and stretches this object's local scale along one axis to cover the gap
 * between the screen aspect and refWidth:refHeight. When the two ratios are within 0.01 and
 * weakActive is set, the object is hidden instead.
 */
using UnityEngine;

/// <summary>
/// 根据当前分辨率对物体进行进行缩放
/// </summary>
public class UIScaler : MonoBehaviour
{
    // 参考宽高比率
    public int refWidth = 16;
    public int refHeight = 9;
    // 相似激活
    public bool weakActive = true;

    void Awake()
    {
        Scale();
    }
    // 通过缩放来实现物体宽或高的扩大
    private void Scale()
    {
		// 获取参考宽高比
        float refR = (float)refWidth / (float)refHeight;
		// 获取当前宽高比
        float targetR = (float)Screen.width / (float)Screen.height;

		// 如果当前的与参考的相近则隐藏物体并返回
		if (System.Math.Abs(refR - targetR) <= 0.01 && weakActive)
        {
            gameObject.SetActive(false);
            return;
        }


        Vector3 scale = transform.localScale;
		// 如果当前的宽高比大于参考的则放大物体的宽度
		if (targetR > refR)
        {
            // Example: 2340x1080 (2.17 against 16:9's 1.78) multiplies x by about 1.22; a 4:3
            // screen instead multiplies y by about 1.33.
            float scaleX = targetR / refR;
            scale.x *= scaleX;
            transform.localScale = scale;
        }
		// 反之放大物体的高度
		else
        {
            float scaleY = refR / targetR;
            scale.y *= scaleY;
            transform.localScale = scale;
        }
    }

}
