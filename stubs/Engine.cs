// Stand-in for the Unity engine's object model and player loop: Object, GameObject, Component,
// Transform, MonoBehaviour with coroutines, and Player, which runs the frames that the engine would.
// Not the engine rebuilt: only what the game's scripts and the start program call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		string objectName = "";
		internal bool destroyed;

		public virtual string name { get => objectName; set => objectName = value; }

		/// <summary>A destroyed object compares equal to null, as in the engine.</summary>
		public static bool operator ==(Object a, Object b)
		{
			bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
			return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => o != null;
		public override bool Equals(object o) => ReferenceEquals(this, o);
		public override int GetHashCode() => base.GetHashCode();

		public static T Instantiate<T>(T original) where T : Object => (T)Clone.Of(original, null, default);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
			(T)Clone.Of(original, position, rotation);

		/// <summary>Takes effect at the end of the frame, or once t seconds of game time have passed.</summary>
		public static void Destroy(Object obj, float t = 0)
		{
			if (obj is object) Player.pendingDestroys.Add((obj, Time.time + t));
		}

		public static void DestroyObject(Object obj, float t = 0) => Destroy(obj, t);
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		bool activeSelfValue = true;
		public string tag = "Untagged";
		public int layer;
		public Transform transform { get; }
		public GameObject gameObject => this;

		public GameObject(string name = "New Game Object")
		{
			this.name = name;
			transform = new Transform();
			transform.gameObject = this;
			components.Add(transform);
			Player.objects.Add(this);
		}

		public bool activeSelf => activeSelfValue;
		public bool activeInHierarchy => activeSelfValue && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public void SetActive(bool value)
		{
			if (activeSelfValue == value) return;
			activeSelfValue = value;
			// Activation here sends only Awake (once) and OnActivate; unlike Unity, no OnEnable or
			// OnDisable message is ever sent.
			if (value) Player.Activate(this);
			else Player.Deactivate();
		}

		public T GetComponent<T>() where T : class => components.OfType<T>().FirstOrDefault();

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component AddComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			foreach (var f in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
			{
				if (f.GetValue(c) != null) continue;
				if (f.FieldType.IsArray) f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
				else if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(f.FieldType));
			}
			components.Add(c);
			if (!Player.building && activeInHierarchy) Player.Wake(c);
			return c;
		}

		/// <summary>Itself first, then its children depth first; inactive objects are skipped.</summary>
		public T[] GetComponentsInChildren<T>() where T : class
		{
			var found = new List<T>();
			if (activeInHierarchy) Collect(found);
			return found.ToArray();
		}

		void Collect<T>(List<T> found) where T : class
		{
			if (!activeSelfValue) return;
			found.AddRange(components.OfType<T>());
			foreach (var child in transform.children) child.gameObject.Collect(found);
		}

		public T GetComponentInChildren<T>() where T : class => GetComponentsInChildren<T>().FirstOrDefault();

		/// <summary>
		/// A tag that is not defined gives null here, where Unity throws; as in Unity, only active
		/// objects are searched.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag) =>
			Player.objects.FirstOrDefault(o => o.tag == tag && o.activeInHierarchy);
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public override string name { get => gameObject.name; set => gameObject.name = value; }
		public T GetComponent<T>() where T : class => gameObject.GetComponent<T>();
		public T GetComponentInChildren<T>() where T : class => gameObject.GetComponentInChildren<T>();
		public T[] GetComponentsInChildren<T>() where T : class => gameObject.GetComponentsInChildren<T>();

		/// <summary>Called each time its object becomes active in the hierarchy.</summary>
		internal virtual void OnActivate() { }
	}

	public class Behaviour : Component
	{
		/// <summary>
		/// enabled is a plain field here, so setting it sends no OnEnable or OnDisable, unlike
		/// Unity's property.
		/// </summary>
		public bool enabled = true;
	}

	public class Coroutine
	{
		internal IEnumerator routine;
		internal MonoBehaviour owner;
		internal float resumeAt;
		internal int startFrame;
	}

	public class WaitForSeconds
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;

		public Coroutine StartCoroutine(string methodName, object value = null)
		{
			var m = Player.FindMessage(GetType(), methodName);
			return StartCoroutine((IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value }));
		}

		/// <summary>Runs to its first yield at once; `yield return null` waits a frame, WaitForSeconds game time.</summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			var co = new Coroutine { routine = routine, owner = this, startFrame = Player.frameCount };
			if (Player.Step(co)) Player.coroutines.Add(co);
			return co;
		}
	}

	public class Transform : Component
	{
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;
		Transform parentValue;
		internal readonly List<Transform> children = new List<Transform>();

		/// <summary>Setting it keeps the world position, rotation and scale.</summary>
		public Transform parent
		{
			get => parentValue;
			set
			{
				Vector3 p = position, s = lossyScale;
				Quaternion r = rotation;
				bool wasActive = gameObject.activeInHierarchy;
				parentValue?.children.Remove(this);
				parentValue = value;
				value?.children.Add(this);
				position = p;
				rotation = r;
				Vector3 ps = value == null ? Vector3.one : value.lossyScale;
				localScale = new Vector3(s.x / ps.x, s.y / ps.y, s.z / ps.z);
				if (!wasActive) Player.Activate(gameObject);
			}
		}

		public Vector3 position
		{
			get => parentValue == null ? localPosition : parentValue.TransformPoint(localPosition);
			set => localPosition = parentValue == null ? value : parentValue.InverseTransformPoint(value);
		}

		public Quaternion rotation
		{
			get => parentValue == null ? localRotation : parentValue.rotation * localRotation;
			set => localRotation = parentValue == null ? value : Quaternion.Inverse(parentValue.rotation) * value;
		}

		public Vector3 lossyScale => parentValue == null ? localScale : Vector3.Scale(parentValue.lossyScale, localScale);
		public Vector3 up => rotation * Vector3.up;
		public Vector3 right => rotation * Vector3.right;
		public Vector3 forward => rotation * Vector3.forward;

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 v = localRotation * Vector3.Scale(p, localScale) + localPosition;
			return parentValue == null ? v : parentValue.TransformPoint(v);
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 v = Quaternion.Inverse(localRotation) * ((parentValue == null ? p : parentValue.InverseTransformPoint(p)) - localPosition);
			return new Vector3(v.x / localScale.x, v.y / localScale.y, v.z / localScale.z);
		}

		/// <summary>Rotates by degrees about an axis in its own space.</summary>
		public void Rotate(Vector3 axis, float angle) => localRotation = localRotation * Quaternion.AngleAxis(angle, axis);

		/// <summary>Rotates by degrees about a world axis through point.</summary>
		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}

		/// <summary>The old form: radians about a world axis through its own position.</summary>
		public void RotateAround(Vector3 axis, float angle) => RotateAround(position, axis, angle * Mathf.Rad2Deg);
	}

	public static class Time
	{
		public static float deltaTime;
		public static float timeScale = 1;
		public static float time;
		/// <summary>
		/// fixedDeltaTime is a constant 0.02 here, while Unity lets it be set; every frame lasts
		/// exactly that times timeScale, so deltaTime never varies.
		/// </summary>
		public const float fixedDeltaTime = 0.02f;
	}

	public static class Screen
	{
		/// <summary>
		/// The screen size is fixed at 960 by 600, whatever the display, unlike Unity, which
		/// reports the real size.
		/// </summary>
		public static int width = 960;
		public static int height = 600;
	}

	public static class Application
	{
		internal static string levelToLoad;
		public static bool isLoadingLevel => levelToLoad != null;
		public static bool quitting { get; internal set; }

		/// <summary>Loads at the end of the frame through the builder registered under that name.</summary>
		public static void LoadLevel(string name) => levelToLoad = name;
		public static void Quit() => quitting = true;
	}

	public struct Touch
	{
		public Vector3 position;
	}

	/// <summary>Set by the start program for one frame.</summary>
	public static class Input
	{
		public static bool mouseHeld, mouseUp;
		public static Vector3 mousePosition;
		public static bool GetMouseButton(int button) => button == 0 && mouseHeld;
		public static bool GetMouseButtonUp(int button) => button == 0 && mouseUp;
		/// <summary>
		/// No touches are ever reported here, so GetTouch always throws.
		/// </summary>
		public static int touchCount => 0;
		public static Touch GetTouch(int index) => throw new ArgumentOutOfRangeException(nameof(index));
	}

	/// <summary>The player loop: builds scenes, runs frames and sends the scripts their messages.</summary>
	public static class Player
	{
		public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<(Object obj, float at)> pendingDestroys = new List<(Object, float)>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static bool building;
		internal static int frameCount;
		static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

		/// <summary>As the engine, a script's exception is logged and the frame goes on.</summary>
		public static Action<Exception> OnError = e => Console.Error.WriteLine(e);

		public static IEnumerable<GameObject> Objects => objects.Where(o => o.activeInHierarchy);

		internal static MethodInfo FindMessage(Type type, string name)
		{
			if (messages.TryGetValue((type, name), out var m)) return m;
			for (var t = type; t != null && m == null; t = t.BaseType)
				m = t.GetMethod(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
			return messages[(type, name)] = m;
		}

		static void Call(MonoBehaviour b, string message, object arg = null)
		{
			var m = FindMessage(b.GetType(), message);
			if (m == null) return;
			try { m.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { arg }); }
			catch (TargetInvocationException e) { OnError(e.InnerException); }
		}

		/// <summary>Sends a message to the enabled behaviours of an object, as SendMessage does.</summary>
		internal static void Send(GameObject go, string message, object arg = null)
		{
			foreach (var b in go.components.OfType<MonoBehaviour>().ToList())
				if (b.enabled && !b.destroyed) Call(b, message, arg);
		}

		internal static bool HasMessage(GameObject go, string message) =>
			go.components.Any(c => c is MonoBehaviour && FindMessage(c.GetType(), message) != null);

		internal static void Wake(Component c)
		{
			if (c is MonoBehaviour b && !b.awoken) { b.awoken = true; Call(b, "Awake"); }
		}

		internal static void Activate(GameObject go)
		{
			if (building || !go.activeInHierarchy) return;
			foreach (var c in go.components.ToList()) { Wake(c); c.OnActivate(); }
			foreach (var child in go.transform.children.ToList()) Activate(child.gameObject);
		}

		internal static void Deactivate() =>
			coroutines.RemoveAll(co => !co.owner.gameObject.activeInHierarchy);

		/// <summary>Destroys every object and builds the named scene; Awake follows for the active ones.</summary>
		public static void LoadLevel(string name)
		{
			Application.levelToLoad = null;
			Application.quitting = false;
			foreach (var o in objects) { o.destroyed = true; o.components.ForEach(c => c.destroyed = true); }
			objects.Clear();
			pendingDestroys.Clear();
			coroutines.Clear();
			Physics.Reset();
			building = true;
			try { Scenes[name](); }
			finally { building = false; }
			foreach (var o in objects.Where(o => o.transform.parent == null).ToList()) Activate(o);
		}

		/// <summary>The components of a type on the objects active in the hierarchy, as a list taken now.</summary>
		internal static List<T> Live<T>() => Objects.SelectMany(o => o.components.OfType<T>()).ToList();

		static void Each(string message)
		{
			foreach (var b in Live<MonoBehaviour>())
				if (b.enabled && !b.destroyed && b.gameObject.activeInHierarchy) Call(b, message);
		}

		/// <summary>Runs one coroutine to its next yield; false once it has ended.</summary>
		internal static bool Step(Coroutine co)
		{
			try { if (!co.routine.MoveNext()) return false; }
			catch (Exception e) { OnError(e); return false; }
			co.resumeAt = co.routine.Current is WaitForSeconds w ? Time.time + w.seconds : Time.time;
			return true;
		}

		/// <summary>One frame: Start, FixedUpdate, physics, Update, coroutines, LateUpdate, particles, visibility, destroys, loading; true where it loaded a scene.</summary>
		public static bool Frame()
		{
			frameCount++;
			Time.deltaTime = Time.fixedDeltaTime * Time.timeScale;
			Time.time += Time.deltaTime;
			foreach (var b in Live<MonoBehaviour>())
				if (b.enabled && !b.started && b.awoken && b.gameObject.activeInHierarchy) { b.started = true; Call(b, "Start"); }
			// FixedUpdate runs exactly once per frame here, where Unity may run it zero or several
			// times depending on elapsed time.
			Each("FixedUpdate");
			Physics.Step();
			Each("Update");
			foreach (var co in coroutines.ToList())
			{
				if (!coroutines.Contains(co) || co.startFrame == frameCount || Time.time < co.resumeAt) continue;
				if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy || !Step(co)) coroutines.Remove(co);
			}
			Each("LateUpdate");
			ParticleSystem.StepAll();
			Renderer.CheckVisibility();
			foreach (var (obj, at) in pendingDestroys.ToList())
				if (at <= Time.time) { pendingDestroys.Remove((obj, at)); DestroyNow(obj); }
			if (Application.levelToLoad == null) return false;
			LoadLevel(Application.levelToLoad);
			return true;
		}

		public static void Wait(float seconds)
		{
			for (float t = 0; t < seconds && !Application.quitting; t += Time.fixedDeltaTime) Frame();
		}

		static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			// Destroying a Transform here destroys its whole object; Unity refuses and logs an
			// error.
			if (obj is Component c && !(c is Transform))
			{
				c.destroyed = true;
				c.gameObject.components.Remove(c);
				return;
			}
			var go = obj as GameObject ?? ((Component)obj).gameObject;
			go.transform.parent?.children.Remove(go.transform);
			Destroy(go);
		}

		static void Destroy(GameObject go)
		{
			// No OnDestroy message is sent here, unlike Unity.
			go.destroyed = true;
			go.components.ForEach(c => c.destroyed = true);
			objects.Remove(go);
			coroutines.RemoveAll(co => co.owner.gameObject == go || co.owner.destroyed);
			foreach (var child in go.transform.children) Destroy(child.gameObject);
		}
	}

	/// <summary>Instantiate: copies a GameObject with all its children and components.</summary>
	static class Clone
	{
		internal static Object Of(Object original, Vector3? position, Quaternion rotation)
		{
			var source = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<Object, Object>();
			bool wasBuilding = Player.building;
			Player.building = true;
			GameObject copy;
			try
			{
				copy = Copy(source, map);
				foreach (var pair in map.ToList())
					if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
			}
			finally { Player.building = wasBuilding; }
			copy.name = source.name + "(Clone)";
			if (position.HasValue) { copy.transform.position = position.Value; copy.transform.rotation = rotation; }
			else { copy.transform.position = source.transform.position; copy.transform.rotation = source.transform.rotation; }
			Player.Activate(copy);
			return map[original];
		}

		static GameObject Copy(GameObject source, Dictionary<Object, Object> map)
		{
			var copy = new GameObject(source.name) { tag = source.tag, layer = source.layer };
			copy.SetActive(source.activeSelf);
			map[source] = copy;
			map[source.transform] = copy.transform;
			copy.transform.localScale = source.transform.localScale;
			foreach (var c in source.components)
				if (!(c is Transform)) map[c] = copy.AddComponent(c.GetType());
			foreach (var child in source.transform.children)
			{
				var childCopy = Copy(child.gameObject, map);
				childCopy.transform.parent = copy.transform;
				childCopy.transform.localPosition = child.localPosition;
				childCopy.transform.localRotation = child.localRotation;
				childCopy.transform.localScale = child.localScale;
			}
			return copy;
		}

		/// <summary>Public fields; references into the copied hierarchy point at their copies.</summary>
		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			foreach (var f in from.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
				if (!f.IsInitOnly) f.SetValue(to, Map(f.GetValue(from), map));
		}

		static object Map(object value, Dictionary<Object, Object> map)
		{
			switch (value)
			{
				case Object o: return map.TryGetValue(o, out var copy) ? copy : o;
				case Array a:
					var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
					for (int i = 0; i < a.Length; i++) arr.SetValue(Map(a.GetValue(i), map), i);
					return arr;
				case IList list when value.GetType().IsGenericType:
					var l = (IList)Activator.CreateInstance(value.GetType());
					foreach (var e in list) l.Add(Map(e, map));
					return l;
				default: return value;
			}
		}
	}
}
