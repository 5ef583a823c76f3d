// Stand-in for Unity's UnityEngine: the player loop (scenes, lifecycle, frames, coroutines, Invoke, messages, Instantiate/Destroy) and Time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Time
	{
		static float scale = 1;
		public static float timeScale { get => scale; set => scale = value; }
		/// <summary>
		/// Unity measures deltaTime from the real frame duration; here every frame is 0.02 s times
		/// timeScale, so a timeScale of 0.5 gives 0.01 s.
		/// </summary>
		public static float deltaTime => 0.02f * scale;
		public static float fixedDeltaTime => 0.02f;
		public static float time => (float)Engine.now;
		public static int frameCount { get; internal set; }
	}

	public static class Engine
	{
		internal class Timer { public MonoBehaviour owner; public string method; public double due; public int frame; }
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> scripts = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Timer> invokes = new List<Timer>();
		internal static readonly List<Camera> cameras = new List<Camera>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly Dictionary<(Type, string, bool), (MethodInfo, bool)> methods = new Dictionary<(Type, string, bool), (MethodInfo, bool)>();
		internal static bool building, quitPending, inEndOfFrame;
		internal static string pendingLevel;
		internal static double now;

		public static event Action Tick;
		public static event Action OnReset;
		public static bool QuitRequested { get; private set; }

		public static void AddScene(string name, Action build) => scenes[name] = build;

		public static void LoadScene(string name)
		{
			if (!scenes.TryGetValue(name, out var build)) throw new ArgumentException("no scene " + name);
			foreach (var g in objects.ToArray())
				if (!g.destroyed && g.transform.parent == null && !g.keep) DestroyTree(g);
			Sweep();
			building = true;
			try { build(); } finally { building = false; }
			foreach (var g in objects.ToArray())
				if (!g.destroyed && g.transform.parent == null) AwakeTree(g);
		}

		public static void Frame()
		{
			Time.frameCount++;
			now += Time.deltaTime;
			Input.BeginFrame();
			// Unity runs FixedUpdate zero or more times a frame on a fixed step; this stub runs it
			// exactly once per frame while timeScale is above zero and steps physics by the scaled
			// frame time.
			if (Time.timeScale > 0)
			{
				ForScripts("FixedUpdate");
				Physics2D.Step(Time.deltaTime);
			}
			foreach (var s in scripts.ToArray())
				if (Runs(s) && !s.started) { s.started = true; Call(s, "Start", null, false); }
			ForScripts("Update");
			foreach (var c in coroutines.ToArray())
				if (!c.done && !c.endOfFrame && c.frame <= Time.frameCount && now >= c.until - 1e-6 && (c.waitOn == null || c.waitOn.done)) Step(c);
			foreach (var t in invokes.ToArray())
				if (t.frame <= Time.frameCount && now >= t.due - 1e-6 && invokes.Remove(t) && t.owner) Call(t.owner, t.method, null, false);
			Tick?.Invoke();
			ForScripts("LateUpdate");
			GUI.BeginFrame();
			ForScripts("OnGUI");
			GUI.EndFrame();
			inEndOfFrame = true;
			foreach (var c in coroutines.ToArray())
				if (!c.done && c.endOfFrame && c.frame <= Time.frameCount) { c.endOfFrame = false; Step(c); }
			inEndOfFrame = false;
			if (quitPending) { quitPending = false; Quit(); }
			if (pendingLevel != null) { var l = pendingLevel; pendingLevel = null; LoadScene(l); }
		}

		public static void Run(float seconds)
		{
			int n = (int)Math.Round(seconds / 0.02);
			for (int i = 0; i < n && !QuitRequested; i++) Frame();
		}

		public static void Quit()
		{
			if (QuitRequested) return;
			QuitRequested = true;
			foreach (var s in scripts.ToArray()) if (s) Call(s, "OnApplicationQuit", null, false);
		}

		public static void SendToAll(string method, object arg)
		{
			foreach (var s in scripts.ToArray()) if (s && s.gameObject.activeInHierarchy) Call(s, method, arg, true);
		}

		public static void Reset()
		{
			foreach (var g in objects) { g.destroyed = true; foreach (var c in g.comps) c.destroyed = true; }
			objects.Clear(); scripts.Clear(); coroutines.Clear(); invokes.Clear(); cameras.Clear(); scenes.Clear();
			Physics2D.Clear();
			now = 0; Time.frameCount = 0; Time.timeScale = 1;
			building = quitPending = inEndOfFrame = false; pendingLevel = null; QuitRequested = false;
			Input.Clear(); GUI.Clear(); PlayerPrefs.Clear(); Resources.Clear(); AudioListener.volume = 1;
			OnReset?.Invoke();
		}

		public static List<GameObject> AllObjects() => objects.FindAll(g => !g.destroyed);

		static bool Runs(MonoBehaviour s) => s && s.enabled && s.awoken && s.gameObject.activeInHierarchy;

		static void ForScripts(string method)
		{
			foreach (var s in scripts.ToArray()) if (s.started && Runs(s)) Call(s, method, null, false);
		}

		internal static void Attach(GameObject g, Component c)
		{
			c.gameObject = g;
			g.comps.Add(c);
			if (c is MonoBehaviour m) scripts.Add(m);
			if (c is Camera cam) cameras.Add(cam);
			Physics2D.Register(c);
		}

		/// <summary>
		/// Unity follows Awake with OnEnable; this stub calls only Awake here, and its activation
		/// and destroy paths send no OnEnable, OnDisable or OnDestroy.
		/// </summary>
		internal static void Awake(MonoBehaviour m)
		{
			if (m.awoken) return;
			m.awoken = true;
			Call(m, "Awake", null, false);
		}

		static void AwakeTree(GameObject g)
		{
			if (!g.activeInHierarchy) return;
			foreach (var c in g.comps.ToArray()) if (c is MonoBehaviour m && m && g.activeInHierarchy) Awake(m);
			foreach (var t in g.transform.children.ToArray()) AwakeTree(t.gameObject);
		}

		internal static void ActiveChanged(GameObject g, bool wasActive)
		{
			bool isActive = g.activeInHierarchy;
			if (isActive && !wasActive && !building) AwakeTree(g);
			if (wasActive && !isActive) coroutines.RemoveAll(c => c.done = !c.owner.gameObject.activeInHierarchy);
		}

		internal static void Send(GameObject g, string method, object arg, bool hasArg)
		{
			if (!g.activeInHierarchy) return;
			foreach (var c in g.comps.ToArray()) if (c is MonoBehaviour m && m) Call(m, method, arg, hasArg);
		}

		static (MethodInfo, bool) Find(Type type, string name, bool hasArg)
		{
			if (methods.TryGetValue((type, name, hasArg), out var found)) return found;
			MethodInfo none = null, one = null;
			for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (var mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (mi.Name != name) continue;
					int n = mi.GetParameters().Length;
					if (n == 0 && none == null) none = mi;
					if (n == 1 && one == null) one = mi;
				}
			found = hasArg && one != null ? (one, true) : (none, false);
			methods[(type, name, hasArg)] = found;
			return found;
		}

		internal static void Call(MonoBehaviour m, string name, object arg, bool hasArg)
		{
			var (mi, withArg) = Find(m.GetType(), name, hasArg);
			if (mi == null) return;
			try
			{
				object result = mi.Invoke(m, withArg ? new[] { arg } : null);
				if (result is IEnumerator e) StartCoroutine(m, e);
			}
			catch (TargetInvocationException ex) { Console.Error.WriteLine(ex.InnerException); }
			catch (ArgumentException ex) { Console.Error.WriteLine(ex); }
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			var c = new Coroutine { owner = owner, routine = routine };
			coroutines.Add(c);
			Step(c);
			return c;
		}

		static void Step(Coroutine c)
		{
			bool more;
			c.waitOn = null;
			try { more = c.owner && c.routine.MoveNext(); }
			catch (Exception ex) { Console.Error.WriteLine(ex); more = false; }
			if (!more) { c.done = true; coroutines.Remove(c); return; }
			object y = c.routine.Current;
			c.frame = Time.frameCount + 1;
			c.until = 0;
			if (y is WaitForSeconds w) c.until = now + w.seconds;
			else if (y is WaitForEndOfFrame) { c.endOfFrame = true; c.frame = inEndOfFrame ? Time.frameCount + 1 : Time.frameCount; }
			else if (y is Coroutine sub) c.waitOn = sub;
			else if (y is IEnumerator nested) c.waitOn = StartCoroutine(c.owner, nested);
		}

		/// <summary>
		/// Unity defers Destroy until the end of the current frame's update loop; this stub removes
		/// the object at once, and keeps a Transform silently where Unity logs an error.
		/// </summary>
		internal static void Destroy(Object obj)
		{
			if (!obj) return;
			if (obj is GameObject g) DestroyTree(g);
			else if (obj is Transform) return;
			else if (obj is Component c) { c.destroyed = true; c.gameObject.comps.Remove(c); }
			else obj.destroyed = true;
			Sweep();
		}

		static void DestroyTree(GameObject g)
		{
			g.transform.SetParentRaw(null);
			foreach (var t in g.transform.children.ToArray()) DestroyTree(t.gameObject);
			g.destroyed = true;
			foreach (var c in g.comps) c.destroyed = true;
		}

		static void Sweep()
		{
			objects.RemoveAll(o => o.destroyed);
			scripts.RemoveAll(o => o.destroyed);
			cameras.RemoveAll(o => o.destroyed);
			coroutines.RemoveAll(c => c.done = c.owner.destroyed);
			invokes.RemoveAll(t => t.owner.destroyed);
			Physics2D.Sweep();
		}

		internal static Object Clone(Object src)
		{
			if (!(src is GameObject) && !(src is Component)) return src.Copy();
			var map = new Dictionary<Object, Object>();
			GameObject source = src as GameObject ?? ((Component)src).gameObject;
			bool saved = building;
			building = true;
			GameObject root;
			try
			{
				root = CloneTree(source, null, map);
				foreach (var kv in map) if (kv.Key is Component sc && !(sc is Transform)) CopyFields(sc, (Component)kv.Value, map);
			}
			finally { building = saved; }
			root.transform.localPosition = source.transform.position;
			if (!building) AwakeTree(root);
			return map[src];
		}

		static GameObject CloneTree(GameObject s, Transform parent, Dictionary<Object, Object> map)
		{
			// Unity appends "(Clone)" to the name of an instantiated root; this stub copies the
			// name unchanged.
			var g = new GameObject(s.name) { tag = s.tag, layer = s.layer, selfActive = s.selfActive };
			map[s] = g;
			map[s.transform] = g.transform;
			g.transform.SetParentRaw(parent);
			g.transform.localPosition = s.transform.localPosition;
			g.transform.localScale = s.transform.localScale;
			g.transform.localRotation = s.transform.localRotation;
			foreach (var c in s.comps)
			{
				if (c is Transform) continue;
				Component copy;
				if (c is MonoBehaviour && c.GetType().Assembly != typeof(Engine).Assembly)
					copy = (Component)Activator.CreateInstance(c.GetType());
				else
					copy = (Component)c.Copy();
				if (copy is MonoBehaviour m) { m.awoken = m.started = false; m.enabled = ((MonoBehaviour)c).enabled; }
				Engine.Attach(g, copy);
				map[c] = copy;
			}
			foreach (var t in s.transform.children) CloneTree(t.gameObject, g.transform, map);
			return g;
		}

		static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
		{
			bool game = src.GetType().Assembly != typeof(Engine).Assembly;
			for (var t = src.GetType(); t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (typeof(Delegate).IsAssignableFrom(f.FieldType)) { if (!game) f.SetValue(dst, null); continue; }
					if (game && (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute)) || !(f.IsPublic || f.IsDefined(typeof(SerializeField))) || !Serializable(f.FieldType))) continue;
					f.SetValue(dst, Remap(f.GetValue(src), map));
				}
			dst.OnCloned();
		}

		static bool Serializable(Type t)
		{
			if (t.IsArray) return Serializable(t.GetElementType());
			if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t.GetGenericArguments()[0]);
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
				|| (t.IsValueType && t.Namespace == "UnityEngine") || t.IsDefined(typeof(SerializableAttribute), false);
		}

		static object Remap(object v, Dictionary<Object, Object> map)
		{
			if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
			if (v is Array a)
			{
				var b = (Array)a.Clone();
				for (int i = 0; i < b.Length; i++) b.SetValue(Remap(b.GetValue(i), map), i);
				return b;
			}
			if (v is IList list && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
			{
				var copy = (IList)Activator.CreateInstance(v.GetType());
				foreach (var e in list) copy.Add(Remap(e, map));
				return copy;
			}
			return v;
		}
	}
}
