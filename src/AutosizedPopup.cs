using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Hover popup with one text, shown and hidden by fading its CanvasGroup. ShowPopup places it at
/// the pointer, on the side given by DirectionX/DirectionY (1 right/up, -1 left/down), moved further
/// by ExtraDX/ExtraDY. ScreenCoords means its canvas takes screen pixels as world positions;
/// otherwise the pointer goes through the canvas camera.
/// </summary>
public class AutosizedPopup : MonoBehaviour
{
    private const float SHOW_HIDE_SPEED = 0.2f;

    public Text AText;

    public int DirectionX = 1;
    public int DirectionY = 1;
    public float ExtraDX;
    public float ExtraDY;
    public bool ScreenCoords;

    private CanvasGroup Group
    {
        get { return GetComponent<CanvasGroup>(); }
    }

    public void SetText(string text)
    {
        AText.text = text;
    }

    public void ShowPopup()
    {
        PlaceAtPointer();
        FadeTo(1f);
    }

    public void HidePopup()
    {
        FadeTo(0f);
    }

    public void HidePopupForce()
    {
        LeanTween.cancel(gameObject);
        Group.alpha = 0f;
    }

    /// <summary>
    /// The fade time is proportional to the distance left, so a half-shown popup hides in half the
    /// time.
    /// </summary>
    private void FadeTo(float alpha)
    {
        CanvasGroup group = Group;
        LeanTween.cancel(gameObject);
        LeanTween.value(gameObject, group.alpha, alpha, SHOW_HIDE_SPEED * Mathf.Abs(alpha - group.alpha)).setOnUpdate((float val) =>
        {
            group.alpha = val;
        });
    }

    private void PlaceAtPointer()
    {
        Vector3 pos = Input.mousePosition;
        if (!ScreenCoords)
        {
            Camera cam = CanvasCamera();
            if (cam == null)
            {
                return;
            }
            pos = cam.ScreenToWorldPoint(pos);
        }
        RectTransform rect = transform as RectTransform;
        if (rect != null)
        {
            Vector3 scale = transform.lossyScale;
            pos.x += DirectionX * rect.sizeDelta.x * scale.x / 2f;
            pos.y += DirectionY * rect.sizeDelta.y * scale.y / 2f;
        }
        pos.x += ExtraDX;
        pos.y += ExtraDY;
        pos.z = transform.position.z;
        transform.position = pos;
    }

    private Camera CanvasCamera()
    {
        for (Transform t = transform; t != null; t = t.parent)
        {
            foreach (Canvas canvas in t.GetComponents<Canvas>())
            {
                if (canvas.worldCamera != null)
                {
                    return canvas.worldCamera;
                }
            }
        }
        return Camera.main;
    }
}
