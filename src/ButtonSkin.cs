/*
 * Holds only a PlayerSkin reference and has no behaviour.
 */
using UnityEngine;


public class ButtonSkin : MonoBehaviour {
	public PlayerSkin playerSkin;
}
