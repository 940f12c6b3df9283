/*
 * Makes the camera follow the player on x at GameManager.Delta ahead, and it never moves
 * backwards. On MovePlayer.OnGameOver, ShakeCamera records the position and loads the shake
 * values. LateUpdate then jitters y while the game is over and the intensity stays positive, and
 * it puts y back at the recorded height whenever the game is not over.
 */
using UnityEngine;

namespace HopIn
{
	public class MoveCamera : MonoBehaviour
	{
		float shakeDecay;
		float shakeIntensity;
		Vector3 orgPos;
		GameManager gameManager;

		public float shakeDecayValue;
		public float shakeIntensityValue;
		float lastX;

		void OnEnable() {
			MovePlayer.OnGameOver += ShakeCamera;
		}

		void OnDisable() {
			MovePlayer.OnGameOver -= ShakeCamera;
		}

		// Use this for initialization
		void Start ()
		{
			gameManager = GameManager.instance;

			if (gameManager.Player == null) {
				GetComponent <MoveCamera> ().enabled = false;
			}

			orgPos = transform.position;

			lastX = GameManager.instance.Player.transform.position.x;

		}

		// Update is called once per frame
		void LateUpdate ()
		{
			// The camera advances only when the player's x has not fallen below the last followed
			// x, so it stays put while the player moves left.
			if (gameManager.Player.transform.position.x >= lastX) {
				transform.position = new Vector3 (gameManager.Player.transform.position.x + GameManager.instance.Delta, 
					transform.position.y, transform.position.z);	

				lastX = gameManager.Player.transform.position.x;
			}

			if (shakeIntensity > 0 && GameManager.instance.IsGameOver) {
				// Only y of the random offset is used, so the shake is vertical. The intensity
				// drops by shakeDecay each frame, so 0.5 with a decay of 0.05 lasts ten frames.
				Vector3 newPos = orgPos + Random.insideUnitSphere * shakeIntensity;
				transform.position = new Vector3 (transform.position.x, newPos.y, transform.position.z);

				shakeIntensity -= shakeDecay;
			}

			if (!GameManager.instance.IsGameOver) {
				transform.position = new Vector3 (transform.position.x, orgPos.y, transform.position.z);
			}

		}

		public void ShakeCamera() {

			orgPos = transform.position;

			shakeIntensity = shakeIntensityValue;
			shakeDecay = shakeDecayValue;


		}


	}

}
