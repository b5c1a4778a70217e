/*
 * Plays the intro: the black cover fades out, the picture scales to full size over twice the voice
 * clip's length (7 s without a clip), and after 2.8 s the text appears and the voice plays, with
 * the skip button following 2 s later. When the voice ends or skip is pressed, OnEndNarrator fades
 * to black, HideBlackImage hides the content and fades the black out, and CloseIntro raises the
 * intro-complete event, destroys the intro and starts map music. Invoke delays chain these steps.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class Intro : MonoBehaviour
{
	/// <summary>
	/// True only from the start of the voice until the narrator ends, so OnEndNarrator runs once
	/// whether skip or the coroutine's own end reaches it.
	/// </summary>
	private bool _canSkip = false;

	public CanvasGroup SkipButtonGroup;
	public Image Image;
	public Image BlackImage;
	public Text AText;
	public Image Shadow;
	public AudioClip _clip;

	private void Start()
	{
		Debug.Log("Intro_Start");

		MusicManager.PlayTrack("Track_9", 2);
		GetComponent<AudioSource>().volume = GameManager.Instance.Settings.User.VoiceVolume;
		// Music drops to the intro volume after 1 s, but only if the user's setting is louder.
		if (MapConsts.INTRO_MUSIC_VOLUME < GameManager.Instance.Settings.User.MusicVolume) {
			Invoke("ChangeVolumeForce", 1f);
		}

		_canSkip = false;

		BlackImage.CrossFadeAlpha(0f, 1f, false);
		SkipButtonGroup.alpha = 0;

		float duration = 7f;
		if (_clip != null) {
			duration = _clip.length * 2;
		}
		LeanTween.scale(Image.gameObject, new Vector3(1f, 1f, 1f), duration);
		// Turned back on in CloseIntro.
		GameObject.Find("UICanvas").GetComponent<Canvas>().pixelPerfect = false;
		
		AText.gameObject.GetComponent<CanvasGroup>().alpha = 0;
		StartCoroutine(PlayVoiceCoroutine(2.8f, "intro", _clip));

		SkipButtonGroup.gameObject.SetActive(false);
		SkipButtonGroup.transform.GetComponent<UIButton>().Label = Localer.GetText("Skip");

		transform.localScale = Vector3.one;
	}

	private void Update()
	{
	}

	private void ChangeVolumeForce()
	{
		MusicManager.setMusicVolume(MapConsts.INTRO_MUSIC_VOLUME, 0f);
	}

	public void ButtonSkipOnClick()
	{	
		if (_canSkip) {
			OnEndNarrator();		
		}
	}
	
	protected IEnumerator PlayVoiceCoroutine(float adelay, string dialogName, AudioClip clip)
	{
		yield return new WaitForSeconds(adelay);

		AText.text = Localer.GetText(dialogName + "_text");

		GetComponent<AudioSource>().clip = clip;
		GetComponent<AudioSource>().Play();

		_canSkip = true;

		Helpers.FadeInCanvasGroup(AText.gameObject, AText.gameObject.GetComponent<CanvasGroup>(), 0.5f, true);
		yield return new WaitForSeconds(2f);
		
		SkipButtonGroup.gameObject.SetActive(true);
		Helpers.FadeInCanvasGroup(SkipButtonGroup.gameObject, SkipButtonGroup, 1f, true);

		// With the 2 s wait above, the narrator ends as the clip finishes; without a clip it ends
		// 3 s after the text appears.
		if (clip != null) {
			yield return new WaitForSeconds(clip.length - 2f);
		}
		else
		{
			yield return new WaitForSeconds(1f);
		}

		if (_canSkip) {
			OnEndNarrator();
		}
	}

	private void OnEndNarrator()
	{
		_canSkip = false;
		GetComponent<AudioSource>().Stop();
		
		BlackImage.CrossFadeAlpha(1f, 1f, false);
		Invoke("HideBlackImage", 1.1f);
		
		LeanTween.cancel(SkipButtonGroup.gameObject);
		Helpers.FadeOutCanvasGroup(SkipButtonGroup.gameObject, SkipButtonGroup, 0.25f, true);
		SkipButtonGroup.transform.GetComponent<UIButton>().Disable();
	}

	private void HideBlackImage()
	{
		BlackImage.CrossFadeAlpha(0, 1f, false);
		// Leaves the black image catching raycasts while it fades out before CloseIntro.
		BlackImage.GetComponent<CanvasGroup>().blocksRaycasts = true;
		Image.gameObject.SetActive(false);
		AText.gameObject.SetActive(false);
		Shadow.gameObject.SetActive(false);

		Invoke("CloseIntro", 1.1f);
	}

	private void CloseIntro()
	{
		transform.parent.SetParent(null);

		EventData eventData = new EventData("OnIntroCompleteEvent");
		GameManager.Instance.EventManager.CallOnIntroCompleteEvent(eventData);

		Destroy(gameObject, 0.1f);
		MusicManager.PlayMapTrack();

		GameObject.Find("UICanvas").GetComponent<Canvas>().pixelPerfect = true;
	}
}
