// The library's one short example: one scene holding the library's components that the game's scenes don't place,
// set up as a scene file would set them; then the player's typed lines, as in the game's start (see the README).
namespace GARVINOR.Plugins.Example
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using GARVINOR.Plugins.Animation;
	using GARVINOR.Plugins.Audio;
	using GARVINOR.Plugins.Camera;
	using GARVINOR.Plugins.GameObject;
	using GARVINOR.Plugins.Input;
	using GARVINOR.Plugins.Localization;
	using GARVINOR.Plugins.Pooling;
	using GARVINOR.Plugins.Rendering;
	using GARVINOR.Plugins.Transform;
	using GARVINOR.Plugins.UI;
	using Newtonsoft.Json;
	using UnityEngine;
	using UnityEngine.Events;
	using UnityEngine.EventSystems;
	using UnityEngine.UI;
	using static UnityEngine.Inspector;

	public static class Program
	{
		private static readonly string[] levels = { "Low", "Medium", "High" };

		/// <summary>
		/// Main's order matters: the scene is registered before it is loaded, since loading looks
		/// it up by name, and one Step runs before the scripts below reach into the built objects.
		/// </summary>
		public static int Main()
		{
			Headless.Reset();
			Headless.RegisterScene("Example", Build);
			Headless.LoadSceneNow("Example");
			Headless.Step();

			// What the scene's own scripts do once it runs: fill the drop-down and the list (from the prewarmed pool).
			DropDown dropDown = Headless.FindByPath("Canvas/DropDown").GetComponent<DropDown>();
			// The handler gets an option index and reads it from levels, so only indexes 0 to 2
			// map to a name.
			dropDown.OnOptionSelected += index => Debug.Log("DropDown: " + levels[index]);
			dropDown.InitForStrings(levels, 1);
			// Two items are given, and the pool below is prewarmed with three Element clones, so
			// both rows can come from it.
			Headless.FindByPath("Canvas/TestUIList").GetComponent<TestUIList>().SetData(new List<object> { "Alpha", "Beta" });

			// Main returns 0 only after Play returns.
			HeadlessPlayer.Play();
			return 0;
		}

		/// <summary>
		/// With ui set, the RectTransform is added before parenting, so a UI node is placed under
		/// its parent as a rect. SetParent with false keeps the new object's identity local values,
		/// so a child starts at its parent's origin; a null parent leaves it at the scene root.
		/// </summary>
		private static GameObject Node(string name, Transform parent = null, bool ui = false)
		{
			var go = new GameObject(name);
			if (ui)
				go.AddComponent<RectTransform>();
			if (parent != null)
				go.transform.SetParent(parent, false);
			return go;
		}

		/// <summary>
		/// Always a UI node; the Text is returned so a caller can store it in a field or add
		/// components to its gameObject.
		/// </summary>
		private static Text Label(Transform parent, string name, string text)
		{
			Text label = Node(name, parent, true).AddComponent<Text>();
			label.text = text;
			return label;
		}

		/// <summary>
		/// Each call builds a new Mesh, so Colored and Scaled never share one.
		/// </summary>
		private static Mesh Triangle()
		{
			return new Mesh { vertices = new[] { Vector3.zero, Vector3.right, Vector3.up } };
		}

		/// <summary>
		/// Builds every object of the scene in one call. Serialized fields are set by name through
		/// Set, which returns the component it got, so several Set calls nest around one
		/// AddComponent.
		/// </summary>
		private static void Build()
		{
			Application.targetFrameRate = 60;
			GameObject prefabs = Node("Prefabs");
			// Prefabs is inactive, so the templates under it (Option, Element, Marker) are never
			// active in the hierarchy; only their clones are.
			prefabs.SetActive(false);
			Node("EventSystem").AddComponent<EventSystem>();

			// Camera and transforms: a rolled orthographic camera that the wheel moves along its z.
			GameObject cameraGO = Node("MainCamera");
			// The MainCamera tag is what Unity's Camera.main looks for.
			cameraGO.tag = "MainCamera";
			cameraGO.transform.position = new Vector3(0, 0, -10);
			cameraGO.transform.rotation = Quaternion.Euler(0, 0, 20);
			cameraGO.AddComponent<Camera>().orthographic = true;
			// zSpeed 2 with z kept between -20 and -4; the start z of -10 lies inside that range.
			Set(Set(Set(cameraGO.AddComponent<CameraZoom>(), "zSpeed", 2f), "minZ", -20f), "maxZ", -4f);
			Node("Billboard").AddComponent<Billboard>().transform.position = new Vector3(3, 0, 0);
			// rotationSpeed is (0, 90, 0).
			Rotator rotator = Set(Node("Rotator").AddComponent<Rotator>(), "rotationSpeed", new Vector3(0, 90, 0));
			// Model is a child 2 units along the rotator's local x, so any rotation of the
			// rotator's transform carries it around that origin.
			Transform model = Node("Model", rotator.transform).transform;
			model.localPosition = new Vector3(2, 0, 0);
			// Follower's modelTfm is Model, the rotator's child, not the rotator itself.
			TransformSync follower = Set(Node("Follower").AddComponent<TransformSync>(), "modelTfm", model);
			GameObject forceForward = Node("ForceForward");
			forceForward.transform.position = new Vector3(0, 0, 5);
			// ForceForward sits at z 5 and its targetTfm is Follower's transform.
			Set(forceForward.AddComponent<ForceForward>(), "targetTfm", follower.transform);

			// Others: a die, a sound, a 3D button, coloured and scaled meshes, a spark, a pool.
			GameObject dice = Node("Dice");
			dice.AddComponent<Animator>();
			// Six values under the parameter Face, with the trigger Roll.
			Set(Set(Set(dice.AddComponent<AnimParamRandomizer>(), "paramName", "Face"), "triggerName", "Roll"), "valueCount", 6);
			GameObject sound = Node("Sound");
			sound.AddComponent<AudioSource>().clip = new AudioClip { name = "Beep", length = 0.5f };
			sound.AddComponent<AudioSourceController>();
			GameObject button3D = Node("Button3D");
			button3D.transform.position = new Vector3(-3, 0, 0);
			// The BoxCollider is what Unity's mouse events hit on a 3D object; the trigger's two
			// UnityEvents are read with Get and cast to add the log listeners.
			button3D.AddComponent<BoxCollider>();
			MouseEventTrigger trigger = button3D.AddComponent<MouseEventTrigger>();
			((UnityEvent)Get(trigger, "onMouseDown")).AddListener(() => Debug.Log("MouseEventTrigger: mouse down"));
			((UnityEvent)Get(trigger, "onMouseUp")).AddListener(() => Debug.Log("MouseEventTrigger: mouse up"));
			GameObject colored = Node("Colored");
			colored.AddComponent<MeshFilter>().mesh = Triangle();
			Set(colored.AddComponent<VertexColorController>(), "color", Color.red);
			GameObject scaled = Node("Scaled");
			Scaler scaler = scaled.AddComponent<Scaler>();
			// The Scaler gets its own MeshFilter on the same object and a separate source
			// triangle, with a scale of (2, 1, 1).
			Set(Set(Set(scaler, "meshFilter", scaled.AddComponent<MeshFilter>()), "originalMesh", Triangle()), "scale", new Vector3(2, 1, 1));
			// The spark waits 3 seconds and has recycle off.
			Set(Set(Node("Spark").AddComponent<SelfDestruct>(), "delay", 3f), "recycle", false);
			GameObject elementPfb = Node("Element", prefabs.transform, true);
			// UIListElement<object> matches the List<object> that Main passes to the list.
			elementPfb.AddComponent<UIListElement<object>>();
			GameObject pool = Node("Pool");
			GameObjectPoolManager poolManager = pool.AddComponent<GameObjectPoolManager>();
			Set(poolManager, "recyclingTfm", Node("Recycled", pool.transform).transform);
			// Recycled, under Pool, is the recycling transform; the pool starts with 3 clones of
			// Element, the same prefab TestUIList gets at the end.
			Set(poolManager, "initContents", new[] { new GameObjectPoolManager.InitPoolContent { Prefab = elementPfb, Count = 3 } });

			// UI
			GameObject canvasGO = Node("Canvas", null, true);
			// The canvas is centred on the screen and sized to it: on a 1920 by 1080 screen its
			// position is (960, 540, 0) and its size (1920, 1080).
			canvasGO.transform.localPosition = new Vector3(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f, 0);
			((RectTransform)canvasGO.transform).sizeDelta = new Vector2(UnityEngine.Screen.width, UnityEngine.Screen.height);
			canvasGO.AddComponent<Canvas>();
			Transform canvas = canvasGO.transform;

			GameObject optionPfb = Node("Option", prefabs.transform, true);
			optionPfb.AddComponent<Image>();
			// The option's label starts empty.
			DropDownOption option = Set(optionPfb.AddComponent<DropDownOption>(), "text", Label(optionPfb.transform, "Label", ""));
			// A persistent call: each option clone's button calls OnOptionClick on that clone's
			// own DropDownOption.
			optionPfb.AddComponent<Button>().onClick.AddPersistentListener(option, "OnOptionClick");
			GameObject dropDownGO = Node("DropDown", canvas, true);
			dropDownGO.AddComponent<Image>();
			Button dropDownButton = dropDownGO.AddComponent<Button>();
			DropDown dropDown = dropDownGO.AddComponent<DropDown>();
			// The drop-down's button calls OnButtonClick on the drop-down.
			dropDownButton.onClick.AddPersistentListener(dropDown, "OnButtonClick");
			RectTransform list = (RectTransform)Node("List", dropDownGO.transform, true).transform;
			Set(dropDown, "selectedText", Label(dropDownGO.transform, "Selected", ""));
			Set(dropDown, "listRT", list);
			// Options lies under List, inside the drop-down.
			Set(dropDown, "optionsTableRT", (RectTransform)Node("Options", list, true).transform);
			Set(dropDown, "optionPfb", optionPfb);
			// Left empty, the list opens over the canvas.
			Set(dropDown, "parentRT", null);

			GameObject icon = Node("LongTouchIcon", canvas, true);
			// fillAmount starts at 0, so the icon shows no fill.
			icon.AddComponent<Image>().fillAmount = 0f;
			icon.AddComponent<LongTouchIcon>();
			GameObject touchGO = Node("LongTouch", canvas, true);
			touchGO.AddComponent<Image>();
			LongTouch touch = touchGO.AddComponent<LongTouch>();
			touch.OnShortTouch += () => Debug.Log("LongTouch: short touch");
			touch.OnLongTouch += () => Debug.Log("LongTouch: long touch");
			touch.OnLongTouchAndUp += () => Debug.Log("LongTouch: long touch and up");

			GameObject hover = Node("Hover", canvas, true);
			hover.AddComponent<Image>();
			Set(hover.AddComponent<HoverToggle>(), "toggleRT", (RectTransform)Label(hover.transform, "Tooltip", "Hovered").transform);

			RectTransform sizeTarget = (RectTransform)Node("SizeTarget", canvas, true).transform;
			sizeTarget.gameObject.AddComponent<LayoutElement>();
			// Sized's propagationRectTfm is SizeTarget, which has a LayoutElement, with a margin
			// of (10, 10).
			Set(Set(Node("Sized", canvas, true).AddComponent<SizePropagator>(), "propagationRectTfm", sizeTarget), "margin", new Vector2(10, 10));
			Node("Fill", canvas, true).AddComponent<FillScreen>();
			Transform rows = Node("Rows", canvas, true).transform;
			for (int i = 0; i < 2; i++)
			{
				GameObject row = Node("Row" + i, rows, true);
				row.AddComponent<Button>();
				// Each row gets evenColor white and oddColor gray.
				Set(Set(row.AddComponent<LayoutElementColor>(), "evenColor", Color.white), "oddColor", Color.gray);
			}

			MessagePanel messagePanel = Node("MessagePanel", canvas, true).AddComponent<MessagePanel>();
			// hideOnStart is on and overridePositionOnShow off.
			Set(Set(messagePanel, "hideOnStart", true), "overridePositionOnShow", false);
			Set(messagePanel, "titleLabel", Label(messagePanel.transform, "Title", ""));
			Set(messagePanel, "messageLabel", Label(messagePanel.transform, "Message", ""));
			GameObject okButton = Node("OKButton", messagePanel.transform, true);
			okButton.AddComponent<Image>();
			// OK calls Hide on the panel.
			okButton.AddComponent<Button>().onClick.AddPersistentListener(messagePanel, "Hide");

			// File.ReadAllText throws if Localization.json is missing beside the program, so the
			// whole build stops there.
			string entries = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Localization.json"));
			Set(Node("Localization").AddComponent<LocalizationManager>(), "categories", JsonConvert.DeserializeObject<LocalizationManager.Category[]>(entries));
			// The label's text is HELLO and its category UI.
			Set(Label(canvas, "Greeting", "HELLO").gameObject.AddComponent<AdvancedText>(), "localizationCategory", "UI");
			Label(canvas, "FPS", "").gameObject.AddComponent<FPSCounter>();
			// maxLogCount is 4.
			Set(Label(canvas, "Console", "").gameObject.AddComponent<ConsoleUI>(), "maxLogCount", 4);
			// The marker prefab lives under the inactive Prefabs node.
			Set(Set(Node("HiddenCanvas", canvas, true).AddComponent<HiddenCanvas>(), "markerPfb", Node("Marker", prefabs.transform)), "hideOnStart", true);
			Set(Node("TestUIList", canvas, true).AddComponent<TestUIList>(), "elementPfb", elementPfb);
		}
	}
}
