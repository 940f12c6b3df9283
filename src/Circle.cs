/*
 * Hide sets the Animator flag named by GameManager's transparency key, and CirleColorChange tints
 * the sprite with GameManager's shared color.
 */
using UnityEngine;

namespace HopIn
{
	public class Circle : MonoBehaviour
	{
		Animator animCircle;
		SpriteRenderer spriteRenCircle;

		void Awake() {
			animCircle = GetComponent <Animator> ();
			spriteRenCircle = GetComponent <SpriteRenderer> ();
		}

		public void Hide() {
			animCircle.SetBool (GameManager.instance.strIsToTransparent, true);
		}

		public void CirleColorChange() {
			spriteRenCircle.color = GameManager.instance.generalColor;
		}
	}
}
