// The Game scene's tutorial: TutorialManager, its panel and highlighters, and the steps of each tutorial
// mission from Data/Tutorials.json, whose object references are hierarchy paths ("path|Component" for a
// component) and whose callbacks are persistent calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GARVINOR.Plugins.UI;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Events;
using static GARVINOR.Games.Gladiabots.Host.SceneTools;
using static UnityEngine.Inspector;

namespace GARVINOR.Games.Gladiabots.Host
{
	public static partial class Scenes
	{
		/// <summary>
		/// Finds its references by path under the canvas, so AIDebugger, AIViewer, the node editor
		/// lists and TutorialPanel must already be built; Find returns null otherwise and the
		/// GetComponent call throws.
		/// </summary>
		private static void BuildTutorial(SceneRefs scene, Transform gameViewer)
		{
			Transform canvas = scene.Canvas;
			TutorialManager tutorial = Add<TutorialManager>(UI("TutorialManager", canvas));
			Set(tutorial, "aiDebugger", canvas.Find("GameScreen/AIDebugger").GetComponent<AIViewer>());
			Set(tutorial, "aiEditor", canvas.Find("AIEditorScreen/AIViewer").GetComponent<AIViewer>());
			Set(tutorial, "gameViewer", gameViewer);
			// E.g. nodeEditorActionList gets the element table of AINodeEditorPanel/ActionList.
			foreach (string list in new[] { "Action", "Condition", "TargetType", "TargetSelector" })
				Set(tutorial, "nodeEditor" + list + "List", (RectTransform)Get(canvas.Find("AINodeEditorPanel/" + list + "List").GetComponent<AdvancedUIMonoBehaviour>(), "elementTableRT"));

			TutorialPanel panel = canvas.Find("TutorialPanel").GetComponent<TutorialPanel>();
			// NEXT calls OnNextButtonClick on the manager.
			Set(panel, "nextStepButton", (RectTransform)Button(panel.transform, "NextButton", "NEXT", tutorial, "OnNextButtonClick").transform);
			Set(tutorial, "instructionsPanel", panel);

			GameObject nodeDrag = UI("NodeDragHint", canvas);
			Add<Animator>(nodeDrag);
			Set(tutorial, "nodeDrag", Synced(Add<UIRectTransformSync>(nodeDrag)));
			var uiHighlighters = new List<UITutorialHighlighter>();
			var worldHighlighters = new List<WorldTutorialHighlighter>();
			// Three of each, named 1 to 3.
			for (int i = 1; i <= 3; i++)
			{
				GameObject ui = UI("UIHighlighter" + i, canvas);
				Add<Animator>(ui);
				uiHighlighters.Add(Synced(Add<UITutorialHighlighter>(ui)));
				GameObject world = UI("WorldHighlighter" + i, canvas);
				Add<Animator>(world);
				worldHighlighters.Add(Synced(Add<WorldTutorialHighlighter>(world)));
			}
			Set(tutorial, "uiHightlighters", uiHighlighters.ToArray());
			Set(tutorial, "worldHightlighters", worldHighlighters.ToArray());

			var missionTutorials = new List<MissionTutorial>();
			// Each entry gives a MissionID and its Steps, read in file order.
			foreach (JObject missionData in JArray.Parse(ReadData("Tutorials.json")))
			{
				var steps = new List<TutorialStep>();
				foreach (JObject stepData in missionData["Steps"])
					steps.Add(ReadStep(stepData, tutorial));
				missionTutorials.Add(new MissionTutorial { MissionID = (int)missionData["MissionID"], Steps = steps.ToArray() });
			}
			Set(tutorial, "missionTutorials", missionTutorials.ToArray());
		}

		/// <summary>No model yet, and the highlighter moves itself (its synched element left empty).</summary>
		private static T Synced<T>(T sync) where T : RectTransformSync
		{
			Set(sync, "synchedRectTfm", null);
			// A WorldRectTransformSync's model field is modelTfm; the UI ones use modelRectTfm.
			Set(sync, sync is WorldRectTransformSync ? "modelTfm" : "modelRectTfm", null);
			return sync;
		}

		private static TutorialStep ReadStep(JObject data, TutorialManager tutorial)
		{
			var step = new TutorialStep
			{
				StartCallback = new UnityEvent(),
				EndCallback = new UnityEvent(),
				InstructionsPanelConfig = new RectTransformConfig(),
			};
			// Every public field is filled by its type. Arrays of Unity objects come before the
			// missing-key check, so a missing key gives an empty array; other missing keys keep
			// the initial values, such as the new UnityEvents and default config.
			foreach (FieldInfo field in typeof(TutorialStep).GetFields())
			{
				Type type = field.FieldType;
				if (type.IsArray && typeof(UnityEngine.Object).IsAssignableFrom(type.GetElementType()))
				{
					string[] paths = data[field.Name]?.ToObject<string[]>() ?? new string[0];
					Array array = Array.CreateInstance(type.GetElementType(), paths.Length);
					for (int i = 0; i < paths.Length; i++)
						array.SetValue(Resolve(paths[i], type.GetElementType()), i);
					field.SetValue(step, array);
				}
				else if (data[field.Name] == null)
				{
					continue;
				}
				else if (typeof(UnityEngine.Object).IsAssignableFrom(type))
				{
					// One path gives one object, resolved to the field's type.
					field.SetValue(step, Resolve((string)data[field.Name], type));
				}
				else if (type == typeof(UnityEvent))
				{
					foreach (JObject call in data[field.Name])
					{
						// With no Target the call goes to the manager itself.
						UnityEngine.Object target = call["Target"] == null ? (UnityEngine.Object)tutorial : Resolve((string)call["Target"], typeof(Component));
						// Listeners are added to the event made in the initializer, so several
						// calls in the list all run, in their order.
						var unityEvent = (UnityEvent)field.GetValue(step);
						// The argument is the raw JSON value; Json.NET holds whole numbers as
						// long.
						if (call["Argument"] != null)
							unityEvent.AddPersistentListener(target, (string)call["Method"], ((JValue)call["Argument"]).Value);
						else
							unityEvent.AddPersistentListener(target, (string)call["Method"]);
					}
				}
				else
				{
					// Any other field, such as InstructionsPanelConfig, is replaced by the JSON
					// value converted to its type.
					field.SetValue(step, data[field.Name].ToObject(type));
				}
			}
			return step;
		}

		/// <summary>"path" gives the object's component of that type; "path|Component" names the component.</summary>
		private static UnityEngine.Object Resolve(string reference, Type type)
		{
			// "GameScreen/AIDebugger|AIViewer" splits into the path GameScreen/AIDebugger and the
			// component name AIViewer.
			string[] parts = reference.Split('|');
			GameObject go = Headless.FindByPath(parts[0]);
			if (go == null)
				throw new ArgumentException("Tutorials.json: no object at " + parts[0]);
			if (parts.Length > 1)
				return go.GetComponents<Component>().First(c => c.GetType().Name == parts[1]);
			// For a GameObject field the object itself is returned; otherwise GetComponent may
			// give null.
			return type == typeof(GameObject) ? (UnityEngine.Object)go : go.GetComponent(type);
		}
	}
}
