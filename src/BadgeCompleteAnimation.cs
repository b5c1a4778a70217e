/*
 * Shows a count that rises to local Y 110 over 4.5 s after a 0.2 s fade-in; the fade-out starts at
 * 3.3 s, so the badge disappears while still rising.
 */
using UnityEngine;
using UnityEngine.UI;

public class BadgeCompleteAnimation : MonoBehaviour
{
	public GameObject AContainer;
	public Text AText;

	public void PlayAnimation(int count)
	{
		AText.text = count.ToString();

		LeanTween.moveLocalY(AContainer, 110f, 4.5f);

		CanvasGroup group = AContainer.GetComponent<CanvasGroup>();
		group.alpha = 0;
		Helpers.FadeInCanvasGroup(AContainer, group, 0.2f, true);

		Invoke("Hide", 3.3f);
	}

	private void Hide()
	{
		CanvasGroup group = AContainer.GetComponent<CanvasGroup>();
		Helpers.FadeOutCanvasGroup(AContainer, group, 0.5f, false);
	}
}
