/*
 * A level point on the map that combines its saved state with a blocked flag to choose its sprite,
 * collider and stars, and turns a press and release into an open-form event. InitPoint must run
 * first: it records the id, type and map and captures the scale that AppearPoint grows back to.
 * SetState, SetBlocked and SetStarsCount each redraw through UpdateView. A click counts only when
 * CanBeClicked holds both on press and on release.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A level point on the map. Shows its state, stars and badge, and a click opens the play window
/// that fits its type ("simple", "cave", "challenge").
/// </summary>
public class MapPoint : MonoBehaviour
{
    private const float APPEAR_TIME = 0.5f;

    public SpriteRenderer Back;
    // Indexed by MapPointState: blocked, active, completed.
    public List<Sprite> StateSprites;
    // Shown on a won point, with the sprite of its stars: indexed by the stars won, 0 to 3.
    public SpriteRenderer Stars;
    public List<Sprite> StarsSprites;
    public GameObject Badge;
    public PolygonCollider2D PolygonCollider;
    public AudioClip ClickSound;

    private string _id = string.Empty;
    private string _type = string.Empty;
    private MapScript _map;
    private int _state;
    private int _starsCount;
    private bool _blocked;
    private bool _disabled;
    private bool _pressed;
    private Vector3 _scale;

    public void InitPoint(string id, string prevId, string type, MapScript map)
    {
        _id = id;
        _type = type;
        _map = map;
        // AppearPoint tweens to this scale, so calling it before InitPoint would grow the point to
        // a zero scale.
        _scale = transform.localScale;
        _disabled = false;
        _pressed = false;
    }

    public int GetPointState()
    {
        return _state;
    }

    /// <summary>
    /// A blocked point (behind a closed gate or a locked obstacle) looks and acts as MPS_BLOCKED
    /// whatever its saved state.
    /// </summary>
    public void SetState(int state, bool blocked)
    {
        _state = state;
        _blocked = blocked;
        UpdateView();
    }

    public bool IsBlocked()
    {
        return _blocked;
    }

    public void SetBlocked(bool blocked)
    {
        _blocked = blocked;
        UpdateView();
    }

    public void UnblockPoint()
    {
        SetBlocked(false);
    }

    public void SetStarsCount(int count)
    {
        _starsCount = count;
        UpdateView();
    }

    public void UpdateBadge()
    {
        MapPointData data = null;
        // A point with no saved data shows no badge.
        Singleton<GameManager>.Instance.Settings.User.MapPointsData.TryGetValue(_id, out data);
        Badge.SetActive(data != null && data.Badge);
    }

    public void AppearPoint()
    {
        gameObject.SetActive(true);
        // Starts at zero scale; easeOutBack overshoots slightly before settling at the stored
        // scale.
        transform.localScale = Vector3.zero;
        LeanTween.scale(gameObject, _scale, APPEAR_TIME).setEase(LeanTweenType.easeOutBack);
    }

    public void DisableTemporary()
    {
        _disabled = true;
        // Clearing the press means a press made before disabling cannot complete a click on
        // release.
        _pressed = false;
    }

    public void EnableTemporary()
    {
        _disabled = false;
    }

    private int GetViewState()
    {
        // Blocked overrides the saved state: state 2 with blocked set shows as MPS_BLOCKED (0).
        return _blocked ? (int)MapPointState.MPS_BLOCKED : _state;
    }

    private void UpdateView()
    {
        int viewState = GetViewState();
        // The collider is off while blocked, so the point gets no mouse events.
        PolygonCollider.enabled = viewState != (int)MapPointState.MPS_BLOCKED;
        // A state beyond the sprite list keeps the previous sprite.
        if (viewState < StateSprites.Count)
        {
            Back.sprite = StateSprites[viewState];
        }

        // A level won only in relaxed mode keeps the relaxed look until it is won normally.
        MapPointData data = null;
        Singleton<GameManager>.Instance.Settings.User.MapPointsData.TryGetValue(_id, out data);
        // The relaxed look needs saved data; without data a completed point keeps its normal
        // completed sprite.
        if (viewState == (int)MapPointState.MPS_COMPLETED && data != null && !data.NormalModeEnded)
        {
            if (_type == "challenge")
            {
                Back.sprite = _map.RelaxedPointChallenge;
            }
            else if (_type == "cave")
            {
                Back.sprite = _map.RelaxedPointCave;
            }
            else
            {
                Back.sprite = _map.RelaxedPointNormal;
            }
        }

        // The stars sprite is still updated while hidden, so it is ready when the point is
        // completed.
        Stars.enabled = viewState == (int)MapPointState.MPS_COMPLETED;
        // A count outside the list, such as 4 with four sprites, keeps the last sprite set.
        if (_starsCount < StarsSprites.Count)
        {
            Stars.sprite = StarsSprites[_starsCount];
        }
    }

    private bool CanBeClicked()
    {
        return !_disabled && GetViewState() != (int)MapPointState.MPS_BLOCKED &&
               !Singleton<GameManager>.Instance.GameFlow.IsSomeWindow();
    }

    private void OnMouseDown()
    {
        // The press is recorded only if a click is allowed now; the release checks again, so a
        // window opened in between cancels the click.
        _pressed = CanBeClicked();
    }

    private void OnMouseUp()
    {
        if (!_pressed)
        {
            return;
        }
        _pressed = false;
        if (!CanBeClicked())
        {
            return;
        }
        if (ClickSound != null)
        {
            MusicManager.playSound(ClickSound);
        }
        // Only point "1" removes the map arrow.
        if (_id == "1")
        {
            _map.TryRemoveArrowFromPoint();
        }

        EventData eventData = new EventData("OnOpenFormNeededEvent");
        if (_type == "cave")
        {
            eventData.Data["form"] = UIConsts.FORM_ID.SPECIAL_PLAY_WINDOW;
        }
        else if (_type == "challenge")
        {
            eventData.Data["form"] = UIConsts.FORM_ID.CHALLENGE_PLAY_WINDOW;
        }
        else
        {
            eventData.Data["form"] = UIConsts.FORM_ID.PLAY_WINDOW;
        }
        // The id must be numeric; int.Parse throws a FormatException on any other id.
        eventData.Data["level"] = int.Parse(_id);
        eventData.Data["type"] = _type;
        eventData.Data["x"] = transform.position.x;
        eventData.Data["y"] = transform.position.y;
        Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(eventData);
    }
}
