// Plain stand-in for the Unity engine: the frame loop, time, input, PlayerPrefs, console, audio and renderers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	/// <summary>
	/// The frame loop, which the engine itself would run.
	/// </summary>
	public static class Engine
	{
		internal const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		internal static readonly List<Component> components = new List<Component>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Object> destroyQueue = new List<Object>();
		internal static string sceneToLoad;
		static int frame;

		/// <summary>
		/// Runs count frames of deltaTime seconds each: Start once before a component's first Update,
		/// then Update, coroutines, LateUpdate and the end-of-frame destroys.
		/// </summary>
		public static void RunFrames(int count = 1, float deltaTime = 0.05f)
		{
			for (int i = 0; i < count; i++)
			{
				frame++;
				Time.deltaTime = deltaTime;
				Time.time += deltaTime;
				Time.timeSinceLevelLoad += deltaTime;
				Input.NextFrame();
				foreach (MonoBehaviour mb in Running().Where(mb => !mb.started))
				{
					mb.started = true;
					Send(mb, "Start");
				}
				foreach (MonoBehaviour mb in Running().Where(mb => mb.started))
				{
					Send(mb, "Update");
				}
				foreach (Coroutine c in coroutines.ToArray())
				{
					if (coroutines.Contains(c) && c.owner.gameObject.activeInHierarchy && frame >= c.resumeFrame && Time.time >= c.resumeTime && !Step(c))
					{
						coroutines.Remove(c);
					}
				}
				foreach (MonoBehaviour mb in Running().Where(mb => mb.started))
				{
					Send(mb, "LateUpdate");
				}
				EndOfFrame();
			}
		}

		static MonoBehaviour[] Running()
		{
			return components.OfType<MonoBehaviour>().Where(mb => mb.enabled && mb.gameObject.activeInHierarchy).ToArray();
		}

		internal static IEnumerable<T> Active<T>()
		{
			return components.Where(c => c.gameObject.activeInHierarchy).OfType<T>();
		}

		internal static void Send(Component c, string message)
		{
			MethodInfo m = c.GetType().GetMethod(message, flags, null, Type.EmptyTypes, null);
			if (m != null)
			{
				// An exception thrown by the message propagates out of RunFrames and cuts the
				// frame short, unlike Unity, which logs it and goes on calling the other scripts.
				m.Invoke(c, BindingFlags.DoNotWrapExceptions, null, null, null);
			}
		}

		internal static void Wake(Component c)
		{
			Send(c, "Awake");
			if (c is Behaviour b && b.enabled)
			{
				Send(c, "OnEnable");
			}
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			Coroutine c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
			if (Step(c))
			{
				coroutines.Add(c);
			}
			return c;
		}

		// Runs the routine to its next yield; false when it has ended.
		static bool Step(Coroutine c)
		{
			if (!c.routine.MoveNext())
			{
				return false;
			}
			c.resumeFrame = frame + 1;
			c.resumeTime = c.routine.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0f;
			return true;
		}

		static void EndOfFrame()
		{
			string loading = sceneToLoad;
			sceneToLoad = null;
			if (loading != null)
			{
				destroyQueue.AddRange(GameObject.scene.Where(go => go.transform.parent == null));
			}
			while (destroyQueue.Count > 0)
			{
				Object o = destroyQueue[0];
				destroyQueue.RemoveAt(0);
				Remove(o);
			}
			coroutines.RemoveAll(c => c.owner.destroyed);
			if (loading != null)
			{
				Time.timeSinceLevelLoad = 0f;
				SceneManager.activeScene = loading;
				Debug.Log("Loaded scene " + loading);
			}
		}

		static void Remove(Object o)
		{
			if (o.destroyed)
			{
				return;
			}
			if (o is GameObject go)
			{
				foreach (Transform child in go.transform.children.ToArray())
				{
					Remove(child.gameObject);
				}
				foreach (Component c in go.components.ToArray())
				{
					Remove(c);
				}
				go.transform.parent = null;
				GameObject.scene.Remove(go);
			}
			else if (o is Component c)
			{
				if (c is MonoBehaviour mb && mb.enabled && mb.gameObject.activeInHierarchy)
				{
					Send(mb, "OnDisable");
				}
				Send(c, "OnDestroy");
				c.gameObject.components.Remove(c);
				components.Remove(c);
			}
			o.destroyed = true;
		}
	}

	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float time { get; internal set; }
		public static float timeSinceLevelLoad { get; internal set; }
	}

	public enum KeyCode { None = 0, E = 101 }

	/// <summary>
	/// A key or button released through ReleaseKey or ReleaseButton is up during the next frame.
	/// </summary>
	public static class Input
	{
		static List<object> released = new List<object>();
		static List<object> up = new List<object>();

		public static Vector3 mousePosition { get; set; }

		public static void ReleaseKey(KeyCode key)
		{
			released.Add(key);
		}

		public static void ReleaseButton(string buttonName)
		{
			released.Add(buttonName);
		}

		public static bool GetKeyUp(KeyCode key)
		{
			return up.Contains(key);
		}

		public static bool GetButtonUp(string buttonName)
		{
			return up.Contains(buttonName);
		}

		internal static void NextFrame()
		{
			up = released;
			released = new List<object>();
		}
	}

	/// <summary>
	/// Kept in memory; a key read as another type than it was stored gives the default.
	/// </summary>
	public static class PlayerPrefs
	{
		static readonly Dictionary<string, object> prefs = new Dictionary<string, object>();

		public static void SetInt(string key, int value)
		{
			prefs[key] = value;
		}

		public static void SetFloat(string key, float value)
		{
			prefs[key] = value;
		}

		public static void SetString(string key, string value)
		{
			prefs[key] = value;
		}

		public static int GetInt(string key)
		{
			return Get(key, 0);
		}

		public static float GetFloat(string key)
		{
			return Get(key, 0f);
		}

		public static string GetString(string key)
		{
			return Get(key, string.Empty);
		}

		static T Get<T>(string key, T fallback)
		{
			return prefs.TryGetValue(key, out object value) && value is T stored ? stored : fallback;
		}

		public static bool HasKey(string key)
		{
			return prefs.ContainsKey(key);
		}

		public static void DeleteKey(string key)
		{
			prefs.Remove(key);
		}

		public static void DeleteAll()
		{
			prefs.Clear();
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message);
		}

		public static void LogWarning(object message)
		{
			// Prints exactly as Log does, with nothing to mark it as a warning, unlike Unity,
			// which logs it at warning level.
			Console.WriteLine(message);
		}
	}

	public static class Gizmos
	{
		/// <summary>
		/// Draws nothing: there is no renderer.
		/// </summary>
		public static void DrawIcon(Vector3 center, string name)
		{
		}
	}

	public static class Application
	{
		public static bool isEditor
		{
			// Always false here, unlike Unity, which gives true when running inside the Editor.
			get { return false; }
		}
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed at 1280 by 720, unlike Unity, which reports the size of the actual screen or
		/// window.
		/// </summary>
		public static int width { get; } = 1280;
		public static int height { get; } = 720;
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class HeaderAttribute : Attribute
	{
		/// <summary>
		/// The header text is ignored, while Unity shows it above the field in the Inspector.
		/// </summary>
		public HeaderAttribute(string header)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class RangeAttribute : Attribute
	{
		/// <summary>
		/// The bounds are ignored, while Unity uses them for an Inspector slider; neither clamps
		/// values set in code.
		/// </summary>
		public RangeAttribute(float min, float max)
		{
		}
	}

	public class AudioClip : Object
	{
		public AudioClip(string name)
		{
			this.name = name;
		}
	}

	/// <summary>
	/// Play starts the clip and it plays until Stop.
	/// </summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;

		public bool isPlaying { get; private set; }

		public void Play()
		{
			isPlaying = true;
		}

		public void Stop()
		{
			isPlaying = false;
		}
	}

	public class Sprite : Object
	{
		public Sprite(string name)
		{
			this.name = name;
		}
	}

	public class Renderer : Component
	{
		public int sortingOrder;
	}

	public class SpriteRenderer : Renderer
	{
		public bool flipX;
	}
}
