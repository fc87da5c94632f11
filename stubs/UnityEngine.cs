// Stand-in for the Unity engine (namespace UnityEngine), the core: objects, game objects, transforms,
// components, the messages Unity calls by name, coroutines and the frame loop. The engine can't be had
// here; the player's host drives this part through Host. It draws nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int lastInstanceID;
		readonly int instanceID = ++lastInstanceID;
		internal bool destroyed;

		public virtual string name { get; set; }

		public int GetInstanceID() { return instanceID; }

		// A destroyed object equals null, as in Unity.
		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static bool operator ==(Object a, Object b) { return IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public override bool Equals(object o) { return ReferenceEquals(this, o); }
		public override int GetHashCode() { return instanceID; }

		public static void DestroyImmediate(Object obj)
		{
			if (obj == null)
				return;
			// A Transform passed here is left as it is with no message, whereas Unity refuses to
			// destroy a Transform and logs an error.
			if (obj is GameObject go)
				go.Destroy();
			else if (obj is Component c && !(obj is Transform))
				c.gameObject.RemoveComponent(c);
			else if (!(obj is Transform))
				obj.destroyed = true;
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			// Only a GameObject or a Component can be cloned here; any other Object fails on a
			// null reference, while Unity clones other Objects too.
			GameObject go = original as GameObject ?? (original as Component).gameObject;
			var map = new Dictionary<Object, Object>();
			GameObject clone = go.Clone(map);
			clone.name = go.name + "(Clone)";
			clone.CopyFields(map);
			if (clone.activeInHierarchy)
				Host.Awaken(clone);
			return (T)map[original];
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		bool active = true;

		public GameObject(string name)
		{
			this.name = name;
			transform = new Transform();
			Attach(transform);
			Host.objects.Add(this);
		}

		public Transform transform { get; }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		/// <summary>
		/// Activation sends only Awake, once per behaviour, and deactivation only stops coroutines;
		/// Unity also calls OnEnable and OnDisable, which nothing here sends.
		/// </summary>
		public void SetActive(bool value)
		{
			if (active == value)
				return;
			bool wasActive = activeInHierarchy;
			active = value;
			if (activeInHierarchy)
				Host.Awaken(this);
			else if (wasActive)
				Host.StopRoutines(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type);
			Attach(c);
			if (activeInHierarchy)
				Host.Awaken(c);
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components)
				if (c is T found)
					return found;
			return default(T);
		}

		// The object first, then its active children, depth first.
		public T GetComponentInChildren<T>()
		{
			if (!activeInHierarchy)
				return default(T);
			T found = GetComponent<T>();
			if (found != null)
				return found;
			foreach (Transform child in transform.children)
			{
				found = child.gameObject.GetComponentInChildren<T>();
				if (found != null)
					return found;
			}
			return default(T);
		}

		void Attach(Component c)
		{
			c.gameObject = this;
			components.Add(c);
			if (c is MonoBehaviour b)
				Host.behaviours.Add(b);
		}

		internal void RemoveComponent(Component c)
		{
			Host.Send(c, "OnDestroy");
			Host.StopRoutines(c);
			c.destroyed = true;
			components.Remove(c);
			Host.behaviours.Remove(c as MonoBehaviour);
		}

		internal void Destroy()
		{
			transform.SetParent(null, false);
			DestroyTree();
		}

		void DestroyTree()
		{
			foreach (Transform child in transform.children.ToArray())
				child.gameObject.DestroyTree();
			foreach (Component c in components.ToArray())
				if (!(c is Transform))
					RemoveComponent(c);
			transform.destroyed = true;
			destroyed = true;
			Host.objects.Remove(this);
		}

		// Clones this object, its children and their components; map holds original -> clone.
		internal GameObject Clone(Dictionary<Object, Object> map)
		{
			var clone = new GameObject(name);
			clone.active = active;
			map[this] = clone;
			map[transform] = clone.transform;
			clone.transform.localPosition = transform.localPosition;
			clone.transform.localScale = transform.localScale;
			foreach (Component c in components)
			{
				if (c is Transform)
					continue;
				var copy = (Component)Activator.CreateInstance(c.GetType());
				clone.Attach(copy);
				map[c] = copy;
			}
			foreach (Transform child in transform.children)
				child.gameObject.Clone(map).transform.SetParent(clone.transform, false);
			return clone;
		}

		// Copies the field values of the cloned components; references into the clone point at the clone.
		internal void CopyFields(Dictionary<Object, Object> map)
		{
			foreach (KeyValuePair<Object, Object> pair in map)
			{
				if (!(pair.Key is Component) || pair.Key is Transform)
					continue;
				for (Type t = pair.Key.GetType(); t != typeof(Component); t = t.BaseType)
				{
					if (t == typeof(MonoBehaviour))
						continue;
					// Every instance field is copied, private and unserialized ones included,
					// whereas Unity's Instantiate carries over only serialized fields and leaves
					// the rest as a new instance has them.
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						object value = f.GetValue(pair.Key);
						if (value is Object o && map.TryGetValue(o, out Object mapped))
							value = mapped;
						f.SetValue(pair.Value, value);
					}
				}
			}
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
	}

	public class Transform : Component
	{
		internal readonly List<Transform> children = new List<Transform>();
		Transform parentTransform;

		public Vector3 localPosition { get; set; }
		public Vector3 localScale { get; set; } = Vector3.one;
		/// <summary>
		/// Adds local positions up the parent chain and ignores parent scale, unlike Unity, which
		/// also applies each parent's scale and rotation.
		/// </summary>
		public Vector3 position { get { return parent == null ? localPosition : parent.position + localPosition; } }
		public int childCount { get { return children.Count; } }

		public Transform parent
		{
			get { return parentTransform; }
			// Leaves localPosition as it is, while Unity's parent setter keeps the world position
			// and changes localPosition to match.
			set { SetParent(value, true); }
		}

		internal void SetParent(Transform value, bool awaken)
		{
			if (parentTransform != null)
				parentTransform.children.Remove(this);
			parentTransform = value;
			if (value != null)
				value.children.Add(this);
			if (awaken && gameObject.activeInHierarchy)
				Host.Awaken(gameObject);
		}

		public Transform GetChild(int index) { return children[index]; }

		// Follows child names along a path such as "a/b"; inactive children are found too.
		public Transform Find(string path)
		{
			Transform current = this;
			foreach (string part in path.Split('/'))
			{
				current = current.children.Find(c => c.name == part);
				if (current == null)
					return null;
			}
			return current;
		}
	}

	public class Behaviour : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken;
		internal bool started;

		// Runs the routine at once to its first yield; it stops when its object is deactivated.
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			var co = new Coroutine(this, routine);
			co.Step();
			if (!co.stopped)
				Host.routines.Add(co);
			return co;
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null)
				routine.stopped = true;
		}

		public void StopAllCoroutines() { Host.StopRoutines(this); }
	}

	public sealed class Coroutine
	{
		internal readonly MonoBehaviour owner;
		readonly IEnumerator routine;
		internal bool stopped;
		int resumeFrame;
		float resumeTime;
		bool atEndOfFrame;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			this.routine = routine;
		}

		internal void Step()
		{
			bool more;
			try { more = routine.MoveNext(); }
			catch (Exception e) { Debug.LogException(e); more = false; }
			if (!more)
			{
				stopped = true;
				return;
			}
			object wait = routine.Current;
			atEndOfFrame = wait is WaitForEndOfFrame;
			resumeFrame = atEndOfFrame ? Host.frameCount : Host.frameCount + 1;
			resumeTime = wait is WaitForSeconds w ? Time.time + w.seconds : 0f;
		}

		internal bool Ready(bool endOfFrame)
		{
			return !stopped && atEndOfFrame == endOfFrame && Host.frameCount >= resumeFrame && Time.time + 0.0001f >= resumeTime;
		}
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	// The engine's part that the player's host runs: a new scene, and one frame per call.
	public static class Host
	{
		public const float FrameTime = 0.02f;
		public static int frameCount;
		public static readonly List<Exception> Errors = new List<Exception>();
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> routines = new List<Coroutine>();
		static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

		public static void NewScene()
		{
			foreach (GameObject go in objects.ToArray())
				if (go.transform.parent == null)
					Object.DestroyImmediate(go);
			objects.Clear();
			behaviours.Clear();
			routines.Clear();
			Errors.Clear();
			frameCount = 0;
			Time.time = 0f;
			PlayerPrefs.Reload();
			GoogleMobileAds.Api.RewardBasedVideoAd.instance = null;
			GoogleMobileAds.Api.BannerView.shownCount = 0;
		}

		public static Component[] ComponentsOf(GameObject go) { return go.components.ToArray(); }

		public static IEnumerable<T> FindAll<T>()
		{
			foreach (MonoBehaviour b in behaviours.ToArray())
				if (b is T found)
					yield return found;
		}

		public static void RunFrame()
		{
			frameCount++;
			Time.time = frameCount * FrameTime;
			MonoBehaviour[] all = behaviours.ToArray();
			foreach (MonoBehaviour b in all)
				if (!b.started && Live(b))
				{
					b.started = true;
					Send(b, "Start");
				}
			foreach (MonoBehaviour b in all)
				if (b.started && Live(b))
					Send(b, "Update");
			Resume(false);
			foreach (MonoBehaviour b in all)
				if (b.started && Live(b))
					Send(b, "LateUpdate");
			Resume(true);
		}

		static bool Live(MonoBehaviour b) { return b && b.enabled && b.gameObject.activeInHierarchy; }

		static void Resume(bool endOfFrame)
		{
			foreach (Coroutine co in routines.ToArray())
				if (co.Ready(endOfFrame))
					co.Step();
			routines.RemoveAll(co => co.stopped);
		}

		internal static void Awaken(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
				Awaken(c);
			foreach (Transform child in go.transform.children.ToArray())
				if (child.gameObject.activeSelf)
					Awaken(child.gameObject);
		}

		internal static void Awaken(Component c)
		{
			if (c is MonoBehaviour b && !b.awoken)
			{
				b.awoken = true;
				Send(b, "Awake");
			}
		}

		internal static void StopRoutines(Object owner)
		{
			foreach (Coroutine co in routines)
				if (co.owner == owner || (owner is GameObject go && co.owner && co.owner.transform.IsUnder(go.transform)))
					co.stopped = true;
		}

		static bool IsUnder(this Transform t, Transform ancestor)
		{
			for (; t != null; t = t.parent)
				if (t == ancestor)
					return true;
			return false;
		}

		// Calls a message such as Awake or Update by name, as Unity does, whatever its access.
		internal static void Send(Component target, string message)
		{
			if (!(target is MonoBehaviour b) || (message == "OnDestroy" && !b.awoken))
				return;
			Type type = target.GetType();
			if (!messages.TryGetValue((type, message), out MethodInfo method))
			{
				for (Type t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
					method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				messages[(type, message)] = method;
			}
			if (method == null)
				return;
			try { method.Invoke(target, null); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
		}
	}
}
