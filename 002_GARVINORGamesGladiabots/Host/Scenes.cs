// The Boot and Game scenes, built as their scene files would be: every object the game's code reaches,
// with its serialized fields, prefabs and data. Art is blank placeholders.
using System;
using System.Collections.Generic;
using GARVINOR.Plugins.Advertisement;
using GARVINOR.Plugins.Analytics;
using GARVINOR.Plugins.Camera;
using GARVINOR.Plugins.DataStorage;
using GARVINOR.Plugins.DeterministGame;
using GARVINOR.Plugins.GameObject;
using GARVINOR.Plugins.Pooling;
using GARVINOR.Plugins.UI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static GARVINOR.Games.Gladiabots.Host.SceneTools;
using static UnityEngine.Inspector;

namespace GARVINOR.Games.Gladiabots.Host
{
	public static partial class Scenes
	{
		#region Boot

		/// <summary>
		/// Builds the managers object and the GameInitializer, both kept across scene loads. Player
		/// AIs and stats are synced with the server, player blueprints and tutorial AIs stay in
		/// PlayerPrefs, and the rest load from shipped JSON files.
		/// </summary>
		public static void BuildBoot()
		{
			GameObject managers = Node("Managers");
			Add<AnalyticsManager>(managers);
			Add<AdvertisementManager>(managers);

			WebSync(Manager<PlayerAIStorageManager>(managers), "PlayerAIs");
			WebSync(Manager<GladiabotsPlayerStatManager>(managers), "PlayerStats");
			Local(Manager<PlayerBlueprintStorageManager>(managers), "PlayerBlueprints");
			Local(Manager<TutorialPlayerAIStorageManager>(managers), "TutorialPlayerAIs");
			Shipped(Manager<DefaultPlayerAIStorageManager>(managers), "DefaultPlayerAIs.json");
			Shipped(Manager<DefaultTutorialPlayerAIStorageManager>(managers), "TutorialAIs.json");
			Shipped(Manager<CPUAIStorageManager>(managers), "CPUAIs.json");
			Shipped(Manager<DefaultPlayerBlueprintStorageManager>(managers), "DefaultBlueprints.json");
			Shipped(Manager<TutorialMissionStorageManager>(managers), "TutorialMissions.json");
			Shipped(Manager<OfflineGameMissionStorageManager>(managers), "OfflineMissions.json");
			Shipped(Manager<TestMissionStorageManager>(managers), "TestMissions.json");
			Shipped(Manager<MapStorageManager>(managers), "Maps.json");
			// Called after all the child managers are added, so the whole object is kept.
			UnityEngine.Object.DontDestroyOnLoad(managers);

			GameInitializer initializer = Add<GameInitializer>(Node("GameInitializer"));
			Set(initializer, "defaultTargetFrameRate", 60);
			// The field name is used as it stands. Mobile gets 30 frames per second against 60 by
			// default.
			Set(initializer, "modileTargetFrameRate", 30);
			Set(initializer, "gameSceneName", "Game");
			UnityEngine.Object.DontDestroyOnLoad(initializer);
		}

		/// <summary>A storage manager on its own object, named after its class, under the kept managers.</summary>
		private static T Manager<T>(GameObject managers) where T : Component
		{
			return Add<T>(Node(typeof(T).Name, managers.transform));
		}

		private static void Local<T>(PlayerPrefsDataStorageManager<T> manager, string key) where T : StorableObject, new()
		{
			// The key names the PlayerPrefs entry. The serialization version is fixed at 1.
			Set(manager, "storagePlayerPrefKey", key);
			Set(manager, "serializationVersion", 1);
		}

		/// <summary>Player data synced with the player-data server, at its own pull and push paths.</summary>
		private static void WebSync<T>(WebSyncPlayerPrefsDataStorageManager<T> manager, string key) where T : StorableObject, new()
		{
			// Applies the local settings first, so the synced data also uses the same PlayerPrefs
			// key. With the key "PlayerAIs", the paths are Settings.ServerURL + "/PlayerAIs/Pull"
			// and "/PlayerAIs/Push".
			Local(manager, key);
			Set(manager, "playerDataPullURL", Settings.ServerURL + "/" + key + "/Pull");
			Set(manager, "playerDataPushURL", Settings.ServerURL + "/" + key + "/Push");
			// Pulls and pushes time out after 5 seconds, and pushes wait 1 second between
			// requests.
			Set(manager, "pullRequestTimeout", 5f);
			Set(manager, "pushRequestTimeout", 5f);
			Set(manager, "pushRequestCooldown", 1f);
		}

		private static void Shipped<T>(ScriptableObjectFieldDataStorageManager<T> manager, string file) where T : StorableObject, new()
		{
			// The whole text of the shipped file is stored as the manager's serialized objects.
			Set(manager, "objectsSerial", ReadData(file));
		}

		#endregion

		#region Game

		/// <summary>
		/// Shared by the Game builders and filled in steps. BuildGame sets Prefabs, BuildArena sets
		/// ViewerPfbs, and BuildCanvas sets Canvas and NodeViewerPfb. A builder that reads a field
		/// has to run after the one that sets it.
		/// </summary>
		private class SceneRefs
		{
			public Transform Prefabs;
			public GameObject NodeViewerPfb;
			public Transform Canvas;
			/// <summary>Entity viewer prefabs keyed by entity class name.</summary>
			public Dictionary<string, GameObject> ViewerPfbs;
		}

		public static void BuildGame()
		{
			var scene = new SceneRefs();
			GameObject prefabs = Node("Prefabs");
			// Deactivated so that no template created under it runs. It is set before any builder
			// that adds templates.
			prefabs.SetActive(false);
			scene.Prefabs = prefabs.transform;

			Add<GameInitializerAssertor>(Node("GameInitializerAssertor"));
			Add<EventSystem>(Node("EventSystem"));
			GameObject systems = Node("Systems");
			Set(Add<GameObjectPoolManager>(systems), "recyclingTfm", Node("Recycled", systems.transform).transform);
			Add<FeatureLockManager>(systems);
			Add<ModuleManager>(systems);
			Set(Add<DebugConsoleCommands>(systems), "resetPlayerURL", Settings.ServerURL + "/reset");
			// Runs only after ModuleManager has been added to systems, since it is fetched with
			// GetComponent.
			BuildModules(systems.GetComponent<ModuleManager>(), scene);
			BuildAudio(Add<GladiabotsAudioManager>(Node("AudioManager")));

			// The order is required. BuildArena fills ViewerPfbs and BuildCanvas creates the
			// AIDebugger, and BuildGladiabotsGame uses both.
			Transform arena = BuildArena(scene);
			BuildCanvas(scene);
			BuildGladiabotsGame(scene, arena);
			BuildTutorial(scene, arena);
		}

		/// <summary>
		/// Every locomotion model gets a weapon slot, a capacity slot and one ArmorElement per
		/// ArmorModule value. Weapons and capacities get a bare model node each, and armor configs
		/// get no model.
		/// </summary>
		private static void BuildModules(ModuleManager moduleManager, SceneRefs scene)
		{
			JObject data = JObject.Parse(ReadData("Modules.json"));
			var locomotions = data["Locomotion"].ToObject<LocomotionModuleConfig[]>();
			foreach (LocomotionModuleConfig config in locomotions)
			{
				GameObject model = Node(config.Module + "Model", scene.Prefabs);
				Add<WeaponSlot>(Node("WeaponSlot", model.transform));
				Add<CapacitySlot>(Node("CapacitySlot", model.transform));
				foreach (ArmorModule armor in Enum.GetValues(typeof(ArmorModule)))
					Set(Add<ArmorElement>(Node(armor + "Armor", model.transform)), "armorModule", armor);
				config.ModelPfb = model;
			}
			var weapons = data["Weapon"].ToObject<WeaponModuleConfig[]>();
			foreach (WeaponModuleConfig config in weapons)
				config.ModelPfb = Node(config.Module + "Model", scene.Prefabs);
			var capacities = data["Capacity"].ToObject<CapacityModuleConfig[]>();
			foreach (CapacityModuleConfig config in capacities)
				config.ModelPfb = Node(config.Module + "Model", scene.Prefabs);
			Set(moduleManager, "locomotionModuleConfigs", locomotions);
			Set(moduleManager, "weaponModuleConfigs", weapons);
			Set(moduleManager, "capacityModuleConfigs", capacities);
			Set(moduleManager, "armorModuleConfigs", data["Armor"].ToObject<ArmorModuleConfig[]>());
		}

		private static void BuildAudio(GladiabotsAudioManager audioManager)
		{
			JObject data = JObject.Parse(ReadData("Audio.json"));
			// The key and value lists are parallel, with clip i named after key i. Music clips are
			// 60 seconds long and effect clips 0.2 seconds.
			var bgmNames = data["BGM"].ToObject<List<string>>();
			var sfxNames = data["SFX"].ToObject<List<string>>();
			audioManager.bgmClipsByNameKeys = bgmNames;
			audioManager.sfxClipsByNameKeys = sfxNames;
			audioManager.bgmClipsByNameValues = bgmNames.ConvertAll(n => new AudioClip { name = n, length = 60f });
			audioManager.sfxClipsByNameValues = sfxNames.ConvertAll(n => new AudioClip { name = n, length = 0.2f });
			((AudioSource)Get(audioManager, "bgmAudioSrc")).loop = true;
		}

		#endregion

		#region Arena

		private static Transform BuildArena(SceneRefs scene)
		{
			GameObject arena = Node("Arena");
			GameObject cameraSupport = Node("CameraSupport", arena.transform);
			// The support is tilted 50 degrees and the camera sits 25 units back along it. That
			// lies inside the -40 to -10 distance range given to the controller.
			cameraSupport.transform.localRotation = Quaternion.Euler(50f, 0f, 0f);
			GameObject cameraGO = Node("MainCamera", cameraSupport.transform);
			cameraGO.tag = "MainCamera";
			cameraGO.transform.localPosition = new Vector3(0f, 0f, -25f);
			Camera camera = Add<Camera>(cameraGO);
			// A thin 60 by 60 box serves as the collider the camera controller raycasts against.
			BoxCollider ground = Add<BoxCollider>(Node("Ground", arena.transform));
			ground.size = new Vector3(60f, 0.01f, 60f);
			CameraController cameraController = Add<CameraController>(cameraSupport);
			Set(cameraController, "cam", camera);
			Set(cameraController, "camSupportTfm", cameraSupport.transform);
			Set(cameraController, "raycastCollider", ground);
			Set(cameraController, "canDrag", true);
			Set(cameraController, "canZoom", true);
			Set(cameraController, "minCamDist", -40f);
			Set(cameraController, "maxCamDist", -10f);
			Set(cameraController, "perspectiveCamZoomSpeed", 5f);
			Set(cameraController, "mouseWheelZoomSpeed", 5f);

			GameObject gameViewer = Node("GameViewer", arena.transform);

			// Entity viewer prefabs, keyed by entity class name.
			BotViewer botViewer = Viewer<BotViewer>("BotViewer", scene);
			// The bot viewer gets a 1.5x2x1.5 box collider.
			Add<BoxCollider>(botViewer.gameObject).size = new Vector3(1.5f, 2f, 1.5f);
			GameObject explosion = Node("ExplosionVFX", scene.Prefabs);
			Set(Add<SelfDestruct>(explosion), "delay", 1f);
			GameObject impact = Node("ImpactVFX", scene.Prefabs);
			Set(Add<SelfDestruct>(impact), "delay", 0.5f);
			Set(botViewer, "impactVFXPfb", impact);
			Set(botViewer, "explosionVFXPfb", explosion);
			Set(botViewer, "muzzleFlashAnimators", new[] { Add<Animator>(Node("MuzzleFlash", botViewer.transform)) });
			Set(botViewer, "shieldImpactVFXs", new[] { Add<ParticleSystem>(Node("ShieldImpactP1", botViewer.transform)), Add<ParticleSystem>(Node("ShieldImpactP2", botViewer.transform)) });
			Set(botViewer, "shieldMaterials", new[] { new Material { name = "ShieldP1" }, new Material { name = "ShieldP2" } });
			Set(botViewer, "shieldLightColors", new[] { Color.blue, Color.red });
			Set(botViewer, "modelMoveSpeedFactor", 1f);
			Set(botViewer, "targetLineOffset", Vector3.up);
			Set(botViewer, "hitBodyRecoverySpeed", 5f);
			// Reads the "Model" node that Viewer stored in modelTfm, so the body and shield nodes
			// are placed under the model.
			Transform botModel = (Transform)Get(botViewer, "modelTfm");
			Set(botViewer, "bodyTfm", Node("Body", botModel).transform);
			Set(botViewer, "shieldTfm", Node("Shield", botModel).transform);
			Set(botViewer, "shieldImpactTfm", Node("ShieldImpact", botModel).transform);
			scene.ViewerPfbs = new Dictionary<string, GameObject>
			{
				{ "Bot", botViewer.gameObject },
				{ "Bullet", Viewer<BulletViewer>("BulletViewer", scene).gameObject },
				{ "Ball", Viewer<BallViewer>("BallViewer", scene).gameObject },
				{ "Base", Viewer<BaseViewer>("BaseViewer", scene).gameObject },
				{ "Hotspot", Viewer<GladiabotsEntityViewer>("HotspotViewer", scene).gameObject },
			};
			// Returns GameViewer, which BuildGladiabotsGame uses as the parent for entity viewers.
			return gameViewer.transform;
		}

		private static T Viewer<T>(string name, SceneRefs scene) where T : EntityViewer
		{
			GameObject go = Node(name, scene.Prefabs);
			Transform model = Node("Model", go.transform).transform;
			T viewer = Add<T>(go);
			Set(viewer, "modelTfm", model);
			Set(viewer, "positionInterpolationSpeed", 10f);
			Set(viewer, "rotationSpeed", 10f);
			Set(viewer, "destroyDelay", 0.5f);
			if (viewer is GladiabotsEntityViewer)
				Set(viewer, "colorRenderers", new Renderer[] { Add<MeshRenderer>(model.gameObject) });
			return viewer;
		}

		private static void BuildGladiabotsGame(SceneRefs scene, Transform gameViewer)
		{
			GladiabotsGame game = Add<GladiabotsGame>(Node("GladiabotsGame"));
			GameConfig config = ScriptableObject.CreateInstance<GameConfig>();
			// The config is filled from JSON onto a new ScriptableObject instead of being
			// deserialized into a new object.
			JsonConvert.PopulateObject(ReadData("GameConfig.json"), config);
			config.name = "GameConfig";
			Set(game, "config", config);

			var botConfigs = new List<BotConfig>();
			// Creates one BotConfig per top-level key, filled from its JSON object and named after
			// the key.
			foreach (var pair in LoadData<Dictionary<string, JObject>>("BotConfigs.json"))
			{
				BotConfig botConfig = ScriptableObject.CreateInstance<BotConfig>();
				JsonConvert.PopulateObject(pair.Value.ToString(), botConfig);
				botConfig.name = pair.Key;
				botConfigs.Add(botConfig);
			}
			Set(game, "botConfigs", botConfigs.ToArray());
			Set(game, "turnDuration", 100L);
			Set(game, "initSeed", 1234);
			Set(game, "maxTurnPerFrame", 10);
			Set(game, "entityViewersParentTfm", gameViewer);
			// The path lookup only succeeds because BuildCanvas has already created
			// GameScreen/AIDebugger.
			Set(game, "aiDebugger", scene.Canvas.Find("GameScreen/AIDebugger").GetComponent<AIViewer>());

			// Passes the class-name-keyed viewer prefabs built in BuildArena.
			SetEntityViewerPfbs(game, scene.ViewerPfbs);
		}

		#endregion
	}
}
