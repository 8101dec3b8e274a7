/*
 * Spins this transform each Update while activeRotate is set. With selfRotate it turns by
 * selfRotateDir times speed every frame. Otherwise an angle built from speed and elapsed time is
 * written into one local Euler axis.
 */
using UnityEngine;

/// <summary>
/// UI旋转
/// </summary>
public class UIRotate : MonoBehaviour
{
	// X轴旋转
    public bool rotateX = false;
	// Y轴旋转
    public bool rotateY = false;
    public bool selfRotate = false;
    private float m_angle = 0;
    // 旋转速度
    public float speed = 50;
	// 顺时针方向
    public bool clockwise = true;
	// 激活旋转;
    public bool activeRotate = true;
	// Z轴旋转
    public bool rotateZ = true;

    public Vector3 selfRotateDir = Vector3.down;
    private Vector3 m_angles = Vector3.zero;
    private Vector3 m_defAngles = Vector3.zero;

    void Awake()
    {
        m_angles = transform.localEulerAngles;
        m_defAngles = m_angles;
    }

    void Update()
    {
        if (!activeRotate)
        {
            return;
        }
        if (selfRotate)
        {
            if (clockwise)
            {
                // This step is per frame, not scaled by Time.deltaTime, so the turn rate follows
                // the frame rate.
                transform.Rotate(selfRotateDir * speed);
            }
            else
            {
                transform.Rotate(selfRotateDir * -speed);
            }
            return;
        }
        if (clockwise)
        {
            m_angle -= Time.deltaTime * speed;
            // Resetting from just past -360 to 0 is nearly a full turn, so the rotation still
            // looks continuous.
            if (m_angle < -360)
            {
                m_angle = 0;
            }
        }
        else
        {
            m_angle += Time.deltaTime * speed;
            if (m_angle > 360)
            {
                m_angle = 0;
            }
        }

        // Only one axis turns, with X taking priority over Y and Y over Z; the other two keep the
        // angles read in Awake.
        if (rotateX)
        {
            m_angles.x = m_angle;
        }
        else if (rotateY)
        {
            m_angles.y = m_angle;
        }
        else if (rotateZ)
        {
            m_angles.z = m_angle;
        }
        transform.localEulerAngles = m_angles;
    }

    public void Reset()
    {
        // The stored angles and the turned angle reset; the transform changes on the next Update
        // while rotation is active.
        m_angles = m_defAngles;
        m_angle = 0;
    }
}
