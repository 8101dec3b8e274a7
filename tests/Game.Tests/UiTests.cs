/*
 * Exercises UIHelper, UIEventListener, Utility's UI members, the TweenData classes and the game's
 * UI components on objects built inside each test. Host frames advance the booted client, and
 * their time step determines every expected number. Objects made through Go are recorded in m_made
 * and destroyed in Dispose. Dispose also restores a 1280x720 landscape-left screen, because
 * several tests change those static settings. Tweens are stepped by hand through Run, where four
 * 0.25 s steps make one second.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// UIHelper with UIEventListener and Utility's UI members, the tweens and the UI
/// components, on objects built here and run through the stand-in's frames.
/// </summary>
[Collection("Engine")]
public class UiTests : IDisposable
{
	readonly List<GameObject> m_made = new List<GameObject>();

	public UiTests()
	{
		// xUnit creates a new instance for each test; Boot starts the client only on its first
		// call.
		TestEnv.Boot();
	}

	public void Dispose()
	{
		// Dispose runs after each test. The 1280x720 landscape-left screen restored here is the
		// one other tests assume, for example its centre at (640, 360).
		foreach (GameObject go in m_made) Object.DestroyImmediate(go);
		SetScreen(1280, 720);
		Screen.orientation = ScreenOrientation.LandscapeLeft;
	}

	GameObject Go(string name, Transform parent = null, params Type[] comps)
	{
		GameObject go = new GameObject(name, comps);
		// With worldPositionStays set to false, the object keeps the local values it was created
		// with under the new parent.
		if (parent != null) go.transform.SetParent(parent, false);
		m_made.Add(go);
		return go;
	}

	/// <summary>
	/// RectTransform must come first in the component list so the object is built with it instead
	/// of a Transform; this is what makes the cast valid.
	/// </summary>
	RectTransform Rect(string name, Transform parent, params Type[] comps) => (RectTransform)Go(name, parent, comps.Prepend(typeof(RectTransform)).ToArray()).transform;

	// added to an inactive object, so its fields are set before Awake as a prefab's would be
	static T Off<T>(GameObject go) where T : Component
	{
		go.SetActive(false);
		return go.AddComponent<T>();
	}

	static void SetScreen(int w, int h)
	{
		Screen.width = w;
		Screen.height = h;
	}

	/// <summary>
	/// Compares by distance with a default tolerance of 0.01, so small rounding in positions and
	/// colours does not fail a test.
	/// </summary>
	static void Near(Vector3 expected, Vector3 actual, float tol = 0.01f) => Assert.True(Vector3.Distance(expected, actual) <= tol, "expected " + expected + ", got " + actual);

	static void Run(TweenData tween, int frames)
	{
		// Each step advances one 0.25 s frame and then updates the tween once, so a 1 s tween ends
		// after four steps.
		for (int i = 0; i < frames; i++) { Host.Frame(0.25f); tween.OnUpdate(); }
	}

	[Fact]
	public void UIHelperFindsRootPartsAndSwitchesCamera()
	{
		Assert.Same(UIHelper.uiRoot, UIHelper.uiRootCanvas.parent);
		Assert.Same(UIHelper.uiRootCanvas.GetComponent<Canvas>(), UIHelper.rootCanvas);
		Assert.Same(UIHelper.uiRoot, UIHelper.uiCamera.transform.parent);
		Assert.Equal(new[] { "Huds", "Titles", "TitlesHide" }, new[] { UIHelper.hudsRoot, UIHelper.titleRootActive, UIHelper.titleRootHide }
			.Where(t => t.parent == UIHelper.uiRootCanvas).Select(t => t.name));
		Camera cam = UIHelper.uiCamera;
		UIHelper.ResetUICameraType(true);
		// Each tuple pins every value the switch sets, so a value left over from the other camera
		// mode fails the check.
		Assert.Equal((true, 5f, -50f, 50f, 0f), (cam.orthographic, cam.orthographicSize, cam.nearClipPlane, cam.farClipPlane, UIHelper.rootCanvas.planeDistance));
		UIHelper.ResetUICameraType(false);
		Assert.Equal((false, 60f, 0.01f, 600f, 100f), (cam.orthographic, cam.fieldOfView, cam.nearClipPlane, cam.farClipPlane, UIHelper.rootCanvas.planeDistance));
	}

	[Fact]
	public void CheckIs16X9TakesTheNearerRatio()
	{
		// 1920x1080 is 1.778, exactly 16:9. 1280x800 is 1.6 and still nearer 16:9, so it returns
		// true. 1024x768 is 1.333 and returns false.
		bool[] seen = new[] { (1920, 1080), (1024, 768), (1280, 800) }.Select(s => { SetScreen(s.Item1, s.Item2); return UIHelper.CheckIs16X9(); }).ToArray();
		Assert.Equal(new[] { true, false, true }, seen);
	}

	[Fact]
	public void AddChildGameObjectCopiesWithParentLayer()
	{
		GameObject parent = Go("Parent"), src = Go("Item");
		parent.layer = 5;
		Go("Icon", src.transform);
		src.transform.localPosition = new Vector3(3, 4, 5);
		src.SetActive(false);
		GameObject copy = UIHelper.AddChildGameObject(parent, src);
		// The copy is parented, active even though the source was inactive, and placed back at
		// local zero.
		Assert.Equal((parent.transform, true, Vector3.zero), (copy.transform.parent, copy.activeSelf, copy.transform.localPosition));
		// The parent's layer 5 is applied to the copy and to its child as well.
		Assert.Equal((5, 5), (copy.layer, UIHelper.FindGameObject(copy, "Icon").layer));
		// The source keeps layer 0, its inactive state and no parent.
		Assert.Equal((0, false, (Transform)null), (src.layer, src.activeSelf, src.transform.parent));
		Assert.Null(UIHelper.AddChildGameObject(null, src));
	}

	[Fact]
	public void CheckRaycastUIHitsAnEmpty4RaycastArea()
	{
		GameObject canvas = Go("Canvas", null, typeof(Canvas), typeof(GraphicRaycaster));
		Empty4Raycast area = Rect("Area", canvas.transform, typeof(Empty4Raycast)).GetComponent<Empty4Raycast>();
		// One frame lets the canvas lay out. A new RectTransform is 100x100 at the centre of the
		// 1280x720 canvas, spanning x 590 to 690, so x 640 hits and x 100 misses.
		Host.Frame();
		var caster = canvas.GetComponent<GraphicRaycaster>();
		Func<float, bool> over = x => UIHelper.CheckRaycastUI(caster, new PointerEventData(EventSystem.current) { position = new Vector2(x, 360) });
		Assert.Equal((true, false), (over(640), over(100)));
		// The area receives raycasts while producing no vertices.
		Assert.Empty(area.vertices);
		Assert.False(UIHelper.CheckRaycastUI(null, new PointerEventData(EventSystem.current)));
	}

	[Fact]
	public void RegisterListenerClicksWaitOutCooldown()
	{
		GameObject panel = Go("Panel");
		GameObject button = Go("Button", panel.transform);
		Image cdImg = Go("Cd", null, typeof(Image)).GetComponent<Image>();
		Assert.Null(UIHelper.Register(panel, "Missing"));
		// Registering by child name returns that child's listener; a name that matches no child
		// gives null.
		UIEventListener listener = UIHelper.Register(panel, "Button");
		Assert.Same(listener, UIHelper.Register(button, false, false, 1f, cdImg));
		// Registering the button again returns the same listener and adds no second one.
		Assert.Single(button.GetComponents<UIEventListener>());
		var clicked = new List<GameObject>();
		listener.onClick = go => clicked.Add(go);
		var data = new PointerEventData(EventSystem.current);
		cdImg.fillAmount = 0;
		listener.OnPointerClick(data);
		// A click starts the 1 s cooldown and fills the image completely.
		Assert.Equal(1f, cdImg.fillAmount);
		Host.RunFrames(20);
		listener.OnPointerClick(data);
		// Twenty frames later the fill is at half, and this click is not delivered.
		Assert.InRange(cdImg.fillAmount, 0.499f, 0.501f);
		Host.RunFrames(21);
		Assert.Equal(0f, cdImg.fillAmount);
		listener.OnPointerClick(data);
		// Only the first and last clicks reach onClick; the last one comes after the fill has
		// dropped back to 0.
		Assert.Equal(new[] { button, button }, clicked);
	}

	[Fact]
	public void ListenerDragAndScrollOnlyWhenAsked()
	{
		var seen = new List<string>();
		var data = new PointerEventData(EventSystem.current) { delta = new Vector2(3, 0), scrollDelta = new Vector2(0, 2) };
		foreach (var (name, asked) in new[] { ("Plain", false), ("Drag", true) })
		{
			UIEventListener l = UIEventListener.Get(Go(name), asked, asked);
			l.onBeginDrag = l.onDrag = l.onEndDrag = (g, d) => seen.Add(g.name + " drag " + d.x);
			l.onScroll = (g, d) => seen.Add(g.name + " scroll " + d.y);
			l.OnBeginDrag(data);
			l.OnDrag(data);
			l.OnEndDrag(data);
			l.OnScroll(data);
		}
		// Plain has handlers but was created with both flags false, so only Drag's three drag
		// events and its scroll are recorded.
		Assert.Equal(new[] { "Drag drag 3", "Drag drag 3", "Drag drag 3", "Drag scroll 2" }, seen);
	}

	[Fact]
	public void UtilityUIMembers()
	{
		GameObject root = Go("Root", null, typeof(RawImage));
		GameObject mid = Go("Mid", root.transform);
		Image image = Go("Deep", mid.transform, typeof(Image)).GetComponent<Image>();
		mid.SetActive(false);
		// The lookups find Deep even though its parent Mid is inactive.
		Assert.Same(image.transform, Utility.FindTransform(root, "Deep"));
		Assert.Same(mid, Utility.FindGameObject(root, "Mid"));
		Utility.SetUIAlpha(root, 0.25f);
		// SetUIAlpha changes the RawImage on the root and the Image further down alike.
		Assert.Equal((0.25f, 0.25f), (root.GetComponent<RawImage>().color.a, image.color.a));
		Utility.SetActive(mid, true);
		Assert.True(image.gameObject.activeInHierarchy);

		Transform cam = Global.mainCamera.transform;
		root.transform.position = cam.position + cam.forward * 10;
		// An object ten units in front of the main camera counts as on screen; one ten units
		// behind does not.
		Assert.True(Utility.CheckInScreen(root));
		root.transform.position = cam.position - cam.forward * 10;
		Assert.False(Utility.CheckInScreen(root));

		object done = null;
		UIHelper.SetImage(image, "atlas_expression", "expression_1", img => done = img);
		// SetImage loads asynchronously and passes the Image to the callback; the wait allows up
		// to 400 frames.
		Assert.True(Host.RunUntil(() => done != null, 400));
		Assert.Equal((image, "expression_1"), ((Image)done, image.sprite.name));
		RawImage icon = root.GetComponent<RawImage>();
		UIHelper.SetIcon(icon, "icon_1", img => done = img);
		Assert.True(Host.RunUntil(() => done == icon, 400));
		// The width shows that the loaded texture was assigned to the RawImage.
		Assert.Equal(64, icon.texture.width);
	}

	[Fact]
	public void TweenPositionSnapsOrLoops()
	{
		Transform parent = Go("Parent").transform;
		parent.position = new Vector3(10, 0, 0);
		GameObject a = Go("A", parent), b = Go("B", parent);
		int calls = 0;
		var local = new TweenDataPosition(a, Vector3.zero, new Vector3(4, 0, 0), true, 1f, () => calls++);
		Run(local, 2);
		// After 0.5 s the local tween is halfway, at local x 2, which is world x 12 under the
		// parent at x 10.
		Near(new Vector3(12, 0, 0), a.transform.position);
		Run(local, 4);
		// At the end the tween snaps to the exact target, runs its callback once and reports
		// CheckEnd.
		Assert.Equal((new Vector3(4, 0, 0), 1, true), (a.transform.localPosition, calls, local.CheckEnd()));

		// With local set to false, the constructor already puts b at world x 0, so the first
		// sample is 0 rather than the parent's 10.
		var loop = new TweenDataPosition(b, Vector3.zero, new Vector3(4, 0, 0), false, 1f, () => calls++, true);
		var seen = new List<float> { b.transform.position.x };
		for (int i = 0; i < 4; i++)
		{
			Run(loop, 2);
			seen.Add(b.transform.position.x);
		}
		// Sampled every 0.5 s, the loop goes out to 4 and back again.
		Assert.Equal(new[] { 0f, 2, 4, 2, 0 }, seen.Select(x => (float)Math.Round(x, 3)));
		// Over 2 s the loop runs its callback once and never reports an end.
		Assert.Equal((2, false), (calls, loop.CheckEnd()));
	}

	[Fact]
	public void TweenRotationSnapsLoopsOrRotatesAround()
	{
		GameObject a = Go("A"), b = Go("B"), c = Go("C");
		int calls = 0;
		var once = new TweenDataRotation(a, Vector3.zero, new Vector3(0, 0, 80), true, 1f, () => calls++);
		var loop = new TweenDataRotation(b, Vector3.zero, new Vector3(0, 0, 80), true, 1f, () => calls++, true);
		var around = new TweenDataRotation(c, Vector3.zero, new Vector3(0, 0, 40), true, 1f, null, false, true);
		for (int i = 0; i < 6; i++) { Host.Frame(0.25f); once.OnUpdate(); loop.OnUpdate(); if (i < 2) around.OnUpdate(); }
		// once stops at 80. loop has reached 120 after 1.5 s at 80 per second. around had only two
		// steps, 0.5 s at 40 per second, giving 20.
		Assert.Equal(new[] { 80f, 120f, 20f }, new[] { a, b, c }.Select(g => (float)Math.Round(g.transform.localEulerAngles.z, 2)));
		// calls is 2: once's callback at its end plus one from loop.
		Assert.Equal((2, true, false), (calls, once.CheckEnd(), loop.CheckEnd()));
	}

	[Fact]
	public void TweenScaleAndAlphaSnap()
	{
		GameObject go = Go("Go", null, typeof(Image));
		Graphic image = go.GetComponent<Image>(), raw = Go("Child", go.transform, typeof(RawImage)).GetComponent<RawImage>();
		image.color = new Color(1, 1, 1, 0.2f);
		raw.color = new Color(1, 1, 1, 0.6f);
		int calls = 0;
		var scale = new TweenDataScale(go, Vector3.one, new Vector3(3, 3, 3), true, 1f, () => calls++);
		var alpha = new TweenDataAlpha(go, 1f, 0.5f, () => calls++);
		Run(scale, 2);
		Run(alpha, 1);
		// The 1-to-3 scale is at 2 after 0.5 s. After one 0.25 s step, the 0.5 s alpha tween has
		// moved each graphic halfway from its own alpha toward 1: 0.2 to 0.6, and 0.6 to 0.8.
		Near(new Vector3(2, 0.6f, 0.8f), new Vector3(go.transform.localScale.x, image.color.a, raw.color.a));
		Run(scale, 3);
		Run(alpha, 3);
		// Both tweens end exactly on their targets and run one callback each.
		Assert.Equal((new Vector3(3, 3, 3), 1f, 1f, 2), (go.transform.localScale, image.color.a, raw.color.a, calls));
		Assert.True(scale.CheckEnd() && alpha.CheckEnd());
	}

	[Fact]
	public void UIAnimationPingPongsAndResets()
	{
		GameObject go = Go("Anim", null, typeof(Image));
		// The fields are set while the object is inactive and take effect when it is activated.
		UIAnimation anim = Off<UIAnimation>(go);
		anim.colBegin = Color.black;
		anim.activeScale = true;
		anim.endScale = 2f;
		go.SetActive(true);
		Image image = go.GetComponent<Image>();
		var seen = new List<(float, float)>();
		for (int i = 0; i < 4; i++)
		{
			Host.Frame(0.25f);
			seen.Add((image.color.r, go.transform.localScale.x));
		}
		// With 0.25 s steps, red and scale climb to 1 and 2 in two steps, hold for one step, then
		// head back.
		Assert.Equal(new[] { (0.5f, 1.5f), (1f, 2f), (1f, 2f), (0.5f, 1.5f) }, seen);
		go.SetActive(false);
		// Deactivating the object restores the starting colour and scale.
		Assert.Equal((Color.black, Vector3.one), (image.color, go.transform.localScale));
	}

	[Fact]
	public void UIRotateByTimeOrPerFrame()
	{
		GameObject z = Go("Z", null, typeof(UIRotate)), self = Go("Self", null, typeof(UIRotate));
		self.GetComponent<UIRotate>().selfRotate = true;
		Host.RunFrames(2, 0.5f);
		// Two 0.5 s frames. Unity reports euler angles in the range 0 to 360, so 310 on z is a
		// turn of -50 degrees.
		Near(new Vector3(310, 260), new Vector3(z.transform.localEulerAngles.z, self.transform.localEulerAngles.y));
	}

	[Fact]
	public void UVAnimationStopsUnlessLooping()
	{
		var mats = new List<Material>();
		foreach (bool loop in new[] { false, true })
		{
			MeshRenderer r = Go("UV", null, typeof(MeshRenderer)).GetComponent<MeshRenderer>();
			r.sharedMaterial = new Material(Shader.Find("Unlit/Texture"));
			UVAnimation uv = r.gameObject.AddComponent<UVAnimation>();
			uv.to = new Vector2(4, 2);
			uv.loop = loop;
			// r.material gives each renderer its own material instance, so the two offsets are
			// read separately.
			mats.Add(r.material);
		}
		Host.Frame(0.5f);
		// After 0.5 s both offsets are a quarter of (4, 2), so a full run takes 2 s.
		Assert.All(mats, m => Assert.Equal(new Vector2(1, 0.5f), m.mainTextureOffset));
		Host.RunFrames(4, 0.5f);
		// At 2.5 s the non-looping animation stays at (4, 2), while the looping one has wrapped
		// back to its 0.5 s value.
		Assert.Equal(new[] { new Vector2(4, 2), new Vector2(1, 0.5f) }, mats.Select(m => m.mainTextureOffset));
	}

	[Fact]
	public void GradientColoursTopAndBottom()
	{
		Gradient gradient = Go("Gradient", null, typeof(Image), typeof(Gradient)).GetComponent<Gradient>();
		gradient.topColor = new Color(1, 0, 0);
		gradient.bottomColor = new Color(0, 0, 1);
		Host.Frame();
		List<UIVertex> verts = gradient.GetComponent<Image>().vertices;
		// An Image quad is six vertices, forming two triangles.
		Assert.Equal(6, verts.Count);
		// Vertices above the centre take the top colour; the rest take the bottom colour.
		Assert.All(verts, v => Assert.Equal(v.position.y > 0 ? gradient.topColor : gradient.bottomColor, (Color)v.color));
	}

	[Fact]
	public void TextUnderLineBarUnderGlyphs()
	{
		RectTransform rect = Rect("Label", null);
		rect.sizeDelta = new Vector2(200, 50);
		TextUnderLine text = rect.gameObject.AddComponent<TextUnderLine>();
		text.text = "abc";
		text.fontSize = 20;
		text.alignment = TextAnchor.LowerLeft;
		text.color = new Color(0, 1, 0);
		Host.Frame();
		// The first 12 vertices are the three glyphs, four each; the bar's vertices follow them.
		UIVertex[] bar = text.vertices.Skip(12).ToArray();
		// With lower-left alignment in a 200x50 rect, the bar starts at the left edge, -100, is 38
		// wide, and rises 2 up from the bottom edge at -25.
		Assert.Equal(new[] { new Vector3(-100, -25), new Vector3(-62, -25), new Vector3(-62, -23), new Vector3(-100, -23) }, bar.Select(v => v.position));
		Assert.All(bar, v => Assert.Equal(text.color, (Color)v.color));
		// glyphs above the rect's centre: the bar still runs under them
		text.alignment = TextAnchor.UpperLeft;
		Host.Frame();
		// The bar's y follows vertex 3 of the first glyph, not the rect's bottom edge.
		Assert.Equal(text.vertices[3].position.y, text.vertices[12].position.y);
		text.enabledUnderLine = false;
		// Marking the vertices dirty makes the next frame rebuild the mesh with the flag off,
		// leaving only the glyphs.
		text.SetVerticesDirty();
		Host.Frame();
		Assert.Equal(12, text.vertices.Count);
	}

	[Fact]
	public void AutoWidthTextFitsAdvances()
	{
		RectTransform rect = Rect("Auto", null);
		AutoWidthText text = rect.gameObject.AddComponent<AutoWidthText>();
		text.fontSize = 20;
		Host.Frame();
		text.text = "abcd";
		// The width is set as soon as the text changes, with no frame needed: four advances of 10
		// at size 20 give 40, and the height stays at 100.
		Assert.Equal(new Vector2(40, 100), rect.sizeDelta);
	}

	[Fact]
	public void UINumberRollCountsDigitByDigit()
	{
		GameObject go = Go("Roll", null, typeof(Text), typeof(UINumberRoll));
		Text text = go.GetComponent<Text>();
		UINumberRoll roll = go.GetComponent<UINumberRoll>();
		roll.PlayNumberRollAnim(300, 5);
		var seen = new List<string> { text.text };
		Assert.True(Host.RunUntil(() =>
		{
			if (seen.Last() != text.text) seen.Add(text.text);
			// seen records each distinct text shown, using 0.1 s frames and up to 40 of them.
			return roll.isEnd;
		}, 40, 0.1f));
		// The last digit counts up to 5 first; then the hundreds digit steps by 100 up to 305.
		Assert.Equal(new[] { "0", "1", "2", "3", "4", "5", "105", "205", "305" }, seen);
	}

	[Fact]
	public void UIToggleExtensionMirrorsToggle()
	{
		GameObject go = Go("Toggle");
		GameObject mark = Go("Mark", go.transform);
		Image back = Go("Back", go.transform, typeof(Image)).GetComponent<Image>();
		// Off keeps the toggle inactive, so isOn and the extension's fields are in place before it
		// wakes.
		Toggle toggle = Off<Toggle>(go);
		toggle.isOn = true;
		UIToggleExtension ext = go.AddComponent<UIToggleExtension>();
		ext.checkMark = mark;
		ext.background = back.gameObject;
		ext.markGraphics.Add(new UIToggleExtension.MarkableGraphic { graphic = back });
		go.SetActive(true);
		// When on, the mark is shown, the background hidden and the graphic white.
		Assert.Equal((true, false, Color.white), (mark.activeSelf, back.gameObject.activeSelf, back.color));
		toggle.isOn = false;
		// When off, the mark is hidden, the background shown and the graphic gray.
		Assert.Equal((false, true, Color.gray), (mark.activeSelf, back.gameObject.activeSelf, back.color));
	}

	[Fact]
	public void UIParticleMaskClipsToRect()
	{
		RectTransform rect = Rect("Mask", null);
		rect.position = new Vector3(10, 20, 0);
		rect.sizeDelta = new Vector2(100, 50);
		MeshRenderer r = Go("Fx", rect, typeof(MeshRenderer)).GetComponent<MeshRenderer>();
		r.sharedMaterial = new Material(Shader.Find("Particles/Mask"));
		rect.gameObject.AddComponent<UIParticleMask>();
		Host.Frame();
		Material m = r.material;
		// The bounds are the rect's centre (10, 20) plus and minus half of 100x50, and _Active is
		// 1.
		Assert.Equal((1, -40f, -5f, 60f, 45f), (m.GetInt("_Active"), m.GetFloat("_MinX"), m.GetFloat("_MinY"), m.GetFloat("_MaxX"), m.GetFloat("_MaxY")));
	}

	[Fact]
	public void UIPolygonRaycastsInsideCollider()
	{
		Camera cam = Go("Cam", null, typeof(Camera)).GetComponent<Camera>();
		cam.orthographic = true;
		cam.transform.position = new Vector3(0, 0, -10);
		RectTransform rect = Rect("Poly", null, typeof(PolygonCollider2D), typeof(UIPolygon));
		rect.GetComponent<PolygonCollider2D>().points = new[] { Vector2.zero, new Vector2(4, 0), new Vector2(0, 4) };
		Host.Frame();
		UIPolygon poly = rect.GetComponent<UIPolygon>();
		// 72 screen pixels a unit from the centre (640, 360): world (1, 1) is inside, (3, 3) is not
		Assert.Equal((true, false), (poly.IsRaycastLocationValid(new Vector2(712, 432), cam), poly.IsRaycastLocationValid(new Vector2(856, 576), cam)));
		// The polygon receives raycasts but draws nothing.
		Assert.Empty(poly.vertices);
	}

	[Fact]
	public void UIScalerAndResolutionAdjustFollowRatio()
	{
		var seen = new List<(Vector3, bool, float)>();
		foreach (var (w, h) in new[] { (2560, 1280), (1024, 768), (1280, 720) })
		{
			SetScreen(w, h);
			GameObject go = Go("Scaled", null, typeof(UIScaler)), scaler = Go("Scaler", null, typeof(CanvasScaler), typeof(UIResolutionAdjust));
			seen.Add((go.transform.localScale, go.activeSelf, scaler.GetComponent<CanvasScaler>().matchWidthOrHeight));
		}
		// 2560x1280 is 2:1, and 2 divided by 16/9 gives the x scale of 1.125.
		Near(new Vector3(1.125f, 1, 1), seen[0].Item1);
		// 1024x768 is 4:3, and 16/9 divided by 4/3 gives the y scale of 4/3.
		Near(new Vector3(1, 4f / 3f, 1), seen[1].Item1);
		// At exactly 1280x720 the scaled object is deactivated. matchWidthOrHeight is 1 only for
		// the wide screen.
		Assert.Equal(new[] { (true, 1f), (true, 0f), (false, 0f) }, seen.Select(s => (s.Item2, s.Item3)));
	}

	[Fact]
	public void AutoSetFullScreenShiftsCutoutSide()
	{
		GameObject root = Go("Root", null, typeof(AutoSetFullScreen));
		RectTransform left = Rect("Left", root.transform), right = Rect("Right", root.transform);
		left.anchorMin = left.anchorMax = new Vector2(0, 0.5f);
		right.anchorMin = right.anchorMax = new Vector2(1, 0.5f);
		// Initialize with 40 shifts the left-anchored child by 40 for the default landscape-left
		// orientation.
		root.GetComponent<AutoSetFullScreen>().Initialize(40);
		var seen = new List<(float, float)> { (left.localPosition.x, right.localPosition.x) };
		foreach (ScreenOrientation o in new[] { ScreenOrientation.LandscapeRight, ScreenOrientation.LandscapeLeft })
		{
			Screen.orientation = o;
			Host.Frame();
			seen.Add((left.localPosition.x, right.localPosition.x));
		}
		// In landscape-right the shift moves to the right-anchored child as -40, and it returns
		// when the screen turns back.
		Assert.Equal(new[] { (40f, 0f), (0f, -40f), (40f, 0f) }, seen);
	}

	[Fact]
	public void UIScrollRectLocalizeToIndex()
	{
		ScrollRect scroll = Go("View", null, typeof(ScrollRect)).GetComponent<ScrollRect>();
		scroll.content = Rect("Content", scroll.transform);
		RectTransform header = Rect("Header", scroll.content);
		header.sizeDelta = new Vector2(30, 20);
		UIScrollRectLocalize loc = Off<UIScrollRectLocalize>(Go("Loc"));
		loc.scrollRect = scroll;
		loc.ingnoreFront.Add(header);
		loc.gridLength = 100;
		loc.offset = 10;
		loc.gameObject.SetActive(true);
		loc.LocalizeIndex(3);
		Assert.Equal(new Vector3(-240, 0, 0), scroll.content.localPosition);
	}

	[Fact]
	public void UIPointLineLaysAndCollectsDots()
	{
		Transform parent = Go("Dots").transform;
		UIPointLine line = Go("Line", null, typeof(UIPointLine)).GetComponent<UIPointLine>();
		line.parent = parent;
		line.template = Go("Dot");
		foreach (Vector3 p in new[] { Vector3.zero, new Vector3(3, 0, 0), new Vector3(3, 2, 0) }) line.AddPoint(p);
		line.Create();
		Func<Vector3[]> shown = () => parent.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.localPosition).ToArray();
		// Along (0,0) to (3,0) to (3,2), a dot is placed at each unit step after the start, and
		// the final point gets none.
		Assert.Equal(new[] { new Vector3(1, 0, 0), new Vector3(2, 0, 0), new Vector3(3, 0, 0), new Vector3(3, 1, 0) }, shown());
		line.CollectNearPoint(new Vector3(2, 0, 0), 0);
		// Collecting at (2,0) with radius 0 hides that dot and the ones before it.
		Assert.Equal(new[] { new Vector3(3, 0, 0), new Vector3(3, 1, 0) }, shown());
		line.FinishPath();
		// FinishPath hides every dot.
		Assert.Empty(shown());
	}

	[Fact]
	public void UIMapTransformMapsClicksAndPoints()
	{
		Canvas root = UIHelper.rootCanvas;
		GameObject ground = Go("Ground", null, typeof(BoxCollider));
		ground.layer = LayerMask.NameToLayer("Ground");
		// The ground collider spans 100 by 60 on the Ground layer, matching the corner bounds
		// passed to Initialize.
		ground.GetComponent<BoxCollider>().size = new Vector3(100, 1, 60);
		// the map camera looks down: 7.2 screen pixels a unit
		GameObject mapGo = Go("MapCamera", null, typeof(Camera));
		mapGo.transform.position = new Vector3(0, 50, 0);
		mapGo.transform.eulerAngles = new Vector3(90, 0, 0);
		Camera mapCam = mapGo.GetComponent<Camera>();
		mapCam.orthographic = true;
		// Size 50 puts 100 units across 720 screen pixels, which is where 7.2 pixels per unit
		// comes from.
		mapCam.orthographicSize = 50;
		RectTransform img = Rect("Minimap", root.transform, typeof(RawImage));
		img.sizeDelta = new Vector2(250, 150);
		img.localPosition = Vector3.zero;
		// the camera set as in the inspector, on another object
		UIMapTransform map = Go("Map", null, typeof(UIMapTransform)).GetComponent<UIMapTransform>();
		map.sceneMapCamera = mapCam;
		Host.Frame();
		// Initialization comes after one frame, with the minimap image and the scene's corner
		// points.
		map.Initialize(img.GetComponent<RawImage>(), new Vector3(-50, 0, -30), new Vector3(50, 0, 30));

		Func<float, float, (bool, Vector3, Vector2)> click = (x, y) =>
		{
			Vector2 screen = RectTransformUtility.WorldToScreenPoint(UIHelper.uiCamera, img.TransformPoint(new Vector3(x, y)));
			bool ok = map.CheckClickMapGround(screen, out Vector3 point, out Vector2 local);
			return (ok, point, local);
		};
		// the minimap's centre is the scene's centre
		var (hit, point, local) = click(25, 15);
		Assert.True(hit);
		// The 250x150 minimap covers the 100x60 scene at 0.4 units per pixel, so (25,15) maps to
		// (10,6), at height 0.5, the top of the box.
		Near(new Vector3(10, 0.5f, 6), point);
		Near(new Vector2(25, 15), local);
		(hit, point, _) = click(-130, 0);
		Assert.True(hit);
		// A click 5 pixels past the left edge still hits ground, just inside the scene's left
		// edge.
		Near(new Vector3(-52 + 20 / 7.2f, 0.5f, 0), point);
		(hit, point, _) = click(-200, 0);
		// A click too far out misses and leaves a zero point.
		Assert.Equal((false, Vector3.zero), (hit, point));
		// GetPointInMap maps the scene point back to its minimap point.
		Near(new Vector3(25, 15, 0), map.GetPointInMap(new Vector3(10, 0, 6)));
	}
}
