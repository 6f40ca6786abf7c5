/*
 * Tests how InteractionKit picks InteractionKit.current in each DetectionMode. The modes covered
 * are camera and custom rays, nearest-in-range checks in 3D and 2D, mouse rays, line of sight
 * blocked by tag or layer, and facing direction. Each test sets up the kit, places interactables
 * and colliders, and runs frames so the kit updates its choice. It then asserts which Interact, if
 * any, is current.
 */
using UnityEngine;
using Xunit;
using Mode = WelleNex.InteractionKit.InteractionKit.DetectionMode;

namespace WelleNex.InteractionKit.Tests
{
	public class SelectionTests : SceneTest
	{
		[Fact]
		public void RaySelection_PicksTheNearestInteractAlongTheCameraRay()
		{
			Kit(Mode.CameraRaycast3D);
			// The wall at z 9 lies behind both interactables, so the ray meets A at 3 first. B at
			// 6 is within range but farther away.
			new GameObject("Wall").AddComponent<SphereCollider>().transform.position = new Vector3(0, 0, 9);
			Interactable("B", new Vector3(0, 0, 6)).activeDistance = 10;
			Interact a = Interactable("A", new Vector3(0, 0, 3));
			a.activeDistance = 10;

			Engine.RunFrames();

			Assert.Same(a, InteractionKit.current);
		}

		[Theory]
		[InlineData(4f, true)]
		[InlineData(2f, false)]
		public void RaySelection_FindsAGrandchildWithinItsActiveDistance(float activeDistance, bool selected)
		{
			Kit(Mode.CustomRaycast3D);
			Interact door = Interactable("Door", new Vector3(0, 0, 3));
			Transform middle = new GameObject("Middle").transform;
			middle.parent = door.transform.parent;
			// Putting the door under a new Middle transform makes it a grandchild of its old
			// parent, and the ray must still resolve it. With the door at z 3, an active distance
			// of 4 reaches it and 2 does not.
			door.transform.parent = middle;
			door.activeDistance = activeDistance;

			Engine.RunFrames();

			Assert.Equal(selected, InteractionKit.current == door);
		}

		[Fact]
		public void ProximitySelection3D_PicksTheNearestInteractInRange()
		{
			Kit(Mode.Distance3D);
			// Near is 2 away and Far is 3 away, so Near wins. currentParent is expected to be the
			// chosen interact's parent.
			Interactable("Far", new Vector3(0, 0, 3));
			Interact near = Interactable("Near", new Vector3(-2, 0, 0));

			Engine.RunFrames();

			Assert.Same(near, InteractionKit.current);
			Assert.Same(near.transform.parent, InteractionKit.currentParent);
		}

		[Fact]
		public void ProximitySelection2D_PicksTheNearestInteractInRange()
		{
			Kit(Mode.Distance2D);
			Interact near = Interactable("Near", new Vector3(0, 2, 0));
			Interactable("Far", new Vector3(3, 0, 0));
			// Near at 2 beats Far at 3, and Out at 5 is expected to be out of range.
			Interactable("Out", new Vector3(-5, 0, 0));

			Engine.RunFrames();

			Assert.Same(near, InteractionKit.current);
		}

		[Theory]
		[InlineData(Mode.MouseRaycast3D)]
		[InlineData(Mode.MouseRaycast2D)]
		public void PointerSelection_PicksTheInteractUnderTheMouse(Mode mode)
		{
			Kit(mode);
			Interact door = Interactable("Door", new Vector3(0, 0, 5));
			// The parent gets a CircleCollider2D so the MouseRaycast2D case has a 2D collider to
			// hit.
			door.transform.parent.gameObject.AddComponent<CircleCollider2D>();

			Input.mousePosition = new Vector3(640, 360, 0);
			Engine.RunFrames();
			Assert.Same(door, InteractionKit.current);

			// With the mouse moved to the screen origin, no collider lies under it and current is
			// expected to clear.
			Input.mousePosition = Vector3.zero;
			Engine.RunFrames();
			Assert.Null(InteractionKit.current);
		}

		/// <summary>
		/// In 2D, a blocker counts by drawing order, not by depth. Sorting order 1 blocks even at z
		/// 6, behind the door, while order -1 does not block even at z 4, in front of it.
		/// </summary>
		[Theory]
		[InlineData(6f, 1, false)]
		[InlineData(4f, -1, true)]
		public void PointerSelection2D_ABlockerCountsOnlyWhenDrawnAbove(float blockerZ, int sortingOrder, bool selected)
		{
			Kit(Mode.MouseRaycast2D).blockTags = new[] { "Wall" };
			Interact door = Interactable("Door", new Vector3(0, 0, 5));
			door.transform.parent.gameObject.AddComponent<CircleCollider2D>();
			GameObject blocker = new GameObject("Blocker", typeof(CircleCollider2D)) { tag = "Wall" };
			blocker.transform.position = new Vector3(0, 0, blockerZ);
			blocker.AddComponent<SpriteRenderer>().sortingOrder = sortingOrder;

			Input.mousePosition = new Vector3(640, 360, 0);
			Engine.RunFrames();

			Assert.Equal(selected, InteractionKit.current == door);
		}

		[Theory]
		[InlineData(Mode.CameraRaycast3D, true)]
		[InlineData(Mode.CameraRaycast3D, false)]
		[InlineData(Mode.Distance3D, true)]
		[InlineData(Mode.Distance3D, false)]
		[InlineData(Mode.Distance2D, true)]
		[InlineData(Mode.Distance2D, false)]
		[InlineData(Mode.MouseRaycast3D, true)]
		[InlineData(Mode.MouseRaycast3D, false)]
		public void LineOfSight_IsBlockedByATagOrALayer(Mode mode, bool byTag)
		{
			InteractionKit kit = Kit(mode);
			// Turning the camera 90° about y aims it along +x. The door at x 3 and the blocker at
			// x 1.5 then both lie on its line, and the blocker carries both a 3D and a 2D collider
			// so every mode meets it.
			Camera.main.transform.rotation = Quaternion.Euler(0, 90, 0);
			Interact door = Interactable("Door", new Vector3(3, 0, 0));
			GameObject blocker = new GameObject("Blocker", typeof(SphereCollider), typeof(CircleCollider2D));
			blocker.transform.position = new Vector3(1.5f, 0, 0);
			Input.mousePosition = new Vector3(640, 360, 0);
			Engine.RunFrames();
			Assert.Same(door, InteractionKit.current);

			if (byTag)
			{
				blocker.tag = "Wall";
				kit.blockTags = new[] { "Wall" };
			}
			else
			{
				blocker.layer = 8;
				// Layer 8 as a bit mask is 1 << 8, or 256.
				kit.blockLayers = 1 << 8;
			}
			Engine.RunFrames();

			Assert.Null(InteractionKit.current);
		}

		/// <summary>
		/// Both 3D rows put the door 2 away, at 30° and at 60° from the z axis, and only the first
		/// is selected. The player is scaled -1 on x and flipped, so in 2D only the door at x -2 is
		/// faced under either direction mode.
		/// </summary>
		[Theory]
		[InlineData(Mode.DistanceAndDirection3D, InteractionKit.DirectionMode2D.LocalScaleX, 1f, 1.732f, true)]
		[InlineData(Mode.DistanceAndDirection3D, InteractionKit.DirectionMode2D.LocalScaleX, 1.732f, 1f, false)]
		[InlineData(Mode.DistanceAndDirection2D, InteractionKit.DirectionMode2D.LocalScaleX, -2f, 0f, true)]
		[InlineData(Mode.DistanceAndDirection2D, InteractionKit.DirectionMode2D.LocalScaleX, 2f, 0f, false)]
		[InlineData(Mode.DistanceAndDirection2D, InteractionKit.DirectionMode2D.SpriteRendererFlipX, -2f, 0f, true)]
		[InlineData(Mode.DistanceAndDirection2D, InteractionKit.DirectionMode2D.SpriteRendererFlipX, 2f, 0f, false)]
		public void Facing_SelectsOnlyWhatThePlayerFaces(Mode mode, InteractionKit.DirectionMode2D directionMode, float x, float z, bool selected)
		{
			InteractionKit kit = Kit(mode);
			kit.directionMode2D = directionMode;
			// The sprite renderer used for SpriteRendererFlipX is looked up by this name.
			kit.findDirectionalSpriteRenderer = "Player";
			Player.localScale = new Vector3(-1, 1, 1);
			Player.gameObject.AddComponent<SpriteRenderer>().flipX = true;
			Interact door = Interactable("Door", new Vector3(x, 0, z));

			Engine.RunFrames();

			Assert.Equal(selected, InteractionKit.current == door);
		}
	}
}
