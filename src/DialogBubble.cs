/*
 * A dialog speech bubble that fades its background and canvas group together and records whether
 * it is meant to be visible. m_isShowing changes as soon as a fade starts, not when it ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DialogBubble : MonoBehaviour
{
	public const float CHANGE_BUBBLE_SPEED = 0.3f;
	public CanvasGroup m_canvasGroup;
	public GameObject m_Back;
	public Text m_Text;

	protected bool m_isShowing;

	public void InitBubble()
	{
		Helpers.SetAlpha(m_Back, 0);
		m_canvasGroup.alpha = 0;
		m_isShowing = false;
	}

	public void HideBubbleForce()
	{
		LeanTween.cancel(m_Back);
		Helpers.SetAlpha(m_Back, 0);
		m_canvasGroup.alpha = 0;
		m_isShowing = false;
	}

	public void HideBubble()
	{
		LeanTween.cancel(m_Back);
		LeanTween.alpha(m_Back, 0, CHANGE_BUBBLE_SPEED);
		Helpers.FadeOutCanvasGroup(m_Back, m_canvasGroup, CHANGE_BUBBLE_SPEED, true);
		m_isShowing = false;
	}

	public void ShowBubble()
	{
		LeanTween.cancel(m_Back);
		LeanTween.alpha(m_Back, 1, CHANGE_BUBBLE_SPEED);
		Helpers.FadeInCanvasGroup(m_Back, m_canvasGroup, CHANGE_BUBBLE_SPEED, true);
		m_isShowing = true;
	}

	/// <summary>
	/// When a bubble is already shown, it fades out and waits one fade time so the text changes
	/// while hidden; the final wait lets callers yield until the fade-in ends.
	/// </summary>
	public IEnumerator ShowText(string text)
	{
		if (m_isShowing == true)
		{
			HideBubble();
			yield return new WaitForSeconds(CHANGE_BUBBLE_SPEED);
		}

		m_Text.text = text;

		ShowBubble();

		yield return new WaitForSeconds(CHANGE_BUBBLE_SPEED);
    }

	public bool IsShowing()
	{
		return m_isShowing;
	}

	public void Flip()
	{
		transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y, 1);
		m_Text.transform.localScale = new Vector3(-m_Text.transform.localScale.x, m_Text.transform.localScale.y, 1);
	}

	void Start()
	{

	}

	void Update()
	{
	}
}
