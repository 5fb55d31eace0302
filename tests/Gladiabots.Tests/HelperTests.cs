/*
 * Tests small engine and plugin helpers, one fact at a time. Each fact that touches the scene
 * first opens a disposable Engine, builds GameObjects, and fills serialized fields through the
 * Inspector Set and Get helpers. It then advances the headless clock with Headless.Frames, Wait or
 * Step before asserting. The math, enum, layer and JSON facts need no engine and call the
 * extension methods directly. Set hands back the component it was given, so calls nest as
 * Set(Set(...)).
 */
using System.Collections.Generic;
using GARVINOR.Games.Gladiabots;
using GARVINOR.Plugins.Animation;
using GARVINOR.Plugins.Application;
using GARVINOR.Plugins.Audio;
using GARVINOR.Plugins.Enum;
using GARVINOR.Plugins.GameObject;
using GARVINOR.Plugins.Input;
using GARVINOR.Plugins.JsonDotNet;
using GARVINOR.Plugins.Layer;
using GARVINOR.Plugins.Math;
using GARVINOR.Plugins.Pooling;
using GARVINOR.Plugins.Rendering;
using GARVINOR.Plugins.String;
using GARVINOR.Plugins.Vector;
using Newtonsoft.Json;
using GARVINOR.Games.Gladiabots.Host;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;
using static UnityEngine.Inspector;

namespace Gladiabots.Tests
{
	public class HelperTests
	{
		[Fact]
		public void SoundAndAnimationHelpersDriveTheirComponents()
		{
			using var engine = new Engine();
			GameObject sourceGO = new GameObject("Source");
			AudioSource source = sourceGO.AddComponent<AudioSource>();
			// With randomizePitch off and minPitch 0.5, the pitch is expected to follow
			// Time.timeScale: after 600 frames it reads 1.5 at scale 5 and 0.5 at scale 0.1.
			AudioSourceController controller = Set(Set(sourceGO.AddComponent<AudioSourceController>(), "minPitch", 0.5f), "randomizePitch", false);
			Time.timeScale = 5f;
			Headless.Frames(600);
			Assert.Equal(1.5f, source.pitch, 2);
			Time.timeScale = 0.1f;
			Headless.Frames(600);
			Assert.Equal(0.5f, source.pitch, 2);
			// Time.timeScale is global static state, so it goes back to 1 before the rest of the
			// fact runs.
			Time.timeScale = 1f;

			GameObject bot = new GameObject("Bot");
			BotSFXTrigger trigger = bot.AddComponent<BotSFXTrigger>();
			// Both leg sources get a one-second clip so isPlaying can become true; the message
			// names only legUp2, so legUp1 must stay silent.
			foreach (string leg in new[] { "legUp1", "legUp2" }) ((AudioSource)Get(trigger, leg)).clip = new AudioClip { length = 1f };
			bot.SendMessage("PlayLegUp2");
			Assert.True(((AudioSource)Get(trigger, "legUp2")).isPlaying);
			Assert.False(((AudioSource)Get(trigger, "legUp1")).isPlaying);

			GameObject animated = new GameObject("Animated");
			Animator animator = animated.AddComponent<Animator>();
			AnimParamRandomizer randomizer = animated.AddComponent<AnimParamRandomizer>();
			Set(randomizer, "paramName", "Variant");
			Set(randomizer, "triggerName", "Play");
			Set(randomizer, "valueCount", 3);
			// previous starts at 0, so even the first roll must land off 0; ten rolls in a row
			// check that Variant never takes the same value twice running.
			int previous = 0;
			for (int i = 0; i < 10; i++)
			{
				randomizer.RollDice();
				Assert.NotEqual(previous, animator.GetInteger("Variant"));
				previous = animator.GetInteger("Variant");
			}
			// The rolls are also expected to set the Play trigger, which the Animator reports
			// through GetBool.
			Assert.True(animator.GetBool("Play"));

			// The scripted click needs a main camera; this one sits at z -10, looking along +z
			// toward the collider at the origin.
			Camera camera = new GameObject("Camera").AddComponent<Camera>();
			camera.tag = "MainCamera";
			camera.transform.position = new Vector3(0, 0, -10);
			GameObject clickable = new GameObject("Clickable");
			clickable.AddComponent<BoxCollider>();
			MouseEventTrigger mouse = clickable.AddComponent<MouseEventTrigger>();
			var events = new List<string>();
			((UnityEvent)Get(mouse, "onMouseDown")).AddListener(() => events.Add("down"));
			((UnityEvent)Get(mouse, "onMouseUp")).AddListener(() => events.Add("up"));
			Assert.True(HeadlessPlayer.Execute("click Clickable"));
			// One click is expected to fire the down event before the up event, each exactly once.
			Assert.Equal(new[] { "down", "up" }, events);
		}

		[Fact]
		public void ObjectsDestructThemselvesAndSetFlagsOnTheirChildren()
		{
			using var engine = new Engine();
			GameObjectPoolManager pool = new GameObject("Pool").AddComponent<GameObjectPoolManager>();
			GameObject vfx = new GameObject("VFX");
			Set(vfx.AddComponent<SelfDestruct>(), "delay", 0.5f);
			vfx.SetActive(false);
			// The template is inactive, so only the pooled copy runs SelfDestruct. After 0.6 s,
			// past the 0.5 s delay, the copy is expected to be deactivated rather than destroyed,
			// and the next Instantiate hands back that same object.
			GameObject spawned = pool.Instantiate(vfx, Vector3.zero, Quaternion.identity);
			Headless.Wait(0.6f);
			Assert.False(spawned.activeSelf);
			Assert.Same(spawned, pool.Instantiate(vfx, Vector3.zero, Quaternion.identity));

			GameObject once = new GameObject("Once");
			// With recycle off and a zero delay, toggling the object off and on is expected to
			// destroy it within one step; Unity's overloaded == then reports it as null.
			Set(Set(once.AddComponent<SelfDestruct>(), "recycle", false), "delay", 0f);
			once.SetActive(false);
			once.SetActive(true);
			Headless.Step();
			Assert.True(once == null);

			GameObject parent = new GameObject("Parent");
			new GameObject("Child").transform.SetParent(parent.transform);
			// Only the one child is checked, which shows that both the static flag and the active
			// flag reach below the parent.
			parent.SetStaticRecursively(true);
			Assert.True(parent.transform.GetChild(0).gameObject.isStatic);
			parent.SetActiveRecursively_(false);
			Assert.False(parent.transform.GetChild(0).gameObject.activeSelf);
		}

		[Fact]
		public void ApplicationFeaturesReloadTheLevel()
		{
			using var engine = new Engine();
			int builds = 0;
			// The scene builder counts its runs: one for LoadSceneNow and one for the reload,
			// giving 2. Features is created outside the builder, so it is gone after the reload.
			Headless.RegisterScene("Level", () => { builds++; new GameObject("InScene"); });
			Headless.LoadSceneNow("Level");
			ApplicationFeatures features = new GameObject("Features").AddComponent<ApplicationFeatures>();
			features.ReloadLevel();
			Headless.Step();
			Assert.Equal(2, builds);
			Assert.True(features == null);
		}

		[Fact]
		public void MathEnumStringAndLayerHelpersFollowTheirRules()
		{
			// Halves round away from zero, so 2.5 gives 3 and -2.5 gives -3, where Mathf.Round
			// would give the even neighbours 2 and -2.
			Assert.Equal(3f, 2.5f.RoundAFZ());
			Assert.Equal(-3f, (-2.5f).RoundAFZ());
			Assert.Equal(1.24f, 1.235f.RoundAFZWithDecimals(2), 3);
			Assert.Equal(-2L, (-1.5f).RoundAFZToLong());
			// Integer Sqrt truncates: 150 gives 12, since 12² = 144 and 13² = 169. A negative
			// input gives -1.
			Assert.Equal(12, 150.Sqrt());
			Assert.Equal(1000L, 1000000L.Sqrt());
			Assert.Equal(-1, (-4).Sqrt());
			// Angles wrap into the range -180 to 180: 270 becomes -90 and -270 becomes 90.
			Assert.Equal(-90f, 270f.Minus180Plus180Angle());
			Assert.Equal(90f, (-270f).Minus180Plus180Angle());
			// 3665 s is 1 h, 1 min and 5 s, written with two digits for each part.
			Assert.Equal("01:01:05", 3665f.DurationToString());

			Assert.Equal(KeyCode.Space, "Space".ToEnum<KeyCode>());
			// ToEnum and IsDefined accept either a name or an underlying number; in the listed
			// name order Ball is 2, and 9 is outside the four values.
			Assert.Equal(EntityType.Ball, 2.ToEnum<EntityType>());
			Assert.True("Hotspot".IsDefined<EntityType>());
			Assert.False(9.IsDefined<EntityType>());
			Assert.Equal(new[] { "Bot", "Base", "Ball", "Hotspot" }, EnumTools.GetEnumNames<EntityType>());
			Assert.Equal(4, EnumTools.GetEnumValues<EntityType>().Length);

			// The built-in layers Water and UI are 4 and 5, so the mask is 16 | 32 = 48, and layer
			// 0 is not in it.
			int mask = LayerMaskTools.GetLayerMask(new[] { "Water", "UI" });
			Assert.Equal((1 << 4) | (1 << 5), mask);
			Assert.True(mask.ContainLayer("UI"));
			Assert.False(mask.ContainLayer(0));
			Assert.True(((LayerMask)mask).ContainLayer(4));
		}

		[Fact]
		public void JsonConvertersWriteVectorsEnumsAndLongs()
		{
			var settings = new JsonSerializerSettings();
			settings.Converters.Add(new Vector2Converter());
			settings.Converters.Add(new Vector3Converter());
			settings.Converters.Add(new Vector3LConverter());
			settings.Converters.Add(new EnumConverter<EntityType>());
			settings.Converters.Add(new sLongConverter());
			// The Vector2 and Vector3 floats are written with a trailing .0, while Vector3L
			// components are plain integers. The enum is written as its name and the plain int 7
			// as a number.
			string json = JsonConvert.SerializeObject(new object[] { new Vector2(1, 2), new Vector3(1, 2, 3), new Vector3L(4, 5, 6), EntityType.Hotspot, 7 }, settings);
			Assert.Equal("[{\"x\":1.0,\"y\":2.0},{\"x\":1.0,\"y\":2.0,\"z\":3.0},{\"x\":4,\"y\":5,\"z\":6},\"Hotspot\",7]", json);
			// Reading back uses the same settings, so Vector2Converter must also handle
			// deserialization.
			Assert.Equal(new Vector2(1, 2), JsonConvert.DeserializeObject<Vector2>("{\"x\":1.0,\"y\":2.0}", settings));
		}

		[Fact]
		public void MeshHelpersColorAndScaleVertices()
		{
			using var engine = new Engine();
			var mesh = new Mesh { vertices = new[] { new Vector3(1, 1, 1), new Vector3(-1, 2, 0) }, triangles = new[] { 0, 1, 0 } };
			GameObject painted = new GameObject("Painted");
			painted.AddComponent<MeshFilter>().mesh = mesh;
			VertexColorController colors = null;
			// The controller is added inside Headless.Build and is expected to paint every vertex
			// red at once; after the color field changes, a single step repaints the vertices
			// blue.
			Headless.Build(() => colors = Set(painted.AddComponent<VertexColorController>(), "color", Color.red));
			Assert.Equal(new[] { Color.red, Color.red }, mesh.colors);
			Set(colors, "color", Color.blue);
			Headless.Step();
			Assert.Equal(Color.blue, mesh.colors[1]);

			GameObject scaled = new GameObject("Scaled");
			MeshFilter filter = scaled.AddComponent<MeshFilter>();
			Scaler scaler = scaled.AddComponent<Scaler>();
			Set(scaler, "meshFilter", filter);
			Set(scaler, "originalMesh", mesh);
			// Scale multiplies each vertex of originalMesh per axis: (1,1,1) × (2,3,4) gives
			// (2,3,4), and (-1,2,0) gives (-2,6,0). The triangles carry over unchanged.
			scaler.Scale(new Vector3(2, 3, 4));
			Assert.Equal(new[] { new Vector3(2, 3, 4), new Vector3(-2, 6, 0) }, filter.mesh.vertices);
			Assert.Equal(mesh.triangles, filter.mesh.triangles);
		}

		[Fact]
		public void TheVersionLabelAndEntityMarkersShowTheirData()
		{
			using var engine = new Engine();
			GameObject label = SceneTools.UI("Version");
			Text text = label.AddComponent<Text>();
			label.AddComponent<GameVersionLabel>();
			Headless.Step();
			// After one step the label is expected to show the game's version string.
			Assert.Equal("Alpha 2", text.text);

			EntityMarker marker = new GameObject("Marker").AddComponent<EntityMarker>();
			// EntityData positions are in thousandths of a unit, so 1500 and -2000 become 1.5 and
			// -2. The name joins P, the player number and the type.
			marker.Init(new Map.EntityData { Type = EntityType.Base, PlayerID = 2, Position = new Vector3L(1500, 0, -2000) });
			Assert.Equal("P2Base", marker.name);
			Assert.Equal(EntityType.Base, marker.Type);
			Assert.Equal(2, marker.PlayerID);
			Assert.Equal(new Vector3(1.5f, 0, -2f), marker.transform.localPosition);
		}
	}
}
