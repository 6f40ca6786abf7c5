using UnityEngine;
using WelleNex.InteractionKit;
using Xunit;

namespace WelleNex.InteractionKit.Tests
{
	public class ConditionalEventsTests : SceneTest
	{
		[Fact]
		public void ConditionalEvents_FirstPassingEventRunsItsActions()
		{
			Kit(InteractionKit.DetectionMode.Distance3D);
			PlayerPrefs.SetInt("lives", 3);
			Interact.InteractLogic first = Event(PrefCondition(Logic.LogicType.PrefInt, "lives", Logic.PlayerPrefLogicOperator.GreaterThan, "2"));
			first.actions.playerPrefs = new[] { new Actions.PlayerPrefsActions { action = Actions.PlayerPrefsActionType.SetString, key = "result", stringArg = "ran" } };
			Interact door = Interactable("Door", Vector3.zero, first, Event());

			door.Run();

			Assert.Equal("ran", PlayerPrefs.GetString("result"));
		}
	}
}
