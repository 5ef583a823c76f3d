// Stand-in for Unity's UnityEngine: the object model (Object, GameObject, Component, Transform, MonoBehaviour, coroutines).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }

	public class Object
	{
		string _name = "";
		internal bool destroyed;
		public virtual string name { get => _name; set => _name = value; }
		public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
		public static bool operator ==(Object a, Object b)
		{
			bool la = a, lb = b;
			return la && lb ? ReferenceEquals(a, b) : la == lb;
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object o) => ReferenceEquals(this, o);
		public override int GetHashCode() => base.GetHashCode();
		public override string ToString() => name + " (" + GetType().Name + ")";
		internal Object Copy() => (Object)MemberwiseClone();
		public static Object Instantiate(Object original) => Engine.Clone(original);
		public static void Destroy(Object obj) => Engine.Destroy(obj);
		public static void DontDestroyOnLoad(Object obj)
		{
			GameObject g = obj as GameObject ?? (obj as Component)?.gameObject;
			if (g) g.transform.root.gameObject.keep = true;
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> comps = new List<Component>();
		internal bool selfActive = true, keep;
		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }
		public Transform transform { get; }
		public GameObject(string name)
		{
			this.name = name;
			Engine.objects.Add(this);
			transform = new Transform();
			Engine.Attach(this, transform);
		}
		public GameObject gameObject => this;
		public bool activeSelf => selfActive;
		public bool activeInHierarchy => selfActive && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
		public void SetActive(bool value)
		{
			if (value == selfActive) return;
			bool was = activeInHierarchy;
			selfActive = value;
			Engine.ActiveChanged(this, was);
		}
		public T GetComponent<T>() where T : Component
		{
			foreach (var c in comps) if (c is T t) return t;
			return null;
		}
		public T[] GetComponents<T>() where T : Component
		{
			var list = new List<T>();
			foreach (var c in comps) if (c is T t) list.Add(t);
			return list.ToArray();
		}
		/// <summary>
		/// Unity skips components on inactive children unless includeInactive is passed; this stub
		/// collects from every child, active or not.
		/// </summary>
		public T[] GetComponentsInChildren<T>() where T : Component
		{
			var list = new List<T>(GetComponents<T>());
			foreach (var t in transform.children) list.AddRange(t.gameObject.GetComponentsInChildren<T>());
			return list.ToArray();
		}
		public T AddComponent<T>() where T : Component, new() => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type);
			Engine.Attach(this, c);
			if (c is MonoBehaviour m && !Engine.building && activeInHierarchy) Engine.Awake(m);
			return c;
		}
		/// <summary>
		/// Unity's default SendMessage logs an error when no component has the method; this stub
		/// does nothing in that case.
		/// </summary>
		public void SendMessage(string methodName) => Engine.Send(this, methodName, null, false);
		public void SendMessage(string methodName, object value) => Engine.Send(this, methodName, value, true);
		public Renderer renderer => GetComponent<Renderer>();
		public Rigidbody2D rigidbody2D => GetComponent<Rigidbody2D>();
		public Animation animation => GetComponent<Animation>();
		/// <summary>
		/// Unity treats a name containing '/' as a path through the hierarchy; this stub only
		/// matches whole object names, so "a/b" finds nothing unless an object is named exactly
		/// that.
		/// </summary>
		public static GameObject Find(string name)
		{
			foreach (var g in Engine.objects) if (!g.destroyed && g.name == name && g.activeInHierarchy) return g;
			return null;
		}
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			var list = new List<GameObject>();
			foreach (var g in Engine.objects) if (!g.destroyed && g.tag == tag && g.activeInHierarchy) list.Add(g);
			return list.ToArray();
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public override string name { get => gameObject.name; set => gameObject.name = value; }
		public string tag { get => gameObject.tag; set => gameObject.tag = value; }
		public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
		public void SendMessage(string methodName) => gameObject.SendMessage(methodName);
		public void SendMessage(string methodName, object value) => gameObject.SendMessage(methodName, value);
		public Renderer renderer => GetComponent<Renderer>();
		public Rigidbody2D rigidbody2D => GetComponent<Rigidbody2D>();
		public Animation animation => GetComponent<Animation>();
		internal virtual void OnCloned() { }
	}

	public class Behaviour : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;
		public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
		public void Invoke(string methodName, float time) => Engine.invokes.Add(new Engine.Timer { owner = this, method = methodName, due = Engine.now + time, frame = Time.frameCount + 1 });
	}

	public class Transform : Component
	{
		Transform _parent;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition { get; set; }
		public Vector3 localScale { get; set; } = Vector3.one;
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 position
		{
			// Unity composes world position through each parent's rotation and scale; this stub
			// only adds positions up the chain, so parent (1, 2, 0) with child local (3, 0, 0)
			// gives (4, 2, 0) whatever the parent's scale or rotation.
			get => _parent == null ? localPosition : _parent.position + localPosition;
			set => localPosition = _parent == null ? value : value - _parent.position;
		}
		public Transform parent
		{
			get => _parent;
			set
			{
				Vector3 p = position;
				bool was = gameObject.activeInHierarchy;
				SetParentRaw(value);
				position = p;
				Engine.ActiveChanged(gameObject, was);
			}
		}
		internal void SetParentRaw(Transform value)
		{
			_parent?.children.Remove(this);
			_parent = value;
			value?.children.Add(this);
		}
		internal Transform root => _parent == null ? this : _parent.root;
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (var part in name.Split('/'))
			{
				t = t.children.Find(c => c.gameObject.name == part);
				if (t == null) return null;
			}
			return t;
		}
		public Transform FindChild(string name) => Find(name);
		public void Rotate(Vector3 eulerAngles) => localRotation = localRotation * Quaternion.Euler(eulerAngles.x, eulerAngles.y, eulerAngles.z);
	}

	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal int frame;
		internal double until;
		internal bool endOfFrame, done;
		internal Coroutine waitOn;
	}
}
