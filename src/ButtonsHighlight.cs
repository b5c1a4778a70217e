/*
 * Shows HighlightImage while the pointer is over the button and hides it when the pointer leaves.
 */
using UnityEngine;

public class ButtonsHighlight : MonoBehaviour {
	public GameObject HighlightImage;

	public void OnEnterButton()
	{
		HighlightImage.SetActive(true);
	}

	public void OnLeaveButton()
	{
		HighlightImage.SetActive(false);
	}
}
