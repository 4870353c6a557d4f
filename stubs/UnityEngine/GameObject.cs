// Stands in for UnityEngine.GameObject: name, tag, layer, active flags, components, path look-ups that create what is missing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> _components = new List<Component>();
		internal bool _active = true;
		internal string _scene;
		readonly Transform _transform;

		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, new Type[0]) { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			_scene = Engine.SceneForNewObjects;
			_transform = new Transform();
			_transform._gameObject = this;
			_components.Add(_transform);
			Engine.AddRoot(this);
			foreach (Type t in components) AddComponent(t);
		}

		public Transform transform { get { return _transform; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return _active; } }
		public bool activeInHierarchy {
			get {
				if (_destroyed || !_active) return false;
				Transform p = _transform._parent;
				return p == null || p._gameObject.activeInHierarchy;
			}
		}

		public void SetActive(bool value)
		{
			if (_active == value || _destroyed) return;
			_active = value;
			Engine.RefreshTree(this);
		}

		#region Components
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			Component c = Engine.AddRaw(this, type);
			Engine.RefreshTree(this, c);
			return c;
		}

		Component Existing(Type type)
		{
			foreach (Component c in _components)
				if (!c._destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}
		/// Gives the component, adding one of a concrete type when the object lacks it (there are no scenes to hold it).
		public Component GetComponent(Type type)
		{
			Component c = Existing(type);
			if (c == null && !_destroyed && Engine.CanAdd(type)) c = AddComponent(type);
			return c;
		}
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			foreach (Component c in _components) if (c is T) list.Add((T)(object)c);
			return list.ToArray();
		}
		#endregion

		public void SendMessage(string methodName, object value, SendMessageOptions options) { Engine.SendAll(this, methodName, value, true, false); }

		/// "/A/B" starts at a root; "A/B" takes the first object named A anywhere. Missing objects along the path are created.
		public static GameObject Find(string name)
		{
			bool rooted = name.StartsWith("/");
			string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
			GameObject first = null;
			foreach (GameObject go in Engine.AllObjects(true))
				if (go.name == parts[0] && (!rooted || go._transform._parent == null)) { first = go; break; }
			if (first == null) first = new GameObject(parts[0]);
			return parts.Length > 1 ? first._transform.Find(parts[1]).gameObject : first;
		}
	}
}
