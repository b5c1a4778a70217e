/*
 * Toggles a shop tab between normal and selected sprites, moving it last or first among its
 * siblings.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopTab : MonoBehaviour {
	public Sprite NormalSprite;
	public Sprite SelectedSprite;

	public Image BackImage;

	public void SetSelectedState() {
		transform.SetAsLastSibling();
		BackImage.sprite = SelectedSprite;
		BackImage.SetNativeSize();
	}

	public void SetNormalState() {
		transform.SetAsFirstSibling();
		BackImage.sprite = NormalSprite;
		BackImage.SetNativeSize();
	}

}
