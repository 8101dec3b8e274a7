/*
 * Renders a projected shadow for a set of targets. An off-screen camera draws the targets into a
 * temporary render texture, and a projector material samples it through a view-projection matrix.
 * Update seeds the target list with the camera-follow target when the list is empty. Every few
 * frames, or whenever a target moved, it repositions the projector and receiver, refits the shadow
 * camera and re-uploads the matrix. On other frames the shadow camera is disabled.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Rendering;

//动态阴影类
public class DynamicShadow : MonoBehaviour
{
	public float minSize = 5;
	public float maxSize = 40;

	private bool m_enable = true;
	private List<Transform> m_targets = new List<Transform>();

	public Camera cameraShadow;
	public Projector proj;
	public Transform receiver;

	private RenderTexture shadowTexture;
	private Vector3 m_receiverOffset = new Vector3(0, -0.05f, 0);

	private Matrix4x4 m_matVP;
	private Vector3 m_prePos = Vector3.zero;
	private Matrix4x4 m_projMatrix;
	/// <summary>
	/// The shadow refreshes every m_updateInterval frames even when nothing moved.
	/// </summary>
	private int m_updateInterval = 3;
	private int m_frameCount;
	private Camera m_cameraScene;

	void Start()
	{
		if(cameraShadow == null)
		{
			return;
		}
		m_cameraScene = Singleton<SceneManager>.instance.sceneCamera;
		Singleton<SceneManager>.instance.InitDynamicShadow(this);
		
		//创建阴影渲染纹理
		int size = 800;
		// The texture is borrowed with GetTemporary and given back in OnDestroy.
		shadowTexture = RenderTexture.GetTemporary(size, size, 0, RenderTextureFormat.ARGB32);
		shadowTexture.name = "shadowTexture" + GetInstanceID();
		shadowTexture.isPowerOfTwo = true;
		shadowTexture.hideFlags = HideFlags.None;
		cameraShadow.enabled = false;
		cameraShadow.targetTexture = shadowTexture;
		
		//重新绑定投影材质的shader，避免为空的错误
		if(Application.platform != RuntimePlatform.Android && Application.platform != RuntimePlatform.IPhonePlayer)
		{
			Utility.ReBindShader(gameObject);
			Shader shader = Shader.Find(proj.material.shader.name);
			if(shader != null)
			{
				proj.material.shader = shader;
			}
		}
		//建立投影矩阵
		m_matVP = GL.GetGPUProjectionMatrix(cameraShadow.projectionMatrix, true) * cameraShadow.worldToCameraMatrix;
		//传递投影矩阵
		proj.material.SetMatrix ("ShadowMatrix", m_matVP);
		//传递阴影贴图
		proj.material.SetTexture ("_ShadowTex", shadowTexture);
	}
	
	void Update()
	{
		if(!m_enable)
		{
			return;
		}
		if(proj == null || proj.material == null || receiver == null || cameraShadow == null)
		{
			return;
		}
		if(m_targets.Count == 0)
		{
			Transform target = Singleton<SceneManager>.instance.GetCameraFollowTarget();
			if(target != null)
			{
				m_targets.Add(target);
			}
			else
			{
				return;
			}
		}
		//每隔几帧或目标移动时才计算阴影相关，减少性能消耗
		if(m_frameCount % m_updateInterval == 0 || CheckNeedUpdate())
		{
			// CheckNeedUpdate is skipped on interval frames, because the || short-circuits.
			UpdateProj();
			CreateCameraProjectorMatrix();
			proj.material.SetMatrix ("ShadowMatrix", m_matVP);
			if(!cameraShadow.enabled)
			{
				cameraShadow.enabled = true;
			}
		}
		else
		{
			if(cameraShadow.enabled)
			{
				cameraShadow.enabled = false;
			}
		}
		m_frameCount++;
	}
	
	void OnDestroy()
	{
		if(shadowTexture != null)
		{
			RenderTexture.ReleaseTemporary(shadowTexture);
			shadowTexture = null;
		}
	}
	
	private bool CheckNeedUpdate()
	{
		// Destroyed targets are pruned here; i steps back so the next entry is not skipped. A
		// single m_prePos is kept for all targets, and the first target whose position differs
		// from it replaces it and ends the scan.
		for(int i = 0; i < m_targets.Count; ++i)
		{
			if(m_targets[i] == null)
			{
				m_targets.RemoveAt(i);
				i--;
			}
			else
			{
				if(m_prePos != m_targets[i].position)
				{
					m_prePos = m_targets[i].position;
					return true;
				}
			}
		}
		return false;
	}
	
	//更新投影器和接收者
	private void UpdateProj()
	{
		Transform target = Singleton<SceneManager>.instance.GetCameraFollowTarget();
		if(target == null)
		{
			return;
		}
		
		proj.transform.position = target.position;
		proj.transform.eulerAngles = m_cameraScene.transform.eulerAngles;
		
		receiver.position = target.position + m_receiverOffset;
		receiver.eulerAngles = Vector3.zero;
	}
	
	//创建相机的矩阵
	private void CreateCameraProjectorMatrix()
	{
		//相机空间坐标内的xyz最小、最大值
		Vector3 max = -Vector3.one * 500000;
		// The bounds start inverted at ±500000, so the first target sets both min and max.
		Vector3 min = Vector3.one * 500000;
		
		for(int j = 0; j < m_targets.Count; ++j)
		{
			if(m_targets[j] == null) //场景里删除后，防止空指针
			{
				m_targets.RemoveAt(j);
				j--;
			}
			else
			{
				//每个物体空间坐标转换到相机空间
				Vector3 pos = cameraShadow.worldToCameraMatrix.MultiplyPoint3x4(m_targets[j].position);
				//寻找空间范围
				if(pos.x > max.x)
				{
					max.x = pos.x;
				}
				if(pos.y > max.y)
				{
					max.y = pos.y;
				}
				if(pos.z > max.z)
				{
					max.z = pos.z;
				}
				
				if(pos.x < min.x)
				{
					min.x = pos.x;
				}
				if(pos.y < min.y)
				{
					min.y = pos.y;
				}
				if(pos.z < min.z)
				{
					min.z = pos.z;
				}
			}
		}
		
		// The box is measured in the shadow camera's own space, so z is depth along its view. E.g.
		// a single target gives zero size: the camera goes 10 units behind it, the far plane is
		// 50, and the orthographic size is raised to minSize.
		Vector3 volumeSize = max - min;
		//获取中心点，相机坐标换成世界坐标
		Vector3 worldCenter = (max + min) / 2;
		worldCenter = cameraShadow.cameraToWorldMatrix.MultiplyPoint3x4(worldCenter);
		//设置相机位置
		cameraShadow.transform.position = worldCenter - cameraShadow.transform.forward * (volumeSize.z + 10);
		
		//设置投射大小
		Vector3 volumeSize2d = volumeSize;
		volumeSize2d.z = 0;
		float orthographicSize = volumeSize2d.x;
		if(volumeSize2d.y > orthographicSize)
		{
			orthographicSize = volumeSize2d.y;
		}
		// The larger of width and height, held between minSize and maxSize, becomes the
		// orthographic size.
		orthographicSize = orthographicSize > minSize ? orthographicSize : minSize;
		orthographicSize = orthographicSize < maxSize ? orthographicSize : maxSize;
		cameraShadow.orthographicSize = orthographicSize;
		cameraShadow.farClipPlane = volumeSize.z + 50;
		
		// The matrix is rebuilt after the camera moves; passing true to GetGPUProjectionMatrix
		// adapts it for rendering into a texture.
		m_matVP = GL.GetGPUProjectionMatrix(cameraShadow.projectionMatrix, true) * cameraShadow.worldToCameraMatrix;
	}

	private Transform FindTarget(Transform trans)
	{
		for(int i = 0; i < m_targets.Count; ++i)
		{
			if(trans == m_targets[i])
			{
				return m_targets[i];
			}
		}
		return null;
	}

	public void AddTarget(Transform trans)
	{
		if(trans == null)
		{
			return;
		}
		// A target is added only once.
		if(FindTarget(trans) == null)
		{
			m_targets.Add(trans);
		}
	}
	
	public void RemoveTarget(Transform trans)
	{
		m_targets.Remove(trans);
	}    
	
	//设置投影方向
	public void SetDirection(Vector3 dir)
	{
		transform.eulerAngles = dir;
	}

	//开启关闭动态阴影
	public void SetEnable(bool enable)
	{
		// Disabling also hides the projector object and stops Update's work.
		m_enable = enable;
		cameraShadow.enabled = enable;
		proj.gameObject.SetActive(enable);
	}
}
