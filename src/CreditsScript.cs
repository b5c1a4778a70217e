/*
 * Runs the credits screen, scrolling a text block up across the view while cross-fading background
 * sprites every five seconds. It returns to the main menu when the scroll ends or on a mouse
 * click. Locked starts true, clears after half a second, and is set again on the first exit, so
 * the scene transition is requested only once. The text move starts 0.1 s after InitCredits.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CreditsScript : MonoBehaviour 
{
	public List<Sprite> AvailableSprites = null;
	public Text AText = null;
	public Image ImageA = null;
	public Image ImageB = null;

	public bool IsCurrentA { get; set; }
	public bool Locked { get; set; }
	public int CurrentImage { get; set; }
	
	public virtual void InitCredits()
	{
		Locked = true;
		Invoke("Unlock", 0.5f);
	
		IsCurrentA = true;
		CurrentImage = 0;
		Helpers.SetAlpha(ImageB.gameObject, 0);
		ImageB.sprite = AvailableSprites[CurrentImage];
		ImageA.sprite = AvailableSprites[CurrentImage];
		Invoke("StartText", 0.1f);
	}

	private void StartText()
	{
		float heightOfText = AText.transform.GetComponent<RectTransform>().sizeDelta.y;
		// The text starts with its top edge 384 below centre and ends with its bottom edge 384
		// above. A height of 1200 gives startY -984, a target of 984 and a 20 s move.
		float startY = -(heightOfText/2.0f) - 384.0f;
		Vector3 startPosition = new Vector3(0.0f, startY, 0.0f);
		AText.transform.localPosition = startPosition;

		Vector3 targetPosition = new Vector3(0.0f, startY + heightOfText + 768.0f, 0.0f);

		float timeForMove = heightOfText/60.0f;
		LeanTween.moveLocal(AText.gameObject, targetPosition, timeForMove);

		// When the scroll ends, CloseCredits exits only if the half-second lock has already
		// cleared.
		Invoke("CloseCredits", timeForMove);
		Invoke("ChangeImage", 5.0f);
	}

	private void Unlock()
	{
		Locked = false;
	}

	protected virtual void UpdateInput()
	{
		if (Input.GetMouseButtonUp(0))
		{
			CloseCredits();
		}
	}

	private void CloseCredits()
	{
		if (!Locked)
		{
			Locked = true;
			Singleton<GameManager>.Instance.GameFlow.TransitToScene(UIConsts.SCENE_ID.MAINMENU);
		}
	}

	/// <summary>
	/// Puts the next sprite on one image and fades it in while the other fades out. It then
	/// reschedules itself five seconds later.
	/// </summary>
	private void ChangeImage()
	{
		LeanTween.cancel(ImageA.gameObject);
        LeanTween.cancel(ImageB.gameObject);
		
		CurrentImage ++;
		if (CurrentImage >= AvailableSprites.Count)
		{
			CurrentImage = 0;
		}

		if (IsCurrentA)
		{		
			ImageA.sprite = AvailableSprites[CurrentImage];
			ImageA.CrossFadeAlpha(1.0f, 1.0f, false);
			ImageB.CrossFadeAlpha(0.0f, 1.0f, false);
		}
		else
		{
			ImageB.sprite = AvailableSprites[CurrentImage];
			ImageB.CrossFadeAlpha(1.0f, 1.0f, false);
			ImageA.CrossFadeAlpha(0.0f, 1.0f, false);
		}
		IsCurrentA = !IsCurrentA;

		Invoke("ChangeImage", 5.0f);
	}

	void Update()
	{
        if (!Locked)
        {
		    UpdateInput();
        }
	}

	void Start()
	{
	}
}
