/*
 * Controls the hopping player: a tap, Space or D sets a fixed velocity and tilts the sprite.
 * Collisions and triggers decide scoring and game over, and static events report hops, crossings,
 * scores and game over to the menu, camera and other listeners. A circle crossing is found with
 * two triggers: entering the one above or below first sets a direction, and entering the opposite
 * one then scores and hides that circle. The body stays kinematic until the first tap.
 * SetUpInitProperties, which also runs on MenuManager.OnRestart, returns everything to the
 * starting state.
 */
using UnityEngine;

namespace HopIn
{
	public class MovePlayer : MonoBehaviour
	{
		public delegate void GamePlayAction();
		public static event GamePlayAction OnLoopItemps;
		public static event GamePlayAction OnHop;
		public static event GamePlayAction OnEyeInCircle;
		public delegate void GlobalGameAction();
		public static event GlobalGameAction OnGameOver;
		public delegate void MenuAction(int score, GameObject obj);
		public static event MenuAction OnScoreUp;


		/// <summary>
		/// Records which circle trigger was entered first; None means no crossing is under way.
		/// </summary>
		enum Direction {
		None,
		Down,
		Up
		}

		Direction BallFlyTo;

		public float velocityX, velocityY ;
		Rigidbody2D rigidPlayer;
		SpriteRenderer spriteRenPlayer, spriteRenHurtsEff;
		TrailRenderer trailPlayer;
		CircleCollider2D circleCollPlayer;
		GameManager gameManager;



		Quaternion targetRotation;
		Animator animHurtsEff;
		/// <summary>
		/// Captured in Awake so each reset returns to the scene's starting y and z.
		/// </summary>
		Vector3 initPlayerPos;

		bool canPlay;
		/// <summary>
		/// Saved because GameOver sets the gravity scale to zero, and a reset must restore it.
		/// </summary>
		float gravityInit;
		int tapCount;

		void Awake() {
			initPlayerPos = transform.position;

			rigidPlayer = GetComponent <Rigidbody2D> ();
			spriteRenPlayer = GetComponent <SpriteRenderer> ();
			circleCollPlayer = GetComponent <CircleCollider2D> ();

			gravityInit = rigidPlayer.gravityScale;
		}

		void OnEnable() {
			MenuManager.OnRestart += SetUpInitProperties;
		}

		void OnDisable() {
			MenuManager.OnRestart -= SetUpInitProperties;
		}

		void Start() {
			gameManager = GameManager.instance;

			spriteRenHurtsEff = gameManager.hurtsEffect.GetComponent <SpriteRenderer>();
			animHurtsEff = gameManager.hurtsEffect.GetComponent <Animator> ();


			rigidPlayer = GetComponent <Rigidbody2D> ();
			spriteRenPlayer = GetComponent <SpriteRenderer> ();
			circleCollPlayer = GetComponent <CircleCollider2D> ();

			spriteRenHurtsEff.enabled = false;
			animHurtsEff.SetBool ("IsHurt", false);

			circleCollPlayer.enabled = true;
			spriteRenPlayer.enabled = true;

			rigidPlayer.isKinematic = true;
			rigidPlayer.gravityScale = gravityInit;

			BallFlyTo = Direction.None;

			canPlay = true;
			tapCount = 0;


			// This inverts GameManager's Delta: a camera at 10 with a Delta of 3 puts the player
			// at 7, the same screen spot even after the camera has moved on.
			var playerPosX2CameraPosX = gameManager.mainCamera.transform.position.x - gameManager.Delta;
			transform.position = new Vector3 (playerPosX2CameraPosX, initPlayerPos.y, initPlayerPos.z);

			transform.rotation = Quaternion.Euler (Vector3.zero);
			targetRotation = Quaternion.Euler (Vector3.zero);


			SetUpInitProperties ();
		

		}



		public void SetUpInitProperties() {
			rigidPlayer = GetComponent <Rigidbody2D> ();
			spriteRenPlayer = GetComponent <SpriteRenderer> ();
			trailPlayer = GetComponent <TrailRenderer> ();
			circleCollPlayer = GetComponent <CircleCollider2D> ();

			spriteRenHurtsEff.enabled = false;
			animHurtsEff.SetBool ("IsHurt", false);

			circleCollPlayer.enabled = true;
			spriteRenPlayer.enabled = true;
			trailPlayer.enabled = true;

			rigidPlayer.isKinematic = true;
			rigidPlayer.gravityScale = gravityInit;

			BallFlyTo = Direction.None;

			canPlay = true;
			tapCount = 0;

			var playerPosX2CameraPosX = gameManager.mainCamera.transform.position.x - gameManager.Delta;
			transform.position = new Vector3 (playerPosX2CameraPosX, initPlayerPos.y, initPlayerPos.z);

			transform.rotation = Quaternion.Euler (Vector3.zero);
			targetRotation = Quaternion.Euler (Vector3.zero);
		}

		void Update () {

			// The sprite is hidden on the start panel and after game over.
			if (gameManager.IsGameOver || gameManager.IsStartPanel) {
				GetComponent <SpriteRenderer> ().enabled = false;
			} else {
				GetComponent <SpriteRenderer> ().enabled = true;
			}

			// canPlay goes false after a bounce on the lower part and comes back once a circle
			// crossing completes.
			if (canPlay && !gameManager.IsGameOver && !gameManager.IsStartPanel) {
				if (Input.GetKeyDown (KeyCode.Space) || Input.GetKeyDown (KeyCode.D)) {
					Movement ();
				} else if (Input.touchCount > 0) {
					if (Input.GetTouch (0).phase == TouchPhase.Began) {
						Movement ();
					}
				}
			}




		}

		void LateUpdate () {

			if (!GameManager.instance.IsGameOver) {
				gameManager.hurtsEffect.transform.position = transform.position;
			}

			// targetRotation.z is a quaternion component, not an angle; it stays 0 until the first
			// hop, so no easing happens before then.
			if (!Mathf.Approximately (targetRotation.z, 0)) {
				transform.rotation = Quaternion.Lerp (transform.rotation, targetRotation, Time.deltaTime * 5f);
			} 

		}

		void Movement() {
			if (tapCount == 0) {
				// The first tap hands the body to physics and hides the tap-to-start prompt.
				rigidPlayer.isKinematic = false;
				MenuManager.Instance.tapToStart.SetActive (false);
			}
			rigidPlayer.velocity = new Vector2 (velocityX, velocityY);

			// Each hop aims 34 degrees further clockwise from the current angle, and LateUpdate
			// eases toward it.
			targetRotation = Quaternion.Euler (0, 0, transform.eulerAngles.z - 34);

			if (OnHop != null) {
				OnHop ();
			}
			AudioManager.instance.PlayHop ();

			tapCount++;
		}

		void OnCollisionEnter2D(Collision2D coll) {
			// Touching the collider with this exact name plays a bounce and blocks taps; any
			// collider whose name contains "Line" ends the game.
			if (coll.collider.name == "СirclePartDown") {
				AudioManager.instance.PlayBounce ();
				canPlay = false;
			} else if (coll.collider.name.Contains ("Line")) {
				GameOver ();
			}
		}

		void OnTriggerEnter2D(Collider2D other) {

			if (other.name == "CameraEdge") {
				GameOver ();
			} else if (other.name.Contains ("LoopColliderItems")) {
				if (OnLoopItemps != null) {
					OnLoopItemps ();
				}
			} else if (other.name.Contains ("Acorn")) {
				other.gameObject.SetActive (false);
				AudioManager.instance.PlayAcornPickup ();
				if (OnScoreUp != null) {
					OnScoreUp (1, other.gameObject);
				}
			} else if (other.name == "AboveCircle") {
				// Going down (above, then under) adds 2 points, and going up (under, then above)
				// adds 3. Re-entering the trigger that set the direction changes nothing.
				if (BallFlyTo == Direction.None) {
					BallFlyTo = Direction.Down;
				} else if (BallFlyTo == Direction.Up) {
					//Cross
					CircleCross (3, other.gameObject);
				}
			} else if (other.name == "UnderCircle") {
				if (BallFlyTo == Direction.None) {
					BallFlyTo = Direction.Up;
				} else if (BallFlyTo == Direction.Down) {
					//Cross
					CircleCross (2, other.gameObject);
				}
			}
		}
			

		/// <summary>
		/// Turning off the collider, gravity and physics stops the body and any further contacts.
		/// The sprite and trail are swapped for the hurt effect, and then OnGameOver is raised for
		/// the menu and camera.
		/// </summary>
		void GameOver() {
			gameManager.IsGameOver = true;
			gameManager.IsStartPanel = false;
			canPlay = false;

			circleCollPlayer.enabled = false;
			rigidPlayer.gravityScale = 0;
			rigidPlayer.isKinematic = true;
			spriteRenPlayer.enabled = false;
			trailPlayer.enabled = false;
			spriteRenHurtsEff.enabled = true;
			animHurtsEff.SetBool ("IsHurt", true);
			AudioManager.instance.PlayGameOver ();

			if (OnGameOver != null) {
				OnGameOver ();
			}
		}

		void CircleCross(int scoresToAdd, GameObject circleObj) {
			if (OnScoreUp != null) {
				OnScoreUp (scoresToAdd, circleObj);

			}
			if (OnEyeInCircle != null) {
				OnEyeInCircle ();
			}
			AudioManager.instance.PlayInCircle ();

			// The trigger must be a child of an object that carries a Circle component. Clearing
			// the direction and re-enabling taps readies the next crossing.
			var circle = circleObj.transform.parent.gameObject.GetComponent <Circle> ();

			circle.Hide ();
			circle.CirleColorChange ();

			BallFlyTo = Direction.None;
			canPlay = true;
		}

	}

}
