// Plain stand-in for the Unity engine: sphere and circle colliders, raycasts, layer masks and the camera.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class SphereCollider : Component
	{
		public float radius = 0.5f;
	}

	/// <summary>
	/// A circle in the XY plane at the object's z.
	/// </summary>
	public class CircleCollider2D : Component
	{
		public float radius = 0.5f;
	}

	public struct RaycastHit
	{
		public Transform transform;
		public float distance;
	}

	public struct RaycastHit2D
	{
		public Transform transform;
		public float distance;

		public static implicit operator bool(RaycastHit2D hit)
		{
			return hit.transform != null;
		}
	}

	public struct LayerMask
	{
		public int value;

		public static implicit operator int(LayerMask mask)
		{
			return mask.value;
		}

		public static implicit operator LayerMask(int value)
		{
			return new LayerMask { value = value };
		}
	}

	/// <summary>
	/// Hits come in collider creation order.
	/// </summary>
	public static class Physics
	{
		public static RaycastHit[] RaycastAll(Ray ray)
		{
			return RaycastAll(ray.origin, ray.direction, float.PositiveInfinity);
		}

		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (SphereCollider c in Engine.Active<SphereCollider>())
			{
				float distance = Entry(origin, direction.normalized, c.transform.position, c.radius);
				if (distance >= 0f && distance <= maxDistance)
				{
					hits.Add(new RaycastHit { transform = c.transform, distance = distance });
				}
			}
			return hits.ToArray();
		}

		// How far along the ray it enters the sphere; negative when it misses, starts inside or
		// would enter behind the origin.
		internal static float Entry(Vector3 origin, Vector3 direction, Vector3 centre, float radius)
		{
			Vector3 toCentre = centre - origin;
			float along = Vector3.Dot(toCentre, direction);
			float offSquared = Vector3.Dot(toCentre, toCentre) - along * along;
			if (toCentre.magnitude <= radius || offSquared > radius * radius)
			{
				return -1f;
			}
			return along - (float)Math.Sqrt(radius * radius - offSquared);
		}
	}

	public static class Physics2D
	{
		public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance)
		{
			List<RaycastHit2D> hits = new List<RaycastHit2D>();
			foreach (CircleCollider2D c in Engine.Active<CircleCollider2D>())
			{
				float entry = Physics.Entry(origin, ((Vector3)direction).normalized, (Vector2)c.transform.position, c.radius);
				if (entry >= 0f && entry <= distance)
				{
					hits.Add(new RaycastHit2D { transform = c.transform, distance = entry });
				}
			}
			return hits.ToArray();
		}

		/// <summary>
		/// The 2D colliders whose circle the ray crosses in their own plane.
		/// </summary>
		public static RaycastHit2D[] GetRayIntersectionAll(Ray ray)
		{
			List<RaycastHit2D> hits = new List<RaycastHit2D>();
			foreach (CircleCollider2D c in Engine.Active<CircleCollider2D>())
			{
				float distance = (c.transform.position.z - ray.origin.z) / ray.direction.z;
				if (distance >= 0f && Vector2.Distance(ray.origin + ray.direction * distance, c.transform.position) <= c.radius)
				{
					hits.Add(new RaycastHit2D { transform = c.transform, distance = distance });
				}
			}
			return hits.ToArray();
		}
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;

		/// <summary>
		/// The active camera tagged MainCamera.
		/// </summary>
		public static Camera main
		{
			get { return Engine.Active<Camera>().FirstOrDefault(c => c.enabled && c.tag == "MainCamera"); }
		}

		/// <summary>
		/// A ray from the camera through a pixel of its perspective view.
		/// </summary>
		public Ray ScreenPointToRay(Vector3 position)
		{
			float tan = (float)Math.Tan(fieldOfView * Math.PI / 360.0);
			float aspect = (float)Screen.width / Screen.height;
			Vector3 local = new Vector3((2f * position.x / Screen.width - 1f) * tan * aspect, (2f * position.y / Screen.height - 1f) * tan, 1f);
			return new Ray(transform.position, transform.rotation * local);
		}
	}
}
