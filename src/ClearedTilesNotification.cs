/*
 * Slides a notification banner down into view and back up, switching its content between
 * tiles-cleared and board-cleared. While hidden, the banner rests MOVE_OFFSET above its scene
 * position. A show event records the wanted type and runs ShowSequence. If the type differs from
 * the one shown, the sequence first hides the banner and swaps its icon and text, then shows it
 * for 4.5 s and hides it again. A hide event stops the sequence and slides the banner out.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ClearedTilesNotification : MonoBehaviour
{
    private const float MOVE_OFFSET = 200.0f;
    private const float HIDE_SHOW_TIME = 0.5f;

    public enum NotifyType
    {
        LevelTilesCleared,
        BoardCleared
    }

    public GameObject LevelTileIcon;
    public Text NotifyText;

    private Vector3 _startPosition;
    private Vector3 _endPosition;
    private NotifyType _currentNotifyType;
    private NotifyType _nextNotifyType;

	private void Start()
	{
        EventManager.OnShowLevelTilesClearedNotify += OnShowLevelTilesClearedNotify;
        EventManager.OnHideLevelTilesClearedNotify += OnHideLevelTilesClearedNotify;

        _startPosition = transform.localPosition;
        _endPosition = _startPosition + new Vector3(0.0f, MOVE_OFFSET, 0.0f);
	    // Starts hidden. Because the current type starts as LevelTilesCleared, the first show of
	    // that type skips the text change and keeps the scene's text.
	    transform.localPosition = _endPosition;
        _currentNotifyType = NotifyType.LevelTilesCleared;
	}

    private void OnDestroy()
    {
        EventManager.OnShowLevelTilesClearedNotify -= OnShowLevelTilesClearedNotify;
        EventManager.OnHideLevelTilesClearedNotify -= OnHideLevelTilesClearedNotify;
    }

    private void OnShowLevelTilesClearedNotify(EventData e)
    {
        _nextNotifyType = (NotifyType)e.Data["Type"];
        // Started by name so that StopCoroutine("ShowSequence") in the hide handler can stop it.
        StartCoroutine("ShowSequence");
    }

    private void OnHideLevelTilesClearedNotify(EventData e)
    {
        StopCoroutine("ShowSequence");
        HidePopup();
    }

    private void HidePopup()
    {
        LeanTween.cancel(gameObject);
        LeanTween.moveLocal(gameObject, _endPosition, HIDE_SHOW_TIME).setEase(LeanTweenType.easeInBack);
    }

    private IEnumerator ShowSequence()
    {
        LeanTween.cancel(gameObject);

        if (_currentNotifyType != _nextNotifyType)
        {
            HidePopup();

            // Waits for the hide tween to finish before changing content, so the swap happens
            // while the banner is hidden.
            yield return new WaitForSeconds(HIDE_SHOW_TIME);

            if (_nextNotifyType == NotifyType.BoardCleared)
            {
                LevelTileIcon.SetActive(false);
                NotifyText.text = Localer.GetText("BoardClearedNotify");
            }
            else
            {
                LevelTileIcon.SetActive(true);
                NotifyText.text = Localer.GetText("TilesClearedNotify");
            }

            _currentNotifyType = _nextNotifyType;            
        }

        LeanTween.moveLocal(gameObject, _startPosition, HIDE_SHOW_TIME).setEase(LeanTweenType.easeOutBack);

        yield return new WaitForSeconds( 4.5f );

        LeanTween.moveLocal(gameObject, _endPosition, HIDE_SHOW_TIME).setEase(LeanTweenType.easeInBack);
	}
}
