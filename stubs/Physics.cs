// Stand-in for the Unity engine's physics, particles, cameras, renderers, audio, animator and
// storage: only the members that the game's scripts and the start program call, doing just what
// the scripts rely on. There is no renderer and no sound device.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		public Vector3 center;

		internal bool Live => enabled && !destroyed && gameObject.activeInHierarchy;
		internal Vector3 WorldCenter => transform.TransformPoint(center);
		internal virtual Vector3 Extents => Vector3.zero;
		internal virtual float Radius => 0;

		/// <summary>The nearest point of this collider to p.</summary>
		internal virtual Vector3 Closest(Vector3 p)
		{
			Vector3 c = WorldCenter, e = Extents;
			return new Vector3(Math.Clamp(p.x, c.x - e.x, c.x + e.x), Math.Clamp(p.y, c.y - e.y, c.y + e.y), Math.Clamp(p.z, c.z - e.z, c.z + e.z));
		}

		internal bool Overlaps(Collider other)
		{
			if (this is SphereCollider && other is SphereCollider)
				return Vector3.Distance(WorldCenter, other.WorldCenter) <= Radius + other.Radius;
			if (this is SphereCollider) return other.Overlaps(this);
			Vector3 c = WorldCenter, e = Extents;
			if (other is SphereCollider) return Vector3.Distance(Closest(other.WorldCenter), other.WorldCenter) <= other.Radius;
			Vector3 oc = other.WorldCenter, oe = other.Extents;
			return Math.Abs(c.x - oc.x) <= e.x + oe.x && Math.Abs(c.y - oc.y) <= e.y + oe.y && Math.Abs(c.z - oc.z) <= e.z + oe.z;
		}

		/// <summary>The distance along a ray to this collider, or null where the ray misses it.</summary>
		internal virtual float? Hit(Ray ray)
		{
			Vector3 c = WorldCenter, e = Extents;
			float near = 0, far = float.MaxValue;
			float[] o = { ray.origin.x, ray.origin.y, ray.origin.z }, d = { ray.direction.x, ray.direction.y, ray.direction.z };
			float[] lo = { c.x - e.x, c.y - e.y, c.z - e.z }, hi = { c.x + e.x, c.y + e.y, c.z + e.z };
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(d[i]) < 1e-9f) { if (o[i] < lo[i] || o[i] > hi[i]) return null; continue; }
				float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
				near = Math.Max(near, Math.Min(t1, t2));
				far = Math.Min(far, Math.Max(t1, t2));
			}
			// A ray that starts inside the box gives distance 0, a hit; Unity's raycasts don't
			// detect a collider that contains their origin.
			return near <= far ? near : (float?)null;
		}
	}

	/// <summary>Axis-aligned: the object's rotation is not applied.</summary>
	public class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;
		internal override Vector3 Extents { get { var s = transform.lossyScale; return new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), Math.Abs(size.z * s.z)) / 2; } }
	}

	public class SphereCollider : Collider
	{
		public float radius = 0.5f;
		internal override float Radius { get { var s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); } }
		internal override Vector3 Extents => new Vector3(Radius, Radius, Radius);
		internal override Vector3 Closest(Vector3 p) { Vector3 c = WorldCenter, d = p - c; return d.magnitude <= Radius ? p : c + d.normalized * Radius; }

		internal override float? Hit(Ray ray)
		{
			Vector3 oc = ray.origin - WorldCenter;
			float b = Vector3.Dot(oc, ray.direction), q = Vector3.Dot(oc, oc) - Radius * Radius, disc = b * b - q;
			if (disc < 0) return null;
			float t = -b - (float)Math.Sqrt(disc);
			return t >= 0 ? t : (q <= 0 ? 0 : (float?)null);
		}
	}

	public class Rigidbody : Component
	{
		public float mass = 1;
		public Vector3 velocity;
		internal Vector3 force;

		/// <summary>A force over the next physics step, divided by mass.</summary>
		public void AddForce(Vector3 f) => force = force + f;
	}

	public struct Ray
	{
		public Vector3 origin, direction;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public Collider collider;
	}

	public static class LayerMask
	{
		static readonly string[] layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Enemy", "Bullet", "Boss", "Gifts", "Shields", "Bouncer" };
		public static int NameToLayer(string name) => Array.IndexOf(layers, name);
	}

	public static class Physics
	{
		static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

		internal static List<Collider> Live() => Player.Live<Collider>().Where(c => c.enabled).ToList();

		internal static void Reset() => touching.Clear();

		/// <summary>Moves rigidbodies, then sends OnTriggerEnter to both sides of each new overlap that has a trigger.</summary>
		internal static void Step()
		{
			foreach (var body in Player.Live<Rigidbody>())
			{
				// Only added force changes velocity, and no gravity is applied, though a Unity
				// Rigidbody uses gravity by default.
				body.velocity = body.velocity + body.force * (Time.fixedDeltaTime / body.mass);
				body.force = Vector3.zero;
				body.transform.position = body.transform.position + body.velocity * Time.deltaTime;
			}
			var live = Live();
			var now = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < live.Count; i++)
				for (int j = i + 1; j < live.Count; j++)
				{
					Collider a = live[i], b = live[j];
					// Any pair with a trigger counts, and only entering is reported; Unity also
					// needs a Rigidbody on one side and sends OnTriggerStay and OnTriggerExit as
					// well.
					if ((a.isTrigger || b.isTrigger) && a.gameObject != b.gameObject && a.Overlaps(b)) now.Add((a, b));
				}
			var entered = now.Where(p => !touching.Contains(p)).ToList();
			touching = now;
			foreach (var (a, b) in entered)
			{
				if (a.Live && b.Live) Player.Send(a.gameObject, "OnTriggerEnter", b);
				if (a.Live && b.Live) Player.Send(b.gameObject, "OnTriggerEnter", a);
			}
		}

		/// <summary>The nearest enabled collider that the ray meets.</summary>
		public static bool Raycast(Ray ray, out RaycastHit hit)
		{
			hit = default;
			float best = float.MaxValue;
			foreach (var c in Live())
			{
				float? t = c.Hit(ray);
				if (t.HasValue && t.Value < best)
				{
					best = t.Value;
					hit = new RaycastHit { point = ray.origin + ray.direction * t.Value, collider = c };
				}
			}
			return hit.collider != null;
		}
	}

	public class ParticleSystem : Component
	{
		public float startRotation;
		public float emissionRate = 10;
		public float duration = 1;
		public float startSpeed = 5;
		public bool playOnAwake = true;
		float playedAt = float.NaN;
		readonly HashSet<Collider> reached = new HashSet<Collider>();

		public bool isPlaying => Time.time - playedAt < duration;

		public void Play()
		{
			playedAt = Time.time;
			reached.Clear();
		}

		internal override void OnActivate() { if (playOnAwake) Play(); }

		/// <summary>Sends OnParticleCollision once a play to each collider that the growing wave reaches.</summary>
		internal static void StepAll()
		{
			var systems = Player.Live<ParticleSystem>()
				.Where(p => p.isPlaying && Player.HasMessage(p.gameObject, "OnParticleCollision")).ToList();
			if (systems.Count == 0) return;
			var live = Physics.Live();
			foreach (var p in systems)
			{
				// Particles are not simulated: a sphere grows at startSpeed, e.g. 5 units/s for
				// 0.4 s gives radius 2; Unity needs the collision module set to send messages.
				float radius = p.startSpeed * (Time.time - p.playedAt);
				Vector3 origin = p.transform.position;
				foreach (var c in live)
					if (c.Live && !p.reached.Contains(c) && c.gameObject != p.gameObject && Vector3.Distance(c.Closest(origin), origin) <= radius)
					{
						p.reached.Add(c);
						Player.Send(p.gameObject, "OnParticleCollision", c.gameObject);
					}
			}
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public string sortingLayerName = "Default";
		bool isVisible;

		/// <summary>An object whose renderer leaves the main camera's view gets OnBecameInvisible.</summary>
		internal static void CheckVisibility()
		{
			var cam = Camera.main;
			if (cam == null) return;
			foreach (var r in Player.Live<Renderer>())
			{
				bool was = r.isVisible;
				// Only the object's position inside the main camera's screen counts; Unity tests
				// the renderer's bounds against every camera.
				r.isVisible = r.enabled && cam.Sees(r.transform.position);
				if (was && !r.isVisible && !r.destroyed) Player.Send(r.gameObject, "OnBecameInvisible");
			}
		}
	}

	public class Sprite : Object { }

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	/// <summary>Orthographic, looking along +z; the whole screen is its view.</summary>
	public class Camera : Behaviour
	{
		public float orthographicSize = 5;

		public static Camera main => GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>();

		float PixelsPerUnit => Screen.height / 2f / orthographicSize;

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3((p.x - c.x) * PixelsPerUnit + Screen.width / 2f, (p.y - c.y) * PixelsPerUnit + Screen.height / 2f, p.z - c.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 s)
		{
			Vector3 c = transform.position;
			return new Vector3(c.x + (s.x - Screen.width / 2f) / PixelsPerUnit, c.y + (s.y - Screen.height / 2f) / PixelsPerUnit, c.z + s.z);
		}

		public Ray ScreenPointToRay(Vector3 s) => new Ray(ScreenToWorldPoint(new Vector3(s.x, s.y, 0)), Vector3.forward);

		internal bool Sees(Vector3 p)
		{
			var s = WorldToScreenPoint(p);
			return s.x >= 0 && s.x <= Screen.width && s.y >= 0 && s.y <= Screen.height;
		}
	}

	public class AudioClip : Object { }

	/// <summary>There is no sound device: playing changes only the source's state.</summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1;
		public bool isPlaying { get; private set; }
		/// <summary>
		/// No clip ever ends, so isPlaying stays true until Stop; Unity clears it when a
		/// non-looping clip finishes.
		/// </summary>
		public void Play() => isPlaying = true;
		public void Stop() => isPlaying = false;
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1) { }
	}

	/// <summary>Records the parameters that the scripts set.</summary>
	public class Animator : Behaviour
	{
		public readonly Dictionary<string, bool> parameters = new Dictionary<string, bool>();
		/// <summary>
		/// The trigger stays set here; Unity resets it when a transition consumes it.
		/// </summary>
		public void SetTrigger(string name) => parameters[name] = true;
		public void SetBool(string name, bool value) => parameters[name] = value;
	}

	/// <summary>Kept in a file, by default in the user's local application data.</summary>
	public static class PlayerPrefs
	{
		static string path = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "turret-defence", "prefs.json");
		static Dictionary<string, string> values;

		public static string FilePath { get => path; set { path = value; values = null; } }

		static Dictionary<string, string> Values => values ??= File.Exists(path)
			? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();

		public static string GetString(string key) => Values.TryGetValue(key, out var v) ? v : "";

		public static void SetString(string key, string value)
		{
			if (value == null) Values.Remove(key);
			else Values[key] = value;
		}

		public static void Save()
		{
			Directory.CreateDirectory(System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(path)));
			// Only this call writes the file; Unity also saves on quit.
			File.WriteAllText(path, JsonSerializer.Serialize(Values));
		}
	}

	/// <summary>The art and sounds are not here: each load gives a blank placeholder named after the path.</summary>
	public static class Resources
	{
		/// <summary>
		/// This is never null; Unity returns null for a path it can't find.
		/// </summary>
		public static Object Load(string path) => new Object { name = path };
		public static T Load<T>(string path) where T : Object, new() => new T { name = path };
	}
}
