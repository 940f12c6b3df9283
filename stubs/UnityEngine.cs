// Stand-in for the Unity engine (UnityEngine, UnityEngine.UI, UnityEngine.SceneManagement): not the engine, only
// the members that HopIn and its host call. It keeps the scene's objects, calls the scripts' messages by name,
// runs frames (Rigidbody2D under gravity, Start, Update, coroutines, LateUpdate), loads scenes and keeps PlayerPrefs in memory.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

#pragma warning disable 660, 661

namespace UnityEngine
{
	public class Object
	{
		string objectName;
		internal bool destroyed;

		public virtual string name { get { return objectName; } set { objectName = value; } }

		public static bool operator == (Object a, Object b) {
			return (a is null || a.destroyed) ? (b is null || b.destroyed) : ReferenceEquals (a, b);
		}

		public static bool operator != (Object a, Object b) {
			return !(a == b);
		}

		public static T[] FindObjectsOfType<T> () where T : Object {
			return GameObject.scene.Where (o => o.activeInHierarchy).SelectMany (o => o.components).OfType<T> ().ToArray ();
		}
	}

	public class GameObject : Object
	{
		internal static List<GameObject> scene = new List<GameObject> ();
		internal readonly List<Component> components = new List<Component> ();
		bool active = true;

		public Transform transform { get; private set; }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy); } }

		public GameObject (string name = "GameObject", params Type[] types) {
			this.name = name;
			// Only RectTransform among the listed types has an effect here; Unity adds every
			// listed component.
			transform = (Transform)Attach (types.Contains (typeof (RectTransform)) ? new RectTransform () : new Transform ());
			scene.Add (this);
		}

		public void SetActive (bool value) {
			// Only the flag changes: no OnEnable or OnDisable is called, unlike Unity.
			active = value;
		}

		public T GetComponent<T> () {
			return components.OfType<T> ().FirstOrDefault ();
		}

		public T AddComponent<T> () where T : Component, new() {
			return (T)AddComponent (typeof (T));
		}

		public Component AddComponent (Type type) {
			var component = Attach ((Component)Activator.CreateInstance (type));
			if (component is MonoBehaviour behaviour) {
				Engine.behaviours.Add (behaviour);
				if (!SceneManagement.SceneManager.loading) {
					Engine.Call (behaviour, "Awake");
					Engine.Call (behaviour, "OnEnable");
				}
			}
			return component;
		}

		Component Attach (Component component) {
			component.gameObject = this;
			components.Add (component);
			return component;
		}

		public void SendMessage (string methodName, object value) {
			// A message nothing receives is silently dropped here, while Unity by default logs an
			// error.
			foreach (var behaviour in components.OfType<MonoBehaviour> ().ToList ()) {
				Engine.Call (behaviour, methodName, value);
			}
		}

		public static GameObject Find (string name) {
			return scene.FirstOrDefault (o => o.name == name && o.activeInHierarchy);
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

		public T GetComponent<T> () {
			return gameObject.GetComponent<T> ();
		}
	}

	public class Transform : Component, IEnumerable
	{
		Transform parentTransform;
		readonly List<Transform> children = new List<Transform> ();

		/// <summary>
		/// A plain position: moving a parent does not move its children, unlike Unity.
		/// </summary>
		public Vector3 position;
		public Quaternion rotation = Quaternion.Euler (0, 0, 0);

		public Vector3 eulerAngles { get { return new Vector3 (0, 0, rotation.Angle ()); } }

		public Transform parent {
			get { return parentTransform; }
			set {
				parentTransform?.children.Remove (this);
				parentTransform = value;
				value?.children.Add (this);
			}
		}

		public Transform GetChild (int index) {
			return children [index];
		}

		public IEnumerator GetEnumerator () {
			return children.GetEnumerator ();
		}
	}

	public class RectTransform : Transform
	{
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;
		internal readonly List<(IEnumerator routine, float due)> coroutines = new List<(IEnumerator, float)> ();

		public void StartCoroutine (IEnumerator routine) {
			Engine.Resume (this, routine);
		}

		public static void print (object message) {
			Debug.Log (message);
		}
	}

	// What the engine's player loop does; the host calls Frame.
	public static class Engine
	{
		internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour> ();
		internal static float time;

		internal static void Call (MonoBehaviour behaviour, string method, params object[] args) {
			var info = behaviour.GetType ().GetMethod (method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (info != null && info.GetParameters ().Length == args.Length) {
				try {
					info.Invoke (behaviour, args);
				} catch (TargetInvocationException e) {
					System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture (e.InnerException).Throw ();
				}
			}
		}

		internal static void Resume (MonoBehaviour behaviour, IEnumerator routine) {
			if (routine.MoveNext ()) {
				var wait = routine.Current as WaitForSeconds;
				// A zero wait or a yield that is not WaitForSeconds is due now, so a routine
				// started in Update resumes in that same frame; Unity resumes yield null on the
				// next frame.
				behaviour.coroutines.Add ((routine, time + (wait == null ? 0 : wait.seconds)));
			}
		}

		public static void Frame () {
			List<MonoBehaviour> Running () {
				return behaviours.Where (b => !b.destroyed && b.enabled && b.gameObject.activeInHierarchy).ToList ();
			}
			foreach (var body in Object.FindObjectsOfType<Rigidbody2D> ().Where (b => !b.isKinematic)) {
				// Bodies only fall, stepped once a frame, and there are no collisions; Unity steps
				// physics at a fixed rate.
				body.velocity = new Vector2 (body.velocity.x, body.velocity.y - 9.81f * body.gravityScale * Time.deltaTime);
				var position = body.transform.position;
				body.transform.position = new Vector3 (position.x + body.velocity.x * Time.deltaTime, position.y + body.velocity.y * Time.deltaTime, position.z);
			}
			foreach (var behaviour in Running ().Where (b => !b.started)) {
				behaviour.started = true;
				Call (behaviour, "Start");
			}
			foreach (var behaviour in Running ()) {
				Call (behaviour, "Update");
			}
			// Coroutines here pause while their behaviour is disabled; Unity keeps those running
			// and stops them when the object is deactivated.
			foreach (var behaviour in Running ()) {
				foreach (var coroutine in behaviour.coroutines.Where (c => c.due <= time).ToList ()) {
					behaviour.coroutines.Remove (coroutine);
					Resume (behaviour, coroutine.routine);
				}
			}
			foreach (var behaviour in Running ()) {
				Call (behaviour, "LateUpdate");
			}
			Input.keys.Clear ();
			Input.touchCount = 0;
			time += Time.deltaTime;
		}
	}

	public struct Vector2
	{
		public float x, y;

		public Vector2 (float x, float y) {
			this.x = x;
			this.y = y;
		}
	}

	public struct Vector3
	{
		public float x, y, z;
		public static readonly Vector3 zero = new Vector3 (0, 0, 0);

		public Vector3 (float x, float y, float z) {
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 operator + (Vector3 a, Vector3 b) {
			return new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z);
		}

		public static Vector3 operator * (Vector3 a, float d) {
			return new Vector3 (a.x * d, a.y * d, a.z * d);
		}

		public override string ToString () {
			return string.Format ("({0:F2}, {1:F2}, {2:F2})", x, y, z);
		}
	}

	// A rotation about z alone: the only one the game makes.
	public struct Quaternion
	{
		public float z, w;

		public static Quaternion Euler (float x, float y, float z) {
			var half = z * MathF.PI / 360;
			return new Quaternion { z = MathF.Sin (half), w = MathF.Cos (half) };
		}

		public static Quaternion Euler (Vector3 euler) {
			return Euler (euler.x, euler.y, euler.z);
		}

		public static Quaternion Lerp (Quaternion a, Quaternion b, float t) {
			t = Math.Clamp (t, 0, 1);
			if (a.z * b.z + a.w * b.w < 0) {
				b = new Quaternion { z = -b.z, w = -b.w };
			}
			float z = a.z + (b.z - a.z) * t, w = a.w + (b.w - a.w) * t, length = MathF.Sqrt (z * z + w * w);
			return new Quaternion { z = z / length, w = w / length };
		}

		internal float Angle () {
			return (MathF.Atan2 (z, w) * 360 / MathF.PI + 360) % 360;
		}
	}

	public struct Color
	{
		public float r, g, b, a;
		public static readonly Color white = new Color { r = 1, g = 1, b = 1, a = 1 };

		public static implicit operator Color (Color32 c) {
			return new Color { r = c.r / 255f, g = c.g / 255f, b = c.b / 255f, a = c.a / 255f };
		}
	}

	public struct Color32
	{
		public byte r, g, b, a;

		public Color32 (byte r, byte g, byte b, byte a) {
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static implicit operator Color32 (Color c) {
			return new Color32 ((byte)MathF.Round (c.r * 255), (byte)MathF.Round (c.g * 255), (byte)MathF.Round (c.b * 255), (byte)MathF.Round (c.a * 255));
		}
	}

	public static class Mathf
	{
		public static bool Approximately (float a, float b) {
			// The tolerance here is absolute; Unity scales it with the size of the values.
			return MathF.Abs (a - b) < 1e-6f;
		}
	}

	public static class Random
	{
		static readonly System.Random random = new System.Random ();

		public static Vector3 insideUnitSphere {
			get {
				Vector3 v;
				do {
					v = new Vector3 (Next (), Next (), Next ());
				} while (v.x * v.x + v.y * v.y + v.z * v.z > 1);
				return v;
			}
		}

		static float Next () {
			return (float)random.NextDouble () * 2 - 1;
		}

		public static int Range (int min, int max) {
			return random.Next (min, max);
		}
	}

	public static class Time
	{
		/// <summary>
		/// Fixed here; in Unity it varies from frame to frame.
		/// </summary>
		public const float deltaTime = 1 / 60f;
	}

	public static class Application
	{
		public static int targetFrameRate;
	}

	public static class Debug
	{
		public static void Log (object message) {
			Console.WriteLine (message);
		}
	}

	public enum KeyCode { Space, D }

	public enum TouchPhase { Began }

	public struct Touch
	{
		public TouchPhase phase;
	}

	// The host hands in a key press or a touch; Input shows it for one frame.
	public static class Input
	{
		internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode> ();
		public static int touchCount { get; internal set; }

		public static bool GetKeyDown (KeyCode key) {
			return keys.Contains (key);
		}

		public static Touch GetTouch (int index) {
			// Any index gives a Began touch; Unity throws for an index out of range.
			return new Touch { phase = TouchPhase.Began };
		}

		public static void Press (KeyCode key) {
			keys.Add (key);
		}

		public static void Tap () {
			touchCount = 1;
		}
	}

	/// <summary>
	/// Kept in memory for the run only; Unity saves them to disk.
	/// </summary>
	public static class PlayerPrefs
	{
		static readonly Dictionary<string, object> prefs = new Dictionary<string, object> ();

		public static int GetInt (string key, int defaultValue = 0) {
			return prefs.TryGetValue (key, out var value) && value is int i ? i : defaultValue;
		}

		public static void SetInt (string key, int value) {
			prefs [key] = value;
		}

		public static string GetString (string key, string defaultValue = "") {
			return prefs.TryGetValue (key, out var value) && value is string s ? s : defaultValue;
		}

		public static void SetString (string key, string value) {
			prefs [key] = value;
		}

		public static void DeleteAll () {
			prefs.Clear ();
		}
	}

	public class Sprite : Object
	{
	}

	public class AudioClip : Object
	{
	}

	public class SpriteRenderer : Behaviour
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class TrailRenderer : Behaviour
	{
	}

	public class Rigidbody2D : Component
	{
		public Vector2 velocity;
		public bool isKinematic;
		public float gravityScale = 1;
	}

	public class Collider2D : Behaviour
	{
	}

	public class CircleCollider2D : Collider2D
	{
	}

	public class Collision2D
	{
		public Collider2D collider { get; }

		public Collision2D (Collider2D collider) {
			this.collider = collider;
		}
	}

	public class Animator : Behaviour
	{
		readonly Dictionary<string, bool> bools = new Dictionary<string, bool> ();

		public void SetBool (string name, bool value) {
			bools [name] = value;
		}

		public bool GetBool (string name) {
			return bools.TryGetValue (name, out var value) && value;
		}
	}

	public class AudioSource : Behaviour
	{
		public void PlayOneShot (AudioClip clip) {
			Debug.Log ("sound: " + clip.name);
		}
	}

	public class WaitForSeconds
	{
		internal readonly float seconds;

		public WaitForSeconds (float seconds) {
			this.seconds = seconds;
		}
	}
}

namespace UnityEngine.UI
{
	public class Text : Behaviour
	{
		public string text = string.Empty;
		public Color color = Color.white;
	}

	public class Image : Behaviour
	{
		public Sprite sprite;
		public Color color = Color.white;
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public int buildIndex;
	}

	public static class SceneManager
	{
		// How each scene is built: the host registers it, as Unity's build settings list the scenes.
		public static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action> ();
		internal static bool loading;
		static int active;

		public static Scene GetActiveScene () {
			return new Scene { buildIndex = active };
		}

		public static void LoadScene (int sceneBuildIndex) {
			// The new scene is built at once, with no OnDestroy calls; Unity finishes LoadScene on
			// the next frame and destroys the old scripts.
			foreach (var behaviour in Engine.behaviours.Where (b => b.enabled && b.gameObject.activeInHierarchy).ToList ()) {
				Engine.Call (behaviour, "OnDisable");
			}
			foreach (var obj in GameObject.scene) {
				obj.destroyed = true;
				obj.components.ForEach (c => c.destroyed = true);
			}
			GameObject.scene = new List<GameObject> ();
			Engine.behaviours = new List<MonoBehaviour> ();
			active = sceneBuildIndex;
			loading = true;
			scenes [sceneBuildIndex] ();
			loading = false;
			foreach (var behaviour in Engine.behaviours.ToList ()) {
				// Awake runs even on inactive objects; Unity waits until they are first activated.
				Engine.Call (behaviour, "Awake");
				if (behaviour.enabled && behaviour.gameObject.activeInHierarchy) {
					Engine.Call (behaviour, "OnEnable");
				}
			}
		}
	}
}
