//Scope:UnityUI, UGUI, UnityIMGUI, Gradient, Cache, 
//Supported: ugui gradation
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("UI/Effects/Gradient")]
public class Gradient : BaseMeshEffect 
{
	[SerializeField] public Color topColor = Color.white;
	[SerializeField] public Color bottomColor = Color.black;
	
	/// <summary>
	/// Reads the mesh as a triangle vertex stream, recolours every vertex, then rebuilds the mesh
	/// from that stream.
	/// </summary>
	public override void ModifyMesh(VertexHelper vh)
	{
		if (!IsActive())
		{
			return;
		}

		List<UIVertex> vertexList = new List<UIVertex>();
		vh.GetUIVertexStream(vertexList);

		ApplyGradient(vertexList, 0, vertexList.Count);
		vh.Clear();
		vh.AddUIVertexTriangleStream(vertexList);
	}

	void ApplyGradient(List<UIVertex> vertexList, int start, int end)
	{
		// Check if the vertexList is null 
		if (vertexList == null || vertexList.Count == 0)
		{
			return;
		}

		// Both bounds start at the first vertex's height and widen over the scan.
		float min = vertexList[0].position.y;
		float max = vertexList[0].position.y;
		for (int i = start; i < end; ++i)
		{
			var v = vertexList[i];
			float y = v.position.y;
			if (y > max)
			{
				max = y;
			}
			else if (y < min)
			{
				min = y;
			}
		}

		float height = max - min;
		for (int i = start; i < end; ++i)
		{
			UIVertex vertex = vertexList[i];
			// Colour runs from bottomColor at the lowest vertex to topColor at the highest. E.g.
			// with min 0 and max 20, a vertex at y 5 gets a colour a quarter of the way from
			// bottom to top.
			vertex.color = Color.Lerp(bottomColor, topColor, (vertex.position.y - min) / height);
			vertexList[i] = vertex;
		}
	}
}
