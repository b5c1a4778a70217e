/*
 * Shows one avatar sprite from a list and lets the player step left or right through it with
 * wrap-around, sliding the old sprite out and the new one in. ImageA ends each step holding the
 * current sprite, and ImageB carries the previous one off to the side. Clicks do nothing until
 * ResetPicker has run, because _canSlide starts false, and a click during a running slide is
 * ignored.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AvatarPicker : MonoBehaviour 
{
	public float AvatarSize = 0.0f;
	public int AvatarId = 0;
	public Image ImageA = null;
	public Image ImageB = null;
	public List<Sprite> Sprites = null;

	private const float SLIDE_SPEED = 0.2f;
	private bool _canSlide = false;
	
	public void ResetPicker()
	{
		SetAvatarForce(0);
	}

	private void SetAvatarForce(int id)
	{
		AvatarId = id;
		LeanTween.cancel(ImageA.gameObject);
		LeanTween.cancel(ImageB.gameObject);
		// Parks ImageB diagonally off to the side so it stays out of view until the next slide.
		ImageB.transform.localPosition = new Vector3(-AvatarSize, -AvatarSize, 0.0f);
		ImageA.transform.localPosition = Vector3.zero;
		ImageA.sprite = Sprites[AvatarId];
		_canSlide = true;
	}

	public void ToLeftOnClick()
	{
		if (!_canSlide)
		{
			return;
		}
		_canSlide = false;
		// Stepping left from 0 wraps to the last sprite; with 5 sprites, 0 becomes 4.
		AvatarId--;
		if (AvatarId < 0)
		{
			AvatarId = Sprites.Count-1;
		}	

		ImageB.sprite = ImageA.sprite;
		ImageB.transform.localPosition = Vector3.zero;
		ImageA.sprite = Sprites[AvatarId];
		ImageA.transform.localPosition = new Vector3(AvatarSize, 0, 0);
		LeanTween.moveLocalX(ImageA.gameObject, 0.0f, SLIDE_SPEED);
		// Both tweens last SLIDE_SPEED, so re-enabling sliding when ImageB finishes also covers
		// ImageA.
		LeanTween.moveLocalX(ImageB.gameObject, -AvatarSize, SLIDE_SPEED).setOnComplete(() =>
		{
			_canSlide = true;
		});
	}

	public void ToRightOnClick()
	{
		if (!_canSlide)
		{
			return;
		}
		_canSlide = false;
		AvatarId++;
		if (AvatarId >= Sprites.Count)
		{
			AvatarId = 0;
		}

		ImageB.sprite = ImageA.sprite;
		ImageB.transform.localPosition = Vector3.zero;
		ImageA.sprite = Sprites[AvatarId];
		ImageA.transform.localPosition = new Vector3(-AvatarSize, 0, 0);
		LeanTween.moveLocalX(ImageA.gameObject, 0.0f, SLIDE_SPEED);
		LeanTween.moveLocalX(ImageB.gameObject, AvatarSize, SLIDE_SPEED).setOnComplete(() =>
		{
			_canSlide = true;
		});
	}
}
