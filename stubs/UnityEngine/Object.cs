// Stands in for UnityEngine.Object: names, destruction (== null afterwards), Instantiate, scene survival, look-ups.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		static int _nextId;
		internal readonly int _id = ++_nextId;
		internal bool _destroyed;
		string _name = "";

		public virtual string name { get { return _name; } set { _name = value; } }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }
		public override bool Equals(object o) { return o == null ? !Alive(this) : ReferenceEquals(this, o); }
		public override int GetHashCode() { return _id; }

		internal static bool Alive(Object o) { return !ReferenceEquals(o, null) && !o._destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			// A destroyed object equals null, but two destroyed objects stay distinct (as Unity compares ids).
			if (ReferenceEquals(b, null)) return !Alive(a);
			if (ReferenceEquals(a, null)) return !Alive(b);
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static void Destroy(Object obj) { Engine.ScheduleDestroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { Engine.ScheduleDestroy(obj, t); }
		public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target is Component ? ((Component)target).gameObject : null);
			// Unity applies DontDestroyOnLoad only to a root object or a component on one, and
			// warns otherwise. This stub instead moves the whole root that the target belongs to.
			if (Alive(go)) go.transform.root.gameObject._scene = Engine.DontDestroyScene;
		}

		#region Instantiate
		public static T Instantiate<T>(T original) where T : Object { return (T)Engine.Clone(original, typeof(T), null, null); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Engine.Clone(original, typeof(T), position, rotation); }
		#endregion

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> list = new List<T>();
			foreach (GameObject go in Engine.AllObjects(false))
				foreach (Component c in go._components)
					if (c is T) list.Add((T)(object)c);
			return list.ToArray();
		}
	}

	public enum SendMessageOptions { DontRequireReceiver }
}
