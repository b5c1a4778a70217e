/*
 * Floats a container upward while fading it in, then fades it out and destroys this object.
 */
using UnityEngine;

public class PlusCommedationAnim : MonoBehaviour
{
	public GameObject AContainer;

	public void PlayAnimation() {

		LeanTween.moveLocalY (AContainer, 110f, 4.5f);

		CanvasGroup g = AContainer.GetComponent<CanvasGroup> ();
		g.alpha = 0;
		Helpers.FadeInCanvasGroup (AContainer, g, 0.2f, true);
		// Hide is invoked by name, so renaming it stops the fade-out and destruction.
		Invoke ("Hide", 3.3f);
	}

	private void Hide() {

		CanvasGroup g = AContainer.GetComponent<CanvasGroup> ();
		Helpers.FadeOutCanvasGroup(AContainer, g, 0.5f, false);

		Destroy(gameObject, 0.6f);

	}
}
