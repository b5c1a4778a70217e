/*
 * Floating counter label that fades in while rising, then fades the whole object out through its
 * CanvasGroup and destroys itself.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class HeartDockPlusPopup : MonoBehaviour
{
    public Text CounterText;

    void Start()
    {
        // The label starts transparent so the coroutine's alpha tween fades it in.
        var currentColor = CounterText.color;
        currentColor.a = 0f;
        CounterText.color = currentColor;
    }

    public void StartAnimation()
    {
        StartCoroutine(StartPopupAnimationCoroutine());
    }

    public void SetAmount(int amount)
    {
        if (amount > 0)
        {
            CounterText.text = string.Format("+{0}", amount);
        }
        else
        {
            CounterText.text = amount.ToString();
        }
    }

    private IEnumerator StartPopupAnimationCoroutine()
    {
        LeanTween.textAlpha(CounterText.GetComponent<RectTransform>(), 1f, 0.5f);
        LeanTween.moveLocalY(CounterText.gameObject, 20f, 2f);

        // The 2-second wait matches the rise, and the 0.5-second fade fits inside the 1-second
        // Destroy delay.
        yield return new WaitForSeconds(2f);

        var canvasGroup = gameObject.GetComponent<CanvasGroup>();
        LeanTween.value(gameObject, 1f, 0f, 0.5f).setOnUpdate(val => canvasGroup.alpha = val);
        Destroy(gameObject, 1f);
    }
}
