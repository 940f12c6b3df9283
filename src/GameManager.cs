/*
 * Holds the shared state for one scene and exposes it through the static instance field. That
 * state covers the score, the acorn count, the game-over and start-panel flags, the
 * camera-to-player offset and the PlayerPrefs key strings the other components read and write.
 * Awake stores the instance and loads the saved acorn total. Start fixes the horizontal offset
 * that the camera and player use afterwards, and it sets isRestart, which MenuManager checks once
 * per scene load.
 */
using UnityEngine;
using System.Collections.Generic;

namespace HopIn
{
	public class GameManager : MonoBehaviour
	{
		/// <summary>
		/// Only the first GameManager to wake is stored here; any later one leaves the field
		/// unchanged.
		/// </summary>
		public static GameManager instance = null;
		public GameObject mainCamera, hurtsEffect;
		public Color32 generalColor;

		public List<string> CharactersEarned {
			get;
			set;
		}
		public GameObject ClassKeeper {
			get;
			private set;
		}

		public CharactersCtrl CharacterCtrlSc {
			get;
			private set;
		}

		public GameObject Player {
			get;
			set;
		}

		public int Score {
			get;
			set;
		}

		public int AcornQty {
			get;
			set;
		}

		public float Delta {
			get;
			set;
		}

		public float LineWidth {
			get;
			set;
		}

		public Color32 HurtRaysColor {
			get;
			set;
		}
		public bool isRestart {
			get;
			set;
		}
		public bool IsGameOver { 
			get;
			set;
		}

		public bool IsStartPanel {
			get;
			set;
		}

		public readonly string strIsToTransparent = "IsToTransparent";

		public readonly string strIsScaleDown = "IsScaleDown";

		public readonly string strBestScore = "BestScore";
		public readonly string strLastScore = "LastScore";

		public readonly string strIsSoundOn = "IsSoundOn";

		public readonly string strSessionCount = "SessionCount";

		public readonly string strAcorn = "acorns";
		public readonly string strSelectedCharacter = "SelectedCharacter";

		public readonly string strIsEarned = "IsEarned";




		void Awake ()
		{
			if (instance == null) {
				instance = this;
			}

			Score = 0;

			ClassKeeper = this.gameObject;

			CharacterCtrlSc = GetComponent <CharactersCtrl> ();

			CharactersEarned = new List<string> ();

			AcornQty = PlayerPrefs.GetInt (strAcorn);

			// GetInt returns 0 for a key that was never written, so this block runs only on the
			// first launch: sound is stored as on and the count becomes 1, which skips the block
			// from then on.
			if (PlayerPrefs.GetInt (strSessionCount) == 0) {
				PlayerPrefs.SetInt (strSessionCount, PlayerPrefs.GetInt (strSessionCount) + 1);

				PlayerPrefsX.SetBool (strIsSoundOn, true);

			}

		}

		void Start() {

			Application.targetFrameRate = 60;

			IsGameOver = false;
			IsStartPanel = true;
			// Delta is camera x minus player x, for example a camera at 5 and a player at 2 give
			// 3. Player must already be assigned when Start runs.
			Delta = mainCamera.transform.position.x - Player.transform.position.x;

			isRestart = true;

		}

	}
}
