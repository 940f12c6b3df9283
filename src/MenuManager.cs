/*
 * Drives the start, instructions, gameplay, game-over and character panels and keeps their texts
 * in step with PlayerPrefs. It listens to MovePlayer's score and game-over events: scores and
 * acorns are added as play goes on, and at game over it counts the game, may offer a rewarded ad
 * with a random acorn bonus, and spends acorns to unlock characters. The play buttons reset the
 * score, and BtnPlay also raises OnRestart so the player resets itself. The home and restart
 * buttons reload the scene, and a static flag that survives the reload tells Update whether to go
 * straight into play.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using AppicSDK.Ads;
using AppicSDK.Common;
using AppicSDK;
using AppicSDK.Rating;

namespace HopIn
{

	public class MenuManager : MonoBehaviour
	{
		public delegate void Action ();
		/// <summary>
		/// BtnPlay raises this so subscribers such as MovePlayer return to their starting state
		/// without a scene reload.
		/// </summary>
		public static event Action OnRestart;
		public List<Sprite> characterSprites = new List<Sprite> ();

		public int priceForOneCharacter = 100;
		/// <summary>
		/// Chosen at random in ShowGameOverMenu and credited in AfterVideoAd once the rewarded ad
		/// finishes.
		/// </summary>
		public int AccornsToAdd {
			get;
			private set;
		}

		public static MenuManager Instance = null;
		public GameObject panelStart, panelInstructions, panelGamePlay, panelEnd, panelCharacters, tapToStart, imgBestScore;
		public GameObject score, acornQty, bestScoreEnd, bestScoreGame, plusAcornsVideoAd, addedAcorns, btnVideoAdd, iconSound, btnNewCharacter;
		public Text lastScoreStart, bestScoreStart, gamesPlayedStart, totalApplesStart, scoreEnd, totalApplesEnd;
		public Sprite iconSoundOn, iconSoundOff;

		Image imgNewCharacter, imgSound;
		Text txtScore, txtAcornQty, txtAcornQtyEnd, txtBestScoreEnd, txtBestScoreGame, txtPlusAcorns, txtAddedAcorns;
		GameManager gameManager;
		Animator animBestScoreEnd;



		readonly string strBestScoreAnim = "IsNewBest";
	
		public string iTunesID = string.Empty;

		/// <summary>
		/// bestScoreTimesHit counts new-record coroutine runs in the current game, so the record
		/// sound plays only on the first one.
		/// </summary>
		int lastBestScore, bestScoreTimesHit, gamesCount;
		List<int> acornsAfterVideoAd = new List<int> ();
		Color32 colorBestScoreEnd;
		CharactersCtrl characterCtrl;
		/// <summary>
		/// Static so it keeps its value across SceneManager.LoadScene, which creates this component
		/// again.
		/// </summary>
		static bool isRestart;

		/// <summary>
		/// Subscribing here and unsubscribing in OnDisable keeps the static MovePlayer events from
		/// calling a menu that a scene reload has destroyed.
		/// </summary>
		void OnEnable() {
			MovePlayer.OnScoreUp += ShowScore;
			MovePlayer.OnGameOver += ShowGameOverMenu;
		}

		void OnDisable() {
			MovePlayer.OnScoreUp -= ShowScore;
			MovePlayer.OnGameOver -= ShowGameOverMenu;
		}

		void Awake() {
			if (Instance == null) {
				Instance = this;
			}

			txtScore = score.GetComponent <Text> ();
			txtAcornQty = acornQty.GetComponent <Text> ();
			txtBestScoreEnd = bestScoreEnd.GetComponent <Text> ();
			txtBestScoreGame = bestScoreGame.GetComponent <Text> ();
			txtPlusAcorns = plusAcornsVideoAd.GetComponent <Text> ();
			txtAddedAcorns = addedAcorns.GetComponent <Text> ();
			animBestScoreEnd = bestScoreEnd.GetComponent <Animator> ();
			imgSound = iconSound.GetComponent <Image> ();

			colorBestScoreEnd = bestScoreEnd.GetComponent <Text> ().color;
			// Keeps the text's RGB but forces full opacity; ShowGameOverMenu restores this color
			// when the game set no new record.
			colorBestScoreEnd = new Color32 (colorBestScoreEnd.r, colorBestScoreEnd.g, colorBestScoreEnd.b, 255);

			characterCtrl = GetComponent <CharactersCtrl> ();

			// Slots are collected in child order, and BtnCharacterChoose pairs slot i with
			// characterSprites[i], so the children whose names contain "Char" must follow the same
			// order as the sprite list.
			foreach (RectTransform child in panelCharacters.GetComponent <RectTransform> ().transform) {
				if (child.name.Contains ("Char")) {

					chidPanelChar.Add (child.gameObject);
				}
			}
			foreach (RectTransform child in btnNewCharacter.GetComponent <RectTransform> ().transform) {
				if (child.name == "ImgNewCharacter") {
					imgNewCharacter = child.GetComponent <Image> ();
				}
			}
			// The possible rewarded-ad bonuses; ShowGameOverMenu picks one of the six at random
			// each game over.
			acornsAfterVideoAd.Add (20);
			acornsAfterVideoAd.Add (25);
			acornsAfterVideoAd.Add (30);
			acornsAfterVideoAd.Add (35);
			acornsAfterVideoAd.Add (40);
			acornsAfterVideoAd.Add (45);
		}

		/// <summary>
		/// Field initializers run when the component is constructed, before Awake, so the list
		/// already exists when Awake fills it.
		/// </summary>
		List<GameObject> chidPanelChar = new List<GameObject> ();

		// Use this for initialization
		void Start ()
		{

			SingletonMonoBehavior <AdsManager>.Instance.ShowBanner ();

			gameManager = GameManager.instance;

			bestScoreTimesHit = 0;

			gamesCount = 0;

			imgBestScore.SetActive (false);

			tapToStart.SetActive (false);

			addedAcorns.SetActive (false);

			//Set Best Score
			lastBestScore = PlayerPrefs.GetInt (gameManager.strBestScore);
			// lastBestScore is the best score at scene load, and ShowGameOverMenu compares the
			// stored best against it.
			txtBestScoreGame.text = "Best : " + lastBestScore;

			if (PlayerPrefsX.GetBool (gameManager.strIsSoundOn)) {
				imgSound.sprite = iconSoundOn;
			} else {
				imgSound.sprite = iconSoundOff;
			}


			ShowScore ();

			PanelsActivity (false, false, false);
			panelStart.SetActive (true);

			textStart (); 
		}


		void Update() {
			// Both flags are needed: the static one is set by onRestartGameOver before the reload,
			// and GameManager.Start sets its flag true on every load. Clearing the GameManager
			// flag makes the auto-start run once per scene.
			if (isRestart) {
				if (gameManager.isRestart) {
					BtnPlayStart ();
					gameManager.isRestart = false;
				}
			}
		}

		/// <summary>
		/// Unlike BtnPlayStart, this raises OnRestart so the player goes back to its start
		/// position. After a fresh load the player's own Start has already done that.
		/// </summary>
		public void BtnPlay() {
			SingletonMonoBehavior <AdsManager>.Instance.HideBanner ();
			PanelsActivity (true, false, false);
			tapToStart.SetActive (true);
			gameManager.Score = 0;
			txtScore.text = string.Empty + gameManager.Score;
			imgBestScore.SetActive (false);

			bestScoreGame.SetActive (true);
			txtBestScoreGame.text = "Best : " + PlayerPrefs.GetInt (gameManager.strBestScore);

			bestScoreTimesHit = 0;
			ShowScore ();

			if (OnRestart != null) {
				OnRestart ();
			}

			gameManager.IsGameOver = false;
			gameManager.IsStartPanel = false;

		}

		public void BtnPlayStart() {
			SingletonMonoBehavior <AdsManager>.Instance.HideBanner ();
			PanelsActivity (true, false, false);
			panelStart.SetActive (false);
			tapToStart.SetActive (true);
			gameManager.Score = 0;
			txtScore.text = string.Empty + gameManager.Score;
			imgBestScore.SetActive (false);

			bestScoreGame.SetActive (true);
			txtBestScoreGame.text = "Best : " + PlayerPrefs.GetInt (gameManager.strBestScore);

			bestScoreTimesHit = 0;
			ShowScore ();

			gameManager.IsGameOver = false;
			gameManager.IsStartPanel = false;

		}
		/// <summary>
		/// The icon follows the stored value as read before SoundCtrl runs: when sound is stored as
		/// on, the off icon is shown.
		/// </summary>
		public void BtnSound() {

			if (PlayerPrefsX.GetBool (gameManager.strIsSoundOn)) {
				imgSound.sprite = iconSoundOff;
			} else {
				imgSound.sprite = iconSoundOn;
			}

			AudioManager.instance.SoundCtrl ();
		}

		public void BtnVideoAd() {
			SingletonMonoBehavior <AdsManager>.Instance.ShowRewardedAd (AfterVideoAd);

		}

		/// <summary>
		/// Runs as the rewarded-ad callback. The bonus goes straight into the stored total, and
		/// Check4NewCharacter may spend it at once. The "+N" label appears only when no
		/// new-character button was shown.
		/// </summary>
		void AfterVideoAd() {
			PlayerPrefs.SetInt (gameManager.strAcorn, PlayerPrefs.GetInt (gameManager.strAcorn) + AccornsToAdd);
			Debug.Log ("accorns added:" + AccornsToAdd);

			totalApplesEnd.text = PlayerPrefs.GetInt (gameManager.strAcorn) + "/" + priceForOneCharacter;
			btnVideoAdd.SetActive (false);

			Check4NewCharacter ();

			if (!btnNewCharacter.activeInHierarchy) {
				addedAcorns.SetActive (true);
				txtAddedAcorns.text = "+" + AccornsToAdd;
			}
		}

		public void BtnCharacterChoose() {
			panelStart.SetActive (false);

			PanelsActivity (false, false, true);

			//Set new custom char
			for (int i = 0; i < chidPanelChar.Count; i++) {
				// A slot counts as unlocked when the key "IsEarned" plus the sprite name is true;
				// then its first child is hidden and the slot shows that sprite in white.
				if (PlayerPrefsX.GetBool (gameManager.strIsEarned + characterSprites [i].name)) {
					chidPanelChar [i].transform.GetChild (0).gameObject.SetActive (false);
					var imgPanelChild = chidPanelChar [i].GetComponent <Image> ();
					imgPanelChild.color = Color.white;
					imgPanelChild.sprite = characterSprites [i];
				}
			}
		}

		public void BtnInCharacterPanel(GameObject obj) {



			addedAcorns.SetActive (false);

			// The clicked slot's sprite name is passed to SetCharacter as the character name.
			// Slots whose sprite name contains "button" are ignored, and the panel stays open.
			string characterName = obj.GetComponent <Image> ().sprite.name;

			if (!characterName.Contains ("button")) {
				characterCtrl.SetCharacter (characterName);
				PanelsActivity (false, false, false);
				panelStart.SetActive (true);
			}

		}

		public void BtnNewCharacterSelect() {

			characterCtrl.SetCharacter (imgNewCharacter.sprite.name);

			// BtnPlay runs 0.1 seconds later through the coroutine, not in this frame.
			StartCoroutine (WaitAndBtnPlay (0.1f));
		}

		IEnumerator WaitAndBtnPlay(float waitTime) {

			yield return new WaitForSeconds (waitTime);

			BtnPlay ();
		}

		public void BtnClose() {

			print ("Cross");
			PanelsActivity (false, false, false);
			panelStart.SetActive (true);
		}
		//Events
		public void ShowScore(int addedScore, GameObject obj) {

			// Handles MovePlayer.OnScoreUp: a pickup arrives with 1, and a circle crossing with 2
			// or 3.
			gameManager.Score += addedScore;


			txtScore.text = string.Empty + gameManager.Score;

			// Each score-up that beats the stored best starts its own coroutine, which writes the
			// score as it stands 0.4 seconds later.
			if (gameManager.Score > PlayerPrefs.GetInt (gameManager.strBestScore)) {
				StartCoroutine (WaitAndShowNewRecord (0.4f));
			}

			// Acorn pickups also add one to the stored acorn total and refresh its label.
			if (obj.name.Contains ("Acorn")) {
				PlayerPrefs.SetInt (gameManager.strAcorn, PlayerPrefs.GetInt (gameManager.strAcorn) + 1);
				txtAcornQty.text = string.Empty + PlayerPrefs.GetInt (gameManager.strAcorn);
			}


		}

		IEnumerator WaitAndShowNewRecord(float waitTime) {

			yield return new WaitForSeconds (waitTime);

			bestScoreTimesHit++;
			PlayerPrefs.SetInt (gameManager.strBestScore, gameManager.Score);

			imgBestScore.SetActive (true);

			// The record sound plays on the first run only; BtnPlay and BtnPlayStart reset the
			// counter for a new game.
			if (bestScoreTimesHit == 1) {
				AudioManager.instance.NewRecord ();
			}
			bestScoreGame.SetActive (false);
		}



		//Just show current score in loading game
		public void ShowScore() {

			// Only refreshes the labels; the score itself is left unchanged.
			txtScore.text = string.Empty + gameManager.Score;
			txtAcornQty.text = string.Empty + PlayerPrefs.GetInt (gameManager.strAcorn);
		}

		public void ShowGameOverMenu() {
			SingletonMonoBehavior <AdsManager>.Instance.ShowBanner ();
			// Handles MovePlayer.OnGameOver; the lifetime game count is kept under the
			// "gamesPlayed" key, with 0 as the default.
			AppicManager.ReportLevelSuccess ();

			var gamesCountPref = PlayerPrefs.GetInt ("gamesPlayed", 0);
			PlayerPrefs.SetInt ("gamesPlayed", gamesCountPref+1);

			gamesCount++;

			PanelsActivity (false, true, false);
			addedAcorns.SetActive (false);
			textEnd ();

			//Show Video Ad name to add reward
			if (SingletonMonoBehavior <AdsManager>.Instance.IsRewardedAdAvailable ()) {
				btnVideoAdd.SetActive (true);
				// Integer Random.Range excludes its upper bound, so the index runs from 0 to 5 and
				// the bonus is 20 to 45 in steps of 5.
				int randAcornsVideo = Random.Range (0, acornsAfterVideoAd.Count);	
				txtPlusAcorns.text = "+" + acornsAfterVideoAd [randAcornsVideo];

				AccornsToAdd = acornsAfterVideoAd [randAcornsVideo];
			} else {
				btnVideoAdd.SetActive (false);
			}

			//Did you make a new record?
			if (lastBestScore < PlayerPrefs.GetInt (gameManager.strBestScore)) {
				lastBestScore = PlayerPrefs.GetInt (gameManager.strBestScore);
			} else if (lastBestScore >= PlayerPrefs.GetInt (gameManager.strBestScore)) {
				txtBestScoreEnd.color = colorBestScoreEnd;
			}

			Check4NewCharacter ();


		}
		/// <summary>
		/// Starts at index 1, so the first sprite is never bought. While the stored acorns are at
		/// least the price, each character not yet earned is marked earned, its price is deducted
		/// and its sprite goes on the new-character button, so after several unlocks the button
		/// shows the last one. For example, 250 acorns at a price of 100 unlock two characters and
		/// leave 50. The total is read again on each pass, so deductions count.
		/// </summary>
		void Check4NewCharacter() {
			//Check for new characters

			int newCharacters = 0;
			for (int i = 1; i < characterSprites.Count; i++) {

				if (PlayerPrefs.GetInt (gameManager.strAcorn) >= priceForOneCharacter) {
					if (!PlayerPrefsX.GetBool (gameManager.strIsEarned + characterSprites [i].name)) {
						
						newCharacters++;

						PlayerPrefsX.SetBool (gameManager.strIsEarned + characterSprites [i].name, true);
						btnNewCharacter.SetActive (true);

						imgNewCharacter.sprite = characterSprites [i];
						PlayerPrefs.SetInt (gameManager.strAcorn, PlayerPrefs.GetInt (gameManager.strAcorn) - priceForOneCharacter);
						btnVideoAdd.SetActive (false);

					}
				}
					
			}
			// The button is hidden when this call unlocked nothing, even if an earlier call showed
			// it.
			if (newCharacters == 0) {
				btnNewCharacter.SetActive (false);
			}
		}

		/// <summary>
		/// Sets only these three panels; callers switch the start and instructions panels
		/// themselves.
		/// </summary>
		void PanelsActivity(bool isPanelGamePlayOn, bool isPanelEndOn, bool isPanelCharactersOn) {
			panelGamePlay.SetActive (isPanelGamePlayOn);
			panelEnd.SetActive (isPanelEndOn);
			panelCharacters.SetActive (isPanelCharactersOn);
		}
		public void onInstruction() {
			panelStart.SetActive (false);
			panelInstructions.SetActive (true);
		}
		public void onInstructionBack() {
			panelInstructions.SetActive (false);
			panelStart.SetActive (true);
		}
		public void onHomeGameOver() {
			// False means the reloaded scene stays on the start panel; onRestartGameOver sets true
			// to skip straight into play.
			isRestart = false;
			SceneManager.LoadScene (SceneManager.GetActiveScene ().buildIndex);
		}
		public void onRestartGameOver() {
			isRestart = true;
			SceneManager.LoadScene (SceneManager.GetActiveScene ().buildIndex);
		}

		public void RateBtn() {
			SingletonMonoBehavior <RatingManager>.Instance.ShowRatingPopup ();
		}

		void textStart() {
			lastScoreStart.text = "Last\n" + PlayerPrefs.GetInt (gameManager.strLastScore);
			bestScoreStart.text = "Best\n" + PlayerPrefs.GetInt (gameManager.strBestScore);
			totalApplesStart.text = PlayerPrefs.GetInt (gameManager.strAcorn) + "/" + priceForOneCharacter;
			// The game count falls back to 0 before the first game over.
			gamesPlayedStart.text = "Games\n" + PlayerPrefs.GetInt ("gamesPlayed", 0);
		}

		void textEnd() {
			txtBestScoreEnd.text = "Best : " + PlayerPrefs.GetInt (gameManager.strBestScore);
			totalApplesEnd.text = PlayerPrefs.GetInt (gameManager.strAcorn) + "/" + priceForOneCharacter;
			scoreEnd.text = string.Empty + gameManager.Score;
			// The current score is saved as the last score, which textStart shows on the next
			// scene load.
			PlayerPrefs.SetInt (gameManager.strLastScore, gameManager.Score);
		}
	}
}
