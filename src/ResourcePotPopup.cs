/*
 * Shows a short item popup: an atlas sprite with a "+count" label that fades in and rises, after
 * which the whole group fades out and the object destroys itself. The label starts transparent so
 * the alpha tween can bring it in.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.UI;

public class ResourcePotPopup : MonoBehaviour
{
    public Text CounterText;
    public Image PotImage;



    void Start()
    {
        Color c = CounterText.color;
        c.a = 0.0f;
        CounterText.color = c;
    }

    public void StartAnimation(string itemName, int count)
    {
        // The item name is used directly as the atlas frame name, with ".png" appended.
        string spriteName = string.Format("{0}.png", itemName);

        Sprite s = Singleton<GameManager>.Instance.AtlasFramesCache.CreateSpriteFromAtlas(MatchConsts.ITEMS_ATLAS, spriteName);
        PotImage.sprite = s;
        PotImage.SetNativeSize();

        CounterText.text = string.Format("+{0}", count);

        StartCoroutine(StartPopupAnimationCoroutine());
    }

    IEnumerator StartPopupAnimationCoroutine()
    {

        LeanTween.textAlpha(CounterText.GetComponent<RectTransform>(), 1.0f, 0.5f);

        // The label rises to local y 50 over the same second that the coroutine waits below.
        LeanTween.moveLocalY(CounterText.gameObject, 50.0f, 1.0f).setEase(LeanTweenType.easeInOutSine);

        yield return new WaitForSeconds(1.0f);

        CanvasGroup canvasGroup = this.gameObject.GetComponent<CanvasGroup>();

        // Needs a CanvasGroup on this object. The group fades out over 0.5 s, and the object is
        // destroyed after 1.0 s, once the fade has finished.
        LeanTween.value(this.gameObject, 1.0f, 0.0f, 0.5f).setOnUpdate((float val) =>
        {
            canvasGroup.alpha = val;
        });

        Destroy(gameObject, 1.0f);
    }
}
