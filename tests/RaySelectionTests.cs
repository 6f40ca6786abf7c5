using UnityEngine;
using WelleNex.InteractionKit;
using Xunit;

namespace WelleNex.InteractionKit.Tests
{
	public class RaySelectionTests : SceneTest
	{
		[Fact]
		public void RaySelection_PicksTheNearestInteractAlongTheCameraRay()
		{
			Kit(InteractionKit.DetectionMode.CameraRaycast3D);
			new GameObject("Wall").AddComponent<SphereCollider>().transform.position = new Vector3(0, 0, 9);
			Interactable("B", new Vector3(0, 0, 6)).activeDistance = 10;
			Interact a = Interactable("A", new Vector3(0, 0, 3));
			a.activeDistance = 10;

			Engine.RunFrames();

			Assert.Same(a, InteractionKit.current);
		}
	}
}
