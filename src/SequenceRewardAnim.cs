/*
 * Shows one sequence reward. ShowAnim looks up the icon and label, sets the sprite for the prize
 * type and a '+amount' label, then starts a coroutine. The coroutine fades and scales the popup in
 * over 0.25 s, credits the resource, lets the icon drift up, and removes the popup about 3.25 s
 * after it started.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class SequenceRewardAnim : MonoBehaviour
{
	public List<Sprite> IconsSprites;

    public Image			Icon { get; set; }
    public Text 			Text { get; set; }



	void Start()
	{
	}

	public void ShowAnim(int prizeType, int prizeAmount)
	{
		Icon = transform.Find("Icon").GetComponent<Image>();	
        Text = Icon.transform.Find("Text").GetComponent<Text>();


		Icon.sprite = IconsSprites[prizeType];
		Text.text = "+" + prizeAmount;
		StartCoroutine(AnimationCoroutine(prizeType, prizeAmount));
	}

	protected IEnumerator AnimationCoroutine(int prizeType, int prizeAmount)
	{
		
		CanvasGroup group = transform.GetComponent<CanvasGroup>();		
		group.alpha = 0;
		transform.localScale = new Vector3(0, 0, 1);
		StartCoroutine(Helpers.FadeInCanvasGroup(group, 0.25f));
		LeanTween.scale(gameObject, new Vector3(1, 1, 1), 0.25f);
		yield return new WaitForSeconds(0.25f);

		GameObject currentModel = Icon.gameObject;
		Vector3 pos = Icon.transform.localPosition;
		LeanTween.moveLocalY(currentModel, pos.y + 100, 3.3f);

		// The amount sent with the event is the new collected total for that resource, not the
		// amount just added.
		Singleton<GameManager>.Instance.Player.MatchBoardData.CollectedResources[(ResourceType)prizeType] += prizeAmount;
		EventData eventData = new EventData("OnResourceCollectedEvent");
		eventData.Data["type"] = prizeType;
		eventData.Data["amount"] = (int)Singleton<GameManager>.Instance.Player.MatchBoardData.CollectedResources[(ResourceType)prizeType];
		Singleton<GameManager>.Instance.EventManager.CallOnResourceCollectedEvent(eventData);


		// The popup stays visible for 2.5 s, then runs a 0.5 s fade that matches the destroy
		// delay.
		yield return new WaitForSeconds(2.5f);
		StartCoroutine(Helpers.FadeOutCanvasGroup(group, 0.5f));
        Destroy(gameObject, 0.5f);
	}
}
