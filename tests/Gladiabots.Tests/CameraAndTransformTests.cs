/*
 * Checks the camera and transform helper components in a bare headless engine, with each scene
 * built by hand and mouse, wheel and touch input fed one frame at a time. Private fields are set
 * by name through Inspector.Set, inside Headless.Build where the components are created, and each
 * Headless.Step runs one frame. The asserted positions, angles and scales are worked out from the
 * configured speeds, thresholds and bounds.
 */
using GARVINOR.Plugins.Camera;
using GARVINOR.Plugins.Transform;
using GARVINOR.Plugins.UI;
using GARVINOR.Games.Gladiabots.Host;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using static UnityEngine.Inspector;

namespace Gladiabots.Tests
{
	public class CameraAndTransformTests
	{
		/// <summary>
		/// Builds a 100 x 100 ground collider, a UI canvas and a camera 25 units back on a support
		/// tilted 50 degrees. The zoom bounds are negative because the camera sits at a negative
		/// local z, from -40 at the farthest to -10 at the nearest, and tilt is kept between 20 and
		/// 80 degrees.
		/// </summary>
		private static CameraController MakeCamera(out Camera camera)
		{
			new GameObject("EventSystem").AddComponent<EventSystem>();
			SceneTools.UI("Canvas").AddComponent<UIManager>();
			BoxCollider ground = new GameObject("Ground").AddComponent<BoxCollider>();
			ground.size = new Vector3(100, 0.01f, 100);
			GameObject support = new GameObject("Support");
			support.transform.localRotation = Quaternion.Euler(50, 0, 0);
			GameObject cameraGO = new GameObject("Camera");
			cameraGO.tag = "MainCamera";
			cameraGO.transform.SetParent(support.transform, false);
			cameraGO.transform.localPosition = new Vector3(0, 0, -25);
			camera = cameraGO.AddComponent<Camera>();
			CameraController controller = null;
			// A copy in a local, because a lambda cannot capture an out parameter.
			Camera cam = camera;
			Headless.Build(() =>
			{
				controller = support.AddComponent<CameraController>();
				Set(controller, "cam", cam);
				Set(controller, "camSupportTfm", support.transform);
				Set(controller, "raycastCollider", ground);
				foreach (string flag in new[] { "canDrag", "canZoom", "canRotate", "canTilt" }) Set(controller, flag, true);
				Set(controller, "minCamDist", -40f);
				Set(controller, "maxCamDist", -10f);
				Set(controller, "mouseWheelZoomSpeed", 10f);
				Set(controller, "perspectiveCamZoomSpeed", 0.1f);
				Set(controller, "rightClickRotateSpeed", 0.5f);
				Set(controller, "rightClickTiltSpeed", 0.5f);
				Set(controller, "minTilt", 20f);
				Set(controller, "maxTilt", 80f);
			});
			Headless.Step();
			return controller;
		}

		/// <summary>
		/// Presses at from, moves a quarter of the way each frame (25%, 50%, 75%, 100%), then
		/// releases, for six frames in all.
		/// </summary>
		private static void MoveMouse(int button, Vector2 from, Vector2 to)
		{
			Input.mousePosition = from;
			Input.SetMouseButton(button, true);
			Headless.Step();
			for (int i = 1; i <= 4; i++)
			{
				Input.mousePosition = Vector2.Lerp(from, to, i / 4f);
				Headless.Step();
			}
			Input.SetMouseButton(button, false);
			Headless.Step();
		}

		[Fact]
		public void TheCameraPansRotatesTiltsAndZoomsWithinItsBounds()
		{
			using var engine = new Engine();
			CameraController controller = MakeCamera(out Camera camera);
			Transform support = controller.transform;
			int clicks = 0;
			controller.OnMouseUpWithoutDrag += () => clicks++;

			// A press and release in place counts as one click without drag.
			MoveMouse(0, new Vector2(640, 360), new Vector2(640, 360));
			Assert.Equal(1, clicks);
			// A UI action that cancels the click on its release frame keeps it from the world.
			Input.SetMouseButton(0, true);
			Headless.Step();
			Input.SetMouseButton(0, false);
			// The click is cancelled after the button is released but before the frame that
			// handles the release.
			controller.CancelLeftClick();
			Headless.Step();
			Assert.Equal(1, clicks);
			// A 100 px drag is not a click, so the count stays at 1; moving the pointer right
			// moves the support left.
			MoveMouse(0, new Vector2(640, 360), new Vector2(740, 360));
			Assert.Equal(1, clicks);
			Assert.True(support.position.x < -1f, "the ground under the pointer follows it");

			MoveMouse(1, new Vector2(640, 360), new Vector2(700, 360));
			// Rotation starts past the 10 px threshold (at 655) and follows the pointer from there.
			Assert.Equal(22.5f, support.eulerAngles.y, 1);
			MoveMouse(1, new Vector2(640, 360), new Vector2(640, 600));
			// A 240 px upward drag would tilt well past 80 from the starting 50, so the tilt stops
			// at maxTilt.
			Assert.Equal(80f, support.eulerAngles.x, 1);

			Input.SetAxis("Mouse ScrollWheel", 100f);
			Headless.Step();
			// 100 x mouseWheelZoomSpeed 10 overshoots either way, so the zoom stops at -10 here
			// and at -40 after scrolling back.
			Assert.Equal(-10f, camera.transform.localPosition.z);
			Input.SetAxis("Mouse ScrollWheel", -100f);
			Headless.Step();
			Assert.Equal(-40f, camera.transform.localPosition.z);

			// Two fingers spreading apart zoom out on a touch screen.
			Application.isMobilePlatform = true;
			// Two touches start 80 px apart; the second then moves 100 px per frame, making the
			// gap 180, 280 and 380 px.
			Input.touchList.Add(new Touch { position = new Vector2(600, 360) });
			Input.touchList.Add(new Touch { position = new Vector2(680, 360) });
			Headless.Step();
			for (int i = 1; i <= 3; i++)
			{
				Input.touchList[1] = new Touch { position = new Vector2(680 + 100 * i, 360) };
				Headless.Step();
			}
			Assert.True(controller.IsZooming);
			// The zoom starts past the threshold (at 180 px apart), then follows the spread: 200 px more.
			Assert.Equal(-40f + 0.1f * 200, camera.transform.localPosition.z, 1);
		}

		[Fact]
		public void TransformHelpersFaceFollowAndTurn()
		{
			using var engine = new Engine();
			Camera camera = new GameObject("Camera").AddComponent<Camera>();
			camera.tag = "MainCamera";
			camera.transform.position = new Vector3(0, 0, -10);
			GameObject target = new GameObject("Target");
			target.transform.position = new Vector3(3, 4, 5);

			Billboard billboard = new GameObject("Billboard").AddComponent<Billboard>();
			ForceForward forceForward = new GameObject("ForceForward").AddComponent<ForceForward>();
			Set(forceForward, "targetTfm", target.transform);
			Rotator rotator = Set(new GameObject("Rotator").AddComponent<Rotator>(), "rotationSpeed", new Vector3(0, 90, 0));
			TransformSync sync = new GameObject("Sync").AddComponent<TransformSync>();
			sync.SetModel(target.transform);
			CameraZoom zoom = Set(Set(Set(new GameObject("Zoom").AddComponent<CameraZoom>(), "zSpeed", 1f), "minZ", -5f), "maxZ", 5f);

			Headless.Frames(60);
			Assert.Equal(Vector3.back, billboard.transform.forward, new Vector3Comparer());
			// The target is at (3, 4, 5) from the origin: the expected forward drops the height
			// and points away from the target, giving (-3, 0, -5) normalized.
			Assert.Equal(new Vector3(-3, 0, -5).normalized, forceForward.transform.forward, new Vector3Comparer());
			Assert.Equal(90f, rotator.transform.eulerAngles.y, 0.5f);
			Assert.Equal(target.transform.position, sync.transform.position);
			// Facing an orthographic camera, a billboard is parallel to the view, with the camera's roll.
			camera.orthographic = true;
			camera.transform.rotation = Quaternion.Euler(0, 0, 20);
			Headless.Step();
			Assert.Equal(camera.transform.up, billboard.transform.up, new Vector3Comparer());
			Assert.Equal(Vector3.back, billboard.transform.forward, new Vector3Comparer());
			Input.SetAxis("Mouse ScrollWheel", 20f);
			Headless.Step();
			// 20 x zSpeed 1 would pass maxZ, so the position stops at 5.
			Assert.Equal(5f, zoom.transform.localPosition.z);

			GameObject child = new GameObject("Child");
			child.transform.SetParent(target.transform);
			child.AddComponent<Rotator>();
			Assert.Equal("Target/Child", child.transform.GetScenePath());
			Assert.Equal(new[] { child.transform }, target.transform.GetChildren());
			// The child itself has a Rotator but its parent has none, so the null shows that the
			// search covers the parents only.
			Assert.Null(TransformExtensions.GetComponentInParent<Rotator>(child.transform));
			// From z 5 to 8 is 3 units, within one move of 10 x 1, so it arrives and returns true;
			// the next target is 20 away, so only 10 are covered, reaching z 18, and it returns
			// false.
			Assert.True(target.transform.MoveToPosition(new Vector3(3, 4, 8), 10f, 1f));
			Assert.False(target.transform.MoveToPosition(new Vector3(3, 4, 28), 10f, 1f, 2f));
			Assert.Equal(new Vector3(3, 4, 18), target.transform.position);
		}

		[Fact]
		public void AGUIControllerDragsAndZoomsItsTarget()
		{
			using var engine = new Engine();
			GameObject canvas = SceneTools.UI("Canvas");
			canvas.AddComponent<Canvas>();
			canvas.transform.localPosition = new Vector3(640, 360, 0);
			GameObject content = SceneTools.UI("Content", canvas.transform);
			GUIController controller = null;
			Headless.Build(() =>
			{
				controller = SceneTools.UI("Zone", canvas.transform).AddComponent<GUIController>();
				Set(controller, "dragTargetRectTfm", (RectTransform)content.transform);
				Set(controller, "validDragButtons", new[] { PointerEventData.InputButton.Left });
				Set(controller, "mouseWheelZoomSpeed", 1f);
				Set(controller, "zoomMinLocalScale", 0.5f);
				Set(controller, "zoomMaxLocalScale", 2f);
			});
			Vector2 dragged = Vector2.zero;
			controller.OnDragged += delta => dragged += delta;

			// The canvas centre is at x 640, so dragging the zone to 840 moves it 200 px right;
			// the content follows, and the summed OnDragged deltas match its x.
			Assert.True(HeadlessPlayer.Execute("drag Canvas/Zone 840 360"));
			Assert.True(content.transform.localPosition.x > 100);
			Assert.Equal(content.transform.localPosition.x, dragged.x, 1);

			Input.SetAxis("Mouse ScrollWheel", 5f);
			Headless.Step();
			// 5 x mouseWheelZoomSpeed 1 would pass the maximum, so the scale stops at
			// zoomMaxLocalScale 2.
			Assert.Equal(2f, content.transform.localScale.x);

			// With the default bounds, the wheel leaves the scale as it is.
			GameObject other = SceneTools.UI("Other", canvas.transform);
			// This second controller gets only its drag target, with no speed or scale bounds set.
			Headless.Build(() => Set(SceneTools.UI("OtherZone", canvas.transform).AddComponent<GUIController>(), "dragTargetRectTfm", (RectTransform)other.transform));
			Input.SetAxis("Mouse ScrollWheel", 5f);
			Headless.Step();
			Assert.Equal(1f, other.transform.localScale.x);
		}
	}
}
