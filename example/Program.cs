/*
 * Drives the kit through a scripted scene on the stub engine. It builds a camera, a player, an
 * InteractionKit that reads key E, and a canvas whose InteractionKitGUI texts and icon come from
 * the UI helper. It also builds a door whose Interact has two logic entries. It then moves the
 * player and releases E between calls to Engine.RunFrames, printing the prompt texts through the
 * shared gui field, and finally prints the CanvasGroup alpha after the player leaves. Each step
 * relies on the frames run before it, so the order of the walk, the releases and the frame counts
 * matters.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace WelleNex.InteractionKit.Example
{
	/// <summary>
	/// Plays the game's part: builds a small scene with the kit's components, then walks the player to a
	/// door, uses it twice and walks away, running frames through the Unity stand-in.
	/// </summary>
	public static class Program
	{
		static InteractionKitGUI gui;

		public static void Main()
		{
			new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>().transform.position = new Vector3(0, 1, -12);
			Transform player = new GameObject("Player").transform;
			player.position = new Vector3(0, 0, -8);

			InteractionKit kit = new GameObject("InteractionKit").AddComponent<InteractionKit>();
			kit.detectionMode = InteractionKit.DetectionMode.Distance3D;
			kit.triggerWithKeycode = KeyCode.E;

			GameObject canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas), typeof(CanvasScaler));
			gui = canvas.AddComponent<InteractionKitGUI>();
			gui.canvas = canvas.GetComponent<Canvas>();
			gui.uiPlacement = InteractionKitGUI.UIPlacement.Static;
			// The cast holds because UI creates every object with a RectTransform, which the stub
			// GameObject constructor puts in place of the plain Transform.
			gui.placement = (RectTransform)UI<CanvasGroup>("Placement", canvas.transform).transform;
			gui.uiContainer = UI<RectTransform>("Container", gui.placement);
			gui.nameText = UI<Text>("Name", gui.uiContainer);
			gui.typeText = UI<Text>("Type", gui.uiContainer);
			gui.hotKeyText = UI<Text>("HotKey", gui.uiContainer);
			gui.uiIcon = UI<Image>("Icon", gui.uiContainer);

			GameObject door = new GameObject("Door");
			door.AddComponent<SphereCollider>();
			Interact interact = new GameObject("Door Interaction").AddComponent<Interact>();
			interact.transform.parent = door.transform;
			interact.nameOfObject = "Door";
			interact.typeOfInteraction = "Open";
			Interact.InteractLogic opens = new Interact.InteractLogic();
			// The first entry needs the doorOpen pref to be absent, and its own SetInt action then
			// stores that pref, so the condition no longer holds on a second use; the second entry
			// sets no condition.
			opens.logic.conditions = new[] { new Logic.Condition { logicType = Logic.LogicType.PrefInt, ppKey = "doorOpen", ppOperator = Logic.PlayerPrefLogicOperator.DoesNotExist } };
			opens.actions.showMessageInConsole = new[] { "The door opens" };
			opens.actions.playerPrefs = new[] { new Actions.PlayerPrefsActions { action = Actions.PlayerPrefsActionType.SetInt, key = "doorOpen", intArg = 1 } };
			opens.changeInteractionType = "Close";
			Interact.InteractLogic alreadyOpen = new Interact.InteractLogic();
			alreadyOpen.actions.showMessageInConsole = new[] { "The door is already open" };
			interact.interactLogic = new[] { opens, alreadyOpen };

			Console.WriteLine("The player walks up to the door.");
			for (int i = 0; i < 20; i++)
			{
				// Twenty steps of 0.3 take the player from z = -8 to z = -2, two units in front of
				// the door at the origin.
				player.position = player.position + new Vector3(0, 0, 0.3f);
				Engine.RunFrames();
			}
			PrintPrompt();

			Console.WriteLine("E is released.");
			// The release takes effect only on the next frame, when Input.NextFrame makes
			// GetKeyUp(E) true for that one frame.
			Input.ReleaseKey(KeyCode.E);
			Engine.RunFrames();
			PrintPrompt();

			Console.WriteLine("Past the trigger timeout, E is released again.");
			// Twelve frames of the default 0.05 seconds advance Time.time by 0.6 seconds before
			// the second release.
			Engine.RunFrames(12);
			Input.ReleaseKey(KeyCode.E);
			Engine.RunFrames();

			Console.WriteLine("The player walks away.");
			player.position = new Vector3(0, 0, -10);
			Engine.RunFrames(20);
			Console.WriteLine("The prompt faded out (alpha " + gui.placement.GetComponent<CanvasGroup>().alpha + ").");
		}

		static T UI<T>(string name, Transform parent) where T : Component
		{
			GameObject go = new GameObject(name, typeof(RectTransform), typeof(T));
			go.transform.parent = parent;
			return go.GetComponent<T>();
		}

		static void PrintPrompt()
		{
			Console.WriteLine("Prompt: " + gui.nameText.text + " / " + gui.typeText.text + " / " + gui.hotKeyText.text);
		}
	}
}
