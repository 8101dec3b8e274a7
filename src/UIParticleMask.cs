/*
 * Extends the UI Mask so renderers under this object, such as particles, get the mask's world
 * rectangle as shader bounds. In play mode Start takes the root canvas and its camera, then calls
 * SetParticleMask. Both setters return early while either is null, so calling them before Start
 * does nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UIParticleMask : Mask
{
	
	private Canvas m_canvas;
	private Camera m_cam;
	
	private List<Material> m_mats;
	
	protected override void Start ()
	{
		base.Start ();
		
		if (!Application.isPlaying)
		{
			return;
		}
		
		m_canvas = UIHelper.rootCanvas;
		m_cam = m_canvas.worldCamera;
		
		SetParticleMask();
	}
	
	public void SetParticleMask()
	{
		if(m_cam == null || m_canvas == null)
		{
			return;
		}
		Vector3[] worldPos = new Vector3[4];
		RectTransform rect = transform as RectTransform;
		// GetWorldCorners fills bottom-left, top-left, top-right and bottom-right in that order,
		// so corners 0 and 2 give the minimum and maximum x and y.
		rect.GetWorldCorners(worldPos);
		float wposL = worldPos[0].x;
		float wposB = worldPos[0].y;
		float wposR = worldPos[2].x;
		float wposT = worldPos[2].y;
		Renderer[] renderers = transform.GetComponentsInChildren<Renderer>(true);
		foreach(Renderer rd in renderers)
		{
			// Renderer.material gives this renderer its own material instance, so the bounds are
			// not written to the shared asset.
			Material mat = rd.material;
			mat.SetInt("_Active",1);
			mat.SetFloat("_MinX",wposL);
			mat.SetFloat("_MinY",wposB);
			mat.SetFloat("_MaxX",wposR);
			mat.SetFloat("_MaxY",wposT);
		}
	}
	
	public void SetParticleMaskNormal()
	{
		if (m_cam == null || m_canvas == null)
		{
			return;
		}
        // Materials are gathered on the first call only; renderers added later are not updated by
        // this method.
        if (m_mats == null)
		{
            m_mats = new List<Material>();
			Renderer[] renderers = transform.GetComponentsInChildren<Renderer>(true);
			foreach(Renderer rd in renderers)
			{
				Material mat = rd.material;
				m_mats.Add(mat);
			}
		}
		
		if(m_mats != null)
		{
			Vector3[] worldPos = new Vector3[4];
			RectTransform rect = transform as RectTransform;
			rect.GetWorldCorners(worldPos);
			float wposL = worldPos[0].x;
			float wposB = worldPos[0].y;
			float wposR = worldPos[2].x;
			float wposT = worldPos[2].y;
			foreach(Material mat in m_mats)
			{
				mat.SetInt("_Active",1);
				mat.SetFloat("_MinX",wposL);
				mat.SetFloat("_MinY",wposB);
				mat.SetFloat("_MaxX",wposR);
				mat.SetFloat("_MaxY",wposT);
			}
		}
	}
}
