/*
 * Tests the plugin library through small test subclasses. The empty classes below give the generic
 * screen, toggle list, deterministic game and entity viewer types a concrete form that can be
 * added as components. Each fact opens an Engine and builds its scene inside Headless.Build, so
 * the setup is complete before the first frame. It then sets private fields through Set and steps
 * game time. MakeGame is the shared setup for the deterministic game facts. The last fact uses the
 * full Game host to reach the player stats singleton.
 */
using System.Collections.Generic;
using System.Linq;
using GARVINOR.Games.Gladiabots;
using GARVINOR.Games.Gladiabots.Host;
using GARVINOR.Plugins.DataStorage;
using GARVINOR.Plugins.DeterministGame;
using GARVINOR.Plugins.Persistence;
using GARVINOR.Plugins.Pooling;
using GARVINOR.Plugins.UI;
using GARVINOR.Plugins.Vector;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static UnityEngine.Inspector;

namespace Gladiabots.Tests
{
	public class ScreenA : UIScreen { }
	public class ScreenB : UIScreen { }
	public class NamesList : ToggleList<string> { }
	public class NameElement : ToggleListElement<string> { }

	public class TestGame : DeterministGame { }
	/// <summary>
	/// TestEntity counts its turns and moves 1000 units along x on each one, so both Turns and the
	/// viewer position show how many turns have run.
	/// </summary>
	public class TestEntity : Entity
	{
		public int Turns;
		public TestEntity(int playerID, Vector3L position) : base(playerID, position) { }
		public override void Turn() { Turns++; Position.x += 1000; }
	}
	public class TestViewer : EntityViewer { }

	public class LibraryTests
	{
		[Fact]
		public void ScreensRememberThePreviousOneAndPanelsShowOverThem()
		{
			using var engine = new Engine();
			UIScreenManager manager = null;
			ScreenA a = null;
			ScreenB b = null;
			UIPanel panel = null;
			Headless.Build(() =>
			{
				GameObject canvas = SceneTools.UI("Canvas");
				canvas.AddComponent<Canvas>();
				manager = canvas.AddComponent<UIScreenManager>();
				// A is the default screen and both screens hide on start, so after the first step
				// A is current and B is hidden.
				a = Set(Set(SceneTools.UI("A", canvas.transform).AddComponent<ScreenA>(), "defaultScreen", true), "hideOnStart", true);
				b = Set(SceneTools.UI("B", canvas.transform).AddComponent<ScreenB>(), "hideOnStart", true);
				panel = Set(SceneTools.UI("Panel", canvas.transform).AddComponent<UIPanel>(), "hideOnStart", true);
				Set(panel, "showPosition", new Vector3(5, 6, 0));
			});
			Headless.Step();
			Assert.Same(a, manager.CurrentScreen);
			Assert.False(b.IsShown());

			// Displaying B hides A and records A as the previous screen.
			manager.DisplayScreen<ScreenB>();
			Assert.False(a.IsShown());
			Assert.Same(a, manager.PreviousScreen);
			// The current screen shown again keeps the previous one.
			b.Hide();
			b.Show();
			Assert.Same(a, manager.PreviousScreen);
			// Going back swaps the two: A becomes current and B becomes previous.
			manager.DisplayPreviousScreen();
			Assert.Same(a, manager.CurrentScreen);
			Assert.Same(b, manager.PreviousScreen);

			// The panel is expected to move to its showPosition (5, 6) when shown and back to zero
			// when hidden.
			panel.Show();
			Assert.True(panel.IsShown());
			Assert.Equal(new Vector2(5, 6), panel.RectTfm.anchoredPosition);
			// The overlay is checked only when the panel has a CanvasGroup child.
			Assert.True(panel.GetComponentInChildren<CanvasGroup>() == null || ((RectTransform)Get(panel, "overlay")).IsShown());
			panel.Hide();
			Assert.Equal(Vector3.zero, panel.RectTfm.localPosition);
		}

		[Fact]
		public void ListsFollowTheirDataAndToggleListsSelectWithinBounds()
		{
			using var engine = new Engine();
			NamesList list = null;
			Headless.Build(() =>
			{
				new GameObject("Pool").AddComponent<GameObjectPoolManager>();
				GameObject prefab = SceneTools.UI("NamePfb");
				prefab.AddComponent<Toggle>();
				Set(prefab.AddComponent<NameElement>(), "advancedToggle", prefab.AddComponent<AdvancedToggle>());
				prefab.SetActive(false);
				list = Set(SceneTools.UI("List").AddComponent<NamesList>(), "elementPfb", prefab);
				((RectTransform)Get(list, "elementTableRT")).gameObject.AddComponent<ToggleGroup>();
			});
			list.SetData(new List<string> { "a", "b", "c" });
			Headless.Step();
			Assert.Equal(3, list.GetElementCount());
			// Each element is named after its datum, so element 1 is b.
			Assert.Equal("b", list.GetElement(1).name);

			// Index 9 is past the end, and the selection is expected to land on the last element,
			// c at index 2. SelectNextElement then stays at 2, and SelectPreviousElement moves to
			// b.
			list.SelectElementByIndex(9);
			Assert.Equal("c", list.GetSelectedElement());
			list.SelectNextElement();
			Assert.Equal(2, list.GetSelectedElementIndex());
			list.SelectPreviousElement();
			Assert.Equal(new List<string> { "b" }, list.GetSelectedElements());

			// New data rebuilds the list down to one element and leaves nothing selected.
			list.SetData(new List<string> { "x" });
			Assert.Equal(1, list.GetElementCount());
			Assert.Equal("x", list.GetElement(0).name);
			Assert.False(list.GetSelectedElements().Any());
		}

		[Fact]
		public void ThePoolReusesRecycledObjectsAndRecyclesLater()
		{
			using var engine = new Engine();
			GameObjectPoolManager pool = new GameObject("Pool").AddComponent<GameObjectPoolManager>();
			Transform recycled = new GameObject("Recycled").transform;
			// Recycled objects are parked under recyclingTfm.
			Set(pool, "recyclingTfm", recycled);
			GameObject prefab = new GameObject("Prefab");
			prefab.transform.localScale = new Vector3(2, 2, 2);

			// The copy keeps the prefab's scale of 2. After Recycle it is inactive under the
			// recycling transform, and the next Instantiate reuses it at the new position (3, 0,
			// 0).
			GameObject first = pool.Instantiate(prefab, new Vector3(1, 0, 0), Quaternion.identity);
			Assert.Equal(new Vector3(2, 2, 2), first.transform.localScale);
			pool.Recycle(first);
			Assert.False(first.activeSelf);
			Assert.Same(recycled, first.transform.parent);
			Assert.Same(first, pool.Instantiate(prefab, new Vector3(3, 0, 0), Quaternion.identity));
			Assert.Equal(new Vector3(3, 0, 0), first.transform.position);

			// With a 0.5 s delay the object is still active after 0.3 s and has been recycled
			// after 0.6 s.
			pool.DelayRecycle(first, 0.5f);
			Headless.Wait(0.3f);
			Assert.True(first.activeSelf);
			Headless.Wait(0.3f);
			Assert.False(first.activeSelf);

			// An object the pool never made is destroyed instead.
			GameObject stranger = new GameObject("Stranger");
			pool.Recycle(stranger);
			Headless.Step();
			Assert.True(stranger == null);
		}

		/// <summary>
		/// Builds a TestGame inside Headless.Build with a pool, a fixed seed of 42, a turn duration
		/// of 100 (one second gives 10 turns in the fact below) and an inactive viewer prefab
		/// mapped to TestEntity. maxTurnPerFrame caps how many due turns one frame may run. When
		/// savedActions is given, a Save component stores the text and is handed to the game.
		/// </summary>
		private static TestGame MakeGame(string savedActions = null, int maxTurnPerFrame = 10)
		{
			TestGame game = null;
			Headless.Build(() =>
			{
				new GameObject("Pool").AddComponent<GameObjectPoolManager>();
				GameObject viewerPfb = new GameObject("ViewerPfb");
				Set(Set(viewerPfb.AddComponent<TestViewer>(), "modelTfm", viewerPfb.transform), "positionInterpolationSpeed", 1000f);
				viewerPfb.SetActive(false);
				game = new GameObject("Game").AddComponent<TestGame>();
				Set(game, "turnDuration", 100L);
				Set(game, "maxTurnPerFrame", maxTurnPerFrame);
				Set(game, "initSeed", 42);
				Set(game, "entityViewersParentTfm", new GameObject("Viewers").transform);
				SceneTools.SetEntityViewerPfbs(game, new Dictionary<string, GameObject> { { "TestEntity", viewerPfb } });
				if (savedActions != null)
				{
					Save save = new GameObject("Save").AddComponent<Save>();
					save.SaveActions(savedActions);
					Set(game, "save", save);
				}
			});
			return game;
		}

		[Fact]
		public void TurnsFollowGameTimeAndEntitiesGetIDsAndViewers()
		{
			using var engine = new Engine();
			TestGame game = MakeGame(maxTurnPerFrame: 1);
			// An entity registers before any clear.
			Assert.Equal(1, new TestEntity(1, Vector3L.zero).ID);
			// Clearing starts the ID count again, so the next two entities get IDs 1 and 2.
			game.ClearAllEntities();
			var a = new TestEntity(1, Vector3L.zero);
			var b = new TestEntity(2, Vector3L.zero);
			Assert.Equal(new[] { 1, 2 }, new[] { a.ID, b.ID });
			var enemies = new List<Entity>();
			// The enemies of player 1 are the entities of any other player, here only b.
			game.GetEnemyEntities<TestEntity>(1, ref enemies);
			Assert.Equal(new Entity[] { b }, enemies);

			game.StartGame();
			// One second gives 10 turns, so a has moved 10 × 1000 units and its viewer sits at x
			// 10. Vector3Comparer allows 0.05 of slack for the viewer's interpolation.
			Headless.Wait(1f);
			Assert.Equal(10, game.CurrentTurn);
			Assert.Equal(10, a.Turns);
			Assert.Equal("TestEntity_P1#1", game.GetEntityViewer(1).name);
			Assert.Equal(new Vector3(10, 0, 0), game.GetEntityViewer(1).Tfm.localPosition, new Vector3Comparer());

			// While paused, no turn runs even though a second passes.
			game.Pause();
			Headless.Wait(1f);
			Assert.Equal(10, game.CurrentTurn);
			// Fast forward makes turns come due faster, but one frame runs one turn at most here.
			Set(game, "fastForwardSpeed", 100f);
			game.FastForward();
			Headless.Frames(2);
			// Two frames, capped at one turn each, take the count from 10 to 12.
			Assert.Equal(12, game.CurrentTurn);

			// Unregistering b removes its viewer after one step.
			b.Unregister();
			Headless.Step();
			Assert.Null(game.GetEntityViewer(2));
			game.ClearAllEntities();
			// After the clear, IDs start again at 1.
			Assert.Equal(1, new TestEntity(1, Vector3L.zero).ID);
		}

		[Fact]
		public void SavedActionsRunOnTheirTurnAndTheRandomSequenceRepeats()
		{
			using var engine = new Engine();
			var logs = new List<string>();
			Application.logMessageReceived += (m, s, t) => logs.Add(m);
			// The saved line names an action type and turn 3. At 100 per turn the action has not
			// run after 0.25 s but has after 0.35 s.
			TestGame game = MakeGame("GARVINOR.Plugins.DeterministGame.Action;3\n");
			game.ClearAllEntities();
			game.StartGame();
			// Three random values are drawn right after the start; restarting reseeds from
			// initSeed 42, so the same three values come back.
			long[] first = { game.GetRandomValue(0L, 9L), game.GetRandomValue(0L, 9L), game.GetRandomValue(1, 6) };
			Headless.Wait(0.25f);
			Assert.DoesNotContain("GARVINOR.Plugins.DeterministGame.Action > Execute!", logs);
			Headless.Wait(0.1f);
			Assert.Contains("GARVINOR.Plugins.DeterministGame.Action > Execute!", logs);

			game.StopGame();
			game.StartGame();
			Assert.Equal(first, new[] { game.GetRandomValue(0L, 9L), game.GetRandomValue(0L, 9L), (long)game.GetRandomValue(1, 6) });
			// RollDice(6, 6) is expected to succeed and RollDice(0, 6) to fail.
			Assert.True(game.RollDice(6, 6));
			Assert.False(game.RollDice(0, 6));
		}

		[Fact]
		public void StorageManagersKeepAddCopyAndReloadTheirObjects()
		{
			using var engine = new Engine();
			// The source reads its objects from a JSON string field. The target keeps its objects
			// in PlayerPrefs under the key joined with _v and the version, here Stats_v2.
			var source = new GameObject("Source").AddComponent<ScriptableObjectFieldDataStorageManager<Blueprint>>();
			Set(source, "objectsSerial", "[{\"Name\":\"a\",\"armorModule\":1},{\"Name\":\"b\",\"armorModule\":2}]");
			var target = new GameObject("Target").AddComponent<PlayerPrefsDataStorageManager<Blueprint>>();
			Set(target, "storagePlayerPrefKey", "Stats");
			Set(target, "serializationVersion", 2);

			// armorModule 2 maps to Carapace and 1 maps to Reinforced, as the reread check at the
			// end shows.
			Assert.Equal(ArmorModule.Carapace, source.GetObject("b").armorModule);
			// Passing false makes GetObject return null for an unknown name.
			Assert.Null(source.GetObject("c", false));
			Assert.Same(source, source.GetObject("a").StorageManager);
			// Deleting everything empties the target before the copy. The copies are new
			// instances, and the stored JSON lists every field of each one.
			target.AddObject(new Blueprint("old"), true);
			target.DeleteAllObjects(false);
			source.CopyObjectsTo(target);
			Assert.NotSame(source.GetObject("a"), target.GetObject("a"));
			Assert.Equal("[{\"locomotionModule\":0,\"weaponModule\":0,\"armorModule\":1,\"capacityModule\":0,\"Name\":\"a\"},{\"locomotionModule\":0,\"weaponModule\":0,\"armorModule\":2,\"capacityModule\":0,\"Name\":\"b\"}]", PlayerPrefs.GetString("Stats_v2"));

			Blueprint changed = target.GetObject("a");
			changed.Name = "changed";
			// Saving one object writes through to the PlayerPrefs file on disk, and a fresh
			// manager with the same key and version reads the renamed object back.
			changed.Save();
			Assert.Contains("changed", System.IO.File.ReadAllText(System.IO.Path.Combine(PlayerPrefs.Folder, "playerprefs.json")));
			var reread = new GameObject("Reread").AddComponent<PlayerPrefsDataStorageManager<Blueprint>>();
			Set(reread, "storagePlayerPrefKey", "Stats");
			Set(reread, "serializationVersion", 2);
			Assert.Equal(ArmorModule.Reinforced, reread.GetObject("changed").armorModule);
		}

		[Fact]
		public void PlayerStatsAreSetReadAndIncremented()
		{
			using var game = new Game();
			var stats = GARVINOR.Games.Gladiabots.GladiabotsPlayerStatManager.Instance;
			// A missing stat gives the supplied default from GetStatInt and null from GetStat.
			Assert.Equal(7, stats.GetStatInt("Missing", 7));
			Assert.Null(stats.GetStat("Missing"));
			stats.SetStat("Count", 2);
			stats.IncrementStat("Count", 3);
			// Without an amount, IncrementStat adds 1, so Other reads 1; Count is 2 + 3 = 5,
			// stored under PlayerStats_v1.
			stats.IncrementStat("Other");
			Assert.Equal(5, stats.GetStatInt("Count"));
			Assert.Equal("1", stats.GetStat("Other"));
			Assert.Contains("\"Name\":\"Count\"", PlayerPrefs.GetString("PlayerStats_v1"));
		}
	}

	/// <summary>
	/// Treats vectors less than 0.05 apart as equal. GetHashCode returns one constant, so hashing
	/// never separates two vectors that Equals would match.
	/// </summary>
	public class Vector3Comparer : IEqualityComparer<Vector3>
	{
		public bool Equals(Vector3 a, Vector3 b) => (a - b).magnitude < 0.05f;
		public int GetHashCode(Vector3 v) => 0;
	}
}
