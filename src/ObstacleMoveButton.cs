/*
 * Places a button over an obstacle when a show event arrives and fades it in. On click it raises
 * an event carrying that obstacle's id. A hide event fades it out, parks it and deactivates it.
 * Once the last level win is triggered, show requests and clicks are ignored.
 */
using UnityEngine;
using UnityEngine.UI;

public class ObstacleMoveButton : MonoBehaviour
{
    private const float HIDE_SHOW_BUTTON_TIME = 0.2f;

    /// <summary>
    /// Parking spot one design-resolution height up, used before the first show and after each
    /// hide.
    /// </summary>
    private static Vector3 STARTING_POSITION = new Vector3(0, UIConsts.DESIGN_RESOLUTION.y);

    private Image _image;
    /// <summary>
    /// Id of the obstacle the button serves; -1 while hidden, which blocks clicks.
    /// </summary>
    private int _lastShownObstacleId;

    void Awake()
    {
        EventManager.OnShowObstacleMoveButtonEvent += OnShowObstacleMoveButtonEvent;
        EventManager.OnHideObstacleMoveButtonEvent += OnHideObstacleMoveButtonEvent;
    }

    void OnDestroy()
    {
        EventManager.OnShowObstacleMoveButtonEvent -= OnShowObstacleMoveButtonEvent;
        EventManager.OnHideObstacleMoveButtonEvent -= OnHideObstacleMoveButtonEvent;
    }

    private void OnShowObstacleMoveButtonEvent(EventData e)
    {
        if (Singleton<GameManager>.Instance.Player.LastLevelWinTrigger)
        {
            return;
        }

        gameObject.SetActive(true);
        Vector3 localPos = new Vector3((float)e.Data["x"], (float)e.Data["y"], 0f);
        _lastShownObstacleId = (int)e.Data["obstacleId"];
        
        // The x and y data are used as a world position, not a local one.
        transform.position = localPos;
        var color = _image.color;

        // Cancelling clears a pending hide, whose completion would otherwise park and deactivate
        // the button just shown.
        LeanTween.cancel(this.gameObject);
        LeanTween
            .value(gameObject, color.a, 1f, HIDE_SHOW_BUTTON_TIME)
            .setOnUpdate((float val) =>
            {
                color.a = val;
                _image.color = color;
            });
    }

    public void OnButtonClicked()
    {
        if (Singleton<GameManager>.Instance.Player.LastLevelWinTrigger)
        {
            return;
        }

        if (_lastShownObstacleId >= 0)
        {
            EventData data = new EventData("OnObstacleMoveButtonClickedEvent");
            data.Data["obstacleId"] = _lastShownObstacleId;
            Singleton<GameManager>.Instance.EventManager.CallOnObstacleMoveButtonClickedEvent(data);
        }
    }

    private void OnHideObstacleMoveButtonEvent(EventData e)
    {
        var color = _image.color;

        LeanTween.cancel(this.gameObject);
        LeanTween
            .value(gameObject, color.a, 0f, HIDE_SHOW_BUTTON_TIME)
            .setOnUpdate((float val) =>
            {
                color.a = val;
                _image.color = color;
            })
            .setOnComplete(() =>
            {
                transform.localPosition = STARTING_POSITION;
                gameObject.SetActive(false);
            });
        // Reset at once, not after the fade, so clicks during the fade-out are ignored.
        _lastShownObstacleId = -1;
    }

    /// <summary>
    /// Turns a top-left-origin, y-down position into centre-origin, y-up coordinates: (0, 0)
    /// becomes (-width / 2, height / 2) of the design resolution.
    /// </summary>
    private Vector3 TransformPositionFromScreenToLocalUI(Vector3 startPos)
    {
        startPos.y *= -1;
        startPos.x -= UIConsts.DESIGN_RESOLUTION.x / 2;
        startPos.y += UIConsts.DESIGN_RESOLUTION.y / 2;

        return startPos;
    }

    void Start()
    {
        transform.localPosition = STARTING_POSITION;
        // The show and hide handlers use _image, which is only assigned here.
        _image = GetComponent<Image>();
        var color = _image.color;
        color.a = 0f;
        _image.color = color;
        _lastShownObstacleId = -1;
    }
}
