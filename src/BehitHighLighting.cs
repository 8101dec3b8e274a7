/*
 * Flashes a rim colour on the first skinned mesh found among this object's children when it is
 * hit, then turns it off after a set time. SetActiveHighLighting switches the flash on or off and
 * starts a countdown, which Update runs down. Disabling the component clears the flash, and
 * destroying it destroys the material instance taken from the renderer.
 */
using UnityEngine;

//伤害高亮显示
public class BehitHighLighting : MonoBehaviour 
{
	private Material m_mat;
	private string m_property = "_RimColor";
	private float m_time = 0f;
	private bool m_active = false;
	private Color m_unactiveCol = new Color(1f, 1f, 1f, 0f);
	private Color m_activeCol = Color.white;

	private void OnDisable()
	{
		ResetHighLighting();
	}

	private void OnDestroy()
	{
		if(m_mat != null)
		{
			GameObject.Destroy(m_mat);
		}
		m_mat = null;
	}

	public void SetActiveHighLighting(bool active, float time)
	{
		if(m_mat == null)
		{
			SkinnedMeshRenderer smr = GetComponentInChildren<SkinnedMeshRenderer>();
			if(smr != null)
			{
				m_mat = smr.material;
			}
			if(m_mat == null)
			{
				return;
			}
			if(m_mat.HasProperty(m_property))
			{
				// The flash colour is the material's own rim colour at full alpha. It is captured
				// only on the first call.
				m_activeCol = m_mat.GetColor(m_property);
				m_activeCol.a = 1f;
			}
		}
		if(m_mat.HasProperty(m_property))
		{
			m_active = active;
			if(active)
			{
				m_mat.SetColor(m_property, m_activeCol);			
				m_time = time;
			}
			else
			{
				m_mat.SetColor(m_property, m_unactiveCol);			
			}
		}
	}

	void Update()
	{
		if(m_mat == null)
		{
			return;
		}
		if(m_active)
		{
			m_time -= Time.deltaTime;
			if(m_time <= 0)
			{
				ResetHighLighting();
			}
		}
	}

	private void ResetHighLighting()
	{
		m_active = false;
		m_time = 0;
		if(m_mat != null && m_mat.HasProperty(m_property))
		{
			m_mat.SetColor(m_property, m_unactiveCol);			
		}
	}
}
