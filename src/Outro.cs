/*
 * Plays a three-page closing story. Each OK click advances a counter that swaps the localized text
 * with a fade and plays the voice clip keyed by the same id. The third click hides the outro and
 * asks for the final confirm window. Play has to run first, because it creates the dimming shadow,
 * slides the map menu away, starts the music and shows the first page.
 */
using UnityEngine;
using UnityEngine.UI;

public class Outro : MonoBehaviour 
{
	public CanvasGroup Group_0 = null;
	public CanvasGroup Group_1 = null;
	public CanvasGroup Group_text = null;
	public Text AText = null;
	public GameObject ShadowPrefab = null;
	public GameObject Shadow { get; set; }
	private int _state = 0;
	public AudioSource ASource;

	public void Play()
	{
		ShowShadow();
		GameObject obj = Singleton<GameManager>.Instance.GameFlow.GetFormFromID(UIConsts.FORM_ID.MAP_MAIN_MENU);
		obj.GetComponent<MapMainMenuWindowUIController>().SlideUp(0.5f);

		_state = 0;
		MusicManager.PlayTrack("Track_9", 2.0f);
		ASource.volume = Singleton<GameManager>.Instance.Settings.User.VoiceVolume;
		// Music is only turned down to the intro level; it is never raised when the player already
		// has it quieter.
		if (MapConsts.INTRO_MUSIC_VOLUME < Singleton<GameManager>.Instance.Settings.User.MusicVolume)
		{
			MusicManager.setMusicVolume(MapConsts.INTRO_MUSIC_VOLUME, 1.0f);
		}
		Group_text.alpha = 1.0f;
		Group_0.alpha = 1.0f;
		Group_1.alpha = 0.0f;
		AText.text = Localer.GetText("outro_0");
		LeanTween.delayedCall(AText.gameObject, 0.5f, () => 
		{
			ASource.clip = MusicManager.GetSound("outro_0");
			ASource.Play();
		});
		
	}

	private void ChangeVolumeForce()
	{
		MusicManager.setMusicVolume(MapConsts.INTRO_MUSIC_VOLUME, 0.0f);
	}
	

	private void ChangeText(string id)
	{
		GameObject obj = AText.gameObject;
		// Cancelling first also drops a delayed swap still pending from an earlier click, so quick
		// clicks do not stack text changes.
		LeanTween.cancel(obj);
		float timer = 0.5f;
		// Scaling by the current alpha keeps half-faded text from waiting the full time; at alpha
		// 0.4 the fade-out lasts 0.2 s.
		timer *= Group_text.alpha;
		Helpers.FadeOutCanvasGroup(obj, Group_text, timer);
		LeanTween.delayedCall(obj, timer, () => 
		{
			LeanTween.cancel(obj);
			AText.text = Localer.GetText(id);
			Helpers.FadeInCanvasGroup(obj, Group_text, 0.5f);
			ASource.clip = MusicManager.GetSound(id);
			ASource.Play();
		});
	}

	public void ButtonOkOnClick()
	{
		_state ++;
		if (_state == 3)
		{
			Close();
		}
		else if (_state == 1)
		{
			Helpers.FadeInCanvasGroup(Group_1.gameObject, Group_1, 1.0f);
			ChangeText("outro_1");
		}
		else if (_state == 2)
		{
			ChangeText("outro_2");
		}
	}

	private void Close()
	{
		OutroUIController outro = transform.parent.GetComponent<OutroUIController>();
		outro.Hide();

		EventData eventData = new EventData("OnOpenFormNeededEvent");
		eventData.Data["form"] = UIConsts.FORM_ID.CONFIRM_WINDOW;

		// The type of the confirm window depends on whether every badge has been collected.
		if (!Singleton<GameManager>.Instance.Player.IsAllBadgesCollected())
		{
			eventData.Data["type"] = "final_not_200";
		}
		else
		{
			eventData.Data["type"] = "final_200";
		}
		
		eventData.Data["parameter"] = string.Empty;
		eventData.Data["shadow"] = Shadow;
		Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(eventData);
	}

	private void ShowShadow()
	{
		Transform par = transform.parent.parent;

		Shadow = (GameObject)Instantiate(ShadowPrefab);
		Shadow.name = "outro_shadow";
		Shadow.transform.SetParent(par, false);
		// As last sibling under the grandparent, the shadow draws over the other children there.
		// Close passes it on to the confirm window.
		Shadow.transform.SetAsLastSibling();
		Shadow.transform.localScale = Vector3.one;
		CanvasGroup cg = Shadow.GetComponent<CanvasGroup>();
		cg.alpha = 0.0f;
		Helpers.FadeInCanvasGroup(Shadow, cg, 0.5f);
	}
}
