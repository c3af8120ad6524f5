// Stand-in for the engine (Unity): the host side. The program that plays the engine's part (a test, the example)
// registers scenes and assets, feeds input and drives the frame loop through this class.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public static class EngineHost {
		static List<GameObject> objects = new List<GameObject>();
		static List<Coroutine> coroutines = new List<Coroutine>();
		static List<KeyValuePair<Object, float>> pendingDestroys = new List<KeyValuePair<Object, float>>();
		static List<Component> deferred;
		internal static int assetDepth;
		internal static readonly List<string> sceneNames = new List<string>();
		static readonly List<Action> sceneBuilders = new List<Action>();
		internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
		internal static int pendingLevel = -1;
		internal static AsyncOperation pendingAsync;
		static float fixedAccumulator;
		static readonly Dictionary<(Type, string), MethodInfo> methodCache = new Dictionary<(Type, string), MethodInfo>();
		static GameObject mouseOver, mousePressed;

		public static bool quitRequested;
		/// <summary>Exceptions thrown by scripts during messages, logged and swallowed as the engine does.</summary>
		public static readonly List<Exception> errors = new List<Exception>();

		public static void Reset() {
			foreach (GameObject go in objects.ToArray()) go.destroyed = true;
			foreach (Component c in AllComponents()) c.destroyed = true;
			objects = new List<GameObject>();
			coroutines = new List<Coroutine>();
			pendingDestroys.Clear();
			deferred = null; assetDepth = 0;
			sceneNames.Clear(); sceneBuilders.Clear(); assets.Clear();
			pendingLevel = -1; pendingAsync = null; fixedAccumulator = 0; mouseOver = mousePressed = null;
			quitRequested = false; errors.Clear();
			Application.loadedLevel = 0; Application.loadedLevelName = "";
			Time.Reset(); Input.Reset(); PlayerPrefs.Reset(); Physics.Reset(); Screen.Reset(); Microphone.clip = null;
		}

		public static void RegisterScene(string name, Action build) { sceneNames.Add(name); sceneBuilders.Add(build); }
		public static void RegisterAsset(string path, Object asset) { assets[path] = asset; }

		public static void Build(Action build) {
			if (deferred != null) { build(); return; }
			deferred = new List<Component>();
			try { build(); }
			finally {
				List<Component> created = deferred;
				deferred = null;
				foreach (Component c in created) Wake(c);
			}
		}

		public static GameObject BuildAsset(Func<GameObject> build) {
			assetDepth++;
			try { return build(); } finally { assetDepth--; }
		}

		// Input, as a keyboard and mouse would give it.
		public static void Press(KeyCode key) { Input.SetKey(key, true); }
		public static void Release(KeyCode key) { Input.SetKey(key, false); }
		public static void Tap(KeyCode key) { Press(key); Frame(); Release(key); }
		public static void SetMouse(Vector3 screenPosition) { Input.mousePosition = screenPosition; }
		public static void MouseButton(int button, bool down) { Input.SetKey(KeyCode.Mouse0 + button, down); }
		/// <summary>Plugs pad 1 to 8 (Joystick1.. buttons) in or out; GetJoystickNames lists it by its number.</summary>
		public static void PlugPad(int number, bool plugged) { Input.PlugPad(number, plugged); }
		/// <summary>The clip the microphone records into, which the host fills with what it hears (AudioClip.SetData).</summary>
		public static AudioClip microphoneClip { get { return Microphone.clip; } }

		public static void Frames(int count) { for (int i = 0; i < count; i++) Frame(); }
		public static void Run(float seconds) { for (float t = 0; t < seconds; t += 1f / 60f) Frame(); }

		public static void Frame(float dt = 1f / 60f) {
			Time.BeginFrame(dt);
			ForEachBehaviour(b => { if (!b.started) { b.started = true; Call(b, "Start", null); } });
			fixedAccumulator += Time.deltaTime;
			float frameDelta = Time.deltaTime;
			while (fixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0) {
				fixedAccumulator -= Time.fixedDeltaTime;
				Time.deltaTime = Time.fixedDeltaTime;
				ForEachBehaviour(b => { if (b.started) Call(b, "FixedUpdate", null); });
				Physics.Step(Time.fixedDeltaTime);
				StepCoroutines(w => w is WaitForFixedUpdate);
			}
			Time.deltaTime = frameDelta;
			SendMouseMessages();
			ForEachBehaviour(b => { if (b.started) Call(b, "Update", null); });
			StepCoroutines(w => w == null || (w is WaitForSeconds s && Time.time >= s.until) || (w is Coroutine c && c.done) || (w is AsyncOperation a && a.isDone));
			foreach (AudioSource source in Object.FindObjectsOfType<AudioSource>()) source.Advance(Time.deltaTime);
			ForEachBehaviour(b => { if (b.started) Call(b, "LateUpdate", null); });
			GUI.labels.Clear();
			// OnGUI runs once a frame here; Unity calls it once per GUI event, such as layout and
			// repaint, so several times a frame.
			ForEachBehaviour(b => { if (b.started) Call(b, "OnGUI", null); });
			StepCoroutines(w => w is WaitForEndOfFrame);
			foreach (KeyValuePair<Object, float> d in pendingDestroys.ToArray())
				if (d.Value <= Time.time) { pendingDestroys.Remove(d); DestroyNow(d.Key); }
			Input.EndFrame();
			if (pendingAsync != null) {
				if (pendingAsync.allowSceneActivation) { AsyncOperation op = pendingAsync; pendingAsync = null; LoadNow(op.level); op.Done(); }
				else pendingAsync.progress = 0.9f;
			}
			if (pendingLevel >= 0) { int level = pendingLevel; pendingLevel = -1; LoadNow(level); }
		}

		// The mouse messages, before Update as in the engine, to the object of the collider under the mouse (the first
		// hit of a ray from the main camera); OnMouseUp goes to the object where the press began.
		static void SendMouseMessages() {
			// Only OnMouseDown, OnMouseUp, OnMouseEnter, OnMouseOver and OnMouseExit are sent;
			// Unity also sends OnMouseDrag and OnMouseUpAsButton.
			Camera camera = Camera.main;
			GameObject under = camera != null && Physics.Raycast(camera.ScreenPointToRay(Input.mousePosition), out RaycastHit hit) ? hit.collider.gameObject : null;
			if (Input.GetMouseButtonDown(0) && under != null) { mousePressed = under; under.SendMessage("OnMouseDown", null); }
			else if (!Input.GetMouseButton(0) && mousePressed != null) { GameObject pressed = mousePressed; mousePressed = null; pressed.SendMessage("OnMouseUp", null); }
			if (mouseOver != null && under != mouseOver) mouseOver.SendMessage("OnMouseExit", null);
			if (under != null && under != mouseOver) under.SendMessage("OnMouseEnter", null);
			if (under != null) under.SendMessage("OnMouseOver", null);
			mouseOver = under;
		}

		internal static int SceneIndex(string name) {
			int i = sceneNames.IndexOf(name);
			if (i < 0) throw new ArgumentException("Scene '" + name + "' is not in the scene list");
			return i;
		}

		static void LoadNow(int level) {
			// The scene the program starts with (loaded into a world where nothing was built yet) gets no OnLevelWasLoaded.
			bool firstScene = objects.Count == 0 && Application.loadedLevelName == "";
			foreach (GameObject go in objects.ToArray())
				if (go.transform.parent == null && !go.persistent) DestroyNow(go);
			Application.loadedLevel = level;
			Application.loadedLevelName = sceneNames[level];
			Time.timeSinceLevelLoad = 0;
			Build(sceneBuilders[level]);
			if (!firstScene) foreach (GameObject go in objects.ToArray())
				if (go.activeInHierarchy) go.SendMessage("OnLevelWasLoaded", level);
		}

		// Objects and their messages.
		internal static void Register(GameObject go) { objects.Add(go); }
		internal static List<GameObject> SceneObjects() { return objects.FindAll(o => !o.destroyed); }
		static List<Component> AllComponents() {
			List<Component> all = new List<Component>();
			foreach (GameObject go in objects) all.AddRange(go.components);
			return all;
		}
		static void ForEachBehaviour(Action<Behaviour> act) {
			foreach (GameObject go in objects.ToArray()) {
				if (go.destroyed || !go.activeInHierarchy) continue;
				foreach (Component c in go.components.ToArray())
					if (c is MonoBehaviour b && !b.destroyed && b.awoken && b.enabled && go.activeInHierarchy) act(b);
			}
		}

		internal static void ComponentAdded(Component c) {
			FillSerializedFields(c);
			if (c.gameObject.isAsset) return;
			if (deferred != null) deferred.Add(c); else Wake(c);
		}

		/// <summary>As the engine's serializer does, a script's serialized string, array and list fields are never null.</summary>
		static void FillSerializedFields(Component c) {
			for (Type t = c.GetType(); t != null && t.Assembly != engineAssembly; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (f.IsNotSerialized || f.IsInitOnly || (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) || f.GetValue(c) != null) continue;
					if (f.FieldType == typeof(string)) f.SetValue(c, "");
					else if (f.FieldType.IsArray && f.FieldType.GetArrayRank() == 1) f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
					else if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(f.FieldType));
				}
		}

		static void Wake(Component c) {
			if (!(c is Behaviour b) || b.awoken || c.destroyed || !c.gameObject.activeInHierarchy) return;
			b.awoken = true;
			if (b is MonoBehaviour) {
				Call(b, "Awake", null);
				if (b.enabled && !b.destroyed) Call(b, "OnEnable", null);
			}
		}

		internal static void ActivationChanged(GameObject go, bool nowActive) {
			if (go.isAsset) return;
			foreach (Component c in go.GetComponentsInChildren(typeof(Behaviour), true)) {
				Behaviour b = (Behaviour)c;
				if (nowActive) {
					if (!b.awoken) { if (deferred != null) deferred.Add(b); else Wake(b); }
					else if (b.enabled && b.gameObject.activeInHierarchy) Call(b, "OnEnable", null);
				}
				else if (b.awoken && b.enabled) Call(b, "OnDisable", null);
			}
			if (!nowActive) coroutines.RemoveAll(co => co.owner.gameObject == go || co.owner.transform.IsChildOf(go.transform));
		}

		/// <summary>Calls a script's method by name, public or not, with one argument when it takes one; a message that is
		/// a coroutine (IEnumerator) starts as one.</summary>
		public static object Call(Component target, string method, object arg, bool startRoutine = true) {
			Type type = target.GetType();
			if (!methodCache.TryGetValue((type, method), out MethodInfo m)) {
				List<MethodInfo> found = new List<MethodInfo>();
				for (Type t = type; t != null; t = t.BaseType)
					foreach (MethodInfo candidate in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (candidate.Name == method && candidate.GetParameters().Length <= 1) found.Add(candidate);
				m = found.Find(c => c.GetParameters().Length == (arg == null ? 0 : 1)) ?? (found.Count > 0 ? found[0] : null);
				methodCache[(type, method)] = m;
			}
			if (m == null) return null;
			try {
				ParameterInfo[] ps = m.GetParameters();
				object[] args = null;
				if (ps.Length == 1) args = new[] { arg == null && ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : arg };
				object result = m.Invoke(target, args);
				if (startRoutine && result is IEnumerator routine) StartCoroutine((MonoBehaviour)target, routine);
				return result;
			}
			catch (TargetInvocationException e) { Report(e.InnerException); return null; }
		}

		internal static void Report(Exception e) {
			errors.Add(e);
			Console.Error.WriteLine("Exception: " + e);
		}

		// Coroutines.
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine) {
			Coroutine co = new Coroutine { owner = owner };
			if (routine == null) { co.done = true; return co; }
			co.stack.Push(routine);
			Advance(co);
			if (!co.done) coroutines.Add(co);
			return co;
		}

		static void Advance(Coroutine co) {
			while (co.stack.Count > 0) {
				IEnumerator top = co.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Report(e); co.done = true; return; }
				if (!more) { co.stack.Pop(); continue; }
				object current = top.Current;
				if (current is IEnumerator nested) { co.stack.Push(nested); continue; }
				if (current is WaitForSeconds w) w.until = Time.time + w.seconds;
				co.waitFor = current;
				return;
			}
			co.done = true;
		}

		static void StepCoroutines(Func<object, bool> ready) {
			foreach (Coroutine co in coroutines.ToArray()) {
				if (co.done || co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) { co.done = true; coroutines.Remove(co); continue; }
				if (!ready(co.waitFor)) continue;
				Advance(co);
				if (co.done) coroutines.Remove(co);
			}
		}

		// Destroying.
		internal static void ScheduleDestroy(Object obj, float delay) { pendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay)); }

		internal static void DestroyNow(Object obj) {
			if (obj == null) return;
			if (obj is GameObject go) {
				foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
				//the transform goes last: a script's OnDestroy still finds its object in the hierarchy
				foreach (Component c in go.components.ToArray()) if (!(c is Transform)) DestroyComponent(c);
				DestroyComponent(go.transform);
				if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
				go.destroyed = true;
				objects.Remove(go);
			}
			else if (obj is Transform t) DestroyNow(t.gameObject);
			else if (obj is Component c) { DestroyComponent(c); c.gameObject.components.Remove(c); }
			else obj.destroyed = true;
		}

		static void DestroyComponent(Component c) {
			if (c.destroyed) return;
			if (c is Behaviour b && b.awoken && c is MonoBehaviour) {
				if (b.enabled && c.gameObject.activeInHierarchy) Call(b, "OnDisable", null);
				Call(b, "OnDestroy", null);
			}
			c.destroyed = true;
			coroutines.RemoveAll(co => co.owner == c);
		}

		// Instantiate: a deep copy of the object, its children and components; references inside the copy point to the copies.
		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation) {
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null) return CloneAsset(original);
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			List<Component> created = new List<Component>();
			GameObject copy = CopyObject(source, null, map, created);
			copy.name = source.name + "(Clone)";
			copy.persistent = false;
			if (position.HasValue) copy.transform.position = position.Value;
			if (rotation.HasValue) copy.transform.rotation = rotation.Value;
			foreach (KeyValuePair<Object, Object> pair in map)
				if (pair.Key is Component from && !(from is Transform)) CopyFields(from, pair.Value, from.GetType(), map);
			if (deferred != null) deferred.AddRange(created); else foreach (Component c in created) Wake(c);
			return map[original];
		}

		static GameObject CopyObject(GameObject source, Transform parent, Dictionary<Object, Object> map, List<Component> created) {
			GameObject copy = new GameObject(source.name, false) { tag = source.tag, layer = source.layer, active = source.active, hideFlags = source.hideFlags };
			map[source] = copy;
			map[source.transform] = copy.transform;
			if (parent != null) { copy.transform.parentTransform = parent; parent.children.Add(copy.transform); }
			copy.transform.localPosition = source.transform.localPosition;
			copy.transform.localRotation = source.transform.localRotation;
			copy.transform.localScale = source.transform.localScale;
			foreach (Component c in source.components) {
				if (c is Transform || c.destroyed) continue;
				Component nc = copy.AddComponentRaw(c.GetType());
				map[c] = nc;
				created.Add(nc);
			}
			foreach (Transform child in source.transform.children) CopyObject(child.gameObject, copy.transform, map, created);
			return copy;
		}

		static Object CloneAsset(Object original) {
			Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
			CopyFields(original, copy, original.GetType(), new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance));
			copy.name = original.name + "(Clone)";
			return copy;
		}

		static readonly Assembly engineAssembly = typeof(EngineHost).Assembly;
		static void CopyFields(object from, object to, Type type, Dictionary<Object, Object> map) {
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (f.IsNotSerialized || f.IsInitOnly) continue;
					if (!f.IsPublic && t.Assembly != engineAssembly && f.GetCustomAttribute<SerializeField>() == null) continue;
					object value = CopyValue(f.GetValue(from), map);
					if (value != Skip) f.SetValue(to, value);
				}
		}

		// What the engine doesn't serialize keeps the value its constructor gave the copy.
		static readonly object Skip = new object();
		static object CopyValue(object value, Dictionary<Object, Object> map) {
			switch (value) {
				case null: return null;
				case Object o: return map.TryGetValue(o, out Object mapped) ? mapped : o;
				case string _: return value;
				case Array a:
					Array na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
					for (int i = 0; i < a.Length; i++) { object item = CopyValue(a.GetValue(i), map); na.SetValue(item == Skip ? null : item, i); }
					return na;
				case IList list when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>):
					IList nl = (IList)Activator.CreateInstance(value.GetType());
					foreach (object item in list) { object copied = CopyValue(item, map); nl.Add(copied == Skip ? null : copied); }
					return nl;
			}
			Type type = value.GetType();
			// Each value type is copied as it is; Unity leaves a custom struct without
			// [Serializable] at its default in the copy.
			if (type.IsValueType) return value;
			if (!type.IsSerializable || type.Assembly == typeof(object).Assembly || typeof(Delegate).IsAssignableFrom(type)) return Skip;
			object copy = Activator.CreateInstance(type, true);
			CopyFields(value, copy, type, map);
			return copy;
		}
	}
}
