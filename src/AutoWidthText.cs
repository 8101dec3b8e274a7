/*
 * A UI Text whose RectTransform width is reset to the summed glyph advances of its text whenever
 * its vertices are dirtied; the height is kept.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class AutoWidthText : Text {
	protected override void Start() {
		base.Start();
		RegisterDirtyVerticesCallback(() => {
			ReSizeWith();
		});
	}

	public void ReSizeWith() {
		font.RequestCharactersInTexture(text, fontSize);
		CharacterInfo characterInfo;
		float width = 0;
		for (int i = 0; i < text.Length; i++) {
			font.GetCharacterInfo(text[i], out characterInfo, fontSize);
			width += characterInfo.advance;
		}
		RectTransform rectTransform = transform as RectTransform;
		rectTransform.sizeDelta = new Vector2(width, rectTransform.sizeDelta.y);
	}
}
