// Stand-in for Unity's UI system (UnityEngine.UI, EventSystems): plain replacement so the client runs on .NET; not Unity's code.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class VertexHelper : IDisposable
	{
		internal readonly List<UIVertex> m_Verts = new List<UIVertex>();
		internal readonly List<int> m_Indices = new List<int>();
		public int currentVertCount => m_Verts.Count;
		public int currentIndexCount => m_Indices.Count;
		public void Clear() { m_Verts.Clear(); m_Indices.Clear(); }
		public void Dispose() => Clear();
		public void PopulateUIVertex(ref UIVertex vertex, int i) => vertex = m_Verts[i];
		public void SetUIVertex(UIVertex vertex, int i) => m_Verts[i] = vertex;
		public void AddVert(UIVertex v) => m_Verts.Add(v);
		public void AddVert(Vector3 position, Color32 color, Vector2 uv0)
		{
			UIVertex v = UIVertex.simpleVert;
			v.position = position; v.color = color; v.uv0 = uv0;
			m_Verts.Add(v);
		}
		public void AddTriangle(int idx0, int idx1, int idx2) { m_Indices.Add(idx0); m_Indices.Add(idx1); m_Indices.Add(idx2); }
		public void AddUIVertexQuad(UIVertex[] verts)
		{
			int s = m_Verts.Count;
			for (int i = 0; i < 4; i++) m_Verts.Add(verts[i]);
			AddTriangle(s, s + 1, s + 2);
			AddTriangle(s + 2, s + 3, s);
		}
		public void AddUIVertexStream(List<UIVertex> verts, List<int> indices)
		{
			if (verts != null) m_Verts.AddRange(verts);
			if (indices != null) m_Indices.AddRange(indices);
		}
		public void AddUIVertexTriangleStream(List<UIVertex> verts)
		{
			if (verts == null) return;
			int s = m_Verts.Count;
			m_Verts.AddRange(verts);
			for (int i = 0; i < verts.Count; i++) m_Indices.Add(s + i);
		}
		// the mesh as a triangle list: one vertex per index
		public void GetUIVertexStream(List<UIVertex> stream)
		{
			stream.Clear();
			foreach (int i in m_Indices) stream.Add(m_Verts[i]);
		}
	}

	public interface IMeshModifier { void ModifyMesh(VertexHelper verts); }

	public abstract class BaseMeshEffect : UIBehaviour, IMeshModifier
	{
		Graphic m_Graphic;
		protected Graphic graphic => m_Graphic != null ? m_Graphic : m_Graphic = GetComponent<Graphic>();
		protected override void OnEnable() { base.OnEnable(); if (graphic != null) graphic.SetVerticesDirty(); }
		protected override void OnDisable() { if (graphic != null) graphic.SetVerticesDirty(); base.OnDisable(); }
		public abstract void ModifyMesh(VertexHelper vh);
	}

	// Mesh generation: OnPopulateMesh, then ModifyMesh of every IMeshModifier on the object (effects
	// check IsActive themselves). A dirty graphic rebuilds in its LateUpdate; the result is kept in
	// `vertices`/`indices` (stand-in extras, as is Rebuild()).
	[RequireComponent(typeof(RectTransform))]
	public abstract class Graphic : UIBehaviour
	{
		[SerializeField] Color m_Color = Color.white;
		bool m_VertsDirty;
		UnityAction m_OnDirtyVertsCallback;
		public readonly List<UIVertex> vertices = new List<UIVertex>();
		public readonly List<int> indices = new List<int>();
		protected bool useLegacyMeshGeneration { get; set; } = true;
		public bool raycastTarget { get; set; } = true;
		public virtual Color color { get => m_Color; set { if (m_Color == value) return; m_Color = value; SetVerticesDirty(); } }
		public virtual Material material { get; set; }
		public RectTransform rectTransform => transform as RectTransform;
		public Canvas canvas => GetComponentInParent<Canvas>();

		public virtual void SetAllDirty() { SetLayoutDirty(); SetVerticesDirty(); SetMaterialDirty(); }
		/// <summary>
		/// Empty in this stub; Unity's marks the RectTransform for a layout rebuild and invokes
		/// registered layout-dirty callbacks.
		/// </summary>
		public virtual void SetLayoutDirty() { }
		/// <summary>
		/// Empty in this stub; Unity's queues a graphic rebuild and invokes registered
		/// material-dirty callbacks.
		/// </summary>
		public virtual void SetMaterialDirty() { }
		public virtual void SetVerticesDirty()
		{
			if (!IsActive()) return;
			m_VertsDirty = true;
			m_OnDirtyVertsCallback?.Invoke();
		}
		public void RegisterDirtyVerticesCallback(UnityAction action) => m_OnDirtyVertsCallback += action;
		public void UnregisterDirtyVerticesCallback(UnityAction action) => m_OnDirtyVertsCallback -= action;

		protected override void Awake() { base.Awake(); if (!(transform is RectTransform)) gameObject.AddComponent<RectTransform>(); }
		protected override void OnEnable() { base.OnEnable(); SetAllDirty(); }
		protected virtual void LateUpdate() { if (m_VertsDirty) Rebuild(); }

		public void Rebuild()
		{
			m_VertsDirty = false;
			var vh = new VertexHelper();
			Rect r = GetPixelAdjustedRect();
			if (rectTransform != null && r.width >= 0 && r.height >= 0) OnPopulateMesh(vh);
			foreach (IMeshModifier m in GetComponents<IMeshModifier>()) m.ModifyMesh(vh);
			vertices.Clear(); vertices.AddRange(vh.m_Verts);
			indices.Clear(); indices.AddRange(vh.m_Indices);
		}
		protected virtual void OnPopulateMesh(VertexHelper vh)
		{
			Rect r = GetPixelAdjustedRect();
			vh.Clear();
			AddQuad(vh, r.min, r.max, color, Vector2.zero, Vector2.one);
		}
		// corners bottom-left, top-left, top-right, bottom-right; triangles 0-1-2, 2-3-0
		internal static void AddQuad(VertexHelper vh, Vector2 p0, Vector2 p1, Color32 c, Vector2 t0, Vector2 t1)
		{
			int s = vh.currentVertCount;
			vh.AddVert(new Vector3(p0.x, p0.y), c, t0);
			vh.AddVert(new Vector3(p0.x, p1.y), c, new Vector2(t0.x, t1.y));
			vh.AddVert(new Vector3(p1.x, p1.y), c, t1);
			vh.AddVert(new Vector3(p1.x, p0.y), c, new Vector2(t1.x, t0.y));
			vh.AddTriangle(s, s + 1, s + 2);
			vh.AddTriangle(s + 2, s + 3, s);
		}
		/// <summary>
		/// Always the plain rect here; Unity's snaps it to whole pixels when the canvas is pixel
		/// perfect and not in world space.
		/// </summary>
		public Rect GetPixelAdjustedRect() => rectTransform != null ? rectTransform.rect : Rect.zero;
		/// <summary>
		/// Returns the point unchanged; Unity's snaps it to the pixel grid on a pixel-perfect
		/// canvas, so the rounding offset in Text.OnPopulateMesh is always zero here.
		/// </summary>
		public Vector2 PixelAdjustPoint(Vector2 point) => point;

		// walks up the hierarchy asking every enabled raycast filter (Image, Mask, CanvasGroup...);
		// a canvas that overrides sorting ends the walk
		public virtual bool Raycast(Vector2 sp, Camera eventCamera)
		{
			if (!isActiveAndEnabled) return false;
			for (Transform t = transform; t != null; t = t.parent)
			{
				bool stop = false;
				// CanvasGroup.ignoreParentGroups is not consulted; in Unity, once a group with it
				// set has been passed, CanvasGroups further up no longer filter the ray, while
				// here every enabled filter up to an overriding canvas counts.
				foreach (Component c in t.GetComponents<Component>())
				{
					if (c is Canvas cv && cv.overrideSorting) stop = true;
					if (c is ICanvasRaycastFilter f && !(c is Behaviour b && !b.isActiveAndEnabled) && !f.IsRaycastLocationValid(sp, eventCamera)) return false;
				}
				if (stop) break;
			}
			return true;
		}
	}

	public abstract class MaskableGraphic : Graphic
	{
		public bool maskable { get; set; } = true;
	}

	public class Image : MaskableGraphic, ICanvasRaycastFilter
	{
		public enum Type { Simple, Sliced, Tiled, Filled }
		public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }

		Sprite m_Sprite;
		Type m_Type;
		FillMethod m_FillMethod = FillMethod.Radial360;
		float m_FillAmount = 1f;
		bool m_FillClockwise = true;
		int m_FillOrigin;
		public Sprite sprite { get => m_Sprite; set { if (m_Sprite == value) return; m_Sprite = value; SetAllDirty(); } }
		public Type type { get => m_Type; set { if (m_Type == value) return; m_Type = value; SetVerticesDirty(); } }
		public FillMethod fillMethod { get => m_FillMethod; set { if (m_FillMethod == value) return; m_FillMethod = value; m_FillOrigin = 0; SetVerticesDirty(); } }
		public float fillAmount { get => m_FillAmount; set { value = Mathf.Clamp01(value); if (m_FillAmount == value) return; m_FillAmount = value; SetVerticesDirty(); } }
		public bool fillClockwise { get => m_FillClockwise; set { if (m_FillClockwise == value) return; m_FillClockwise = value; SetVerticesDirty(); } }
		public int fillOrigin { get => m_FillOrigin; set { if (m_FillOrigin == value) return; m_FillOrigin = value; SetVerticesDirty(); } }
		/// <summary>
		/// Always accepts in this stub; Unity's rejects points where the sprite's alpha is below
		/// alphaHitTestMinimumThreshold when that threshold is above zero.
		/// </summary>
		public virtual bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera) => true;

		// uv rectangle of the sprite in its texture (xMin, yMin, xMax, yMax)
		Vector4 SpriteUV()
		{
			Sprite s = m_Sprite;
			Texture2D t = s != null ? s.texture : null;
			if (t == null || t.width <= 0 || t.height <= 0 || s.rect.width <= 0) return new Vector4(0, 0, 1, 1);
			Rect q = s.rect;
			return new Vector4(q.xMin / t.width, q.yMin / t.height, q.xMax / t.width, q.yMax / t.height);
		}

		// Simple, Sliced and Tiled draw one quad (stand-in sprites have no borders); Filled cuts it
		protected override void OnPopulateMesh(VertexHelper vh)
		{
			vh.Clear();
			Rect r = GetPixelAdjustedRect();
			Vector4 uv = SpriteUV();
			Vector3 p0 = r.min, p1 = r.max, t0 = new Vector2(uv.x, uv.y), t1 = new Vector2(uv.z, uv.w);
			// Unity's Image draws the plain full quad when it has no sprite, whatever its type;
			// this one still applies the fill cut, with uv 0..1.
			if (m_Type != Type.Filled) { AddQuad(vh, p0, p1, color, t0, t1); return; }
			if (m_FillAmount <= 0f) return;
			if (m_FillMethod == FillMethod.Horizontal || m_FillMethod == FillMethod.Vertical)
			{
				int a = m_FillMethod == FillMethod.Horizontal ? 0 : 1;
				if (m_FillOrigin == 1) { p0[a] = p1[a] - (p1[a] - p0[a]) * m_FillAmount; t0[a] = t1[a] - (t1[a] - t0[a]) * m_FillAmount; }
				else { p1[a] = p0[a] + (p1[a] - p0[a]) * m_FillAmount; t1[a] = t0[a] + (t1[a] - t0[a]) * m_FillAmount; }
				AddQuad(vh, p0, p1, color, t0, t1);
				return;
			}
			FillRadial(vh, r, uv);
		}

		// A triangle fan in the unit square around the pivot (centre, edge middle or corner),
		// sweeping fillAmount of 360/180/90 degrees from the origin; angles are clockwise from up.
		void FillRadial(VertexHelper vh, Rect r, Vector4 uv)
		{
			int o = m_FillOrigin & 3;
			float sign = m_FillClockwise ? 1f : -1f, full, start;
			Vector2 pivot;
			if (m_FillMethod == FillMethod.Radial360) { pivot = new Vector2(0.5f, 0.5f); full = 360f; start = new[] { 180f, 90f, 0f, 270f }[o]; }
			else if (m_FillMethod == FillMethod.Radial180)
			{
				pivot = new[] { new Vector2(0.5f, 0f), new Vector2(0f, 0.5f), new Vector2(0.5f, 1f), new Vector2(1f, 0.5f) }[o];
				full = 180f; start = o * 90f - sign * 90f;
			}
			else
			{
				pivot = new[] { new Vector2(0f, 0f), new Vector2(0f, 1f), new Vector2(1f, 1f), new Vector2(1f, 0f) }[o];
				full = 90f; start = 45f + o * 90f - sign * 45f;
			}
			float sweep = m_FillAmount * full;
			var offs = new List<float> { 0f, sweep };
			foreach (Vector2 k in new[] { Vector2.zero, Vector2.up, Vector2.one, Vector2.right })
			{
				Vector2 d = k - pivot;
				if (d.sqrMagnitude < 1e-6f) continue;
				float off = Mathf.Repeat((Mathf.Atan2(d.x, d.y) * Mathf.Rad2Deg - start) * sign, 360f);
				if (off > 1e-3f && off < sweep - 1e-3f) offs.Add(off);
			}
			offs.Sort();
			Color32 c = color;
			int centre = vh.currentVertCount;
			AddMapped(vh, r, uv, pivot, c);
			foreach (float off in offs)
			{
				float a = (start + sign * off) * Mathf.Deg2Rad;
				Vector3 d = new Vector2(Mathf.Sin(a), Mathf.Cos(a)), pv = pivot;
				float t = float.MaxValue;
				for (int ax = 0; ax < 2; ax++)
					if (d[ax] > 1e-6f) t = Mathf.Min(t, (1f - pv[ax]) / d[ax]);
					else if (d[ax] < -1e-6f) t = Mathf.Min(t, -pv[ax] / d[ax]);
				AddMapped(vh, r, uv, pv + d * t, c);
			}
			for (int i = 1; i < offs.Count; i++) vh.AddTriangle(centre, centre + i, centre + i + 1);
		}
		static void AddMapped(VertexHelper vh, Rect r, Vector4 uv, Vector2 q, Color32 c)
			=> vh.AddVert(r.min + Vector2.Scale(q, r.size), c, new Vector2(Mathf.Lerp(uv.x, uv.z, q.x), Mathf.Lerp(uv.y, uv.w, q.y)));
	}

	public class RawImage : MaskableGraphic
	{
		Texture m_Texture;
		Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);
		public Texture texture { get => m_Texture; set { if (m_Texture == value) return; m_Texture = value; SetAllDirty(); } }
		public Rect uvRect { get => m_UVRect; set { if (m_UVRect == value) return; m_UVRect = value; SetVerticesDirty(); } }
		protected override void OnPopulateMesh(VertexHelper vh)
		{
			vh.Clear();
			Rect r = GetPixelAdjustedRect();
			AddQuad(vh, r.min, r.max, color, m_UVRect.min, m_UVRect.max);
		}
	}

	public class FontData
	{
		public Font font;
		public int fontSize;
		public FontStyle fontStyle;
		public bool richText;
		public TextAnchor alignment;
		public HorizontalWrapMode horizontalOverflow;
		public VerticalWrapMode verticalOverflow;
		public float lineSpacing;
		public static FontData defaultFontData => new FontData
		{
			fontSize = 14, lineSpacing = 1f, alignment = TextAnchor.UpperLeft,
			horizontalOverflow = HorizontalWrapMode.Wrap, verticalOverflow = VerticalWrapMode.Truncate, richText = true,
		};
	}

	// Laid out by the monospaced TextGenerator. A new Text uses a shared "Arial" font, as a Text
	// added in Unity's editor does (stand-in prefabs cannot carry font references).
	public class Text : MaskableGraphic
	{
		static Font s_DefaultFont;
		[SerializeField] FontData m_FontData = FontData.defaultFontData;
		[SerializeField] protected string m_Text = string.Empty;
		TextGenerator m_TextCache, m_TextCacheForLayout;
		protected bool m_DisableFontTextureRebuiltCallback;
		readonly UIVertex[] m_TempVerts = new UIVertex[4];

		protected Text()
		{
			useLegacyMeshGeneration = false;
			m_FontData.font = s_DefaultFont ??= new Font("Arial");
		}
		public TextGenerator cachedTextGenerator => m_TextCache ??= new TextGenerator();
		public TextGenerator cachedTextGeneratorForLayout => m_TextCacheForLayout ??= new TextGenerator();
		public Font font { get => m_FontData.font; set { if (m_FontData.font == value) return; m_FontData.font = value; SetAllDirty(); } }
		public virtual string text { get => m_Text; set { value ??= ""; if (m_Text == value) return; m_Text = value; SetVerticesDirty(); SetLayoutDirty(); } }
		void Set<T>(ref T field, T value)
		{
			if (EqualityComparer<T>.Default.Equals(field, value)) return;
			field = value; SetVerticesDirty(); SetLayoutDirty();
		}
		public int fontSize { get => m_FontData.fontSize; set => Set(ref m_FontData.fontSize, value); }
		public FontStyle fontStyle { get => m_FontData.fontStyle; set => Set(ref m_FontData.fontStyle, value); }
		public float lineSpacing { get => m_FontData.lineSpacing; set => Set(ref m_FontData.lineSpacing, value); }
		public TextAnchor alignment { get => m_FontData.alignment; set => Set(ref m_FontData.alignment, value); }
		public bool supportRichText { get => m_FontData.richText; set => Set(ref m_FontData.richText, value); }
		public HorizontalWrapMode horizontalOverflow { get => m_FontData.horizontalOverflow; set => Set(ref m_FontData.horizontalOverflow, value); }
		public VerticalWrapMode verticalOverflow { get => m_FontData.verticalOverflow; set => Set(ref m_FontData.verticalOverflow, value); }
		public float pixelsPerUnit { get { Canvas c = canvas; return c != null ? c.scaleFactor : 1f; } }
		public virtual float preferredWidth => cachedTextGeneratorForLayout.GetPreferredWidth(m_Text, GetGenerationSettings(Vector2.zero)) / pixelsPerUnit;
		public virtual float preferredHeight => cachedTextGeneratorForLayout.GetPreferredHeight(m_Text, GetGenerationSettings(new Vector2(GetPixelAdjustedRect().size.x, 0f))) / pixelsPerUnit;

		public TextGenerationSettings GetGenerationSettings(Vector2 extents) => new TextGenerationSettings
		{
			generationExtents = extents, font = font, fontSize = fontSize, fontStyle = fontStyle, color = color,
			lineSpacing = lineSpacing, richText = supportRichText, scaleFactor = pixelsPerUnit, textAnchor = alignment,
			horizontalOverflow = horizontalOverflow, verticalOverflow = verticalOverflow,
			pivot = rectTransform != null ? rectTransform.pivot : new Vector2(0.5f, 0.5f),
		};
		public static Vector2 GetTextAnchorPivot(TextAnchor anchor) => new Vector2((int)anchor % 3 * 0.5f, 1f - (int)anchor / 3 * 0.5f);

		protected override void OnPopulateMesh(VertexHelper toFill)
		{
			if (font == null) return;
			m_DisableFontTextureRebuiltCallback = true;
			Rect r = rectTransform.rect;
			cachedTextGenerator.PopulateWithErrors(text, GetGenerationSettings(r.size), gameObject);
			Vector2 pv = GetTextAnchorPivot(alignment);
			Vector2 refPoint = new Vector2(Mathf.Lerp(r.xMin, r.xMax, pv.x), Mathf.Lerp(r.yMin, r.yMax, pv.y));
			Vector2 offset = PixelAdjustPoint(refPoint) - refPoint;
			IList<UIVertex> verts = cachedTextGenerator.verts;
			float unitsPerPixel = 1f / pixelsPerUnit;
			int n = verts.Count - 4; // the last quad only marks the end of the text
			toFill.Clear();
			for (int i = 0; i < n; i++)
			{
				int k = i & 3;
				m_TempVerts[k] = verts[i];
				m_TempVerts[k].position *= unitsPerPixel;
				m_TempVerts[k].position.x += offset.x;
				m_TempVerts[k].position.y += offset.y;
				if (k == 3) toFill.AddUIVertexQuad(m_TempVerts);
			}
			m_DisableFontTextureRebuiltCallback = false;
		}
	}
}
