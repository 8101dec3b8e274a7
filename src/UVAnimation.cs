/*
 * Scrolls the main texture offset of renderer materials from 'from' to 'to' over duration seconds,
 * shaped by curve. Start collects the materials of this object's renderers, and optionally its
 * children's, splitting those with _MainTex from the rest. Update advances time and writes the
 * interpolated offset to the _MainTex group. OnDestroy destroys both groups.
 */
using UnityEngine;
public class UVAnimation : MonoBehaviour {

	public Vector2 from = Vector2.zero;
	public Vector2 to = Vector2.zero;
	public AnimationCurve curve = AnimationCurve.Linear(0,0,1,1);
	private float m_factor = 0;
	public float duration = 2;
    public bool loop = false;
	public bool includeChildren = true;

	private Vector2 m_offset = Vector2.zero;
	private float m_time = 0;
	private bool m_isPlayed = false;
	private System.Collections.Generic.List<Material> m_mats = new System.Collections.Generic.List<Material>();
	// the instanced copies without _MainTex, destroyed with the others
	private System.Collections.Generic.List<Material> m_others = new System.Collections.Generic.List<Material>();
	// Use this for initialization
	void Start () {
		Renderer[] renderers;
		if(includeChildren)
		{
			renderers = GetComponentsInChildren<Renderer>(true);
		}
		else
		{
			renderers = GetComponents<Renderer>();
		}
		for(int i=0;i<renderers.Length;++i)
		{
			Renderer r = renderers[i];
			// Reading r.materials gives per-renderer instanced copies, which is why every non-null
			// one is kept for destruction.
			for(int j= 0;j< r.materials.Length;++j)
			{
				if(r.materials[j] != null && r.materials[j].HasProperty("_MainTex"))
				{
					m_mats.Add(r.materials[j]);
				}
				else if(r.materials[j] != null)
				{
					m_others.Add(r.materials[j]);
				}
			}
		}
		m_offset = from;
		m_time = 0;
		m_factor = 0;
		m_isPlayed = false;
	}
    void OnDestroy()
    {
        // Merging the others into m_mats lets a single loop destroy every collected copy.
        m_mats.AddRange(m_others);
        m_others.Clear();
        for (int i = 0; i < m_mats.Count; ++i )
        {
            GameObject.DestroyImmediate(m_mats[i]);
        }
        m_mats.Clear();
    }
    void Update()
    {
		
		if(m_mats.Count == 0)
		{
			return;
		}
        if (m_isPlayed && !loop)
        {
			return;
        }
		
        m_time += Time.deltaTime;
        // With loop, time wraps to zero at the end; without, this frame shows 'to' and m_isPlayed
        // stops all later updates.
        if (m_time >= duration)
        {
			if(!loop)
			{
				m_isPlayed = true;
			}
			else
			{
				m_time = 0;
			}
        }
		
		// Example: with duration 2, m_time 0.5 and a linear curve, the factor is 0.25, so from
		// (0,0) and to (1,0) give an offset of (0.25,0).
		m_factor = curve.Evaluate(Mathf.Clamp01(m_time/duration));
		m_offset.x = (1-m_factor) * from.x + m_factor * to.x;
		m_offset.y = (1-m_factor) * from.y + m_factor * to.y;
		for(int i=0;i<m_mats.Count;++i)
		{
			if(m_mats[i] != null)
			{
				m_mats[i].mainTextureOffset=m_offset;
			}
		}
    }
}
