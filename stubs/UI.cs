// Plain stand-in for the Unity engine: the canvas and UI components, UnityEvent and scene loading.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine
{
	public enum RenderMode { ScreenSpaceOverlay, WorldSpace }

	public class Canvas : Behaviour
	{
		public RenderMode renderMode;
	}

	public class CanvasGroup : Behaviour
	{
		public float alpha = 1f;
	}

	public class CanvasRenderer : Component
	{
	}
}

namespace UnityEngine.UI
{
	public class CanvasScaler : Behaviour
	{
		public Vector2 referenceResolution = new Vector2(800f, 600f);
	}

	public class Text : Behaviour
	{
		public string text = string.Empty;
	}

	public class Image : Behaviour
	{
		public Sprite sprite;
	}

	/// <summary>
	/// A click invokes onClick.
	/// </summary>
	public class Button : Behaviour
	{
		public UnityEvent onClick = new UnityEvent();
	}
}

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public class UnityEvent
	{
		readonly List<UnityAction> listeners = new List<UnityAction>();

		public void AddListener(UnityAction call)
		{
			listeners.Add(call);
		}

		public void Invoke()
		{
			foreach (UnityAction call in listeners.ToArray())
			{
				call();
			}
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name { get; internal set; }
	}

	/// <summary>
	/// There are no scene files: loading unloads the scene at the end of the frame, destroying every
	/// object in it, and makes the named scene the active one.
	/// </summary>
	public static class SceneManager
	{
		internal static string activeScene = "SampleScene";

		public static Scene GetActiveScene()
		{
			return new Scene { name = activeScene };
		}

		public static void LoadScene(string sceneName)
		{
			Engine.sceneToLoad = sceneName;
		}
	}
}
