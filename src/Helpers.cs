using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public static class Helpers
{
    /// <summary>
    /// Tweens the group's alpha from its current value to 1 as a tween of obj, so
    /// LeanTween.cancel(obj) stops it.
    /// </summary>
    public static void FadeInCanvasGroup(GameObject obj, CanvasGroup group, float time)
    {
        FadeCanvasGroup(obj, group, 1f, time);
    }

    /// <summary>
    /// As above; blocksRaycasts is given to the group at the start of the fade.
    /// </summary>
    public static void FadeInCanvasGroup(GameObject obj, CanvasGroup group, float time, bool blocksRaycasts)
    {
        group.blocksRaycasts = blocksRaycasts;
        FadeCanvasGroup(obj, group, 1f, time);
    }

    public static void FadeOutCanvasGroup(GameObject obj, CanvasGroup group, float time)
    {
        FadeCanvasGroup(obj, group, 0f, time);
    }

    public static void FadeOutCanvasGroup(GameObject obj, CanvasGroup group, float time, bool blocksRaycasts)
    {
        group.blocksRaycasts = blocksRaycasts;
        FadeCanvasGroup(obj, group, 0f, time);
    }

    private static void FadeCanvasGroup(GameObject obj, CanvasGroup group, float to, float time)
    {
        LeanTween.value(obj, group.alpha, to, time).setOnUpdate((float val) =>
        {
            group.alpha = val;
        });
    }

    /// <summary>
    /// Coroutine form: raises the alpha by deltaTime / time each frame until it reaches 1.
    /// </summary>
    public static IEnumerator FadeInCanvasGroup(CanvasGroup group, float time)
    {
        while (group.alpha < 1f)
        {
            group.alpha = Mathf.Min(1f, group.alpha + Time.deltaTime / time);
            yield return null;
        }
    }

    public static IEnumerator FadeOutCanvasGroup(CanvasGroup group, float time)
    {
        while (group.alpha > 0f)
        {
            group.alpha = Mathf.Max(0f, group.alpha - Time.deltaTime / time);
            yield return null;
        }
    }

    /// <summary>
    /// Sets the alpha of the object's UI graphic, or of its sprite when it has no graphic.
    /// </summary>
    public static void SetAlpha(GameObject obj, float alpha)
    {
        Graphic graphic = obj.GetComponent<Graphic>();
        if (graphic != null)
        {
            Color color = graphic.color;
            color.a = alpha;
            graphic.color = color;
            return;
        }
        SpriteRenderer sprite = obj.GetComponent<SpriteRenderer>();
        if (sprite != null)
        {
            Color color = sprite.color;
            color.a = alpha;
            sprite.color = color;
        }
    }

    public static void SetImageAlpha(Image image, float alpha)
    {
        Color color = image.color;
        color.a = alpha;
        image.color = color;
    }
}
