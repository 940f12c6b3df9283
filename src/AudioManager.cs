/*
 * Plays the game's sound effects through the AudioSource on the same object, but only while
 * PlayerPrefsX holds true under GameManager's sound-on key; SoundCtrl flips that flag. The first
 * AudioManager to wake becomes the shared instance, and later ones leave it unchanged.
 */
using UnityEngine;

namespace HopIn
{
	public class AudioManager : MonoBehaviour
	{
		public static AudioManager instance = null;
		public AudioClip hop, bounce, acornPickup, gameOver, inCircle, newRecord;

		AudioSource audioSource;

		void Awake() {
			if (instance == null) {
				instance = this;
			}

			audioSource = GetComponent <AudioSource> ();
		}

		public void PlayHop() {
			Play (hop);
		}

		public void PlayBounce() {
			Play (bounce);
		}

		public void PlayAcornPickup() {
			Play (acornPickup);
		}

		public void PlayGameOver() {
			Play (gameOver);
		}

		public void PlayInCircle() {
			Play (inCircle);
		}

		public void NewRecord() {
			Play (newRecord);
		}

		public void SoundCtrl() {
			PlayerPrefsX.SetBool (GameManager.instance.strIsSoundOn, !PlayerPrefsX.GetBool (GameManager.instance.strIsSoundOn));
		}

		void Play(AudioClip clip) {
			if (PlayerPrefsX.GetBool (GameManager.instance.strIsSoundOn)) {
				audioSource.PlayOneShot (clip);
			}
		}
	}
}
