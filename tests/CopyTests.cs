/*
 * Checks that Logic.Clone and Actions.Clone give copies that share no condition with the source
 * and turn null entries into objects. It also checks that the copies still run: a cloned
 * send-message action must find its target by name and call it.
 */
using UnityEngine;
using WelleNex.InteractionKit;
using Xunit;

namespace WelleNex.InteractionKit.Tests
{
	public class CopyTests : SceneTest
	{
		[Fact]
		public void CopyEventsAndActions_CopiesAreIndependentAndStillWork()
		{
			Logic.Event source = Event(PrefCondition(Logic.LogicType.PrefInt, "key", Logic.PlayerPrefLogicOperator.Exists), null).logic;
			Logic.Event[] copies = Logic.Clone(new[] { source, null });
			// Changing the copy's key must leave the source's key as it was.
			copies[0].conditions[0].ppKey = "changed";
			Assert.Equal("key", source.conditions[0].ppKey);
			Assert.Equal(Logic.PlayerPrefLogicOperator.Exists, copies[0].conditions[0].ppOperator);
			Assert.NotNull(copies[0].conditions[1]);
			Assert.NotNull(copies[1]);

			Receiver receiver = new GameObject("Target").AddComponent<Receiver>();
			Actions actions = new Actions { sendMessages = new[] { new Actions.SendMessageAction { findDestination = "Target", functionName = "Take" } } };
			Interact.InteractLogic il = Event();
			il.actions = Actions.Clone(actions);
			RunEvent(il);

			Assert.Equal("none", receiver.received);
		}
	}
}
