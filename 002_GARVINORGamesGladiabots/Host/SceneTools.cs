// What a scene file does in the editor: create objects, add components and set their serialized fields.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using GARVINOR.Plugins.DeterministGame;
using GARVINOR.Plugins.UI;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using static UnityEngine.Inspector;

namespace GARVINOR.Games.Gladiabots.Host
{
	public static class SceneTools
	{
		public static string ReadData(string file)
		{
			return File.ReadAllText(Path.Combine(Settings.DataFolder, file));
		}

		public static T LoadData<T>(string file)
		{
			return JsonConvert.DeserializeObject<T>(ReadData(file));
		}

		public static GameObject Node(string name, Transform parent = null, bool ui = false)
		{
			var go = new GameObject(name);
			if (ui)
				go.AddComponent<RectTransform>();
			if (parent != null)
				go.transform.SetParent(parent, false);
			return go;
		}

		public static GameObject UI(string name, Transform parent = null)
		{
			return Node(name, parent, true);
		}

		public static T Add<T>(GameObject go) where T : Component
		{
			return go.AddComponent<T>();
		}

		/// <summary>DeterministGame's entity viewer prefabs, keyed by entity class name (its private EntityViewerPfb pairs).</summary>
		public static void SetEntityViewerPfbs(DeterministGame game, IDictionary<string, GameObject> prefabs)
		{
			Type pairType = typeof(DeterministGame).GetNestedType("EntityViewerPfb", BindingFlags.NonPublic);
			Array pairs = Array.CreateInstance(pairType, prefabs.Count);
			int i = 0;
			foreach (var prefab in prefabs)
			{
				object pair = Activator.CreateInstance(pairType);
				pairType.GetField("entityType").SetValue(pair, prefab.Key);
				pairType.GetField("prefab").SetValue(pair, prefab.Value);
				pairs.SetValue(pair, i++);
			}
			Set(game, "entityViewerPfbs", pairs);
		}

		public static Text Label(Transform parent, string name, string text)
		{
			Text label = Add<Text>(UI(name, parent));
			label.text = text;
			return label;
		}

		/// <summary>A button with its label; the click calls method on target, as a persistent onClick does.</summary>
		public static Button Button(Transform parent, string name, string label, UnityEngine.Object target = null, string method = null, object argument = null)
		{
			GameObject go = UI(name, parent);
			Add<Image>(go);
			Button button = Add<Button>(go);
			Add<Animator>(go);
			Set(Add<AdvancedButton>(go), "sfxName", "Click");
			Label(go.transform, "Label", label);
			if (target != null)
			{
				if (argument != null)
					button.onClick.AddPersistentListener(target, method, argument);
				else
					button.onClick.AddPersistentListener(target, method);
			}
			return button;
		}

		/// <summary>A button that shows a screen or a panel (AdvancedButton's screen and panel fields).</summary>
		public static Button Link(Transform parent, string name, string label, UIScreen screen = null, UIPanel panel = null)
		{
			Button button = Button(parent, name, label);
			AdvancedButton advancedButton = button.GetComponent<AdvancedButton>();
			if (screen != null) Set(advancedButton, "screen", screen);
			if (panel != null) Set(advancedButton, "panel", panel);
			return button;
		}

		/// <summary>A BACK button to that screen; Escape presses it too (AdvancedButton's shortcut).</summary>
		public static Button Back(Transform parent, UIScreen screen)
		{
			Button button = Link(parent, "BackButton", "BACK", screen);
			Set(button.GetComponent<AdvancedButton>(), "shortcut", KeyCode.Escape);
			return button;
		}

		/// <summary>A toggle with its AdvancedToggle (which joins the first ToggleGroup above it) and its label.</summary>
		public static Toggle Toggle(Transform parent, string name, string label)
		{
			GameObject go = UI(name, parent);
			Toggle toggle = Add<Toggle>(go);
			Set(Add<AdvancedToggle>(go), "sfxName", "Click");
			Label(go.transform, "Label", label);
			return toggle;
		}

		/// <summary>A toggle list element prefab: a Toggle with its AdvancedToggle and a label.</summary>
		public static T ToggleElement<T>(string name, Transform prefabs) where T : Component
		{
			GameObject go = UI(name, prefabs);
			Add<Toggle>(go);
			AdvancedToggle advancedToggle = Set(Add<AdvancedToggle>(go), "sfxName", "Click");
			T element = Add<T>(go);
			Set(element, "advancedToggle", advancedToggle);
			return element;
		}

		/// <summary>A UI list whose elements are cloned from elementPfb under its table.</summary>
		public static T List<T>(Transform parent, string name, GameObject elementPfb, bool exclusive = true) where T : Component
		{
			GameObject go = UI(name, parent);
			T list = Add<T>(go);
			Set(list, "elementPfb", elementPfb);
			if (exclusive)
				Add<ToggleGroup>(((RectTransform)Get(list, "elementTableRT")).gameObject);
			return list;
		}
	}
}
