using UnityEngine;
using WelleNex.InteractionKit;
using Xunit;

namespace WelleNex.InteractionKit.Tests
{
	public class ActionsTests : SceneTest
	{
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
			Assert.Equal(expected[(int)argType], receiver.received);
		}
	}
}
