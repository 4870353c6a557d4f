// Stands in for UnityEngine.Component, Behaviour and MonoBehaviour (life cycle, coroutines).
using System.Collections;

namespace UnityEngine
{
	public abstract class Component : Object
	{
		internal GameObject _gameObject;

		public GameObject gameObject { get { return _gameObject; } }
		public Transform transform { get { return _gameObject.transform; } }
		public override string name { get { return _gameObject.name; } set { _gameObject.name = value; } }
		public string tag { get { return _gameObject.tag; } set { _gameObject.tag = value; } }

		/// <summary>
		/// This goes through GameObject.GetComponent, which in this stub adds a component of a
		/// concrete type when the object lacks one, unlike Unity, whose GetComponent returns null
		/// for a missing component.
		/// </summary>
		public T GetComponent<T>() { return _gameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() { return _gameObject.GetComponents<T>(); }
	}

	public abstract class Behaviour : Component
	{
		bool _enabled = true;
		public bool enabled {
			get { return _enabled; }
			set {
				if (_enabled == value) return;
				_enabled = value;
				if (this is MonoBehaviour && _gameObject != null) Engine.Refresh((MonoBehaviour)this);
			}
		}
	}

	public abstract class MonoBehaviour : Behaviour
	{
		internal bool _awoken, _live, _started;

		#region Coroutines
		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
		public Coroutine StartCoroutine(string methodName)
		{
			var m = Engine.FindMethod(GetType(), methodName, false);
			if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started on " + GetType().Name); return null; }
			return StartCoroutine((IEnumerator)m.Invoke(this, null));
		}
		public void StopCoroutine(IEnumerator routine) { Engine.StopCoroutines(this, c => c._routine == routine); }
		public void StopAllCoroutines() { Engine.StopCoroutines(this, c => true); }
		#endregion
	}

	public class YieldInstruction { }

	/// A running coroutine; yielding it waits until it finishes.
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour _owner;
		internal IEnumerator _routine;
		internal bool _done;
		internal object _wait;
		internal float _until;
		internal int _frame;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float _seconds;
		public WaitForSeconds(float seconds) { _seconds = seconds; }
	}
}
