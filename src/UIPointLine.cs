/*
 * Lays copies of template at even spacing along a path of points and pools them. Points collect
 * through AddPoint and stay until ClearPoints or FinishPath. Create moves every active copy into
 * m_caches and rebuilds the path from the front of that pool, instantiating under parent only when
 * the pool is empty, then hides the leftovers. CollectNearPoint removes copies from the start of
 * the path as a position reaches them.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIPointLine : MonoBehaviour
{
    public Transform parent;
    public GameObject template;

    public float spacing = 1;

    private List<Vector3> m_points = new List<Vector3>();
    private List<GameObject> m_gos = new List<GameObject>();
    private List<GameObject> m_caches = new List<GameObject>();

    public void AddPoint(Vector3 point)
    {
        m_points.Add(point);
    }

    public void Create()
    {
        // With fewer than two points, or no template or parent, every copy is hidden and nothing
        // is built.
        if (template == null || m_points.Count < 2 || parent == null)
        {
            ClearPath(true);
            return;
        }

        ClearPath(false);
        CreatePoints();
    }

    public void ClearPoints()
    {
        m_points.Clear();
    }

    public void FinishPath()
    {
        ClearPoints();
        ClearPath(true);
    }

    public void CollectNearPoint(Vector3 pos, int dist)
    {
        if (m_gos.Count < 2)
        {
            return;
        }

        bool success = false;

        // localPosition is compared, so pos must be in parent's local space. When the second copy
        // is within dist, the first is removed with it, so both front copies go together.
        if (Vector3.Distance(m_gos[1].transform.localPosition, pos) <= dist)
        {
            m_gos[1].SetActive(false);
            m_caches.Add(m_gos[1]);
            m_gos.RemoveAt(1);
            success = true;
        }

        if (success || Vector3.Distance(m_gos[0].transform.localPosition, pos) <= dist)
        {
            m_gos[0].SetActive(false);
            m_caches.Add(m_gos[0]);
            m_gos.RemoveAt(0);
        }
    }

	private void CollectPointByIndex(int index)
	{
		m_gos [index].SetActive (false);
		m_caches.Add (m_gos [index]);
		m_gos.RemoveAt (index);
	}

    private void ClearPath(bool all)
    {
        ResetGameObjects();

        if (all)
        {
            HideCaches();
        }
    }

    private void HideCaches()
    {
        for (int i = 0; i < m_caches.Count; ++i)
        {
            m_caches[i].SetActive(false);
        }
    }

    private void ResetGameObjects()
    {
        m_caches.AddRange(m_gos);
        m_gos.Clear();
    }

    private GameObject GetGameObject()
    {
        GameObject go = null;

        if (m_caches.Count > 0)
        {
            go = m_caches[0];
            m_caches.RemoveAt(0);
        }
        else
        {
            go = GameObject.Instantiate(template);
			go.transform.SetParent(parent, false);
        }

        go.SetActive(true);
        m_gos.Add(go);

        return go;
    }

    private void CreatePoints()
    {
        int count = m_points.Count;

        for (int i = 0; i < count - 1; ++i)
        {
            CreatePoints(m_points[i], m_points[i + 1], i == count - 2);
        }

        for (int i = 0; i < m_caches.Count; ++i)
        {
            m_caches[i].SetActive(false);
        }
    }

    private void CreatePoints(Vector3 begin, Vector3 end, bool finish)
    {
        Vector3 segment = end - begin;
        Vector3 dir = (end - begin).normalized;

        // Example: a segment of length 5.5 with spacing 1 gives 5 steps, so copies go at 1 to 4
        // from begin. A segment's start point is never placed, and its end point only when the
        // segment is not the last one, so the path's first and last points get no copy.
        int steps = (int)(segment.magnitude / spacing);

        for (int i = 1; i < steps; ++i)
        {
            GameObject go = GetGameObject();
            go.transform.localPosition = begin + dir * i * spacing;
        }

        if (!finish)
        {
            GameObject go = GetGameObject();
            go.transform.localPosition = end;
        }
    }
}
