/*
 * Keeps a camera at a fixed offset from a target and lets touches change that view. One finger
 * dragged past a threshold orbits the camera around the target, and two fingers pinch the scene
 * camera's field of view. Update either runs this follow mode or slides this object's own
 * transform toward a roll-back point set by SetRollBackTarget, then returns to follow mode on
 * arrival. InitFollowParam must run first to supply the target, the camera and the default
 * offsets. Touches that begin over UI are never tracked.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.EventSystems;

public class CameraFollow : MonoBehaviour {

	public enum CameraState
	{
		FOLLOW = 1,
		MOVE_TO_TARGET = 2,
	}
    public bool active = true; //外部调用环境
	public bool activeDragScene; //外部调用环境
	public bool enableRotate = true; //外部调用环境
	public Transform target; //太行内部场景时，此值为玩家角色

	public Vector3 rollBackTarget = Vector3.zero;//包括drag和scale操作所产生的角度和位置偏移的直接目标
	private CameraState m_state = CameraState.FOLLOW;
	private float m_speed = 5f;
	private bool m_clickScene = false;
	/// <summary>
	/// A single touch must move this many screen pixels from where it began before it counts as a
	/// drag.
	/// </summary>
	private float m_dragOffset  = 30f;
	private Vector3 m_clickPos = Vector3.zero;

	#region 相机围绕玩家的操作
	private Transform m_followCamera;
	private Vector3 m_target_pos = Vector3.zero;
	private float m_default_dist;
	private float m_dist;
	private Vector3 m_defaultOffsetPos = Vector3.zero;
	private Vector3 m_defaultOffsetRot = Vector3.zero;
	private Vector3 m_offsetPosition = Vector3.zero;
	private Vector3 m_offsetRotation = Vector3.zero;
	private float m_rotationX;
	private float m_rotationY;
	private bool m_activeRotate = false;
	private bool m_activeScale = false;
	
	private float m_xSpeed = 3f;
	private float m_ySpeed = 1.5f;
	public float m_maxUpAngle = 60f;
	public float m_minDownAngle = 20f;
    //缩放功能（放大焦距）
	private float m_scaleSpeed = 1f;
	/// <summary>
	/// These limits clamp the field of view in degrees.
	/// </summary>
	private float m_minField = 30f;
	private float m_maxField = 80f;
	private float m_lastDist = 0f;
	private float m_curDist = 0f;
	private float m_field = 0f;
	private float m_defaultField = 0f;
	#endregion

	private List<Touch> m_touches = new List<Touch>();
	object[] m_raycast_result = new object[2];

	//调用环境：player确定后进行初始化相关参数
	public void InitFollowParam(Transform target, Transform camera, Vector3 pos, Vector3 rotate)
	{
		this.target = target; 
		m_followCamera = camera;
		m_offsetPosition = pos;
		m_offsetRotation = rotate;
		
		m_defaultOffsetPos = pos;
		m_defaultOffsetRot = rotate;
		
		// The orbit radius is the length of the offset; e.g. an offset of (0, 6, -8) gives 10.
		m_dist = pos.magnitude;
		m_default_dist = m_dist;
		// Euler y (yaw) feeds m_rotationX and Euler x (pitch) feeds m_rotationY, matching the
		// order that Quaternion.Euler uses in the drag code.
		m_rotationX = rotate.y;
		m_rotationY = rotate.x;
		// The first call records the scene camera's field of view as the default; later calls
		// restore it, which undoes any pinch zoom.
		if(m_defaultField == 0)
		{
			m_defaultField = Singleton<SceneManager>.instance.sceneCamera.fieldOfView;
		}
		else
		{
			Singleton<SceneManager>.instance.sceneCamera.fieldOfView = m_defaultField;
		}
		m_field = m_defaultField;
		FollowTarget();
	}

	public void SetDefaultPosDist(float dist)
	{
		if(m_followCamera == null || target == null)
		{
			return;
		}
		// Keeps the current viewing direction and sets the distance to the recorded default plus
		// dist, which also becomes the new default offset. m_default_dist itself is unchanged, so
		// repeated calls do not add up.
		Vector3 dir = (m_followCamera.position - target.position).normalized;
		m_offsetPosition = dir * (m_default_dist + dist);
		m_defaultOffsetPos = m_offsetPosition;
		m_dist = m_offsetPosition.magnitude;
	}

	public void InitRotateParam(float xSpeed, float ySpeed, float maxUpAngle, float minDownAngle)
	{
		m_xSpeed = xSpeed;
		m_ySpeed = ySpeed;
		m_maxUpAngle = maxUpAngle;
		m_minDownAngle = minDownAngle;
	}

	public void Update()
	{
		if(m_state == CameraState.FOLLOW)
		{
			UpdateFollowPlayer();
		}
		else if(m_state == CameraState.MOVE_TO_TARGET)
		{
			UpdateMoveToTarget();
		}
	}
	
	/// <summary>
	/// 相机跟随玩家，处理单指拖拽旋转和双指缩放
	/// </summary>
	private void UpdateFollowPlayer()
	{
		if(!active || target == null || m_followCamera == null)
		{
			return;
		}
		if(!enableRotate)
		{
			FollowTarget();
		}
		else
		{
			for(int i = 0; i < Input.touchCount; ++i)
			{
				Touch touch = Input.GetTouch(i);
				
				if(touch.phase == TouchPhase.Canceled || touch.phase == TouchPhase.Ended)
				{
					// Ended or cancelled fingers leave the tracked list before the touch count
					// below is taken.
					RemoveTouch(touch);
				}
				else if(touch.phase == TouchPhase.Began)
				{
					m_raycast_result = Singleton<LuaManager>.instance.CheckRaycastUI(new Vector3(touch.position.x, touch.position.y, 0));
					if(m_raycast_result != null && (bool)m_raycast_result[0]) //点UI不触发场景
					{
						continue;
					}
					m_clickPos = touch.position;
					m_clickScene = true;
					AddTouch(touch);
				}
				else
				{
					UpdateTouch(touch);
				}
			}
			
			int count = m_touches.Count;
			if(count > 0)
			{
				if(count == 1)
				{
					m_activeScale = false;
					if(!activeDragScene)
					{
						// A drag starts only once the finger has moved m_dragOffset pixels on
						// either axis from where it touched down.
						if(CheckDragScene(m_touches[0].position))
						{
							activeDragScene = true;
						}
					}
					if(activeDragScene)
					{
						m_activeRotate = true;
						m_rotationX += m_touches[0].deltaPosition.x * m_xSpeed;
						m_rotationY -= m_touches[0].deltaPosition.y * m_ySpeed;
						// Pitch is held between m_minDownAngle and m_maxUpAngle; yaw is not
						// limited.
						m_rotationY = Mathf.Clamp(m_rotationY, m_minDownAngle, m_maxUpAngle);
						
						Quaternion rotation = Quaternion.Euler(m_rotationY, m_rotationX, 0);
						// The camera sits m_dist behind the target along the rotated view, so it
						// orbits at a fixed radius.
						Vector3 position = rotation * new Vector3(0.0f, 0.0f, -m_dist) + target.position;
						
						m_followCamera.rotation = rotation;
						m_followCamera.position = position;
					}
					else
					{
						FollowTarget();
					}
				}
				else if(count >= 2)
				{
					// On the first frame with two fingers, the current camera pose is stored as
					// the offset, so the view stays where the orbit left it.
					if(!m_activeScale)
					{
						m_activeScale = true;
						m_offsetPosition = m_followCamera.position - target.position;
						m_offsetRotation = m_followCamera.eulerAngles;
						// a new pinch is measured from where its fingers were before this frame
						m_lastDist = Vector2.Distance(m_touches[0].position - m_touches[0].deltaPosition, m_touches[1].position - m_touches[1].deltaPosition);
					}
					activeDragScene = true;
	
					if(m_touches[0].phase == TouchPhase.Moved || m_touches[1].phase == TouchPhase.Moved)
					{
						m_curDist = Vector2.Distance(m_touches[0].position, m_touches[1].position);
						// Fingers moving apart lower the field of view (zoom in) and fingers
						// moving together raise it. The change is half the distance between the
						// two finger deltas times m_scaleSpeed; e.g. deltas (10,0) and (-10,0)
						// change it by 10 degrees.
						if(m_curDist > m_lastDist)
						{
							m_field -= Vector2.Distance(m_touches[0].deltaPosition, m_touches[1].deltaPosition) * m_scaleSpeed / 2f;
						}
						else
						{
							m_field += Vector2.Distance(m_touches[0].deltaPosition, m_touches[1].deltaPosition) * m_scaleSpeed / 2f;
						}
						m_lastDist = m_curDist;
						if(m_field < m_minField)
						{
							m_field = m_minField;
						}
						else if(m_field > m_maxField)
						{
							m_field = m_maxField;
						}

						Singleton<SceneManager>.instance.sceneCamera.fieldOfView = m_field;
					}
					
					FollowTarget();
				}
			}
			else
			{
				// After a drag ends, the orbited pose becomes the new offset, so following resumes
				// from it instead of snapping back.
				if(m_activeRotate)
				{
					m_offsetPosition = m_followCamera.position - target.position;
					m_offsetRotation = m_followCamera.eulerAngles;
				}
				m_activeScale = false;
				activeDragScene = false;
				m_clickPos = Vector3.zero;
				m_clickScene = false;
				m_activeRotate = false;
				
				FollowTarget();
			}
		}
	}

	/// <summary>
	/// 相机移动到指定位置
	/// </summary>
	private void UpdateMoveToTarget()
	{
		// Vector3.zero stands for no roll-back target.
		if(rollBackTarget == Vector3.zero)
		{
			return;
		}
		var distx = Mathf.Abs(transform.position.x - rollBackTarget.x);
		var distz = Mathf.Abs(transform.position.z - rollBackTarget.z);
		// Arrival is judged on x and z only, within one unit. Until then, Lerp covers speed times
		// deltaTime of the remaining gap each frame, so the motion eases in.
		if(distx < 1f && distz < 1f)
		{
			rollBackTarget = Vector3.zero;
			m_state = CameraState.FOLLOW;
		}
		else
		{
			transform.position = Vector3.Lerp(transform.position, rollBackTarget, m_speed * Time.deltaTime);	
		}
	}

	/// <summary>
	/// 设置相机移动的目标位置
	/// </summary>
	public void SetRollBackTarget(Vector3 dst, float speed)
	{
		m_speed = speed;
		rollBackTarget = dst + m_offsetPosition;
		m_state = CameraState.MOVE_TO_TARGET;
	}
	
	//跟随目标
	private void FollowTarget()
	{
		if(target == null)
		{
			return;
		}
		m_followCamera.position = target.position + m_offsetPosition;
		m_followCamera.eulerAngles = m_offsetRotation;
	}

	public void ResetToDefault()
	{
		m_offsetPosition = m_defaultOffsetPos;
		m_offsetRotation = m_defaultOffsetRot;
		FollowTarget();
	}
	
	public void Clear()
	{
		target = null;
		m_followCamera = null;
	}

	void AddTouch(Touch touch)
	{
		bool add = true;
		// Touches are keyed by fingerId, so a repeated Began for a known finger replaces its entry
		// instead of adding a duplicate.
		for(int i = 0; i < m_touches.Count; ++i)
		{
			if(m_touches[i].fingerId == touch.fingerId)
			{
				m_touches[i] = touch;
				add = false;
				break;
			}
		}
		if(add)
		{
			m_touches.Add(touch);
		}
	}
	void UpdateTouch(Touch touch)
	{
		for(int i = 0; i < m_touches.Count; ++i)
		{
			if(m_touches[i].fingerId == touch.fingerId)
			{
				m_touches[i] = touch;
				break;
			}
		}
	}
	void RemoveTouch(Touch touch)
	{
		for(int i = 0; i < m_touches.Count; ++i)
		{
			if(m_touches[i].fingerId == touch.fingerId)
			{
				m_touches.RemoveAt(i);
				break;
			}
		}
	}

	private bool CheckDragScene(Vector3 pos)
	{
		if(Math.Abs(pos.x - m_clickPos.x) >= m_dragOffset || Math.Abs(pos.y - m_clickPos.y) >= m_dragOffset)
		{
			return true;
		}
		return false;
	}
}
