/*
 * Checks what InteractionKitGUI shows for a door at z = 2: the prompt texts and icon, icon
 * overrides, the fade in and out, and where the prompt is placed. Each test builds a kit, a GUI in
 * a given placement mode and the door through the scene helpers. It then runs frames of the stub
 * engine and reads the texts, the sprite, the CanvasGroup alpha and the container's scale and
 * rotation.
 */
using UnityEngine;
using Xunit;
using Mode = WelleNex.InteractionKit.InteractionKit.DetectionMode;
using Placement = WelleNex.InteractionKit.InteractionKitGUI.UIPlacement;

namespace WelleNex.InteractionKit.Tests
{
	public class GuiTests : SceneTest
	{
		[Theory]
		[InlineData(InteractionKitGUI.HotKeyTextOptions.KeyCode, "[ E ]")]
		[InlineData(InteractionKitGUI.HotKeyTextOptions.GetButton, "[ Submit ]")]
		[InlineData(InteractionKitGUI.HotKeyTextOptions.CustomString, "[ Tap ]")]
		public void OnScreenPrompt_ShowsNameTypeHotkeyAndIcon(InteractionKitGUI.HotKeyTextOptions option, string hotkey)
		{
			Kit(Mode.Distance3D).triggerWithInputGetButton = "Submit";
			InteractionKitGUI gui = Gui(Placement.Static);
			gui.hotKeyOptions = option;
			gui.customHotKeyString = "Tap";
			Interactable("Door", new Vector3(0, 0, 2)).typeOfInteraction = "Open";

			Engine.RunFrames(10);

			Assert.Equal("Door", gui.nameText.text);
			Assert.Equal("Open", gui.typeText.text);
			Assert.Equal(hotkey, gui.hotKeyText.text);
			Assert.Same(gui.defaultInteractionIcon, gui.uiIcon.sprite);
			Assert.Equal(1f, gui.placement.GetComponent<CanvasGroup>().alpha);
			Assert.Equal(Vector3.one, gui.uiContainer.localScale);
			Assert.Equal(RenderMode.ScreenSpaceOverlay, gui.canvas.renderMode);
		}

		[Theory]
		[InlineData(false, "key")]
		[InlineData(true, "default")]
		public void PromptIcon_ShowsAnOverrideSetByAnEventUnlessIgnored(bool ignoreOverrides, string icon)
		{
			Kit(Mode.Distance3D);
			InteractionKitGUI gui = Gui(Placement.Static);
			gui.ignoreIconOverrides = ignoreOverrides;
			Interact.InteractLogic il = Event();
			il.changeOverrideIcon = new Sprite("key");
			Interact door = Interactable("Door", new Vector3(0, 0, 2), il);
			Engine.RunFrames();

			door.Run();
			Engine.RunFrames();

			Assert.Equal(icon, gui.uiIcon.sprite.name);
		}

		[Fact]
		public void PromptFadeOut_PutsTheDefaultIconBackOnceFaded()
		{
			Kit(Mode.Distance3D);
			InteractionKitGUI gui = Gui(Placement.Static);
			Interactable("Door", new Vector3(0, 0, 2)).overrideIcon = new Sprite("key");
			// Ten frames are enough for the prompt to appear fully, and the override icon shows
			// while it does.
			Engine.RunFrames(10);
			Assert.Equal("key", gui.uiIcon.sprite.name);

			Player.position = new Vector3(0, 0, -10);
			Engine.RunFrames();
			// One frame after the player leaves, the prompt is still fading, so the override
			// stays; only once alpha reaches 0 does the default icon come back.
			Assert.Equal("key", gui.uiIcon.sprite.name);
			Engine.RunFrames(10);

			Assert.Equal(0f, gui.placement.GetComponent<CanvasGroup>().alpha);
			Assert.Same(gui.defaultInteractionIcon, gui.uiIcon.sprite);
		}

		[Fact]
		public void PromptTransitions_FadeScaleAndTurnWithAlpha()
		{
			Kit(Mode.Distance3D);
			InteractionKitGUI gui = Gui(Placement.Static);
			gui.useRotation = true;
			Interactable("Door", new Vector3(0, 0, 2));
			CanvasGroup group = gui.placement.GetComponent<CanvasGroup>();

			Engine.RunFrames(2);
			Assert.Equal(0.3f, group.alpha, 4);
			Assert.Equal(0.3f, gui.uiContainer.localScale.x, 4);
			// The turn follows alpha as a fraction of a full circle, 0.3 × 360 = 108 degrees about
			// z, matching the 0.3 used for the scale.
			Assert.True(gui.uiContainer.localRotation == Quaternion.Euler(0, 0, 108));

			gui.useOpacity = false;
			Player.position = new Vector3(0, 0, -10);
			Engine.RunFrames();
			// With opacity switched off, alpha stays at 1 even as the prompt goes away.
			Assert.Equal(1f, group.alpha);
		}

		[Theory]
		[InlineData(Placement.MoveToInteractionObject3D)]
		[InlineData(Placement.MoveToInteractionObject2D)]
		public void PromptPlacement_FollowsTheObjectInWorldSpaceAndStaticRestoresIt(Placement mode)
		{
			Kit(Mode.Distance3D);
			Camera.main.transform.position = new Vector3(0, 0, -10);
			InteractionKitGUI gui = Gui(mode);
			Interactable("Door", new Vector3(0, 0, 2));
			Transform placement = gui.placement;
			// 1280 is Screen.width in the stub engine.
			float ratio = 800f / 1280f;

			Engine.RunFrames();

			// The prompt sits one unit above the door at (0, 0, 2).
			Assert.Equal(new Vector3(0, 1, 2), placement.position);
			Assert.Equal(RenderMode.WorldSpace, gui.canvas.renderMode);
			Vector3 toCamera = Camera.main.transform.position - placement.position;
			if (mode == Placement.MoveToInteractionObject3D)
			{
				Assert.True(Vector3.Dot(placement.forward, toCamera.normalized) > 0.9999f);
				// Here toCamera is (0, -1, -12), so the scale is 0.625 × 0.00125 × about 12.04,
				// about 0.0094, growing with the distance to the camera.
				Assert.Equal(ratio * 0.00125f * toCamera.magnitude, placement.localScale.x, 6);
			}
			else
			{
				Assert.True(placement.rotation == Quaternion.Euler(0, 180, 0));
				// The 2D mode keeps a fixed turn and a fixed scale of 0.625 × 0.00125 =
				// 0.00078125.
				Assert.Equal(ratio * 0.00125f, placement.localScale.x, 6);
			}

			gui.uiPlacement = Placement.Static;
			Engine.RunFrames();
			Assert.Equal(Vector3.one, placement.localScale);
			Assert.Equal(RenderMode.ScreenSpaceOverlay, gui.canvas.renderMode);
		}
	}
}
