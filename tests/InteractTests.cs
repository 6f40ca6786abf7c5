/*
 * Tests how Interact runs its events. Each test builds a scene with the SceneTest helpers, gives
 * an interactable one or more events, calls Run and checks the result. Results show up in
 * PlayerPrefs keys written by the event's actions or in the door's own fields. Conditions are
 * checked on PlayerPrefs values and on the door's local int slots, both through Passes, which
 * reports whether the event's action left its marker key. Later tests cover changes an event makes
 * to its own interactable, level loads that wait for the end of the frame, and blocking the door
 * while another object exists.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Op = WelleNex.InteractionKit.Logic.PlayerPrefLogicOperator;
using Type = WelleNex.InteractionKit.Logic.LogicType;

namespace WelleNex.InteractionKit.Tests
{
	public class InteractTests : SceneTest
	{
		[Fact]
		public void ConditionalEvents_FirstPassingEventRunsItsActions()
		{
			Kit(InteractionKit.DetectionMode.Distance3D);
			// Since "lives" is 3, the GreaterThan "2" condition on the first event passes, so its
			// SetString action should write "ran" under "result".
			PlayerPrefs.SetInt("lives", 3);
			Interact.InteractLogic first = Event(PrefCondition(Type.PrefInt, "lives", Op.GreaterThan, "2"));
			first.actions.playerPrefs = new[] { new Actions.PlayerPrefsActions { action = Actions.PlayerPrefsActionType.SetString, key = "result", stringArg = "ran" } };
			Interact door = Interactable("Door", Vector3.zero, first, Event());

			door.Run();

			Assert.Equal("ran", PlayerPrefs.GetString("result"));
		}

		[Fact]
		public void Run_SkipsFailingEventsRunsOnlyTheFirstPassingOneAndThenWaitsForTheTimeout()
		{
			// "missing" is never stored, so this Exists condition fails and Run has to move past
			// this event to the conditionless second one.
			Interact.InteractLogic failing = Event(PrefCondition(Type.PrefInt, "missing", Op.Exists));
			Interact.InteractLogic second = Event();
			Interact.InteractLogic third = Event();
			failing.actions.playerPrefs = new[] { AddToInt("failing") };
			second.actions.playerPrefs = new[] { AddToInt("second") };
			third.actions.playerPrefs = new[] { AddToInt("third") };
			Kit(InteractionKit.DetectionMode.Distance3D);
			Interact door = Interactable("Door", Vector3.zero, failing, second, third);

			door.Run();
			// A second Run right after the first is expected to do nothing, which is why "second"
			// is still 1 here.
			door.Run();
			Assert.Equal(1, PlayerPrefs.GetInt("second"));
			// Eleven frames let the timeout run out, so the next Run fires the second event again
			// and brings it to 2. "third" stays 0 because each Run fires only the first passing
			// event.
			Engine.RunFrames(11);
			door.Run();

			Assert.Equal(0, PlayerPrefs.GetInt("failing"));
			Assert.Equal(2, PlayerPrefs.GetInt("second"));
			Assert.Equal(0, PlayerPrefs.GetInt("third"));
		}

		/// <summary>
		/// A null stored value means nothing is stored under the key. The rows fix these rules: an
		/// empty key fails even DoesNotExist; int 5 counts as equal to "5.0", so IsNot fails; float
		/// 2 equals "2.0"; PrefString never passes GreaterThan or LessThan, even for "7" against
		/// "1"; a non-numeric compare string fails a numeric test.
		/// </summary>
		[Theory]
		[InlineData(Type.PrefInt, "k", 5, Op.Exists, "", true)]
		[InlineData(Type.PrefInt, "k", null, Op.Exists, "", false)]
		[InlineData(Type.PrefInt, "k", null, Op.DoesNotExist, "", true)]
		[InlineData(Type.PrefInt, "k", 5, Op.DoesNotExist, "", false)]
		[InlineData(Type.PrefInt, "", null, Op.DoesNotExist, "", false)]
		[InlineData(Type.PrefFloat, "k", 2f, Op.Equals, "2.0", true)]
		[InlineData(Type.PrefString, "k", "abc", Op.Equals, "abc", true)]
		[InlineData(Type.PrefString, "k", "abc", Op.IsNot, "abd", true)]
		[InlineData(Type.PrefInt, "k", 5, Op.IsNot, "5.0", false)]
		[InlineData(Type.PrefInt, "k", 5, Op.GreaterThan, "4", true)]
		[InlineData(Type.PrefInt, "k", 5, Op.LessThan, "4", false)]
		[InlineData(Type.PrefString, "k", "7", Op.GreaterThan, "1", false)]
		[InlineData(Type.PrefString, "k", "1", Op.LessThan, "7", false)]
		[InlineData(Type.PrefFloat, "k", 2f, Op.GreaterThan, "one", false)]
		public void PlayerPrefsConditions_CompareAsTheirOperatorSays(Type type, string key, object stored, Op op, string compare, bool passes)
		{
			Store(key, stored);

			Assert.Equal(passes, Passes(PrefCondition(type, key, op, compare)));
		}

		[Theory]
		[InlineData(Logic.LogicOperator.Equals, 5, true)]
		[InlineData(Logic.LogicOperator.IsNot, 5, false)]
		[InlineData(Logic.LogicOperator.GreaterThan, 4, true)]
		[InlineData(Logic.LogicOperator.LessThan, 4, false)]
		public void LocalIntConditions_CompareTheSelectedVariable(Logic.LogicOperator op, int compare, bool passes)
		{
			// VariableSelection.Three reads slot 2, which Passes sets to 5, so Equals 5 and
			// GreaterThan 4 pass while IsNot 5 and LessThan 4 fail.
			Assert.Equal(passes, Passes(new Logic.Condition { variableSelection = Logic.VariableSelection.Three, theOperator = op, variableIntCompare = compare }));
		}

		// Runs a door whose third local int is 5, with one event holding the condition.
		bool Passes(Logic.Condition condition)
		{
			Kit(InteractionKit.DetectionMode.Distance3D);
			Interact.InteractLogic il = Event(condition);
			il.actions.playerPrefs = new[] { AddToInt("ran") };
			Interact door = Interactable("Door", Vector3.zero, il);
			door.localIntVariables[2] = 5;
			door.Run();
			// The marker key is written only if the event's action ran, so HasKey tells whether
			// the condition passed.
			return PlayerPrefs.HasKey("ran");
		}

		[Fact]
		public void OwnChanges_RenameRetypeSetALocalIntDropTheIconAndDestroyTheInteraction()
		{
			Kit(InteractionKit.DetectionMode.Distance3D);
			Interact.InteractLogic il = Event();
			Interact door = Interactable("Door", Vector3.zero, il);
			door.overrideIcon = new Sprite("key");
			il.changeInteractionName = "Gate";
			il.changeInteractionType = "Close";
			il.removeOverrideIcon = true;
			il.destroyInteraction = true;
			// No variableSelection is set here, and the assert on slot 0 shows the default
			// selection targets the first local int.
			il.localIntVariableSetup = new[] { new Interact.LocalIntVariableSetup { variableIntOption = Interact.VariableIntOption.SetLocalInt, compare = 7 } };

			door.Run();
			Assert.Equal("Gate", door.nameOfObject);
			Assert.Equal("Close", door.typeOfInteraction);
			Assert.Null(door.overrideIcon);
			Assert.Equal(7, door.localIntVariables[0]);
			GameObject go = door.gameObject;
			// destroyInteraction takes effect after a frame and removes only the Interact
			// component. The door then compares equal to null under Unity's overloaded ==, while
			// its GameObject survives.
			Engine.RunFrames();

			Assert.True(door == null);
			Assert.True(go != null);
		}

		/// <summary>
		/// Slot Ten is index 9, which starts at 5. Adding 2 gives 7 and subtracting 2 gives 3.
		/// Randomizing between compare 3 and compare2 4 is expected to always give 3.
		/// </summary>
		[Theory]
		[InlineData(Interact.VariableIntOption.AddToLocalInt, 2, 0, 7)]
		[InlineData(Interact.VariableIntOption.SubtractFromLocalInt, 2, 0, 3)]
		[InlineData(Interact.VariableIntOption.RandomizeLocalInt, 3, 4, 3)]
		public void LocalIntActions_ChangeTheSelectedVariable(Interact.VariableIntOption option, int compare, int compare2, int expected)
		{
			Interact.InteractLogic il = Event();
			il.localIntVariableSetup = new[] { new Interact.LocalIntVariableSetup { variableSelection = Logic.VariableSelection.Ten, variableIntOption = option, compare = compare, compare2 = compare2 } };
			Kit(InteractionKit.DetectionMode.Distance3D);
			Interact door = Interactable("Door", Vector3.zero, il);
			door.localIntVariables[9] = 5;

			door.Run();

			Assert.Equal(expected, door.localIntVariables[9]);
		}

		/// <summary>
		/// restartLevel wins over loadLevel: with restart set, the scene stays "Test" even when
		/// "Level2" is named. In every case the door is gone after the frame and the console
		/// reports the scene loaded.
		/// </summary>
		[Theory]
		[InlineData(true, "", "Test")]
		[InlineData(false, "Level2", "Level2")]
		[InlineData(true, "Level2", "Test")]
		public void LevelChanges_RestartOrLoadAtTheEndOfTheFrame(bool restart, string loadLevel, string scene)
		{
			Interact.InteractLogic il = Event();
			il.restartLevel = restart;
			il.loadLevel = loadLevel;
			Interact door = RunEvent(il);
			Engine.RunFrames();

			Assert.True(door == null);
			Assert.Equal(scene, SceneManager.GetActiveScene().name);
			Assert.Contains("Loaded scene " + scene, console.ToString());
		}

		[Fact]
		public void BlockInteraction_WhileTheObjectExistsTheInteractIsUntaggedAndLeftOut()
		{
			GameObject chest = new GameObject("Chest Menu");
			Interact.InteractLogic il = Event();
			// The message goes to the object named "Door Interact" and carries the chest as its
			// GameObject argument.
			il.actions.sendMessages = new[] { new Actions.SendMessageAction { findDestination = "Door Interact", functionName = "BlockInteractionWhileThisExists", argType = Actions.SendMessageArgument.SendGameObject, goArg = chest } };
			Interact door = RunEvent(il);
			Engine.RunFrames();
			// While the chest exists, the door is untagged. That drops it from
			// InteractionKit.objects, so nothing can be current.
			Assert.Equal("Untagged", door.gameObject.tag);
			Assert.Empty(InteractionKit.objects);
			Assert.Null(InteractionKit.current);

			Object.Destroy(chest);
			// Two frames after the chest is destroyed, the "Interact" tag is back and the door is
			// listed again.
			Engine.RunFrames(2);

			Assert.Equal("Interact", door.gameObject.tag);
			Assert.Equal(new[] { door.gameObject }, InteractionKit.objects);
		}
	}
}
