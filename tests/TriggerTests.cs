/*
 * Tests how a selected Interact gets triggered and what the kit reports as the selection changes.
 * Door() builds an interactable at z 2 whose single event increments "runs", so the run count
 * shows how many triggers went through. The tests cover the three trigger sources, the timeout
 * between triggers, enter and leave feedback, and the refreshing of InteractionKit.objects.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Mode = WelleNex.InteractionKit.InteractionKit.DetectionMode;

namespace WelleNex.InteractionKit.Tests
{
	public class TriggerTests : SceneTest
	{
		Interact Door()
		{
			Interact.InteractLogic il = Event();
			il.actions.playerPrefs = new[] { AddToInt("runs") };
			return Interactable("Door", new Vector3(0, 0, 2), il);
		}

		[Theory]
		[InlineData("key")]
		[InlineData("button")]
		[InlineData("gui")]
		public void TriggerTheSelection_RunsItOnceWithSoundAndEvent(string trigger)
		{
			InteractionKit kit = Kit(Mode.Distance3D);
			kit.triggerWithInputGetButton = "Submit";
			kit.triggerWithGuiButton = new GameObject("Button").AddComponent<Button>();
			AudioClip click = new AudioClip("click");
			kit.playWhenTriggeringInteraction = new InteractionKit.AudioClipSetup { clip = click };
			int raised = 0;
			InteractionKit.InteractionTriggered count = () => raised++;
			InteractionKit.OnInteractionTriggered += count;
			Door();
			// Eleven frames let the initial trigger timeout pass, as TriggerTimeout shows, so the
			// first trigger is not ignored.
			Engine.RunFrames(11);

			if (trigger == "key")
			{
				Input.ReleaseKey(KeyCode.E);
			}
			else if (trigger == "button")
			{
				Input.ReleaseButton("Submit");
			}
			else
			{
				kit.triggerWithGuiButton.onClick.Invoke();
			}
			Engine.RunFrames();
			// The events are static, so handlers are removed here to keep them from counting in
			// other tests.
			InteractionKit.OnInteractionTriggered -= count;

			Assert.Equal(1, PlayerPrefs.GetInt("runs"));
			Assert.Equal(1, raised);
			Assert.Same(click, kit.useThisAudioSourceTrigger.clip);
			Assert.True(kit.useThisAudioSourceTrigger.isPlaying);
		}

		[Fact]
		public void TriggerTimeout_IgnoresReleasesWithinTheTimeout()
		{
			Kit(Mode.Distance3D);
			Door();
			// Four frames plus the one inside ReleaseE are still within the timeout, so this
			// release is ignored.
			Engine.RunFrames(4);
			ReleaseE();
			Assert.Equal(0, PlayerPrefs.GetInt("runs"));

			Engine.RunFrames(6);
			ReleaseE();
			// After the first release runs the door, the release one frame later falls inside the
			// new timeout and is ignored.
			ReleaseE();
			Assert.Equal(1, PlayerPrefs.GetInt("runs"));

			Engine.RunFrames(10);
			ReleaseE();
			Assert.Equal(2, PlayerPrefs.GetInt("runs"));
		}

		static void ReleaseE()
		{
			Input.ReleaseKey(KeyCode.E);
			Engine.RunFrames();
		}

		[Fact]
		public void SelectionFeedback_SoundsEventsAndGameIconFollowTheSelection()
		{
			InteractionKit kit = Kit(Mode.Distance3D);
			AudioClip enter = new AudioClip("enter");
			AudioClip leave = new AudioClip("leave");
			kit.playWhenEnteringInteractionArea = new InteractionKit.AudioClipSetup { clip = enter };
			kit.playWhenLeavingInteractionArea = new InteractionKit.AudioClipSetup { clip = leave };
			int changed = 0;
			int lost = 0;
			InteractionKit.InteractionChanged onChanged = () => changed++;
			InteractionKit.InteractionLost onLost = () => lost++;
			InteractionKit.OnInteractionChanged += onChanged;
			InteractionKit.OnInteractionLost += onLost;
			Interact gate = Interactable("Gate", new Vector3(0, 0, 3));
			gate.hideGameIcon = new GameObject("Gate Icon");
			Interact door = Door();
			door.hideGameIcon = new GameObject("Game Icon");

			Engine.RunFrames(3);
			// Only one change is raised because the door at 2 is chosen over the gate at 3. Only
			// the selected door's game icon is hidden.
			Assert.Equal(1, changed);
			Assert.Same(enter, kit.useThisAudioSourceFoundLost.clip);
			Assert.False(door.hideGameIcon.activeSelf);
			Assert.True(gate.hideGameIcon.activeSelf);

			// At z -10 the player is out of range, so the selection is lost once, the leave clip
			// plays and the door's icon comes back.
			Player.position = new Vector3(0, 0, -10);
			Engine.RunFrames(3);
			InteractionKit.OnInteractionChanged -= onChanged;
			InteractionKit.OnInteractionLost -= onLost;

			Assert.Equal(1, lost);
			Assert.Same(leave, kit.useThisAudioSourceFoundLost.clip);
			Assert.True(kit.useThisAudioSourceFoundLost.isPlaying);
			Assert.True(door.hideGameIcon.activeSelf);
		}

		[Fact]
		public void InteractionObjects_AreRefreshedByStartOnDestroyAndUpdateInteractionObjects()
		{
			// The long refresh interval ensures that any change to the list comes from Start,
			// OnDestroy or UpdateInteractionObjects.
			Kit(Mode.Distance3D).secondsUntilObjectsAreUpdated = 100;
			Engine.RunFrames();
			Interact door = Door();
			Interact gate = Interactable("Gate", Vector3.zero);
			Engine.RunFrames();
			Assert.Equal(new[] { door.gameObject, gate.gameObject }, InteractionKit.objects);

			Object.Destroy(gate.transform.parent.gameObject);
			Engine.RunFrames(2);
			Assert.Equal(new[] { door.gameObject }, InteractionKit.objects);

			door.gameObject.tag = "Untagged";
			// Untagging alone leaves the list as it is. The explicit update, followed by a frame,
			// empties it.
			InteractionKit.UpdateInteractionObjects();
			Engine.RunFrames();
			Assert.Empty(InteractionKit.objects);
		}
	}
}
