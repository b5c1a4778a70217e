/*
 * Names itself, grows from zero scale and fades in while its sound plays, then after 2.5 s fades
 * out over 0.5 s and destroys itself at 0.6 s, once the fade has finished.
 */
using UnityEngine;

public class PhoenixFeatherEffect : MonoBehaviour
{
	public CanvasGroup Group;

	private void Start()
	{
		name = "PhoenixFeatherEffect";

		transform.localScale = new Vector3(0, 0, 1);

		LeanTween.scale(gameObject.gameObject, new Vector3(1, 1, 1), 0.5f);
		Group.alpha = 0;
		Helpers.FadeInCanvasGroup(gameObject, Group, 0.4f, false);

		Invoke("HideEffect", 2.5f);

		MusicManager.playSound("phoenix_feather_use");
	}

	private void HideEffect()
	{
		Helpers.FadeOutCanvasGroup(gameObject, Group, 0.5f, false);
		Destroy(gameObject.gameObject, 0.6f);
	}
}
