/*
 * Plays the game through its text commands under xUnit and checks the captured console text,
 * PlayerPrefs and scene objects. Each test gets a fresh instance whose constructor resets a static
 * menu flag, clears PlayerPrefs and captures the launch screen from Program.Start. Type then sends
 * command lines through Program.Run, and Screen keeps only the text written during that call. Game
 * state carries over between Type calls in one test, so the order of commands matters. The
 * assembly attribute runs tests one at a time, since they share the console, PlayerPrefs and
 * static game state.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

namespace HopIn.Tests
{
	// Each test starts the game as example/ does, with PlayerPrefs cleared, and types its commands.
	public class JobsTests
	{
		readonly string launch;

		public JobsTests() {
			// Sets the private static isRestart through reflection, so each test starts with it
			// false whatever an earlier test left; the field name must match exactly or GetField
			// returns null and this line throws.
			typeof (MenuManager).GetField ("isRestart", BindingFlags.NonPublic | BindingFlags.Static).SetValue (null, false);
			// Prefs are cleared before Start so the launch reads defaults: Last 0, Best 0, and a
			// SessionCount of 1.
			PlayerPrefs.DeleteAll ();
			launch = Screen (Program.Start);
		}

		/// <summary>
		/// Console.Out is swapped for a new writer on every call and never restored, so the
		/// returned text holds only what the action wrote.
		/// </summary>
		static string Screen(Action action) {
			var output = new StringWriter ();
			Console.SetOut (output);
			action ();
			return output.ToString ();
		}

		/// <summary>
		/// All lines run in order under one capture, so the result holds the output of the whole
		/// sequence.
		/// </summary>
		static string Type(params string[] lines) {
			return Screen (() => Array.ForEach (lines, Program.Run));
		}

		static Transform Player => GameManager.instance.Player.transform;

		[Fact]
		public void LaunchShowsTheStartPanelFromPlayerPrefs() {
			// Expects the banner, panel and each start field in this order, separated by newlines.
			Assert.Contains ("ads: banner shown\npanels: panelStart\nlastScoreStart: Last 0\nbestScoreStart: Best 0\ngamesPlayedStart: Games 0\ntotalApplesStart: 0/100\niconSound: [iconSoundOn]", launch);
			Assert.Contains ("Hopper hidden", launch);
			Assert.Equal (1, PlayerPrefs.GetInt ("SessionCount"));

			PlayerPrefs.SetInt ("BestScore", 7);
			PlayerPrefs.SetInt ("LastScore", 3);
			PlayerPrefs.SetInt ("gamesPlayed", 4);
			PlayerPrefs.SetInt ("acorns", 60);
			PlayerPrefs.SetString ("SelectedCharacter", "Owl");
			PlayerPrefsX.SetBool ("IsSoundOn", false);
			// A second Start in the same test reads the prefs written just above.
			var screen = Screen (Program.Start);
			Assert.Contains ("Last 3\nbestScoreStart: Best 7\ngamesPlayedStart: Games 4\ntotalApplesStart: 60/100\niconSound: [iconSoundOff]", screen);
			Assert.Contains ("Owl hidden", screen);
			Assert.Contains ("bestScoreGame: Best : 7", Type ("click BtnPlayStart"));
		}

		[Fact]
		public void PlayStartsAGameAndBtnPlayPutsThePlayerBack() {
			var screen = Type ("click BtnPlayStart");
			Assert.Contains ("ads: banner hidden\npanels: panelGamePlay\nscore: 0", screen);
			Assert.Contains ("tapToStart: []", screen);

			// Hop, wait and hit Line to end a game, so BtnPlay below is pressed from the end
			// panel.
			Type ("key Space", "wait 0.3", "hit Line");
			screen = Type ("click BtnPlay");
			Assert.Contains ("panels: panelGamePlay\nscore: 0", screen);
			Assert.Contains ("tapToStart: []", screen);
			Assert.Equal (0, Player.position.y);
			// Compared to three decimal places: the player sits 3 units left of the camera.
			Assert.Equal (GameManager.instance.mainCamera.transform.position.x - 3, Player.position.x, 3);
		}

		[Fact]
		public void HopLaunchesThePlayerOnlyWhilePlaying() {
			// Before Play no hop is made.
			Assert.DoesNotContain ("sound: hop", Type ("key Space"));
			var screen = Type ("click BtnPlayStart", "tap");
			Assert.Contains ("sound: hop", screen);
			// Only the text after the hop sound is checked, so the tap-to-start hint must not
			// appear again.
			Assert.DoesNotContain ("tapToStart", screen.Substring (screen.IndexOf ("sound: hop")));
			Type ("wait 0.5");
			Assert.InRange (Player.position.x, 1.0f, 1.1f);
			Assert.InRange (Player.position.y, 1.0f, 1.5f);
			// An angle of 300 to 359 is a clockwise tilt of 1 to 60 degrees.
			Assert.InRange (Player.eulerAngles.z, 300, 359);
			// The camera keeps 3 units ahead of the player while flying.
			Assert.Equal (Player.position.x + 3, GameManager.instance.mainCamera.transform.position.x, 3);

			Type ("hit Line");
			// After the game ends a key press makes no hop.
			Assert.DoesNotContain ("sound: hop", Type ("key D"));
		}

		[Fact]
		public void CrossingACircleScoresFadesItAndSetsANewBest() {
			// Above then Under is one full crossing, worth 2 points.
			var screen = Type ("click BtnPlayStart", "enter AboveCircle", "enter UnderCircle");
			Assert.Contains ("sound: inCircle\npanels: panelGamePlay\nscore: 2", screen);
			var circle = GameObject.Find ("Circle");
			Assert.True (circle.GetComponent<Animator> ().GetBool ("IsToTransparent"));
			// The sprite color is cast to Color32 to compare with generalColor.
			Assert.Equal (GameManager.instance.generalColor, (Color32)circle.GetComponent<SpriteRenderer> ().color);

			// The new record shows only after a wait: the best-score image replaces the text and
			// BestScore is saved as 2.
			screen = Type ("wait 0.5");
			Assert.Contains ("sound: newRecord", screen);
			Assert.Contains ("imgBestScore", screen);
			Assert.DoesNotContain ("bestScoreGame", screen);
			Assert.Equal (2, PlayerPrefs.GetInt ("BestScore"));
		}

		[Fact]
		public void AcornIsPickedUpScoredAndSaved() {
			var screen = Type ("click BtnPlayStart", "enter Acorn");
			Assert.Contains ("sound: acornPickup\npanels: panelGamePlay\nscore: 1\nacornQty: 1", screen);
			// After the pickup, two colliders named Acorn are still expected in the scene.
			Assert.Equal (2, UnityEngine.Object.FindObjectsOfType<Collider2D> ().Count (c => c.name == "Acorn"));
			Assert.Equal (1, PlayerPrefs.GetInt ("acorns"));
		}

		[Fact]
		public void BounceStopsHopsUntilTheNextCrossing() {
			Assert.Contains ("sound: bounce", Type ("click BtnPlayStart", "hit СirclePartDown"));
			Assert.DoesNotContain ("sound: hop", Type ("key Space", "tap"));
			// A crossing, Under then Above, lets hops happen again.
			Type ("enter UnderCircle", "enter AboveCircle");
			Assert.Contains ("sound: hop", Type ("key Space"));
		}

		[Fact]
		public void GameOverShowsTheEndPanelAndOffersAVideo() {
			var screen = Type ("click BtnPlayStart", "enter Acorn", "hit Line");
			// Fixes the order of game-over output, from the sound to the video offer.
			Assert.Contains ("sound: gameOver\nads: banner shown\nanalytics: level success\npanels: panelEnd\nscoreEnd: 1\nbestScoreEnd: Best : 0\ntotalApplesEnd: 1/100\nplusAcornsVideoAd: +", screen);
			Assert.Contains ("btnVideoAdd", screen);
			Assert.Contains ("Hopper hidden", screen);
			Assert.True (GameManager.instance.hurtsEffect.GetComponent<Animator> ().GetBool ("IsHurt"));
			Assert.Equal (1, PlayerPrefs.GetInt ("gamesPlayed"));
			Assert.Equal (1, PlayerPrefs.GetInt ("LastScore"));
			Assert.NotEqual (0, GameManager.instance.mainCamera.transform.position.y);
			// The offered video reward lies between 20 and 45, both included.
			Assert.InRange (MenuManager.Instance.AccornsToAdd, 20, 45);
		}

		[Fact]
		public void RewardedVideoAddsTheOfferedAcorns() {
			Type ("click BtnPlayStart", "hit Line");
			// The offer is read before the click, since the total and the added line must show
			// that same number.
			var offer = MenuManager.Instance.AccornsToAdd;
			var screen = Type ("click BtnVideoAd");
			Assert.Contains ("ads: rewarded video watched", screen);
			Assert.Contains ("totalApplesEnd: " + offer + "/100\naddedAcorns: +" + offer, screen);
			Assert.DoesNotContain ("btnVideoAdd", screen);
			Assert.Equal (offer, PlayerPrefs.GetInt ("acorns"));
		}

		[Fact]
		public void CharactersPanelPicksOnlyEarnedCharacters() {
			PlayerPrefsX.SetBool ("IsEarnedSquirrel", true);
			var screen = Type ("click BtnCharacterChoose");
			Assert.Contains ("panels: panelCharacters", screen);
			// Only the earned character gets its own image; Char2 shows the locked button.
			Assert.Contains ("Char1: [Squirrel]\nChar2: [lockedbutton]\nLock: []", screen);
			// Clicking a locked character keeps the panel open.
			Assert.Contains ("panels: panelCharacters", Type ("click BtnInCharacterPanel Char2"));
			screen = Type ("click BtnInCharacterPanel Char1");
			Assert.Contains ("panels: panelStart", screen);
			// A fresh Start shows the picked character, so the choice was saved.
			Assert.Contains ("Squirrel hidden", Screen (Program.Start));
			Type ("click BtnCharacterChoose");
			Assert.Contains ("panels: panelStart", Type ("click BtnClose"));
		}

		[Fact]
		public void NewCharacterIsUnlockedAtHundredAcornsAndCanBeStarted() {
			PlayerPrefs.SetInt ("acorns", 99);
			// At 99 acorns no character is unlocked.
			Assert.DoesNotContain ("ImgNewCharacter", Type ("click BtnPlayStart", "hit Line"));
			PlayerPrefs.SetInt ("acorns", 100);
			// At 100 the unlock replaces the video offer and the acorn count drops to 0.
			var screen = Type ("click BtnPlay", "hit Line");
			Assert.Contains ("ImgNewCharacter: [Squirrel]", screen);
			Assert.DoesNotContain ("btnVideoAdd", screen);
			Assert.Equal (0, PlayerPrefs.GetInt ("acorns"));

			Assert.Contains ("panels: panelEnd", Type ("click BtnNewCharacterSelect"));
			// The switch to gameplay happens only after a short wait.
			screen = Type ("wait 0.1");
			Assert.Contains ("panels: panelGamePlay", screen);
			Assert.Contains ("Squirrel shown", screen);

			PlayerPrefs.SetInt ("acorns", 100);
			PlayerPrefsX.SetBool ("IsEarnedOwl", true);
			// With Owl earned too, reaching 100 acorns unlocks nothing and keeps them.
			Assert.DoesNotContain ("ImgNewCharacter", Type ("hit Line"));
			Assert.Equal (100, PlayerPrefs.GetInt ("acorns"));
		}

		[Fact]
		public void SoundButtonSwitchesSoundOffAndOn() {
			Assert.Contains ("iconSound: [iconSoundOff]", Type ("click BtnSound"));
			// With sound off, a full game with hop, crossing, record and crash writes no sound
			// line at all.
			Assert.DoesNotContain ("sound:", Type ("click BtnPlayStart", "key Space", "enter AboveCircle", "enter UnderCircle", "wait 0.5", "hit Line"));
			Assert.Contains ("iconSound: [iconSoundOn]", Type ("click BtnSound"));
			Assert.Contains ("sound: hop", Type ("click BtnPlay", "key Space"));
		}

		[Fact]
		public void InstructionsOpenAndGoBack() {
			Assert.Contains ("panels: panelInstructions\n", Type ("click onInstruction"));
			Assert.Contains ("panels: panelStart\n", Type ("click onInstructionBack"));
		}

		[Fact]
		public void HomeAndRestartReloadTheScene() {
			Type ("click BtnPlayStart", "enter AboveCircle", "enter UnderCircle", "wait 0.5", "hit Line");
			// Home shows the stats of the finished run: Last 2, Best 2, Games 1.
			Assert.Contains ("panels: panelStart\nlastScoreStart: Last 2\nbestScoreStart: Best 2\ngamesPlayedStart: Games 1", Type ("click onHomeGameOver"));
			Type ("click BtnPlayStart", "hit Line");
			Assert.Contains ("panels: panelGamePlay\nscore: 0", Type ("click onRestartGameOver"));
			Type ("enter Acorn", "hit Line");
			// The restarted game shows acornQty 1, the acorns saved from the run before.
			Assert.Contains ("panels: panelGamePlay\nscore: 0\nacornQty: 1", Type ("click onRestartGameOver"));
			Assert.Contains ("sound: hop", Type ("key Space"));
			Assert.Contains ("panels: panelStart\nlastScoreStart: Last 1", Type ("enter Acorn", "hit Line", "click onHomeGameOver"));
		}

		[Fact]
		public void RateShowsTheRatingPopup() {
			Assert.Contains ("rating: popup shown", Type ("click RateBtn"));
		}

		[Fact]
		public void ScoringRules() {
			PlayerPrefs.SetInt ("BestScore", 5);
			// Worked trace with BestScore 5: Under then Above scores 3.
			Assert.Contains ("score: 3", Type ("click BtnPlayStart", "enter UnderCircle", "enter AboveCircle"));
			// Two Above entries in a row add nothing, so the score stays 3.
			Assert.Contains ("score: 3", Type ("enter AboveCircle", "enter AboveCircle"));
			// Under after Above adds 2, giving 5, which only ties the best, so there is no
			// new-record sound.
			var screen = Type ("enter UnderCircle", "wait 0.5");
			Assert.Contains ("score: 5", screen);
			Assert.DoesNotContain ("sound: newRecord", screen);
			Assert.Equal (5, PlayerPrefs.GetInt ("BestScore"));
			// Acorn gives 6 and a crossing gives 8; the new-record sound plays once, and BestScore
			// becomes 8.
			screen = Type ("enter Acorn", "wait 0.5", "enter AboveCircle", "enter UnderCircle", "wait 0.5");
			// Splitting on the sound text and skipping the first piece counts its occurrences.
			Assert.Single (screen.Split ("sound: newRecord").Skip (1));
			Assert.Equal (8, PlayerPrefs.GetInt ("BestScore"));
		}

		[Fact]
		public void CameraEdgeEndsTheGame() {
			// Entering the camera edge ends the game as the line does.
			Assert.Contains ("panels: panelEnd", Type ("click BtnPlayStart", "enter CameraEdge"));
		}
	}
}
