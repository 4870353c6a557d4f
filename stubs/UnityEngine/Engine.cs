// The engine loop that Unity would run: the host's handle on frames, scenes, input dispatch and object life cycles.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	/// <summary>
	/// The host's API: register scenes, run frames, send input messages, reset between games.
	/// </summary>
	public static class Engine
	{
		internal const string DontDestroyScene = "DontDestroyOnLoad";
		public const float FrameSeconds = 1f / 30f;

		static readonly List<GameObject> _roots = new List<GameObject>();
		static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> _coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, float>> _destroys = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<string, Action> _scenes = new Dictionary<string, Action>();
		static readonly List<KeyValuePair<string, AsyncOperation>> _sceneOps = new List<KeyValuePair<string, AsyncOperation>>();
		static readonly HashSet<long> _touching = new HashSet<long>();
		static readonly Dictionary<Type, Dictionary<string, MethodInfo>> _methods = new Dictionary<Type, Dictionary<string, MethodInfo>>();
		static readonly List<GameObject> _deferred = new List<GameObject>();
		static int _deferDepth;
		static string _buildingScene;
		static string _dataPath;
		internal static string _activeScene = "";

		/// Exceptions thrown by game code that the loop caught and logged (Unity logs them and goes on).
		public static readonly List<Exception> Errors = new List<Exception>();

		#region Host API
		/// Registers a scene: build creates its root objects; roots created while it runs belong to it.
		public static void RegisterScene(string name, Action build) { _scenes[name] = build; }

		/// Live root objects in creation order.
		public static GameObject[] Roots { get { return _roots.ToArray(); } }

		/// Folder behind Application.dataPath (default: GAME_DATA, else ./GameData); created on use.
		public static string DataPath {
			get {
				if (_dataPath == null) _dataPath = Path.GetFullPath(Environment.GetEnvironmentVariable("GAME_DATA") ?? "GameData");
				Directory.CreateDirectory(_dataPath);
				return _dataPath;
			}
			set { _dataPath = value == null ? null : Path.GetFullPath(value); PlayerPrefs._store = null; }
		}

		/// Seeds UnityEngine.Random.
		public static void Seed(int seed) { Random.InitState(seed); }

		/// Calls the method (any visibility, no parameter or one) on each enabled script of go, like SendMessage without a required receiver.
		public static void Send(GameObject go, string method, object arg = null) { SendAll(go, method, arg, arg != null, true); }

		public static void Run(float seconds)
		{
			int frames = (int)Math.Ceiling(seconds / FrameSeconds - 1e-3);
			for (int i = 0; i < frames; i++) Frame();
		}

		/// One 1/30 s frame: starts, FixedUpdate, Update, coroutines, triggers, destroys, scene loads.
		public static void Frame()
		{
			Time.frameCount++;
			Time.unscaledDeltaTime = FrameSeconds;
			Time.deltaTime = FrameSeconds * Time.timeScale;
			Time.time += Time.deltaTime;

			for (bool again = true; again; ) {
				again = false;
				foreach (MonoBehaviour b in _behaviours.ToArray())
					if (b._live && !b._started && !b._destroyed) { b._started = true; Call(b, "Start"); again = true; }
			}
			// FixedUpdate runs exactly once per frame, right before Update, on the same 1/30 s
			// step, unlike Unity, which runs it on its own fixed timestep zero or more times a
			// frame.
			Pass("FixedUpdate");
			Pass("Update");
			StepCoroutines();
			CheckTriggers();

			foreach (var d in _destroys.ToArray())
				if (d.Value <= Time.time) { _destroys.Remove(d); DestroyNow(d.Key); }
			foreach (var op in _sceneOps.ToArray()) {
				_sceneOps.Remove(op);
				if (op.Value._unload) Unload(op.Key);
				else LoadScene(op.Key);
			}
			_behaviours.RemoveAll(b => b._destroyed);
			_coroutines.RemoveAll(c => c._done);
		}

		/// Destroys every object and clears the engine's state, for a fresh game in the same process.
		public static void Reset()
		{
			foreach (GameObject go in _roots.ToArray()) DestroyNow(go);
			_roots.Clear(); _behaviours.Clear(); _coroutines.Clear(); _destroys.Clear();
			_scenes.Clear(); _sceneOps.Clear(); _touching.Clear(); _deferred.Clear(); Errors.Clear();
			_deferDepth = 0; _buildingScene = null; _activeScene = "";
			Time.Reset();
			Screen.Reset();
			Input.mousePosition = Vector3.zero;
			PlayerPrefs._store = null;
		}
		#endregion

		#region Scenes
		/// Destroys every root not kept by DontDestroyOnLoad, then builds the scene's roots.
		internal static void LoadScene(string name)
		{
			foreach (GameObject go in _roots.ToArray()) if (go._scene != DontDestroyScene) DestroyNow(go);
			_activeScene = name;
			Action build;
			// By this point the stub has already destroyed the old roots and switched the active
			// scene name, unlike Unity, which logs an error for an unknown scene and leaves the
			// current scene in place.
			if (!_scenes.TryGetValue(name, out build)) { Debug.LogWarning("Scene '" + name + "' is not registered"); return; }
			string outer = _buildingScene;
			_buildingScene = name;
			_deferDepth++;
			try { build(); }
			catch (Exception e) { Fail(e); }
			finally {
				_buildingScene = outer;
				_deferDepth--;
			}
			if (_deferDepth == 0) {
				GameObject[] pending = _deferred.ToArray();
				_deferred.Clear();
				foreach (GameObject go in pending) if (Object.Alive(go)) RefreshTree(go);
			}
		}
		internal static void QueueSceneOp(string name, AsyncOperation op) { _sceneOps.Add(new KeyValuePair<string, AsyncOperation>(name, op)); }
		static void Unload(string name) { foreach (GameObject go in _roots.ToArray()) if (go._scene == name) DestroyNow(go); }
		internal static string SceneForNewObjects { get { return _buildingScene ?? _activeScene; } }
		#endregion

		#region Objects
		internal static void AddRoot(GameObject go)
		{
			int i = _roots.Count;
			while (i > 0 && _roots[i - 1]._id > go._id) i--;
			_roots.Insert(i, go);
		}
		internal static void RemoveRoot(GameObject go) { _roots.Remove(go); }

		internal static List<GameObject> Subtree(GameObject go)
		{
			List<GameObject> list = new List<GameObject>();
			AddTree(go, list, true);
			return list;
		}
		static void AddTree(GameObject go, List<GameObject> list, bool inactive)
		{
			if (!inactive && !go._active) return;
			list.Add(go);
			foreach (Transform c in go.transform._children.ToArray()) AddTree(c._gameObject, list, inactive);
		}
		/// Every live object, depth first from the roots (active ones only unless includeInactive).
		internal static List<GameObject> AllObjects(bool includeInactive)
		{
			List<GameObject> list = new List<GameObject>();
			foreach (GameObject r in _roots.ToArray()) AddTree(r, list, includeInactive);
			return list;
		}

		internal static bool CanAdd(Type t)
		{
			return typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !t.IsInterface && t != typeof(Transform);
		}

		/// Creates the component without running its life cycle; gameObject is set before its constructor runs.
		internal static Component AddRaw(GameObject go, Type type)
		{
			// The constructor runs after _gameObject is set, so a constructor here can call
			// GetComponent, transform and name, unlike Unity, which throws when such calls are
			// made from a MonoBehaviour constructor.
			Component c = (Component)RuntimeHelpers.GetUninitializedObject(type);
			c._gameObject = go;
			ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			ctor.Invoke(c, null);
			go._components.Add(c);
			if (c is MonoBehaviour) _behaviours.Add((MonoBehaviour)c);
			return c;
		}

		/// Brings each script of go's subtree (or only the given component) in line with its active/enabled state:
		/// Awake on first activation, OnEnable / OnDisable on changes; deactivation stops coroutines.
		internal static void RefreshTree(GameObject go, Component only = null)
		{
			if (_deferDepth > 0) { if (!_deferred.Contains(go)) _deferred.Add(go); return; }
			if (only != null) { if (only is MonoBehaviour) Refresh((MonoBehaviour)only); return; }
			foreach (GameObject g in Subtree(go))
				foreach (Component c in g._components.ToArray())
					if (c is MonoBehaviour) Refresh((MonoBehaviour)c);
		}
		internal static void Refresh(MonoBehaviour b)
		{
			if (b._destroyed || _deferDepth > 0) return;
			GameObject go = b._gameObject;
			if (!b._awoken && go.activeInHierarchy) { b._awoken = true; Call(b, "Awake"); }
			bool live = b._awoken && b.enabled && go.activeInHierarchy;
			if (live && !b._live) { b._live = true; Call(b, "OnEnable"); }
			else if (!live && b._live) { b._live = false; Call(b, "OnDisable"); }
			if (!go.activeInHierarchy) StopCoroutines(b, c => true);
		}

		internal static void ScheduleDestroy(Object obj, float t)
		{
			if (Object.Alive(obj)) _destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
		}

		internal static void DestroyNow(Object obj)
		{
			if (!Object.Alive(obj)) return;
			GameObject go = obj as GameObject;
			if (go == null) {
				Component c = obj as Component;
				// A Transform is only marked destroyed and stays on its object, unlike Unity,
				// which refuses to destroy a Transform and logs an error.
				if (c == null || c is Transform) { obj._destroyed = true; return; }
				Gone(c as MonoBehaviour);
				c._gameObject._components.Remove(c);
				c._destroyed = true;
				return;
			}
			List<GameObject> tree = Subtree(go);
			foreach (GameObject g in tree)
				foreach (Component c in g._components.ToArray())
					if (c is MonoBehaviour && ((MonoBehaviour)c)._live) { ((MonoBehaviour)c)._live = false; Call((MonoBehaviour)c, "OnDisable"); }
			foreach (GameObject g in tree)
				foreach (Component c in g._components.ToArray()) Gone(c as MonoBehaviour);
			Transform p = go.transform._parent;
			if (p != null) { p._children.Remove(go.transform); go.transform._parent = null; }
			else RemoveRoot(go);
			foreach (GameObject g in tree) {
				foreach (Component c in g._components) c._destroyed = true;
				g._destroyed = true;
			}
		}
		static void Gone(MonoBehaviour b)
		{
			if (b == null || b._destroyed) return;
			if (b._live) { b._live = false; Call(b, "OnDisable"); }
			StopCoroutines(b, c => true);
			if (b._awoken) Call(b, "OnDestroy");
		}

		/// Instantiate: a missing template gives a new object (holding the asked component type);
		/// a real one is deep-copied with its components' fields, references inside the copy remapped.
		internal static Object Clone(Object original, Type type, Vector3? pos, Quaternion? rot)
		{
			GameObject src = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
			// A null or destroyed original gives a new object here, unlike Unity, whose
			// Instantiate throws an ArgumentException for a null original.
			if (!Object.Alive(src)) {
				bool comp = typeof(Component).IsAssignableFrom(type);
				GameObject go = new GameObject(comp ? type.Name : "New Game Object");
				Place(go, pos, rot);
				if (!comp) return go;
				return CanAdd(type) ? go.AddComponent(type) : null;
			}
			var map = new Dictionary<Object, Object>();
			GameObject root = CopyTree(src, map);
			root.name = src.name + "(Clone)";
			foreach (var pair in map.ToArray())
				if (pair.Key is Component && !(pair.Key is Transform)) CopyFields((Component)pair.Key, (Component)pair.Value, map);
			Place(root, pos, rot);
			root._active = src._active;
			RefreshTree(root);
			return map[original];
		}
		static void Place(GameObject go, Vector3? pos, Quaternion? rot)
		{
			if (pos.HasValue) go.transform.position = pos.Value;
			if (rot.HasValue) go.transform.rotation = rot.Value;
		}
		static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(src.name);
			go._active = false;
			go.tag = src.tag;
			go.layer = src.layer;
			map[src] = go;
			map[src.transform] = go.transform;
			go.transform.localPosition = src.transform.localPosition;
			go.transform.localRotation = src.transform.localRotation;
			go.transform.localScale = src.transform.localScale;
			foreach (Component c in src._components)
				if (!(c is Transform) && !c._destroyed) map[c] = AddRaw(go, c.GetType());
			foreach (Transform child in src.transform._children.ToArray()) {
				GameObject cc = CopyTree(child._gameObject, map);
				cc.transform.SetParent(go.transform, false);
				cc._active = child._gameObject._active;
			}
			return go;
		}
		static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
		{
			if (src is Behaviour) ((Behaviour)dst).enabled = ((Behaviour)src).enabled;
			// Every instance field declared below MonoBehaviour, Behaviour or Component is copied,
			// private and non-serialized ones included, unlike Unity, which copies only serialized
			// fields. Arrays and List<T> get new containers, but other objects are shared between
			// original and copy.
			for (Type t = src.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					f.SetValue(dst, CopyValue(f.GetValue(src), map));
		}
		static object CopyValue(object v, Dictionary<Object, Object> map)
		{
			Object o = v as Object;
			if (!ReferenceEquals(o, null)) { Object m; return map.TryGetValue(o, out m) ? m : o; }
			Array a = v as Array;
			if (a != null) {
				Array copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map), i);
				return copy;
			}
			if (v != null && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>)) {
				IList copy = (IList)Activator.CreateInstance(v.GetType());
				foreach (object e in (IList)v) copy.Add(CopyValue(e, map));
				return copy;
			}
			return v;
		}
		#endregion

		#region Calls
		/// The most derived method of that name (any visibility) taking no parameter or one.
		internal static MethodInfo FindMethod(Type type, string name, bool oneParam)
		{
			Dictionary<string, MethodInfo> byName;
			if (!_methods.TryGetValue(type, out byName)) _methods[type] = byName = new Dictionary<string, MethodInfo>();
			string key = oneParam ? name + "/1" : name;
			MethodInfo found;
			if (byName.TryGetValue(key, out found)) return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && (m.GetParameters().Length == 0 || (oneParam && m.GetParameters().Length == 1))) {
						found = m;
						if (m.GetParameters().Length == (oneParam ? 1 : 0)) break;
					}
			byName[key] = found;
			return found;
		}

		static object Invoke(MethodInfo m, object target, object arg)
		{
			object[] args = null;
			if (m.GetParameters().Length == 1) {
				Type pt = m.GetParameters()[0].ParameterType;
				args = new[] { arg ?? (pt.IsValueType ? Activator.CreateInstance(pt) : null) };
			}
			try { return m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null); }
			catch (Exception e) { Fail(e); return null; }
		}

		static void Call(MonoBehaviour b, string method)
		{
			MethodInfo m = FindMethod(b.GetType(), method, false);
			if (m != null) Invoke(m, b, null);
		}
		static void Pass(string method)
		{
			foreach (MonoBehaviour b in _behaviours.ToArray())
				if (b._live && b._started && !b._destroyed) Call(b, method);
		}

		internal static void SendAll(GameObject go, string method, object arg, bool oneParam, bool enabledOnly)
		{
			if (!Object.Alive(go)) return;
			foreach (Component c in go._components.ToArray()) {
				MonoBehaviour b = c as MonoBehaviour;
				if (b == null || b._destroyed || (enabledOnly && !b.enabled)) continue;
				MethodInfo m = FindMethod(b.GetType(), method, true);
				if (m != null) Invoke(m, b, arg);
			}
		}

		internal static void Fail(Exception e)
		{
			Errors.Add(e);
			Debug.LogException(e);
		}
		#endregion

		#region Coroutines
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) return null;
			if (!owner.gameObject.activeInHierarchy) {
				Debug.LogWarning("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { _owner = owner, _routine = routine };
			_coroutines.Add(c);
			Advance(c);
			return c;
		}

		static void Advance(Coroutine c)
		{
			c._frame = Time.frameCount;
			c._wait = null;
			try {
				if (!c._routine.MoveNext()) { c._done = true; return; }
			} catch (Exception e) { c._done = true; Fail(e); return; }
			object y = c._routine.Current;
			// Only WaitForSeconds and a yielded IEnumerator make the routine wait. Any other
			// yielded value, a Coroutine from StartCoroutine included, resumes it the next frame,
			// unlike Unity, which waits for a yielded Coroutine to finish.
			if (y is WaitForSeconds) { c._wait = y; c._until = Time.time + ((WaitForSeconds)y)._seconds; }
			else if (y is IEnumerator) c._wait = StartCoroutine(c._owner, (IEnumerator)y);
		}

		static bool Ready(Coroutine c)
		{
			object w = c._wait;
			if (w is WaitForSeconds) return Time.time >= c._until;
			if (w is Coroutine) return ((Coroutine)w)._done;
			return c._frame != Time.frameCount;
		}

		static void StepCoroutines()
		{
			foreach (Coroutine c in _coroutines.ToArray()) {
				if (c._done) continue;
				if (!Object.Alive(c._owner) || !c._owner.gameObject.activeInHierarchy) { c._done = true; continue; }
				if (Ready(c)) Advance(c);
			}
		}

		internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
		{
			foreach (Coroutine c in _coroutines) if (c._owner == (object)owner && which(c)) c._done = true;
		}
		#endregion

		#region Triggers
		/// Stands in for physics: OnTriggerEnter(Collider) once when two colliders' bounds start to overlap.
		static void CheckTriggers()
		{
			// Overlap of bounds alone fires the event. isTrigger is ignored and no Rigidbody is
			// needed, unlike Unity physics, and only OnTriggerEnter is sent, never OnTriggerStay
			// or OnTriggerExit.
			Collider[] all = Object.FindObjectsOfType<Collider>().Where(c => c.enabled).ToArray();
			foreach (Collider a in all) {
				bool receives = a.gameObject._components.Any(c => c is MonoBehaviour && FindMethod(c.GetType(), "OnTriggerEnter", true) != null);
				if (!receives) continue;
				foreach (Collider b in all) {
					if (b.gameObject == a.gameObject) continue;
					long key = ((long)a._id << 32) | (uint)b._id;
					bool touching = a.bounds.Intersects(b.bounds);
					if (touching && _touching.Add(key)) SendAll(a.gameObject, "OnTriggerEnter", b, true, true);
					else if (!touching) _touching.Remove(key);
				}
			}
		}
		#endregion
	}
}
