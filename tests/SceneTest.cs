using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The engine's state is static, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WelleNex.InteractionKit.Tests
{
	/// <summary>
	/// Each test starts from an empty scene with no PlayerPrefs, and reads what the kit writes to the
	/// console.
	/// </summary>
	public abstract class SceneTest : IDisposable
	{
		readonly TextWriter standardOut = Console.Out;
		protected readonly StringWriter console = new StringWriter();

		protected SceneTest()
		{
			SceneManager.LoadScene("Test");
			Engine.RunFrames();
			PlayerPrefs.DeleteAll();
			Console.SetOut(console);
		}

		public void Dispose()
		{
			Console.SetOut(standardOut);
		}

		protected static Transform Player
		{
			get { return GameObject.Find("Player").transform; }
		}

		/// <summary>
		/// The kit, a camera and a player at the origin looking along +z; selection is refreshed every
		/// frame.
		/// </summary>
		protected static InteractionKit Kit(InteractionKit.DetectionMode mode)
		{
			new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
			new GameObject("Player");
			InteractionKit kit = new GameObject("Kit").AddComponent<InteractionKit>();
			kit.detectionMode = mode;
			kit.triggerWithKeycode = KeyCode.E;
			kit.secondsUntilDistancesAreUpdated = 0;
			return kit;
		}

		/// <summary>
		/// A parent with a collider, and a child holding the Interact.
		/// </summary>
		protected static Interact Interactable(string name, Vector3 position, params Interact.InteractLogic[] events)
		{
			GameObject parent = new GameObject(name);
			parent.transform.position = position;
			parent.AddComponent<SphereCollider>();
			GameObject child = new GameObject(name + " Interact");
			child.transform.parent = parent.transform;
			Interact interact = child.AddComponent<Interact>();
			interact.nameOfObject = name;
			interact.interactLogic = events;
			return interact;
		}

		protected static InteractionKitGUI Gui(InteractionKitGUI.UIPlacement placement)
		{
			GameObject canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas), typeof(CanvasScaler));
			InteractionKitGUI gui = canvas.AddComponent<InteractionKitGUI>();
			gui.canvas = canvas.GetComponent<Canvas>();
			gui.uiPlacement = placement;
			gui.placement = (RectTransform)new GameObject("Placement", typeof(RectTransform), typeof(CanvasGroup)).transform;
			gui.uiContainer = (RectTransform)new GameObject("Container", typeof(RectTransform)).transform;
			gui.nameText = new GameObject("Name").AddComponent<Text>();
			gui.typeText = new GameObject("Type").AddComponent<Text>();
			gui.hotKeyText = new GameObject("HotKey").AddComponent<Text>();
			gui.uiIcon = new GameObject("Icon").AddComponent<Image>();
			gui.defaultInteractionIcon = new Sprite("default");
			return gui;
		}

		protected static Logic.Condition PrefCondition(Logic.LogicType type, string key, Logic.PlayerPrefLogicOperator op, string compare = "")
		{
			return new Logic.Condition { logicType = type, ppKey = key, ppOperator = op, compare = compare };
		}

		protected static Interact.InteractLogic Event(params Logic.Condition[] conditions)
		{
			Interact.InteractLogic il = new Interact.InteractLogic();
			il.logic.conditions = conditions;
			return il;
		}

		protected static void Store(string key, object value)
		{
			if (value is int i)
			{
				PlayerPrefs.SetInt(key, i);
			}
			else if (value is float f)
			{
				PlayerPrefs.SetFloat(key, f);
			}
			else if (value is string s)
			{
				PlayerPrefs.SetString(key, s);
			}
		}

		protected static Actions.PlayerPrefsActions AddToInt(string key)
		{
			return new Actions.PlayerPrefsActions { action = Actions.PlayerPrefsActionType.AddToInt, key = key, intArg = 1 };
		}

		/// <summary>
		/// Runs the event on a door through Interact.Run, with the kit in the scene.
		/// </summary>
		protected static Interact RunEvent(Interact.InteractLogic il)
		{
			Kit(InteractionKit.DetectionMode.Distance3D);
			Interact interact = Interactable("Door", Vector3.zero, il);
			interact.Run();
			return interact;
		}
	}

	/// <summary>
	/// Takes what a SendMessage action hands it.
	/// </summary>
	public class Receiver : MonoBehaviour
	{
		public object received;

		void Take() { received = "none"; }
		void Take(int value) { received = value; }
		void Take(float value) { received = value; }
		void Take(string value) { received = value; }
		void Take(bool value) { received = value; }
		void Take(GameObject value) { received = value; }
		void Take(Transform value) { received = value; }
	}
}
