// Plain stand-in for the Unity engine: objects, GameObjects, components, transforms and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public enum SendMessageOptions { DontRequireReceiver }

	public class Object
	{
		string objectName;
		internal bool destroyed;

		public virtual string name
		{
			get { return objectName; }
			set { objectName = value; }
		}

		static bool IsNull(Object o)
		{
			return ReferenceEquals(o, null) || o.destroyed;
		}

		// A destroyed object compares equal to null, as in the engine.
		public static bool operator ==(Object a, Object b)
		{
			if (IsNull(a) || IsNull(b))
			{
				return IsNull(a) && IsNull(b);
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object o)
		{
			return !IsNull(o);
		}

		/// <summary>
		/// Takes effect at the end of the frame.
		/// </summary>
		public static void Destroy(Object obj)
		{
			if (!IsNull(obj))
			{
				Engine.destroyQueue.Add(obj);
			}
		}

		/// <summary>
		/// Copies the GameObject with its components and children, placed there, and runs their Awake.
		/// </summary>
		public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
		{
			List<Component> copies = new List<Component>();
			GameObject copy = new GameObject(original, copies);
			copy.name = original.name + "(Clone)";
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			foreach (Component c in copies)
			{
				Engine.Wake(c);
			}
			return copy;
		}
	}

	public sealed class GameObject : Object
	{
		internal static readonly List<GameObject> scene = new List<GameObject>();
		static readonly object noArgument = new object();
		internal readonly List<Component> components = new List<Component>();
		public string tag = "Untagged";
		public int layer;

		public bool activeSelf { get; private set; } = true;
		public Transform transform { get; private set; }

		public bool activeInHierarchy
		{
			get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		/// <summary>
		/// A Transform type among the components (RectTransform) takes the place of the plain Transform.
		/// </summary>
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			scene.Add(this);
			Type transformType = Array.Find(components, t => typeof(Transform).IsAssignableFrom(t)) ?? typeof(Transform);
			transform = (Transform)Attach((Component)Activator.CreateInstance(transformType));
			foreach (Type t in components)
			{
				if (t != transformType)
				{
					AddComponent(t);
				}
			}
		}

		internal GameObject(GameObject original, List<Component> copies)
		{
			name = original.name;
			tag = original.tag;
			layer = original.layer;
			activeSelf = original.activeSelf;
			scene.Add(this);
			foreach (Component c in original.components)
			{
				copies.Add(Attach(c.Copy()));
			}
			transform = GetComponent<Transform>();
			foreach (Transform child in original.transform.children)
			{
				new GameObject(child.gameObject, copies).transform.parent = transform;
			}
		}

		Component Attach(Component c)
		{
			c.gameObject = this;
			components.Add(c);
			Engine.components.Add(c);
			return c;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type)
		{
			Component c = Attach((Component)Activator.CreateInstance(type));
			Engine.Wake(c);
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components)
			{
				if (c is T found)
				{
					return found;
				}
			}
			return default(T);
		}

		public void SetActive(bool value)
		{
			// Only the flag changes and no OnEnable or OnDisable is sent, unlike Unity, which
			// calls them on the object's components when it becomes active or inactive.
			activeSelf = value;
		}

		public static GameObject Find(string name)
		{
			return scene.Find(go => go.name == name && go.activeInHierarchy);
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			// Any tag gives an array here, empty when nothing matches, unlike Unity, which throws
			// for a tag that is not defined in the tag list.
			return scene.FindAll(go => go.tag == tag && go.activeInHierarchy).ToArray();
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			SendMessage(methodName, noArgument, options);
		}

		/// <summary>
		/// Calls the method of that name on each MonoBehaviour here whose parameter fits the value; a
		/// method that returns IEnumerator is started as a coroutine.
		/// </summary>
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			foreach (MonoBehaviour mb in components.OfType<MonoBehaviour>().ToArray())
			{
				foreach (MethodInfo m in mb.GetType().GetMethods(Engine.flags))
				{
					ParameterInfo[] p = m.GetParameters();
					bool fits = value == noArgument ? p.Length == 0 : p.Length == 1 && (value == null ? !p[0].ParameterType.IsValueType : p[0].ParameterType.IsInstanceOfType(value));
					if (m.Name == methodName && fits)
					{
						object result = m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, value == noArgument ? null : new[] { value }, null);
						if (result is IEnumerator routine)
						{
							mb.StartCoroutine(routine);
						}
						break;
					}
				}
			}
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }

		public Transform transform
		{
			get { return gameObject.transform; }
		}

		public override string name
		{
			get { return gameObject.name; }
			set { gameObject.name = value; }
		}

		public string tag
		{
			get { return gameObject.tag; }
			set { gameObject.tag = value; }
		}

		public T GetComponent<T>()
		{
			return gameObject.GetComponent<T>();
		}

		internal virtual Component Copy()
		{
			// The shallow copy shares every array and class instance its fields point to with the
			// original, and it keeps references to objects of the original hierarchy. Unity's
			// Instantiate instead copies serialized data and redirects references to objects
			// within the copied hierarchy.
			return (Component)MemberwiseClone();
		}
	}

	public class Behaviour : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;

		/// <summary>
		/// Runs the routine to its first yield at once.
		/// </summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Engine.StartCoroutine(this, routine, null);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			MethodInfo m = GetType().GetMethod(methodName, Engine.flags, null, Type.EmptyTypes, null);
			return Engine.StartCoroutine(this, (IEnumerator)m.Invoke(this, null), methodName);
		}

		public void StopCoroutine(Coroutine routine)
		{
			Engine.coroutines.Remove(routine);
		}

		public void StopCoroutine(string methodName)
		{
			Engine.coroutines.RemoveAll(c => ReferenceEquals(c.owner, this) && c.methodName == methodName);
		}

		public void StopCoroutine(IEnumerator routine)
		{
			Engine.coroutines.RemoveAll(c => c.routine == routine);
		}

		internal override Component Copy()
		{
			MonoBehaviour copy = (MonoBehaviour)base.Copy();
			copy.started = false;
			return copy;
		}
	}

	public sealed class Coroutine
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string methodName;
		internal int resumeFrame;
		internal float resumeTime;
	}

	public sealed class WaitForSeconds
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	/// <summary>
	/// Plain values: what a caller sets is what is read back, and a parent's move does not carry its
	/// children.
	/// </summary>
	public class Transform : Component
	{
		internal List<Transform> children = new List<Transform>();
		Transform parentTransform;
		Vector3 eulerAngles;
		public Vector3 position;
		public Quaternion rotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Quaternion localRotation
		{
			get { return rotation; }
			set { rotation = value; }
		}

		public Vector3 localEulerAngles
		{
			// Returns the angles last set here, unlike Unity, which derives them from the current
			// rotation, so they stop matching once rotation or localRotation is assigned.
			get { return eulerAngles; }
			set { eulerAngles = value; rotation = Quaternion.Euler(value); }
		}

		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				parentTransform?.children.Remove(this);
				parentTransform = value;
				parentTransform?.children.Add(this);
			}
		}

		public int childCount
		{
			get { return children.Count; }
		}

		public Vector3 forward
		{
			get { return rotation * Vector3.forward; }
		}

		public Transform GetChild(int index)
		{
			return children[index];
		}

		public Vector3 TransformDirection(Vector3 direction)
		{
			return rotation * direction;
		}

		public void LookAt(Transform target)
		{
			rotation = Quaternion.LookRotation(target.position - position);
		}

		internal override Component Copy()
		{
			Transform copy = (Transform)base.Copy();
			copy.children = new List<Transform>();
			copy.parentTransform = null;
			return copy;
		}
	}

	/// <summary>
	/// The Transform of a UI object.
	/// </summary>
	public class RectTransform : Transform
	{
		public Vector2 anchoredPosition;
		public Vector2 anchorMin;
		public Vector2 anchorMax;
		public Vector2 offsetMin;
		public Vector2 offsetMax;
		public Vector2 sizeDelta;
	}
}
