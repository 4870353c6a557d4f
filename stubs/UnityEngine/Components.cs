// Stands in for UnityEngine's built-in components: Camera, colliders, renderers, ParticleSystem, textures. Nothing is drawn.
using System;

namespace UnityEngine
{
	public enum TransparencySortMode { Orthographic }

	public class Camera : Behaviour
	{
		/// The first live camera tagged MainCamera; created when there is none (the scene would hold it).
		public static Camera main {
			get {
				foreach (Camera c in FindObjectsOfType<Camera>()) if (c.tag == "MainCamera" && c.enabled) return c;
				GameObject cam = new GameObject("Main Camera");
				cam.tag = "MainCamera";
				return cam.AddComponent<Camera>();
			}
		}

		/// A pixel-perfect orthographic camera: one world unit a screen pixel, the screen centred on it.
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3(c.x + p.x - Screen.width / 2f, c.y + p.y - Screen.height / 2f, c.z + p.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3(p.x - c.x + Screen.width / 2f, p.y - c.y + Screen.height / 2f, p.z - c.z);
		}
	}

	public abstract class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		/// World bounds: one unit around the position unless the collider says otherwise.
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.one); } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
		public override Bounds bounds {
			get {
				Vector3 s = Vector3.Scale(size, transform.lossyScale);
				return new Bounds(transform.TransformPoint(center), new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)));
			}
		}
	}

	public abstract class Renderer : Component
	{
		public string sortingLayerName = "Default";
		public int sortingOrder;
	}
	public class TrailRenderer : Renderer { }

	public class ParticleSystem : Component { }

	public class Texture2D : Object { }
}
