/*
 * Puts the chosen character's sprite on the player. Awake registers the player with GameManager,
 * then applies the saved name or, if none is saved, the first sprite in MenuManager's list.
 */
using UnityEngine;

namespace HopIn
{
	public class CharactersCtrl : MonoBehaviour
	{
		public GameObject player;

		void Awake() {
			GameManager.instance.Player = player;

			var characterSprites = GetComponent <MenuManager> ().characterSprites;
			SetCharacter (PlayerPrefs.GetString (GameManager.instance.strSelectedCharacter, characterSprites [0].name));
		}

		public void SetCharacter(string characterName) {
			// A name matching no sprite changes nothing and saves nothing.
			foreach (Sprite sprite in GetComponent <MenuManager> ().characterSprites) {
				if (sprite.name == characterName) {
					player.GetComponent <SpriteRenderer> ().sprite = sprite;
					PlayerPrefs.SetString (GameManager.instance.strSelectedCharacter, characterName);
				}
			}
		}
	}
}
