// Stand-in for Unity's UI system (UnityEngine.UI, EventSystems): plain replacement so the client runs on .NET; not Unity's code.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
	public enum HorizontalWrapMode { Wrap, Overflow }
	public enum VerticalWrapMode { Truncate, Overflow }

	public struct UIVertex
	{
		public Vector3 position, normal;
		public Vector4 tangent;
		public Color32 color;
		public Vector2 uv0, uv1;
		public static UIVertex simpleVert = new UIVertex { normal = Vector3.back, tangent = new Vector4(1, 0, 0, -1), color = new Color32(255, 255, 255, 255) };
	}

	public struct CharacterInfo
	{
		public int index, size, advance;
		public FontStyle style;
	}

	// a monospaced font: every glyph advances size/2 and is size high
	public sealed class Font : Object
	{
		readonly HashSet<(char, int)> m_requested = new HashSet<(char, int)>();
		public Font() { }
		public Font(string name) { this.name = name; }
		internal static int Size(int size) => size > 0 ? size : 14;
		public void RequestCharactersInTexture(string characters, int size = 0, FontStyle style = FontStyle.Normal)
		{
			if (characters == null) return;
			foreach (char c in characters) m_requested.Add((c, Size(size)));
		}
		// like Unity, only glyphs requested into the font texture at that size have info
		public bool GetCharacterInfo(char ch, out CharacterInfo info, int size = 0, FontStyle style = FontStyle.Normal)
		{
			bool ok = m_requested.Contains((ch, Size(size)));
			info = ok ? new CharacterInfo { index = ch, size = Size(size), style = style, advance = Mathf.RoundToInt(Size(size) * 0.5f) } : default;
			return ok;
		}
	}

	public struct TextGenerationSettings
	{
		public Font font;
		public Color color;
		public int fontSize;
		public float lineSpacing;
		public bool richText;
		public float scaleFactor;
		public FontStyle fontStyle;
		public TextAnchor textAnchor;
		public VerticalWrapMode verticalOverflow;
		public HorizontalWrapMode horizontalOverflow;
		public Vector2 generationExtents, pivot;
	}

	// Monospaced layout in pixels (sizes times scaleFactor), relative to the pivot of a rect of
	// generationExtents. Every character gets a quad (top-left, top-right, bottom-right, bottom-left);
	// spaces and line breaks get an empty one, and one more empty quad marks the end of the text.
	public sealed class TextGenerator
	{
		readonly List<UIVertex> m_verts = new List<UIVertex>();
		public TextGenerator() { }
		public IList<UIVertex> verts => m_verts;
		public int characterCount { get; private set; }
		public int lineCount { get; private set; }
		public void Invalidate() { m_verts.Clear(); characterCount = lineCount = 0; }

		/// <summary>
		/// The context object is ignored; Unity's logs the layout's font errors against it.
		/// </summary>
		public bool PopulateWithErrors(string str, TextGenerationSettings settings, GameObject context) => Populate(str, settings);
		public bool Populate(string str, TextGenerationSettings s)
		{
			Invalidate();
			if (s.font == null) { Debug.LogError("TextGenerationSettings.font is null"); return false; }
			Layout(str ?? "", s, m_verts, out _, out int lines);
			characterCount = (str ?? "").Length + 1;
			lineCount = lines;
			return true;
		}
		/// <summary>
		/// Unlike Unity's, these leave verts and the counts untouched, and the width still wraps to
		/// a positive extents width, where Unity lays out with horizontal overflow forced for it.
		/// </summary>
		public float GetPreferredWidth(string str, TextGenerationSettings s) { Layout(str ?? "", s, null, out float w, out _); return w; }
		public float GetPreferredHeight(string str, TextGenerationSettings s) { Layout(str ?? "", s, null, out _, out int n); return n * LineHeight(s); }

		static float Scale(TextGenerationSettings s) => s.scaleFactor > 0 ? s.scaleFactor : 1f;
		static float LineHeight(TextGenerationSettings s) => Font.Size(s.fontSize) * Scale(s) * (s.lineSpacing != 0 ? s.lineSpacing : 1f);

		/// <summary>
		/// Rich-text tags are laid out as ordinary characters, and Truncate drops no line that
		/// overflows the height, where Unity parses tags and cuts such lines off.
		/// </summary>
		static void Layout(string str, TextGenerationSettings s, List<UIVertex> outVerts, out float maxWidth, out int lineCount)
		{
			float sc = Scale(s), size = Font.Size(s.fontSize) * sc, cw = size * 0.5f, lh = LineHeight(s);
			float W = s.generationExtents.x * sc, H = s.generationExtents.y * sc;
			bool wrap = s.horizontalOverflow == HorizontalWrapMode.Wrap && W > 0;
			// line index and column of each character, plus each line's width
			var line = new int[str.Length + 1];
			var col = new int[str.Length + 1];
			var widths = new List<float> { 0 };
			int l = 0, c = 0;
			for (int i = 0; i < str.Length; i++)
			{
				if (str[i] != '\n' && wrap && c > 0 && (c + 1) * cw > W + 0.001f) { widths.Add(0); l++; c = 0; }
				line[i] = l; col[i] = c;
				if (str[i] == '\n') { widths.Add(0); l++; c = 0; continue; }
				c++;
				widths[l] = c * cw;
			}
			line[str.Length] = l; col[str.Length] = c;
			lineCount = widths.Count;
			maxWidth = 0;
			foreach (float w in widths) maxWidth = Mathf.Max(maxWidth, w);
			if (outVerts == null) return;

			int ax = (int)s.textAnchor % 3, ay = (int)s.textAnchor / 3;
			float blockH = lineCount * lh, rectTop = (1f - s.pivot.y) * H, left = -s.pivot.x * W;
			float top = rectTop - ay * 0.5f * (H - blockH);
			Color32 col32 = s.color;
			for (int i = 0; i <= str.Length; i++)
			{
				float x0 = left + ax * 0.5f * (W - widths[line[i]]) + col[i] * cw, y1 = top - line[i] * lh;
				bool empty = i == str.Length || char.IsWhiteSpace(str[i]);
				float x1 = empty ? x0 : x0 + cw, y0 = empty ? y1 : y1 - size;
				outVerts.Add(Vert(x0, y1, 0, 1, col32));
				outVerts.Add(Vert(x1, y1, 1, 1, col32));
				outVerts.Add(Vert(x1, y0, 1, 0, col32));
				outVerts.Add(Vert(x0, y0, 0, 0, col32));
			}
		}
		static UIVertex Vert(float x, float y, float u, float v, Color32 c)
		{
			UIVertex r = UIVertex.simpleVert;
			r.position = new Vector3(x, y); r.uv0 = new Vector2(u, v); r.color = c;
			return r;
		}
	}
}
