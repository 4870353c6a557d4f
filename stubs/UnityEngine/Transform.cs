// Stands in for UnityEngine.Transform: the object tree (parent, children, Find that creates missing paths) and positions.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform _parent;
		internal readonly List<Transform> _children = new List<Transform>();
		Vector3 _localPosition;
		Quaternion _localRotation = Quaternion.identity;
		Vector3 _localScale = Vector3.one;

		internal Transform() { }

		#region Position
		public Vector3 localPosition { get { return _localPosition; } set { _localPosition = value; } }
		public Quaternion localRotation { get { return _localRotation; } set { _localRotation = value; } }
		public Vector3 localScale { get { return _localScale; } set { _localScale = value; } }
		public Vector3 localEulerAngles { set { _localRotation = Quaternion.Euler(value); } }
		public Vector3 position {
			get { return _parent == null ? _localPosition : _parent.TransformPoint(_localPosition); }
			set { _localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
		}
		public Quaternion rotation {
			get { return _parent == null ? _localRotation : _parent.rotation * _localRotation; }
			set { _localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
		}
		public Vector3 eulerAngles { set { rotation = Quaternion.Euler(value); } }
		public Vector3 lossyScale { get { return _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale); } }

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 q = _localPosition + _localRotation * Vector3.Scale(_localScale, p);
			return _parent == null ? q : _parent.TransformPoint(q);
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 q = _parent == null ? p : _parent.InverseTransformPoint(p);
			q = Quaternion.Inverse(_localRotation) * (q - _localPosition);
			return new Vector3(Div(q.x, _localScale.x), Div(q.y, _localScale.y), Div(q.z, _localScale.z));
		}
		static float Div(float a, float b) { return b == 0f ? 0f : a / b; }
		/// Moves along the object's own axes.
		public void Translate(Vector3 t) { position += rotation * t; }
		public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z)); }
		public void Rotate(Vector3 euler) { _localRotation = _localRotation * Quaternion.Euler(euler); }
		#endregion

		#region Tree
		public Transform parent { get { return _parent; } set { SetParent(value, true); } }
		public Transform root { get { Transform t = this; while (t._parent != null) t = t._parent; return t; } }
		public int childCount { get { return _children.Count; } }
		public Transform GetChild(int index) { return _children[index]; }
		public bool IsChildOf(Transform p) { for (Transform t = this; t != null; t = t._parent) if (t == p) return true; return false; }

		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (ReferenceEquals(p, _parent) || (p != null && p.IsChildOf(this))) return;
			Vector3 pos = position; Quaternion rot = rotation; Vector3 scale = lossyScale;
			if (_parent != null) _parent._children.Remove(this);
			else Engine.RemoveRoot(_gameObject);
			_parent = p;
			if (p != null) p._children.Add(this);
			else Engine.AddRoot(_gameObject);
			if (worldPositionStays) {
				position = pos;
				rotation = rot;
				Vector3 ps = p == null ? Vector3.one : p.lossyScale;
				_localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			Engine.RefreshTree(_gameObject);
		}

		/// Child at a "A/B" path; objects missing along the path are created (the scene would have held them).
		public Transform Find(string path)
		{
			Transform t = this;
			// Unity's Find returns null for a missing child. This one builds each missing step on
			// its parent's layer, so it never returns null.
			foreach (string part in path.Split('/')) {
				if (part.Length == 0) continue;
				Transform next = t.Child(part);
				if (next == null) {
					next = new GameObject(part).transform;
					next._gameObject.layer = t._gameObject.layer;
					next.SetParent(t, false);
				}
				t = next;
			}
			return t;
		}
		public Transform FindChild(string path) { return Find(path); }
		internal Transform Child(string name)
		{
			foreach (Transform c in _children) if (c._gameObject.name == name) return c;
			return null;
		}

		/// <summary>
		/// Iterates over a copy of the children, so reparenting during a foreach does not affect
		/// the loop. Unity's enumerator reads the live child list by index.
		/// </summary>
		public IEnumerator GetEnumerator() { return _children.ToArray().GetEnumerator(); }
		#endregion
	}
}
