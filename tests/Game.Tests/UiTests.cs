using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// J17-J20: UIHelper with UIEventListener and Utility's UI members, the tweens and the UI
/// components, on objects built here and run through the stand-in's frames.
/// </summary>
[Collection("Engine")]
public class UiTests : IDisposable
{
	readonly List<GameObject> m_made = new List<GameObject>();

	public UiTests()
	{
		TestEnv.Boot();
	}

	public void Dispose()
	{
		foreach (GameObject go in m_made) Object.DestroyImmediate(go);
		Screen.width = 1280;
		Screen.height = 720;
		Screen.orientation = ScreenOrientation.LandscapeLeft;
	}

	GameObject Go(string name, Transform parent, params Type[] comps)
	{
		GameObject go = new GameObject(name, comps);
		if (parent != null) go.transform.SetParent(parent, false);
		m_made.Add(go);
		return go;
	}

	// inactive until Show, so fields can be set before Awake as a prefab would have them
	T Off<T>(GameObject go) where T : Component
	{
		go.SetActive(false);
		return go.AddComponent<T>();
	}

	static void Near(float expected, float actual, float tol = 0.002f) => Assert.InRange(actual, expected - tol, expected + tol);
	static void Near(Vector3 expected, Vector3 actual, float tol = 0.002f) => Assert.True(Vector3.Distance(expected, actual) <= tol, "expected " + expected + ", got " + actual);
	static void Run(TweenData tween, int frames)
	{
		for (int i = 0; i < frames; i++) { Host.Frame(0.25f); tween.OnUpdate(); }
	}

	[Fact]
	public void UIHelperFindsTheRootPartsAndSwitchesTheCameraBothWays()
	{
		Assert.True(UIHelper.done);
		Assert.Same(UIHelper.uiRoot, UIHelper.uiRootCanvas.parent);
		Assert.Same(UIHelper.uiRootCanvas.GetComponent<Canvas>(), UIHelper.rootCanvas);
		Assert.Same(UIHelper.uiRoot, UIHelper.uiCamera.transform.parent);
		Assert.Equal(new[] { "Huds", "Titles", "TitlesHide" }, new[] { UIHelper.hudsRoot, UIHelper.titleRootActive, UIHelper.titleRootHide }
			.Where(t => t.parent == UIHelper.uiRootCanvas).Select(t => t.name));
		Camera cam = UIHelper.uiCamera;
		UIHelper.ResetUICameraType(true);
		Assert.Equal((true, 5f, -50f, 50f, 0f), (cam.orthographic, cam.orthographicSize, cam.nearClipPlane, cam.farClipPlane, UIHelper.rootCanvas.planeDistance));
		UIHelper.ResetUICameraType(false);
		Assert.Equal((false, 60f, 0.01f, 600f, 100f), (cam.orthographic, cam.fieldOfView, cam.nearClipPlane, cam.farClipPlane, UIHelper.rootCanvas.planeDistance));
	}

	[Fact]
	public void CheckIs16X9TakesTheNearerRatio()
	{
		var seen = new List<bool>();
		foreach (var (w, h) in new[] { (1920, 1080), (1024, 768), (1280, 800) })
		{
			Screen.width = w;
			Screen.height = h;
			seen.Add(UIHelper.CheckIs16X9());
		}
		Assert.Equal(new[] { true, false, true }, seen);
	}

	[Fact]
	public void AddChildGameObjectCopiesUnderTheParentWithItsLayer()
	{
		GameObject parent = Go("Parent", null);
		parent.layer = 5;
		GameObject src = Go("Item", null);
		Go("Icon", src.transform);
		src.transform.localPosition = new Vector3(3, 4, 5);
		src.transform.localScale = Vector3.one * 2;
		src.SetActive(false);

		GameObject copy = UIHelper.AddChildGameObject(parent, src);
		Assert.Same(parent.transform, copy.transform.parent);
		Assert.True(copy.activeSelf);
		Assert.Equal((Vector3.zero, Vector3.one), (copy.transform.localPosition, copy.transform.localScale));
		Assert.Equal((5, 5), (copy.layer, UIHelper.FindGameObject(copy, "Icon").layer));
		Assert.Equal((0, false, (Transform)null), (src.layer, src.activeSelf, src.transform.parent));
		Assert.Null(UIHelper.AddChildGameObject(null, src));
	}

	[Fact]
	public void CheckRaycastUIHitsOnlyOverAGraphicAndEmpty4RaycastDrawsNothing()
	{
		GameObject canvas = Go("Canvas", null, typeof(Canvas), typeof(GraphicRaycaster));
		GameObject area = Go("Area", canvas.transform, typeof(RectTransform), typeof(Empty4Raycast));
		Host.Frame();
		var data = new PointerEventData(EventSystem.current) { position = new Vector2(640, 360) };
		GraphicRaycaster caster = canvas.GetComponent<GraphicRaycaster>();
		Assert.Empty(area.GetComponent<Empty4Raycast>().vertices);
		Assert.True(UIHelper.CheckRaycastUI(caster, data));
		data.position = new Vector2(100, 100);
		Assert.False(UIHelper.CheckRaycastUI(caster, data));
		Assert.False(UIHelper.CheckRaycastUI(null, data));
	}

	[Fact]
	public void RegisterGivesOneListenerWhoseClicksWaitOutTheCooldown()
	{
		GameObject panel = Go("Panel", null);
		GameObject button = Go("Button", panel.transform);
		Image cdImg = Go("Cd", null, typeof(Image)).GetComponent<Image>();
		Assert.Null(UIHelper.Register(panel, "Missing"));
		UIEventListener listener = UIHelper.Register(panel, "Button");
		Assert.Same(listener, UIHelper.Register(button, false, false, 1f, cdImg));
		Assert.Single(button.GetComponents<UIEventListener>());
		var clicked = new List<GameObject>();
		listener.onClick = go => clicked.Add(go);
		var data = new PointerEventData(EventSystem.current);
		cdImg.fillAmount = 0;
		listener.OnPointerClick(data);
		Assert.Equal((1, 1f), (clicked.Count, cdImg.fillAmount));
		Host.RunFrames(20);
		listener.OnPointerClick(data);
		Assert.Single(clicked);
		Near(0.5f, cdImg.fillAmount);
		Host.RunFrames(21);
		Assert.Equal(0f, cdImg.fillAmount);
		listener.OnPointerClick(data);
		Assert.Equal(new[] { button, button }, clicked);
	}

	[Fact]
	public void ListenerHandsOnDragAndScrollOnlyWhenAsked()
	{
		var seen = new List<string>();
		var data = new PointerEventData(EventSystem.current) { delta = new Vector2(3, 0), scrollDelta = new Vector2(0, 2) };
		foreach (var (name, drag) in new[] { ("Plain", false), ("Drag", true) })
		{
			GameObject go = Go(name, null);
			UIEventListener l = UIEventListener.Get(go, drag, drag);
			l.onBeginDrag = (g, d) => seen.Add(g.name + " begin " + d.x);
			l.onDrag = (g, d) => seen.Add(g.name + " drag " + d.x);
			l.onEndDrag = (g, d) => seen.Add(g.name + " end " + d.x);
			l.onScroll = (g, d) => seen.Add(g.name + " scroll " + d.y);
			l.OnBeginDrag(data);
			l.OnDrag(data);
			l.OnEndDrag(data);
			l.OnScroll(data);
		}
		Assert.Equal(new[] { "Drag begin 3", "Drag drag 3", "Drag end 3", "Drag scroll 2" }, seen);
	}

	[Fact]
	public void UtilityFindsSetsAlphaChecksTheScreenAndSetsSprites()
	{
		GameObject root = Go("Root", null, typeof(RawImage));
		GameObject mid = Go("Mid", root.transform);
		GameObject deep = Go("Deep", mid.transform, typeof(Image));
		mid.SetActive(false);
		Assert.Same(deep.transform, Utility.FindTransform(root, "Deep"));
		Assert.Same(mid, Utility.FindGameObject(root, "Mid"));
		Utility.SetUIAlpha(root, 0.25f);
		Assert.Equal((0.25f, 0.25f), (root.GetComponent<RawImage>().color.a, deep.GetComponent<Image>().color.a));
		Utility.SetActive(mid, true);
		Assert.True(deep.activeInHierarchy);

		Transform cam = Global.mainCamera.transform;
		root.transform.position = cam.position + cam.forward * 10;
		Assert.True(Utility.CheckInScreen(root));
		root.transform.position = cam.position - cam.forward * 10;
		Assert.False(Utility.CheckInScreen(root));

		object done = null;
		Image image = deep.GetComponent<Image>();
		UIHelper.SetImage(image, "atlas_expression", "expression_1", img => done = img);
		Assert.True(Host.RunUntil(() => done != null, 400));
		Assert.Same(image, done);
		Assert.Equal("expression_1", image.sprite.name);
	}

	[Fact]
	public void TweenPositionSnapsToItsEndOrLoopsBetweenItsEnds()
	{
		GameObject parent = Go("Parent", null);
		parent.transform.position = new Vector3(10, 0, 0);
		GameObject a = Go("A", parent.transform), b = Go("B", parent.transform);
		int calls = 0;
		var local = new TweenDataPosition(a, Vector3.zero, new Vector3(4, 0, 0), true, 1f, () => calls++);
		Run(local, 2);
		Near(new Vector3(12, 0, 0), a.transform.position);
		Run(local, 4);
		Assert.Equal((new Vector3(4, 0, 0), 1, true), (a.transform.localPosition, calls, local.CheckEnd()));

		var loop = new TweenDataPosition(b, Vector3.zero, new Vector3(4, 0, 0), false, 1f, () => calls++, true);
		Assert.Equal(Vector3.zero, b.transform.position);
		Run(loop, 4);
		Near(new Vector3(4, 0, 0), b.transform.position);
		Run(loop, 2);
		Near(new Vector3(2, 0, 0), b.transform.position);
		Run(loop, 2);
		Near(Vector3.zero, b.transform.position);
		Assert.Equal((2, false), (calls, loop.CheckEnd()));
	}

	[Fact]
	public void TweenRotationSnapsLoopsOnOrStepsAroundEachFrame()
	{
		GameObject a = Go("A", null), b = Go("B", null), c = Go("C", null);
		int calls = 0;
		var once = new TweenDataRotation(a, Vector3.zero, new Vector3(0, 0, 80), true, 1f, () => calls++);
		var loop = new TweenDataRotation(b, Vector3.zero, new Vector3(0, 0, 80), true, 1f, () => calls++, true);
		var around = new TweenDataRotation(c, Vector3.zero, new Vector3(0, 0, 40), true, 1f, null, false, true);
		for (int i = 0; i < 6; i++) { Host.Frame(0.25f); once.OnUpdate(); loop.OnUpdate(); if (i < 2) around.OnUpdate(); }
		Near(80f, a.transform.localEulerAngles.z, 0.01f);
		Near(120f, b.transform.localEulerAngles.z, 0.01f);
		Near(80f, c.transform.localEulerAngles.z, 0.01f);
		Assert.Equal((2, true, false), (calls, once.CheckEnd(), loop.CheckEnd()));
	}

	[Fact]
	public void TweenScaleAndAlphaSnapToTheirEndsAndCallBackOnce()
	{
		GameObject go = Go("Go", null, typeof(Image));
		GameObject child = Go("Child", go.transform, typeof(RawImage));
		go.GetComponent<Image>().color = new Color(1, 1, 1, 0.2f);
		child.GetComponent<RawImage>().color = new Color(1, 1, 1, 0.6f);
		int calls = 0;
		var scale = new TweenDataScale(go, Vector3.one, new Vector3(3, 3, 3), true, 1f, () => calls++);
		var alpha = new TweenDataAlpha(go, 1f, 0.5f, () => calls++);
		Run(scale, 2);
		Near(new Vector3(2, 2, 2), go.transform.localScale);
		Run(alpha, 1);
		Near(0.6f, go.GetComponent<Image>().color.a);
		Near(0.8f, child.GetComponent<RawImage>().color.a);
		Run(scale, 3);
		Run(alpha, 3);
		Assert.Equal((new Vector3(3, 3, 3), 1f, 1f, 2), (go.transform.localScale, go.GetComponent<Image>().color.a, child.GetComponent<RawImage>().color.a, calls));
		Assert.True(scale.CheckEnd() && alpha.CheckEnd());
	}

	[Fact]
	public void UIAnimationPlaysColourAndScaleBackAndForthAndResetsWhenDisabled()
	{
		GameObject go = Go("Anim", null, typeof(Image));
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
		Assert.Equal(new[] { (0.5f, 1.5f), (1f, 2f), (1f, 2f), (0.5f, 1.5f) }, seen);
		go.SetActive(false);
		Assert.Equal((Color.black, Vector3.one), (image.color, go.transform.localScale));
	}

	[Fact]
	public void UIRotateTurnsOneAxisByTimeOrItselfByFrame()
	{
		GameObject z = Go("Z", null), self = Go("Self", null);
		z.AddComponent<UIRotate>();
		self.AddComponent<UIRotate>().selfRotate = true;
		Host.RunFrames(2, 0.5f);
		Near(310f, z.transform.localEulerAngles.z, 0.01f);
		Near(260f, self.transform.localEulerAngles.y, 0.01f);
	}

	[Fact]
	public void UVAnimationMovesTheTextureOffsetAndStopsUnlessLooping()
	{
		var mats = new List<Material>();
		foreach (bool loop in new[] { false, true })
		{
			GameObject go = Go("UV", null);
			MeshRenderer r = go.AddComponent<MeshRenderer>();
			r.sharedMaterial = new Material(Shader.Find("Unlit/Texture"));
			UVAnimation uv = go.AddComponent<UVAnimation>();
			uv.to = new Vector2(4, 2);
			uv.loop = loop;
			mats.Add(r.material);
		}
		Host.Frame(0.5f);
		Assert.All(mats, m => Assert.Equal(new Vector2(1, 0.5f), m.mainTextureOffset));
		Host.RunFrames(4, 0.5f);
		Assert.Equal(new[] { Vector2.zero, new Vector2(1, 0.5f) }, mats.Select(m => m.mainTextureOffset));
	}

	[Fact]
	public void GradientColoursTopAndBottomVertices()
	{
		GameObject go = Go("Gradient", null, typeof(Image), typeof(Gradient));
		go.GetComponent<Gradient>().topColor = new Color(1, 0, 0);
		go.GetComponent<Gradient>().bottomColor = new Color(0, 0, 1);
		Host.Frame();
		List<UIVertex> verts = go.GetComponent<Image>().vertices;
		Assert.Equal(6, verts.Count);
		Assert.All(verts, v => Assert.Equal(v.position.y > 0 ? (Color32)new Color(1, 0, 0) : (Color32)new Color(0, 0, 1), v.color));
	}

	[Fact]
	public void TextUnderLineAddsABarUnderTheGlyphsOnlyWhenEnabled()
	{
		var counts = new List<int>();
		TextUnderLine text = null;
		foreach (bool on in new[] { false, true })
		{
			GameObject go = Go("Label", null, typeof(RectTransform));
			((RectTransform)go.transform).sizeDelta = new Vector2(200, 50);
			text = go.AddComponent<TextUnderLine>();
			text.enabledUnderLine = on;
			text.text = "abc";
			text.fontSize = 20;
			text.alignment = TextAnchor.LowerLeft;
			text.color = new Color(0, 1, 0);
			Host.Frame();
			counts.Add(text.vertices.Count);
		}
		Assert.Equal(new[] { 12, 16 }, counts);
		UIVertex[] bar = text.vertices.Skip(12).ToArray();
		Assert.Equal(new[] { new Vector3(-100, -25), new Vector3(-62, -25), new Vector3(-62, -23), new Vector3(-100, -23) }, bar.Select(v => v.position));
		Assert.All(bar, v => Assert.Equal((Color32)new Color(0, 1, 0), v.color));
	}

	[Fact]
	public void AutoWidthTextSizesItselfToTheGlyphAdvances()
	{
		GameObject go = Go("Auto", null, typeof(RectTransform));
		AutoWidthText text = go.AddComponent<AutoWidthText>();
		text.fontSize = 20;
		Host.Frame();
		text.text = "abcd";
		Assert.Equal(new Vector2(40, 100), ((RectTransform)go.transform).sizeDelta);
	}

	[Fact]
	public void UINumberRollCountsEachDigitUpFromTheLowest()
	{
		GameObject go = Go("Roll", null, typeof(Text), typeof(UINumberRoll));
		Text text = go.GetComponent<Text>();
		UINumberRoll roll = go.GetComponent<UINumberRoll>();
		roll.PlayNumberRollAnim(300, 5);
		var seen = new List<string> { text.text };
		Assert.True(Host.RunUntil(() =>
		{
			if (seen.Last() != text.text) seen.Add(text.text);
			return roll.isEnd;
		}, 40, 0.1f));
		Assert.Equal(new[] { "0", "1", "2", "3", "4", "5", "105", "205", "305" }, seen);
	}

	[Fact]
	public void UIToggleExtensionMirrorsTheToggleStateFromAwakeOn()
	{
		GameObject go = Go("Toggle", null);
		GameObject mark = Go("Mark", go.transform), back = Go("Back", go.transform, typeof(Image));
		Toggle toggle = Off<Toggle>(go);
		toggle.isOn = true;
		UIToggleExtension ext = go.AddComponent<UIToggleExtension>();
		ext.checkMark = mark;
		ext.background = back;
		ext.markGraphics.Add(new UIToggleExtension.MarkableGraphic { graphic = back.GetComponent<Image>() });
		go.SetActive(true);
		Assert.Equal((true, false, Color.white), (mark.activeSelf, back.activeSelf, back.GetComponent<Image>().color));
		toggle.isOn = false;
		Assert.Equal((false, true, Color.gray), (mark.activeSelf, back.activeSelf, back.GetComponent<Image>().color));
	}

	[Fact]
	public void UIParticleMaskClipsChildRenderersToItsRect()
	{
		Canvas root = UIHelper.rootCanvas;
		root.worldCamera = UIHelper.uiCamera;
		try
		{
			GameObject go = Go("Mask", null, typeof(RectTransform));
			go.transform.position = new Vector3(10, 20, 0);
			((RectTransform)go.transform).sizeDelta = new Vector2(100, 50);
			MeshRenderer r = Go("Fx", go.transform).AddComponent<MeshRenderer>();
			r.sharedMaterial = new Material(Shader.Find("Particles/Mask"));
			go.AddComponent<UIParticleMask>();
			Host.Frame();
			Material m = r.material;
			Assert.Equal((1, -40f, -5f, 60f, 45f), (m.GetInt("_Active"), m.GetFloat("_MinX"), m.GetFloat("_MinY"), m.GetFloat("_MaxX"), m.GetFloat("_MaxY")));
		}
		finally
		{
			root.worldCamera = null;
		}
	}

	[Fact]
	public void UIPolygonTakesRaycastsOnlyInsideItsColliderAndDrawsNothing()
	{
		Camera cam = Go("Cam", null, typeof(Camera)).GetComponent<Camera>();
		cam.orthographic = true;
		cam.transform.position = new Vector3(0, 0, -10);
		GameObject go = Go("Poly", null, typeof(RectTransform), typeof(PolygonCollider2D), typeof(UIPolygon));
		go.GetComponent<PolygonCollider2D>().points = new[] { Vector2.zero, new Vector2(4, 0), new Vector2(0, 4) };
		Host.Frame();
		UIPolygon poly = go.GetComponent<UIPolygon>();
		// 72 screen pixels per unit around the centre (640, 360)
		Assert.True(poly.IsRaycastLocationValid(new Vector2(712, 432), cam));
		Assert.False(poly.IsRaycastLocationValid(new Vector2(856, 576), cam));
		Assert.Empty(poly.vertices);
	}

	[Fact]
	public void UIScalerStretchesTheLongerSideOrHidesOnTheReferenceRatio()
	{
		var seen = new List<(Vector3, bool)>();
		foreach (var (w, h) in new[] { (2560, 1280), (1024, 768), (1280, 720) })
		{
			Screen.width = w;
			Screen.height = h;
			GameObject go = Go("Scaled", null, typeof(UIScaler));
			seen.Add((go.transform.localScale, go.activeSelf));
		}
		Near(new Vector3(1.125f, 1, 1), seen[0].Item1);
		Near(new Vector3(1, 4f / 3f, 1), seen[1].Item1);
		Assert.Equal(new[] { true, true, false }, seen.Select(s => s.Item2));
	}

	[Fact]
	public void UIResolutionAdjustMatchesHeightOnWiderScreens()
	{
		var seen = new List<float>();
		foreach (var (w, h) in new[] { (2560, 1280), (1024, 768) })
		{
			Screen.width = w;
			Screen.height = h;
			seen.Add(Go("Scaler", null, typeof(CanvasScaler), typeof(UIResolutionAdjust)).GetComponent<CanvasScaler>().matchWidthOrHeight);
		}
		Assert.Equal(new[] { 1f, 0f }, seen);
	}

	[Fact]
	public void AutoSetFullScreenShiftsTheSideFacingTheCutout()
	{
		GameObject root = Go("Root", null, typeof(AutoSetFullScreen));
		RectTransform left = (RectTransform)Go("Left", root.transform, typeof(RectTransform)).transform;
		RectTransform right = (RectTransform)Go("Right", root.transform, typeof(RectTransform)).transform;
		left.anchorMin = left.anchorMax = new Vector2(0, 0.5f);
		right.anchorMin = right.anchorMax = new Vector2(1, 0.5f);
		root.GetComponent<AutoSetFullScreen>().Initialize(40);
		var seen = new List<(float, float)> { (left.localPosition.x, right.localPosition.x) };
		foreach (ScreenOrientation o in new[] { ScreenOrientation.LandscapeRight, ScreenOrientation.LandscapeLeft })
		{
			Screen.orientation = o;
			Host.Frame();
			seen.Add((left.localPosition.x, right.localPosition.x));
		}
		Assert.Equal(new[] { (40f, 0f), (0f, -40f), (40f, 0f) }, seen);
	}

	[Fact]
	public void UIScrollRectLocalizeMovesTheContentToAnItemPastTheIgnoredOnes()
	{
		GameObject view = Go("View", null, typeof(ScrollRect));
		ScrollRect scroll = view.GetComponent<ScrollRect>();
		scroll.content = (RectTransform)Go("Content", view.transform, typeof(RectTransform)).transform;
		RectTransform header = (RectTransform)Go("Header", scroll.content, typeof(RectTransform)).transform;
		header.sizeDelta = new Vector2(30, 20);
		UIScrollRectLocalize loc = Off<UIScrollRectLocalize>(Go("Loc", null));
		loc.scrollRect = scroll;
		loc.ingnoreFront.Add(header);
		loc.gridLength = 100;
		loc.offset = 10;
		loc.gameObject.SetActive(true);
		loc.LocalizeIndex(3);
		Assert.Equal(new Vector3(240, 0, 0), scroll.content.localPosition);
	}

	[Fact]
	public void UIPointLineLaysDotsAlongThePathAndCollectsThem()
	{
		Transform parent = Go("Dots", null).transform;
		UIPointLine line = Go("Line", null).AddComponent<UIPointLine>();
		line.parent = parent;
		line.template = Go("Dot", null);
		foreach (Vector3 p in new[] { Vector3.zero, new Vector3(3, 0, 0), new Vector3(3, 2, 0) }) line.AddPoint(p);
		line.Create();
		Func<Vector3[]> shown = () => parent.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.localPosition).ToArray();
		Assert.Equal(new[] { new Vector3(1, 0, 0), new Vector3(2, 0, 0), new Vector3(3, 0, 0), new Vector3(3, 1, 0) }, shown());
		line.CollectNearPoint(new Vector3(2, 0, 0), 0);
		Assert.Equal(new[] { new Vector3(3, 0, 0), new Vector3(3, 1, 0) }, shown());
		line.FinishPath();
		Assert.Empty(shown());
	}

	[Fact]
	public void UIMapTransformMapsMinimapClicksToGroundAndScenePointsToTheMap()
	{
		Canvas root = UIHelper.rootCanvas;
		Camera uiCam = UIHelper.uiCamera;
		root.renderMode = RenderMode.ScreenSpaceCamera;
		root.worldCamera = uiCam;
		try
		{
			GameObject ground = Go("Ground", null, typeof(BoxCollider));
			ground.layer = LayerMask.NameToLayer("Ground");
			ground.GetComponent<BoxCollider>().size = new Vector3(100, 1, 60);
			// top-down map camera: 7.2 screen pixels per unit
			GameObject mapGo = Go("MapCamera", null, typeof(Camera), typeof(UIMapTransform));
			mapGo.transform.position = new Vector3(0, 50, 0);
			mapGo.transform.eulerAngles = new Vector3(90, 0, 0);
			Camera mapCam = mapGo.GetComponent<Camera>();
			mapCam.orthographic = true;
			mapCam.orthographicSize = 50;
			GameObject img = Go("Minimap", root.transform, typeof(RectTransform), typeof(RawImage));
			RectTransform rect = (RectTransform)img.transform;
			rect.pivot = Vector2.zero;
			rect.sizeDelta = new Vector2(250, 150);
			rect.localPosition = Vector3.zero;
			UIMapTransform map = mapGo.GetComponent<UIMapTransform>();
			Host.Frame();
			map.Initialize(img.GetComponent<RawImage>(), new Vector3(-50, 0, -30), new Vector3(50, 0, 30));

			Func<float, float, (bool, Vector3, Vector2)> click = (x, y) =>
			{
				Vector2 screen = RectTransformUtility.WorldToScreenPoint(uiCam, rect.TransformPoint(new Vector3(x, y)));
				bool ok = map.CheckClickMapGround(screen, out Vector3 point, out Vector2 local);
				return (ok, point, local);
			};
			var (hit, point, local) = click(25, 15);
			Assert.True(hit);
			Near(new Vector3(-40, 0.5f, -24), point, 0.01f);
			Near(new Vector2(25, 15), local, 0.01f);
			(hit, point, _) = click(-5, 75);
			Assert.True(hit);
			Near(new Vector3(-52 + 20 / 7.2f, 0.5f, 0), point, 0.01f);
			(hit, point, _) = click(-200, 75);
			Assert.Equal((false, Vector3.zero), (hit, point));
			Near(new Vector3(-100, -60, 0), map.GetPointInMap(new Vector3(-40, 0, -24)), 0.01f);
		}
		finally
		{
			root.renderMode = RenderMode.ScreenSpaceOverlay;
			root.worldCamera = null;
		}
	}
}
