/*
 * Sets the icon to the sprite matching the player's horse type, using sprite 0 when that type is
 * negative.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class HorseOnTutorScript : MonoBehaviour {
	
	public List<Sprite> Sprites;
	public Image Icon;
	
	// Use this for initialization
	void Awake () {
		int horseType = 0;
		if(GameManager.Instance.Player.HorseType >= 0) {
			horseType = GameManager.Instance.Player.HorseType;
		}

		Icon.sprite = Sprites[horseType];
	}
}
