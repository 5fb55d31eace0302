/*
 * Exercises the UI, audio, localization and console widgets, each test inside its own headless
 * Engine. A test builds a small hierarchy under the 1280x720 canvas from Canvas(), writes private
 * fields with Set and reads them back with Get. It then drives frames and time with Headless.Step,
 * Frames and Wait before asserting on what is shown. Input comes from direct handler calls,
 * simulated Input key and mouse state, or HeadlessPlayer commands addressed by hierarchy path.
 */
using System.Collections.Generic;
using GARVINOR.Plugins.Audio;
using GARVINOR.Plugins.Localization;
using GARVINOR.Plugins.UI;
using GARVINOR.Games.Gladiabots.Host;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static UnityEngine.Inspector;

namespace Gladiabots.Tests
{
	public class UIWidgetTests
	{
		/// <summary>
		/// Builds the root canvas that every UI test hangs its widgets on, 1280x720 with its centre
		/// at (640, 360). FillScreen's expected size and the "Canvas/..." click paths depend on
		/// these values and this name.
		/// </summary>
		private static Transform Canvas()
		{
			GameObject canvas = SceneTools.UI("Canvas");
			canvas.AddComponent<Canvas>();
			canvas.AddComponent<UIManager>();
			canvas.transform.localPosition = new Vector3(640, 360, 0);
			((RectTransform)canvas.transform).sizeDelta = new Vector2(1280, 720);
			new GameObject("EventSystem").AddComponent<EventSystem>();
			return canvas.transform;
		}

		/// <summary>
		/// Clip tables are parallel key and value lists matched by index: two 10-second music
		/// clips, Menu and Game, and a 1-second Click effect.
		/// </summary>
		private static AudioManager Audio()
		{
			AudioManager audio = null;
			Headless.Build(() =>
			{
				audio = new GameObject("Audio").AddComponent<AudioManager>();
				audio.bgmClipsByNameKeys = new List<string> { "Menu", "Game" };
				audio.bgmClipsByNameValues = new List<AudioClip> { new AudioClip { name = "Menu", length = 10 }, new AudioClip { name = "Game", length = 10 } };
				audio.sfxClipsByNameKeys = new List<string> { "Click" };
				audio.sfxClipsByNameValues = new List<AudioClip> { new AudioClip { name = "Click", length = 1 } };
			});
			return audio;
		}

		/// <summary>
		/// Both drop-downs share one inactive option prefab. OnOptionSelected is subscribed before
		/// InitForStrings picks index 1, and the expected selections start with 1 before the click
		/// on option 0 adds 0.
		/// </summary>
		[Fact]
		public void ADropDownSelectsAnOptionAndShowsOneListAtATime()
		{
			using var engine = new Engine();
			Transform canvas = Canvas();
			GameObject optionPfb = SceneTools.UI("Option");
			optionPfb.AddComponent<DropDownOption>();
			optionPfb.SetActive(false);
			DropDown first = null, second = null;
			Headless.Build(() =>
			{
				// Left empty, the list opens over the canvas.
				first = Set(Set(SceneTools.UI("First", canvas).AddComponent<DropDown>(), "optionPfb", optionPfb), "parentRT", null);
				second = Set(Set(SceneTools.UI("Second", canvas).AddComponent<DropDown>(), "optionPfb", optionPfb), "parentRT", null);
			});
			Headless.Step();
			var selected = new List<int>();
			first.OnOptionSelected += i => selected.Add(i);
			first.InitForStrings(new[] { "Low", "High" }, 1);
			second.InitForEnum(KeyCode.B);
			Assert.Equal("High", ((Text)Get(first, "selectedText")).text);
			Assert.Equal("B", ((Text)Get(second, "selectedText")).text);

			RectTransform firstList = (RectTransform)Get(first, "listRT"), secondList = (RectTransform)Get(second, "listRT");
			first.OnButtonClick();
			Assert.True(firstList.IsShown());
			Assert.Same(canvas, firstList.parent);
			second.OnButtonClick();
			Assert.False(firstList.IsShown());
			Assert.True(secondList.IsShown());

			first.OnButtonClick();
			((RectTransform)Get(first, "optionsTableRT")).GetChild(0).GetComponent<DropDownOption>().OnOptionClick();
			Assert.Equal("Low", ((Text)Get(first, "selectedText")).text);
			Assert.False(firstList.IsShown());
			Assert.Equal(new List<int> { 1, 0 }, selected);
		}

		/// <summary>
		/// Presses are told apart by hold time and pointer movement. A release one Step after the
		/// press is a short touch, and a 0.8-second hold becomes a long one.
		/// </summary>
		[Fact]
		public void ALongTouchTellsShortLongAndCancelledPresses()
		{
			using var engine = new Engine();
			Transform canvas = Canvas();
			GameObject iconGO = SceneTools.UI("Icon", canvas);
			Image icon = iconGO.AddComponent<Image>();
			icon.fillAmount = 0f;
			iconGO.AddComponent<LongTouchIcon>();
			LongTouch touch = SceneTools.UI("Touch", canvas).AddComponent<LongTouch>();
			var events = new List<string>();
			touch.OnShortTouch += () => events.Add("short");
			touch.OnLongTouch += () => events.Add("long");
			touch.OnLongTouchAndUp += () => events.Add("long up");
			var data = new PointerEventData(EventSystem.current) { position = new Vector2(100, 100) };

			touch.OnPointerDown(data);
			Headless.Step();
			touch.OnPointerUp(data);
			touch.OnPointerDown(data);
			// After 0.3 seconds the icon may be partly filled, anywhere from 0.2 to 0.6, and it
			// must be back at 0 once the long press is released.
			Headless.Wait(0.3f);
			Assert.InRange(icon.fillAmount, 0.2f, 0.6f);
			Headless.Wait(0.5f);
			touch.OnPointerUp(data);
			Assert.Equal(new[] { "short", "long", "long up" }, events);
			Assert.Equal(0f, icon.fillAmount);

			// Moving away empties the icon: the press is no longer a long one.
			events.Clear();
			// The pointer sits at the origin when pressed and is then moved 50 pixels along x
			// before any time passes.
			Input.mousePosition = Vector3.zero;
			touch.OnPointerDown(data);
			Input.mousePosition = new Vector3(50, 0, 0);
			Headless.Wait(0.8f);
			touch.OnPointerUp(data);
			Assert.Equal(new[] { "short" }, events);

			// Moving away after the long press is complete keeps it a long one.
			events.Clear();
			Input.mousePosition = Vector3.zero;
			touch.OnPointerDown(data);
			Headless.Wait(0.8f);
			// Here the 50-pixel move comes only after the full 0.8 seconds, and one Step lets the
			// widget see it before release.
			Input.mousePosition = new Vector3(50, 0, 0);
			Headless.Step();
			touch.OnPointerUp(data);
			Assert.Equal(new[] { "long", "long up" }, events);
		}

		[Fact]
		public void HoverSizeFillColorAndMessageWidgetsUpdateTheirElements()
		{
			using var engine = new Engine();
			Transform canvas = Canvas();
			HoverToggle hover = SceneTools.UI("Hover", canvas).AddComponent<HoverToggle>();
			SizePropagator propagator = null;
			RectTransform target = (RectTransform)SceneTools.UI("Target", canvas).transform;
			LayoutElement layout = target.gameObject.AddComponent<LayoutElement>();
			Headless.Build(() =>
			{
				propagator = SceneTools.UI("Propagator", canvas).AddComponent<SizePropagator>();
				Set(propagator, "propagationRectTfm", target);
				Set(propagator, "margin", new Vector2(10, 10));
				Set(propagator, "minSize", new Vector2(0, 200));
			});
			// Worked size for the target: 100x50 scaled by 2 gives 200x100, and the 10x10 margin
			// gives 210x110. The 200 minimum height then lifts it to 210x200, which is also the
			// LayoutElement's preferred height.
			propagator.RectTfm.sizeDelta = new Vector2(100, 50);
			propagator.RectTfm.localScale = new Vector3(2, 2, 1);
			FillScreen fill = SceneTools.UI("Fill", canvas).AddComponent<FillScreen>();
			// The two buttons are added to the canvas one after the other, so their sibling
			// indexes differ by one. LayoutElementColor then gives one the even colour and the
			// other the odd one.
			Button even = SceneTools.UI("Even", canvas).AddComponent<Button>(), odd = SceneTools.UI("Odd", canvas).AddComponent<Button>();
			foreach (Button button in new[] { even, odd })
			{
				LayoutElementColor color = button.gameObject.AddComponent<LayoutElementColor>();
				Set(color, "evenColor", Color.blue);
				Set(color, "oddColor", Color.red);
			}
			MessagePanel panel = SceneTools.UI("Message", canvas).AddComponent<MessagePanel>();
			Headless.Step();

			RectTransform toggled = (RectTransform)Get(hover, "toggleRT");
			Assert.False(toggled.IsShown());
			var data = new PointerEventData(EventSystem.current);
			hover.OnPointerEnter(data);
			Assert.True(toggled.IsShown());
			hover.OnPointerExit(data);
			Assert.False(toggled.IsShown());
			// Once the HoverToggle is deactivated, pointer enter no longer shows its element.
			hover.SetActive(false);
			hover.OnPointerEnter(data);
			Assert.False(toggled.IsShown());

			Assert.Equal(new Vector2(210, 200), target.sizeDelta);
			Assert.Equal(200, layout.preferredHeight);
			Assert.Equal(canvas.position, fill.RectTfm.position);
			Assert.Equal(new Vector2(1280, 720), fill.RectTfm.sizeDelta);
			Assert.Equal(even.transform.GetSiblingIndex() % 2 == 0 ? Color.blue : Color.red, even.colors.normalColor);
			Assert.NotEqual(even.colors.normalColor, odd.colors.normalColor);

			panel.Show("Title", "Text");
			Assert.Equal("Text", ((Text)Get(panel, "messageLabel")).text);
			Assert.True(panel.IsShown());
		}

		[Fact]
		public void SyncedElementsFollowTheirModels()
		{
			using var engine = new Engine();
			Transform canvas = Canvas();
			RectTransform model = (RectTransform)SceneTools.UI("Model", canvas).transform;
			model.localPosition = new Vector3(100, 50, 0);
			model.sizeDelta = new Vector2(200, 40);
			UIRectTransformSync uiSync = null;
			WorldRectTransformSync worldSync = null;
			Headless.Build(() =>
			{
				uiSync = Set(SceneTools.UI("UISync", canvas).AddComponent<UIRectTransformSync>(), "synchedRectTfm", null);
				worldSync = Set(SceneTools.UI("WorldSync", canvas).AddComponent<WorldRectTransformSync>(), "synchedRectTfm", null);
			});
			// Worked numbers: the 200x40 model plus the 20x10 size offset gives 220x50, and the
			// sync sits at the model's world position moved by (5, 5, 0).
			uiSync.SetModel(model, new Vector3(5, 5, 0), new Vector2(20, 10));
			Assert.Equal(model.position + new Vector3(5, 5, 0), uiSync.RectTfm.position);
			Assert.Equal(new Vector2(220, 50), uiSync.RectTfm.sizeDelta);
			// A Step runs before the check, giving the sync a frame to pick up the hidden model.
			model.Hide();
			Headless.Step();
			Assert.False(uiSync.IsShown());

			// The world sync projects through the camera tagged MainCamera, placed 10 units behind
			// the origin.
			Camera camera = new GameObject("Camera").AddComponent<Camera>();
			camera.tag = "MainCamera";
			camera.transform.position = new Vector3(0, 0, -10);
			GameObject world = new GameObject("World");
			worldSync.SetModel(world.transform, Vector3.up, new Vector3(0, 10, 0), new Vector2(30, 30));
			// Only x and y are compared: the screen point of world position (0, 1, 0) plus the (0,
			// 10, 0) offset. The 30x30 size is not checked.
			Assert.Equal((Vector3)(Vector2)camera.WorldToScreenPoint(Vector3.up) + new Vector3(0, 10, 0), (Vector3)(Vector2)worldSync.RectTfm.position);
			Assert.True(worldSync.IsShown());
			world.SetActive(false);
			Headless.Step();
			Assert.False(worldSync.IsShown());
		}

		[Fact]
		public void AdvancedButtonsAndTogglesDoWhatTheirFieldsSay()
		{
			using var engine = new Engine();
			Transform canvas = Canvas();
			AudioManager audio = Audio();
			AudioSource sfx = (AudioSource)Get(audio, "unscaledSFXAudioSrc");
			UIPanel panel = Set(SceneTools.UI("Panel", canvas).AddComponent<UIPanel>(), "hideOnStart", true);
			GameObject buttonGO = SceneTools.UI("Button", canvas);
			Button button = buttonGO.AddComponent<Button>();
			buttonGO.AddComponent<Animator>();
			int clicks = 0;
			button.onClick.AddListener(() => clicks++);
			Headless.Build(() =>
			{
				AdvancedButton advanced = buttonGO.AddComponent<AdvancedButton>();
				Set(advanced, "shortcut", KeyCode.Space);
				Set(advanced, "panel", panel);
				Set(advanced, "url", "http://localhost/help");
				Set(advanced, "sfxName", "Click");
			});
			// Two frames run before any input reaches the AdvancedButton, whose shortcut, panel,
			// url and effect name were set as private fields.
			Headless.Frames(2);

			// Holding Space for one Step fires the shortcut once. That gives one click, shows the
			// panel, records the url in Application.OpenedURLs and plays Click on the unscaled
			// effect source.
			Input.SetKey(KeyCode.Space, true);
			Headless.Step();
			Input.SetKey(KeyCode.Space, false);
			Assert.Equal(1, clicks);
			Assert.True(panel.IsShown());
			Assert.Contains("http://localhost/help", Application.OpenedURLs);
			Assert.True(sfx.isPlaying);

			panel.Hide();
			// With the button not interactable, the click command still reports success, but
			// neither the listener nor the panel reacts.
			button.interactable = false;
			Headless.Frames(2);
			Assert.True(HeadlessPlayer.Execute("click Canvas/Button"));
			Assert.Equal(1, clicks);
			Assert.False(panel.IsShown());

			GameObject toggleGO = SceneTools.UI("Toggle", canvas);
			Toggle toggle = toggleGO.AddComponent<Toggle>();
			RectTransform on = (RectTransform)SceneTools.UI("On", canvas).transform, off = (RectTransform)SceneTools.UI("Off", canvas).transform;
			AdvancedToggle advancedToggle = null;
			Headless.Build(() =>
			{
				advancedToggle = toggleGO.AddComponent<AdvancedToggle>();
				Set(advancedToggle, "onMarkers", new[] { on });
				Set(advancedToggle, "offMarkers", new[] { off });
			});
			// The toggle's value change is wired to AdvancedToggle by hand. One click turns it on,
			// shows the on marker, hides the off marker and raises OnToggleClick once.
			toggle.onValueChanged.AddListener(advancedToggle.OnValueChanged);
			int toggleClicks = 0;
			advancedToggle.OnToggleClick += () => toggleClicks++;
			Headless.Step();
			Assert.False(on.IsShown());
			Assert.True(HeadlessPlayer.Execute("click Canvas/Toggle"));
			Assert.True(advancedToggle.GetState());
			Assert.True(on.IsShown());
			Assert.False(off.IsShown());
			Assert.Equal(1, toggleClicks);

			// A button with no Animator is enabled all the same.
			var exceptions = new List<string>();
			// Exceptions are collected from the log callback, so any exception logged while the
			// components are added fails the check.
			Application.logMessageReceived += (message, stack, type) => { if (type == LogType.Exception) exceptions.Add(message); };
			GameObject plainGO = SceneTools.UI("Plain", canvas);
			plainGO.AddComponent<Button>();
			plainGO.AddComponent<AdvancedButton>();
			Assert.Empty(exceptions);

			// UIHideTest is pointed at the on marker, and holding Space for a Step hides that
			// marker.
			UIHideTest hideTest = Set(new GameObject("HideTest").AddComponent<UIHideTest>(), "rectTfm", on);
			Input.SetKey(KeyCode.Space, true);
			Headless.Step();
			Assert.False(on.IsShown());
		}

		[Fact]
		public void TextsAreLocalizedCountedAndLogged()
		{
			using var engine = new Engine();
			Transform canvas = Canvas();
			Headless.Build(() =>
			{
				// One category, UI, holds a single PLAY key whose English text is Play!.
				var categories = new[] { new LocalizationManager.Category { Name = "UI", Entries = new[] { new LocalizationManager.Entry { Key = "PLAY", Localizations = new LocalizationManager.Localizations { en = "Play!" } } } } };
				Set(new GameObject("Localization").AddComponent<LocalizationManager>(), "categories", categories);
			});
			GameObject textGO = SceneTools.UI("Text", canvas);
			Text text = textGO.AddComponent<Text>();
			text.text = "PLAY";
			Set(textGO.AddComponent<AdvancedText>(), "localizationCategory", "UI");
			GameObject fpsGO = SceneTools.UI("FPS", canvas);
			Text fps = fpsGO.AddComponent<Text>();
			fpsGO.AddComponent<FPSCounter>();
			// With a target of 60 frames per second, the counter should read 60.00 in green after
			// the 0.6-second wait.
			Application.targetFrameRate = 60;
			GameObject consoleGO = SceneTools.UI("Console", canvas);
			Text console = consoleGO.AddComponent<Text>();
			// With maxLogCount at 2 and three messages logged, the console text holds only the
			// warning and the error, each inside its colour tag.
			Set(consoleGO.AddComponent<ConsoleUI>(), "maxLogCount", 2);

			Headless.Wait(0.6f);
			Assert.Equal("Play!", text.text);
			// A text with no matching key is left as it is after a further frame.
			text.text = "Unknown";
			Headless.Step();
			Assert.Equal("Unknown", text.text);
			Assert.Equal("60.00", fps.text);
			Assert.Equal(Color.green, fps.color);

			Debug.Log("one");
			Debug.LogWarning("two");
			Debug.LogError("three");
			Assert.Equal("<color=#ffa500ff>two</color>\n<color=red>three\n</color>\n", console.text);
		}

		[Fact]
		public void AudioPlaysMusicOnceAndEffectsAgain()
		{
			using var engine = new Engine();
			AudioManager audio = Audio();
			AudioSource bgm = (AudioSource)Get(audio, "bgmAudioSrc");
			// Worked timing: Menu starts at 0 s and is requested again at 1 s. After 10.5 s in
			// all, the 10-second clip has ended, while a restart at 1 s would keep it playing
			// until 11 s.
			audio.PlayBGM("Menu");
			Headless.Wait(1f);
			audio.PlayBGM("Menu");
			Headless.Wait(9.5f);
			Assert.False(bgm.isPlaying, "the music was not restarted");
			audio.PlayBGM("Game");
			Assert.Equal("Game", bgm.clip.name);
			// An unknown effect name throws KeyNotFoundException, and time-scaled effects play on
			// their own timeScaledSFXAudioSrc.
			Assert.Throws<KeyNotFoundException>(() => audio.PlaySFX("Missing"));
			audio.PlayTimeScaledSFX("Click");
			Assert.True(((AudioSource)Get(audio, "timeScaledSFXAudioSrc")).isPlaying);
		}
	}
}
