/*
 * Checks the kit's Actions one group at a time. Each test fills the actions of a logic entry made
 * by Event, runs it with RunEvent and reads back the scene, a Receiver or PlayerPrefs. The
 * theories cover where a created copy is placed, every argument type of a send-message action, and
 * each PlayerPrefs action against a value already stored under the same key.
 */
using UnityEngine;
using Xunit;
using PrefsAction = WelleNex.InteractionKit.Actions.PlayerPrefsActionType;

namespace WelleNex.InteractionKit.Tests
{
	public class ActionsTests : SceneTest
	{
		[Fact]
		public void GeneralActions_CreateActivateDeactivateDestroyInvokeAndLog()
		{
			GameObject prefab = new GameObject("Box");
			Transform spot = new GameObject("Spot").transform;
			spot.position = new Vector3(5, 0, 0);
			GameObject hidden = new GameObject("Hidden");
			hidden.SetActive(false);
			GameObject lamp = new GameObject("Lamp");
			GameObject crate = new GameObject("Crate");
			GameObject barrel = new GameObject("Barrel");
			int invoked = 0;
			Interact.InteractLogic il = Event();
			il.actions.createObjects = new[] { new Actions.ObjectCreationAction { createObject = prefab, createLocation = spot } };
			il.actions.activateTheseObjects = new[] { hidden };
			il.actions.deactivateTheseObjectsByName = new[] { "Lamp" };
			il.actions.destroyTheseObjectsByName = new[] { "Crate" };
			il.actions.destroyTheseObjects = new[] { barrel };
			il.actions.unityEventActions.AddListener(() => invoked++);
			il.actions.showMessageInConsole = new[] { "Hello" };

			RunEvent(il);
			// Destroy only queues objects until the end of a frame in the stub engine, so this
			// frame must run before the crate and barrel count as gone.
			Engine.RunFrames();

			Assert.Equal(spot.position, GameObject.Find("Box(Clone)").transform.position);
			Assert.True(hidden.activeSelf);
			Assert.False(lamp.activeSelf);
			// Compares through the Object == operator, under which a destroyed object equals null;
			// Assert.Null would see a live reference and fail.
			Assert.True(crate == null);
			Assert.True(barrel == null);
			Assert.Equal(1, invoked);
			Assert.Contains("Hello", console.ToString());
		}

		[Theory]
		[InlineData(false, "", 0f)]
		[InlineData(true, "Marker", 7f)]
		public void CreateObjects_PlacesTheCopyAtSelfOrAtAnObjectFoundByName(bool useLocation, string find, float x)
		{
			Transform spot = new GameObject("Spot").transform;
			spot.position = new Vector3(5, 0, 0);
			new GameObject("Marker").transform.position = new Vector3(7, 0, 0);
			Interact.InteractLogic il = Event();
			il.actions.createObjects = new[] { new Actions.ObjectCreationAction { createObject = new GameObject("Box"), createLocation = useLocation ? spot : null, findGameObjectLocation = find } };

			RunEvent(il);

			// With no location and an empty name the copy lands at x 0; with both set, the object
			// found by name wins, giving 7 rather than the spot's 5.
			Assert.Equal(new Vector3(x, 0, 0), GameObject.Find("Box(Clone)").transform.position);
		}

		[Theory]
		[InlineData(Actions.SendMessageArgument.None)]
		[InlineData(Actions.SendMessageArgument.SendString)]
		[InlineData(Actions.SendMessageArgument.SendInt)]
		[InlineData(Actions.SendMessageArgument.SendFloat)]
		[InlineData(Actions.SendMessageArgument.SendBoolean)]
		[InlineData(Actions.SendMessageArgument.SendGameObject)]
		[InlineData(Actions.SendMessageArgument.SendTransform)]
		public void SendMessage_HandsEachArgumentTypeToTheReceiver(Actions.SendMessageArgument argType)
		{
			GameObject target = new GameObject("Target");
			Receiver receiver = target.AddComponent<Receiver>();
			Interact.InteractLogic il = Event();
			il.actions.sendMessages = new[] { new Actions.SendMessageAction { destination = target, functionName = "Take", argType = argType, stringArg = "hi", intArg = 5, floatArg = 2.5f, booleanArg = true, goArg = target, transformArg = target.transform } };

			RunEvent(il);

			object[] expected = { "none", "hi", 5, 2.5f, true, target, target.transform };
			// Indexing expected by the enum value assumes the SendMessageArgument members count
			// from 0 in the same order as this array, with None matching "none".
			Assert.Equal(expected[(int)argType], receiver.received);
		}

		[Theory]
		[InlineData(PrefsAction.AddToInt, null, 2)]
		[InlineData(PrefsAction.SubtractFromInt, 5, 3)]
		[InlineData(PrefsAction.AddToFloat, null, 2.5f)]
		[InlineData(PrefsAction.SubtractFromFloat, 1f, -1.5f)]
		[InlineData(PrefsAction.SetString, 5, "hi")]
		[InlineData(PrefsAction.SetInt, "hi", 2)]
		[InlineData(PrefsAction.SetFloat, 5, 2.5f)]
		[InlineData(PrefsAction.DeleteKey, 5, null)]
		[InlineData(PrefsAction.DeleteAllKeys, 5, null)]
		public void PlayerPrefsActions_StoreTheResultUnderItsType(PrefsAction action, object stored, object expected)
		{
			Store("k", stored);
			Interact.InteractLogic il = Event();
			il.actions.playerPrefs = new[] { new Actions.PlayerPrefsActions { action = action, key = "k", intArg = 2, floatArg = 2.5f, stringArg = "hi" } };

			RunEvent(il);

			// SubtractFromInt gives 5 - 2 = 3 and SubtractFromFloat gives 1 - 2.5 = -1.5. Adding
			// to a missing key starts from 0, giving 2 or 2.5, and a Set action replaces a value
			// of another type.
			Assert.Equal(expected, Stored("k"));
		}

		// The value under the key, read as the type it holds; null when there is none.
		static object Stored(string key)
		{
			if (!PlayerPrefs.HasKey(key))
			{
				return null;
			}
			// The stub returns the default when a key is read as a type other than the stored one,
			// so a non-empty string marks a string and a non-zero int marks an int. A stored 0 or
			// empty string therefore comes back as 0f.
			if (PlayerPrefs.GetString(key) != string.Empty)
			{
				return PlayerPrefs.GetString(key);
			}
			return PlayerPrefs.GetInt(key) != 0 ? PlayerPrefs.GetInt(key) : (object)PlayerPrefs.GetFloat(key);
		}
	}
}
