using UnityEngine;

/// <summary>
/// Tutorial arrow: its "Image" child points down at the target by default and bounces towards it
/// while shown. The SetFrom... calls turn it to come from another side.
/// </summary>
public class ArrowScript : MonoBehaviour
{
    private const float SHOW_HIDE_SPEED = 0.5f;
    private const float BOUNCE_TIME = 0.5f;

    /// <summary>
    /// In the local units of the arrow: pixels for a UI arrow.
    /// </summary>
    public float BounceDistance = 20f;

    private Transform _image;
    private Vector3 _imageStart;
    private Vector3 _direction = Vector3.down;
    private float _alpha;

    private void Awake()
    {
        _image = transform.Find("Image");
        _imageStart = _image.localPosition;
        SetAlpha(0f);
    }

    public void SetFromBottomToTop()
    {
        SetDirection(Vector3.up, 180f);
    }

    public void SetFromLeftToRight()
    {
        SetDirection(new Vector3(1f, 0f, 0f), 90f);
    }

    public void SetFromRightToLeft()
    {
        SetDirection(Vector3.left, -90f);
    }

    private void SetDirection(Vector3 direction, float angle)
    {
        _direction = direction;
        _image.localRotation = Quaternion.Euler(0f, 0f, angle);
    }

    public void ShowArrow()
    {
        gameObject.SetActive(true);
        LeanTween.cancel(gameObject);
        LeanTween.value(gameObject, _alpha, 1f, SHOW_HIDE_SPEED).setOnUpdate((float val) =>
        {
            SetAlpha(val);
        });

        LeanTween.cancel(_image.gameObject);
        _image.localPosition = _imageStart;
        LeanTween.moveLocal(_image.gameObject, _imageStart + _direction * BounceDistance, BOUNCE_TIME).setEase(LeanTweenType.easeInOutSine).setLoopPingPong();
    }

    /// <summary>
    /// Fades out in 0.5 s and then deactivates the arrow; ShowArrow brings it back.
    /// </summary>
    public void HideArrow()
    {
        LeanTween.cancel(gameObject);
        LeanTween.value(gameObject, _alpha, 0f, SHOW_HIDE_SPEED).setOnUpdate((float val) =>
        {
            SetAlpha(val);
        }).setOnComplete(() =>
        {
            LeanTween.cancel(_image.gameObject);
            gameObject.SetActive(false);
        });
    }

    private void SetAlpha(float alpha)
    {
        _alpha = alpha;
        Helpers.SetAlpha(_image.gameObject, alpha);
    }
}
