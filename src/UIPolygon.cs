/*
 * Draws nothing, because OnPopulateMesh clears the mesh, but accepts raycasts only where the
 * screen point falls inside the PolygonCollider2D on the same object. The point is converted to
 * world space by the event camera first, so the clickable area takes the collider's shape.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 用PolygonCollider2D数据来绘制Polygon的Image
/// </summary>
[RequireComponent(typeof(PolygonCollider2D))]
public class UIPolygon : Image
{
	private PolygonCollider2D _polygon;

    protected UIPolygon()
    {
        useLegacyMeshGeneration = true;
    }

    private PolygonCollider2D polygon
    {
        get
        {
            if (_polygon == null)
            {
                // The collider is looked up once and then cached.
                _polygon = GetComponent<PolygonCollider2D>();
            }
            return _polygon;
        }
    }

    protected override void OnPopulateMesh(VertexHelper vh)
    {
        vh.Clear();
    }
    /// <summary>
    /// 判断透明
    /// </summary>
    /// <param name="screenPoint"></param>
    /// <param name="eventCamera"></param>
    /// <returns></returns>
    public override bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera)
    {
        return polygon.OverlapPoint(eventCamera.ScreenToWorldPoint(screenPoint));
    }
}
