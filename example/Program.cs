// The host: Unity's part of the game. It builds scene 0 as the scene file would, loads it, then plays it from
// typed commands, one a line, running one frame after each and printing what the screen shows.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace HopIn
{
	public static class Program
	{
		/// <summary>
		/// Order matters: index 0 is the only character shown unlocked, and through MenuManager's
		/// sprite list it is the name CharactersCtrl falls back to.
		/// </summary>
		static readonly string[] characters = { "Hopper", "Squirrel", "Owl" };

		public static void Main() {
			Start ();
			for (string line; (line = Console.ReadLine ()) != null;) {
				Run (line);
			}
		}

		/// <summary>
		/// LoadScene runs BuildScene with loading set, so every Awake and OnEnable waits until the
		/// whole scene is wired; the first frame then runs each Start before printing.
		/// </summary>
		public static void Start() {
			SceneManager.scenes [0] = BuildScene;
			SceneManager.LoadScene (0);
			Engine.Frame ();
			Print ();
		}

		/// <summary>
		/// Every object gets a RectTransform, and a null parent leaves it at the root.
		/// </summary>
		static GameObject Make(string name, GameObject parent, params Type[] types) {
			var obj = new GameObject (name, typeof (RectTransform));
			obj.transform.parent = parent?.transform;
			foreach (var type in types) {
				obj.AddComponent (type);
			}
			return obj;
		}

		static Sprite Picture(string name) {
			return new Sprite { name = name };
		}

		static void BuildScene() {
			var keeper = new GameObject ("ClassKeeper");
			var gameManager = keeper.AddComponent <GameManager> ();
			var charactersCtrl = keeper.AddComponent <CharactersCtrl> ();
			var menu = keeper.AddComponent <MenuManager> ();
			var audio = keeper.AddComponent <AudioManager> ();
			keeper.AddComponent <AudioSource> ();
			// Each AudioClip field of AudioManager gets a clip named after the field, so a played
			// sound prints as, for example, sound: hop.
			foreach (var field in typeof (AudioManager).GetFields ().Where (f => f.FieldType == typeof (AudioClip))) {
				field.SetValue (audio, new AudioClip { name = field.Name });
			}

			var camera = new GameObject ("Main Camera");
			camera.transform.position = new Vector3 (3, 0, -10);
			var moveCamera = camera.AddComponent <MoveCamera> ();
			moveCamera.shakeIntensityValue = 0.3f;
			moveCamera.shakeDecayValue = 0.02f;

			var player = new GameObject ("Player");
			foreach (var type in new[] { typeof (SpriteRenderer), typeof (Rigidbody2D), typeof (CircleCollider2D), typeof (TrailRenderer) }) {
				player.AddComponent (type);
			}
			var movePlayer = player.AddComponent <MovePlayer> ();
			movePlayer.velocityX = 2;
			movePlayer.velocityY = 5;
			var hurtsEffect = new GameObject ("HurtsEffect");
			hurtsEffect.AddComponent <SpriteRenderer> ();
			hurtsEffect.AddComponent <Animator> ();

			gameManager.mainCamera = camera;
			gameManager.hurtsEffect = hurtsEffect;
			gameManager.generalColor = new Color32 (255, 200, 40, 255);
			charactersCtrl.player = player;

			var circle = Make ("Circle", null, typeof (Circle), typeof (Animator), typeof (SpriteRenderer));
			foreach (var name in new[] { "AboveCircle", "UnderCircle", "СirclePartDown" }) {
				Make (name, circle, typeof (Collider2D));
			}
			// Acorn appears three times; Find returns the first active one, so hit Acorn targets
			// the first Acorn still active.
			foreach (var name in new[] { "Acorn", "Acorn", "Acorn", "Line", "CameraEdge", "LoopColliderItems" }) {
				Make (name, null, typeof (Collider2D));
			}

			var canvas = Make ("Canvas", null);
			// Panels are separated by semicolons, each written as name: children. A child named
			// with btn or img at the start, or tapToStart, gets an Image; any other gets a Text.
			var panels = "panelStart: lastScoreStart bestScoreStart gamesPlayedStart totalApplesStart; panelInstructions:;"
				+ " panelGamePlay: score acornQty bestScoreGame imgBestScore tapToStart;"
				+ " panelEnd: scoreEnd bestScoreEnd totalApplesEnd btnVideoAdd addedAcorns btnNewCharacter; panelCharacters:";
			// A panel with nothing after its colon, such as panelCharacters:, splits into its name
			// and an empty string, so it gets no children.
			foreach (var panel in panels.Split (';').Select (p => p.Split (':'))) {
				var panelObj = Make (panel [0].Trim (), canvas);
				foreach (var name in panel [1].Split (' ', StringSplitOptions.RemoveEmptyEntries)) {
					Make (name, panelObj, name.StartsWith ("btn") || name.StartsWith ("img") || name == "tapToStart" ? typeof (Image) : typeof (Text));
				}
			}
			Make ("plusAcornsVideoAd", GameObject.Find ("btnVideoAdd"), typeof (Text));
			Make ("ImgNewCharacter", GameObject.Find ("btnNewCharacter"), typeof (Image));
			GameObject.Find ("bestScoreEnd").AddComponent <Animator> ();
			Make ("iconSound", canvas, typeof (Image));

			var locked = Picture ("lockedbutton");
			// Char0 shows its own sprite with its Lock hidden, while Char1 and Char2 show
			// lockedbutton with their Lock active.
			for (int i = 0; i < characters.Length; i++) {
				menu.characterSprites.Add (Picture (characters [i]));
				var charObj = Make ("Char" + i, GameObject.Find ("panelCharacters"), typeof (Image));
				charObj.GetComponent <Image> ().sprite = i == 0 ? menu.characterSprites [0] : locked;
				Make ("Lock", charObj, typeof (Image)).SetActive (i != 0);
			}
			menu.iconSoundOn = Picture ("iconSoundOn");
			menu.iconSoundOff = Picture ("iconSoundOff");
			// Each public GameObject field of MenuManager gets the active object of the same name,
			// or null. This runs before panelInstructions is hidden, because Find skips inactive
			// objects.
			foreach (var field in typeof (MenuManager).GetFields ().Where (f => f.FieldType == typeof (GameObject))) {
				field.SetValue (menu, GameObject.Find (field.Name));
			}
			// Each public Text field needs an active object of the same name; otherwise
			// GetComponent is called on null and building the scene throws.
			foreach (var field in typeof (MenuManager).GetFields ().Where (f => f.FieldType == typeof (Text))) {
				field.SetValue (menu, GameObject.Find (field.Name).GetComponent <Text> ());
			}
			GameObject.Find ("panelInstructions").SetActive (false);
		}

		/// <summary>
		/// With two or more words, the last one names the target object. A command that fails its
		/// checks prints a message and runs no frame.
		/// </summary>
		public static void Run(string line) {
			var words = line.Split (' ', StringSplitOptions.RemoveEmptyEntries);
			var target = words.Length > 1 ? GameObject.Find (words.Last ()) : null;
			int frames = 1;
			switch (words.FirstOrDefault ()) {
			case "click":
				// The method is matched by name and by having one parameter per word after the
				// name: click Name takes none, and click Name Char1 passes the Char1 object.
				var method = typeof (MenuManager).GetMethods ().FirstOrDefault (m => words.Length > 1 && m.Name == words [1]
					&& m.DeclaringType == typeof (MenuManager) && m.GetParameters ().Length == words.Length - 2);
				if (method == null || (words.Length > 2 && target == null)) {
					Console.WriteLine ("no such button or object: " + line);
					return;
				}
				method.Invoke (MenuManager.Instance, words.Length > 2 ? new object[] { target } : null);
				break;
			case "key":
				if (!Enum.TryParse (words.ElementAtOrDefault (1), out KeyCode key)) {
					Console.WriteLine ("no such key: " + line);
					return;
				}
				Input.Press (key);
				break;
			case "tap":
				Input.Tap ();
				break;
			case "enter":
			case "hit":
				var collider = target?.GetComponent <Collider2D> ();
				if (collider == null) {
					Console.WriteLine ("no such object: " + line);
					return;
				}
				// Contacts are delivered only while the player's CircleCollider2D is enabled;
				// otherwise the command still runs its frame and prints.
				if (GameManager.instance.Player.GetComponent <CircleCollider2D> ().enabled) {
					GameManager.instance.Player.SendMessage (words [0] == "enter" ? "OnTriggerEnter2D" : "OnCollisionEnter2D",
						words [0] == "enter" ? collider : new Collision2D (collider));
				}
				break;
			case "wait":
				if (!float.TryParse (words.ElementAtOrDefault (1), out float seconds)) {
					Console.WriteLine ("no such time: " + line);
					return;
				}
				// At 1/60 s a frame, wait 1 runs 60 frames and wait 0.01 rounds up to 1. A wait of
				// 0, or a negative time, runs none and only prints.
				frames = (int)Math.Ceiling (seconds / Time.deltaTime);
				break;
			default:
				Console.WriteLine ("no such command: " + line);
				return;
			}
			for (int i = 0; i < frames; i++) {
				Engine.Frame ();
			}
			Print ();
		}

		static void Print() {
			// Lists only direct children of Canvas whose names start with panel and that are set
			// active themselves.
			var panels = GameObject.Find ("Canvas").transform.Cast<Transform> ().Where (t => t.name.StartsWith ("panel") && t.gameObject.activeSelf);
			Console.WriteLine ("panels: " + string.Join (" ", panels.Select (t => t.name)));
			// Texts and images under an inactive object are left out, and line breaks are
			// flattened so each text stays on one line.
			foreach (var text in UnityEngine.Object.FindObjectsOfType <Text> ()) {
				Console.WriteLine (text.name + ": " + text.text.Replace ("\n", " "));
			}
			foreach (var image in UnityEngine.Object.FindObjectsOfType <Image> ()) {
				Console.WriteLine (image.name + ": [" + image.sprite?.name + "]");
			}
			var player = GameManager.instance.Player;
			var renderer = player.GetComponent <SpriteRenderer> ();
			Console.WriteLine ("player: " + player.transform.position + " tilt " + player.transform.eulerAngles.z.ToString ("F0") + " " + renderer.sprite.name + (renderer.enabled ? " shown" : " hidden"));
			Console.WriteLine ("camera: " + GameManager.instance.mainCamera.transform.position);
		}
	}
}
