using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// Text subclass that can draw one quad under the rendered glyphs, sized from fontSize and tinted
/// with the text color.
/// </summary>
public class TextUnderLine : Text
{
	UIVertex[] m_TempVerts = new UIVertex[4];
	public bool enabledUnderLine = true;

	void AddUnderlineQuad(VertexHelper toFill, IList<UIVertex> underlineVerts, Vector3 startPos, Vector3 endPos)
	{
		Vector3[] positions = new Vector3[4];

		positions[0] = startPos;
		// The end point is a glyph's fourth vertex, so the bar is stretched by 0.9 of fontSize to
		// reach past the last glyph; the thickness is 0.1 of fontSize.
		positions[1] = endPos + new Vector3(fontSize * 0.9f, 0f);
		positions[2] = endPos + new Vector3(fontSize * 0.9f, fontSize * 0.1f);
		positions[3] = startPos + new Vector3(0f, fontSize * 0.1f);

		for (int i = 0; i < 4; i++)
		{
			// Only vertex uv and other data come from the "_" glyph; positions are replaced, so
			// the underscore texels stretch across the whole bar.
			int nIndex = i & 3;

			m_TempVerts[nIndex] = underlineVerts[i % 4];
			m_TempVerts[nIndex].color = color;
			m_TempVerts[nIndex].position = positions[i];

			if (nIndex == 3)
			{
				toFill.AddUIVertexQuad(m_TempVerts);
			}
		}
	}
    protected override void OnPopulateMesh(VertexHelper toFill)
    {
        if (font == null)
            return;

        // We don't care if we the font Texture changes while we are doing our Update.
        // The end result of cachedTextGenerator will be valid for this instance.
        // Otherwise we aren't looking to start filling the mesh.
        m_DisableFontTextureRebuiltCallback = true;

        var extents = rectTransform.rect.size;

        var settings = GetGenerationSettings(extents);
        cachedTextGenerator.Populate(text, settings);

        var rect = rectTransform.rect;
        var textAnchorPivot = GetTextAnchorPivot(alignment);

        Vector2 rtPivot = Vector2.zero;
        rtPivot.x = textAnchorPivot.x == 1 ? rect.xMax : rect.xMin;
        rtPivot.y = textAnchorPivot.y == 0 ? rect.yMin : rect.yMax;
        var offset = PixelAdjustPoint(rtPivot) - rtPivot;

        var verts = cachedTextGenerator.verts;
        var unitsPerPixel = 1 / pixelsPerUnit;
        //Last 4 verts are always a new line...
        int vertCount = verts.Count - 4;

		Vector3 vStartPos = Vector3.zero;
		Vector3 vEndPos = Vector3.zero;
        float fLine = 0f;

        toFill.Clear();
		if (offset != Vector2.zero)
		{
			for (int i = 0; i < vertCount; ++i)
			{
				int tempVertsIndex = i & 3;
				m_TempVerts[tempVertsIndex] = verts[i];
				m_TempVerts[tempVertsIndex].position *= unitsPerPixel;
				m_TempVerts[tempVertsIndex].position.x += offset.x;
				m_TempVerts[tempVertsIndex].position.y += offset.y;
				if (tempVertsIndex == 3)
				{
					toFill.AddUIVertexQuad(m_TempVerts);

					// Zero marks "unset", so a glyph whose fourth vertex lands exactly at the
					// origin would not be taken as the start.
					if(vStartPos == Vector3.zero)
					vStartPos = m_TempVerts[tempVertsIndex].position;

					vEndPos = m_TempVerts[tempVertsIndex].position;

					// fLine starts at the first glyph's bottom and only moves down, so the bar sits
					// at the lowest glyph bottom.
					if(i == 3 || fLine > m_TempVerts[tempVertsIndex].position.y)
					fLine = m_TempVerts[tempVertsIndex].position.y;
				}
			}
		}
		else
		{
			for (int i = 0; i < vertCount; ++i)
			{
				int tempVertsIndex = i & 3;
				m_TempVerts[tempVertsIndex] = verts[i];
				m_TempVerts[tempVertsIndex].position *= unitsPerPixel;
				if (tempVertsIndex == 3)
				{
					toFill.AddUIVertexQuad(m_TempVerts);

					if(vStartPos == Vector3.zero)
					vStartPos = m_TempVerts[tempVertsIndex].position;

					vEndPos = m_TempVerts[tempVertsIndex].position;

					if(i == 3 || fLine > m_TempVerts[tempVertsIndex].position.y)
					fLine = m_TempVerts[tempVertsIndex].position.y;
				}
			}
		}

		vStartPos.y = fLine;
		vEndPos.y = fLine;
       try
	   {
      		// A generator of its own lays out "_" to borrow its vertices, so the cached one keeps
      		// the label text.
      		TextGenerator tUnderlineGenerator = new TextGenerator();
      		tUnderlineGenerator.Populate("_", settings);
      		var tUnderlineVerts = tUnderlineGenerator.verts;
			if(enabledUnderLine)
      		AddUnderlineQuad(toFill, tUnderlineVerts, vStartPos, vEndPos);
	   }
	   catch(Exception ex)
	   {
		  Logger.Error("-------- TextUnderLine, msg = {0}", ex.Message);
	   }
        // Restored on every path past the font check, since exceptions from the underline step are
        // caught and logged.
        m_DisableFontTextureRebuiltCallback = false;
    }

}
