/*
 * Shakes the scene camera vertically for a set time, optionally after a delay, and has the scene
 * manager suspend camera following meanwhile. SetCameraShake(true) arms the delay and the duration
 * and records the start position. LateUpdate counts down the delay, then jitters the camera upward
 * each frame until the duration runs out and puts it back. Finishing the shake, or disabling the
 * component while it is active, turns following back on.
 */
using UnityEngine;
using System;

public class CameraShake : MonoBehaviour
{
    public float shakeDelay; //振动时延
    public float shakeTime; //振动时间
    public float shakeIntensity = 0.5f;
    public float decreaseFactor = 1f;

    [NonSerialized]
    public bool activeShake = false;

    private Transform m_shake_camera;
    private float m_shake_delay;  //设置振动时延
    private float m_shake_time;   //设置振动时间
    private Vector3 m_original_pos = Vector3.zero;
    private Delay m_delay;

    public void Awake()
    {
        if(m_shake_camera == null)
        {
            m_shake_camera = Singleton<SceneManager>.instance.sceneCamera.transform;
        }
        m_delay = GetComponent<Delay>();
    }

    private void OnDisable()
    {
        if(!activeShake)
        {
            return;
        }
        Singleton<SceneManager>.instance.EnableCameraFollow(true);
    }

    /// <summary>
    /// 相机开始Shake
    /// </summary>
    public void SetCameraShake(bool active)
    {
        activeShake = active;
        if(activeShake && shakeTime > 0)
        {
            m_shake_delay = shakeDelay;
            if(m_delay != null)
            {
                // A Delay on the same object keeps this component disabled for delayTime, so that
                // time is subtracted; e.g. shakeDelay 1.5 with delayTime 1 leaves 0.5.
                m_shake_delay = shakeDelay - m_delay.delayTime;
            }
            m_shake_time = shakeTime;
            m_original_pos = m_shake_camera.position;
            // With no delay left, follow stops at once; otherwise LateUpdate stops it when the
            // delay runs out.
            if(m_shake_delay <= 0)
            {
                Singleton<SceneManager>.instance.EnableCameraFollow(false);
            }
        }
        else
        {
            // Stopped mid-shake: the camera goes back and follows again.
            if(m_shake_time > 0 && m_shake_delay <= 0)
            {
                m_shake_camera.position = m_original_pos;
                Singleton<SceneManager>.instance.EnableCameraFollow(true);
            }
            m_shake_delay = 0;
            m_shake_time = 0;
            m_original_pos = Vector3.zero;
        }
    }

    /// <summary>
    /// 实际上更新了相机的位置
    /// </summary>
    void LateUpdate()
    {
        if(!activeShake)
        {
            return;
        }
        if(m_shake_delay > 0)
        {
            m_shake_delay -= Time.deltaTime;
            if(m_shake_delay <= 0)
            {
                m_shake_delay = 0;
                Singleton<SceneManager>.instance.EnableCameraFollow(false);
            }
            else
            {
                return;
            }
        }
        if(m_shake_camera != null && m_shake_time > 0)
        {   
            // x and z track the camera's current position while the recorded y is kept. The offset
            // is therefore only upward from that height, between 0 and shakeIntensity.
            m_original_pos.x = m_shake_camera.position.x;
            m_original_pos.z = m_shake_camera.position.z;
            // 产生一定范围内的随机偏移量
            m_shake_camera.position = new Vector3(m_shake_camera.position.x, m_original_pos.y + UnityEngine.Random.Range(0, shakeIntensity), m_shake_camera.position.z);
            // decreaseFactor scales how fast the duration drains; a value of 2 halves the shake.
            m_shake_time -= Time.deltaTime * decreaseFactor;
            if(m_shake_time <= 0)   //振动时间为0时，启动原位置取消
            {
                activeShake = false;
                m_shake_time = 0;
                m_shake_camera.position = m_original_pos;
                Singleton<SceneManager>.instance.EnableCameraFollow(true);
            }
        }
    }
}
