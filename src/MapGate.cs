using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A gate on the map that blocks its level point until the player opens it. Resting the pointer on
/// a closed gate for 0.2 s shows the gate popup with the stars and badges it needs.
/// </summary>
public class MapGate : MonoBehaviour
{
    private const float OPEN_TIME = 2f;

    public SpriteRenderer Back;
    // Closed, then open.
    public List<Sprite> StateSprites;
    public PolygonCollider2D PolygonCollider;
    public AudioClip OpenClip;

    private MapGateData _gateData;
    private bool _canBeUnlocked;
    private bool _isShown;
    private bool _isOpened;
    private bool _disabled;
    private bool _isOver;
    private bool _popupVisible;
    private float _overTimer;

    public void OnInit(MapGateData gateData)
    {
        _gateData = gateData;
        _canBeUnlocked = false;
        _isOpened = false;
        _disabled = false;
        _isOver = false;
        _popupVisible = false;
        _overTimer = 0;
    }

    /// <summary>
    /// The level point this gate unblocks; empty when it unblocks none.
    /// </summary>
    public string GetPointId()
    {
        return _gateData.LevelId > 0 ? _gateData.LevelId.ToString() : string.Empty;
    }

    public void SetCanBeUnlocked(bool canBeUnlocked)
    {
        _canBeUnlocked = canBeUnlocked;
    }

    public void HideForce()
    {
        _isShown = false;
        PolygonCollider.enabled = false;
        Back.enabled = false;
    }

    public void ShowForce()
    {
        _isShown = true;
        _isOpened = false;
        PolygonCollider.enabled = true;
        SetLook(0);
    }

    public void OpenGateForce()
    {
        _isShown = true;
        _isOpened = true;
        PolygonCollider.enabled = false;
        SetLook(1);
    }

    public void OpenGate()
    {
        _isOpened = true;
        PolygonCollider.enabled = false;
        if (OpenClip != null)
        {
            MusicManager.playSound(OpenClip);
        }
        // The closed gate fades out, and the open one fades in.
        LeanTween.alpha(Back.gameObject, 0f, OPEN_TIME / 2f).setOnComplete(() =>
        {
            SetLook(1);
            Helpers.SetAlpha(Back.gameObject, 0f);
            LeanTween.alpha(Back.gameObject, 1f, OPEN_TIME / 2f);
        });
    }

    private void SetLook(int state)
    {
        Back.enabled = true;
        Back.sprite = StateSprites[state];
        Helpers.SetAlpha(Back.gameObject, 1f);
    }

    public void DisableTemporary()
    {
        _disabled = true;
        ClosePopup();
    }

    public void EnableTemporary()
    {
        _disabled = false;
    }

    private void ShowPopup()
    {
        EventData e = new EventData("OnShowGatePopupEvent");
        e.Data["gateData"] = _gateData;
        e.Data["gate"] = gameObject;
        e.Data["unlock"] = _canBeUnlocked;
        e.Data["x"] = transform.position.x;
        e.Data["y"] = transform.position.y;
        Singleton<GameManager>.Instance.EventManager.CallOnShowGatePopupEvent(e);
        _popupVisible = true;
    }

    private void ClosePopup()
    {
        if (_popupVisible)
        {
            EventData e = new EventData("OnShowGatePopupEvent");
            e.Data["hide"] = true;
            Singleton<GameManager>.Instance.EventManager.CallOnShowGatePopupEvent(e);
        }
        _overTimer = 0;
    }

    private void OnMouseEnter()
    {
        _isOver = true;
    }

    private void OnMouseExit()
    {
        _isOver = false;
        _overTimer = 0;
        // The popup stays while the pointer moves onto it.
        if (_popupVisible)
        {
            EventData e = new EventData("OnShowGatePopupEvent");
            e.Data["tryhide"] = true;
            Singleton<GameManager>.Instance.EventManager.CallOnShowGatePopupEvent(e);
        }
    }

    /// <summary>
    /// "tryhide" comes when the pointer leaves the popup: it closes unless the pointer is back on
    /// the gate. Without it the popup has been hidden.
    /// </summary>
    private void OnHideGatePopupEvent(EventData e)
    {
        if (!_popupVisible)
        {
            return;
        }
        if (e.Data.ContainsKey("tryhide"))
        {
            if (!_isOver)
            {
                ClosePopup();
            }
            return;
        }
        _popupVisible = false;
    }

    private void Update()
    {
        if (_isOver && _isShown && !_isOpened && !_disabled && !_popupVisible &&
            !EventSystem.current.IsPointerOverGameObject() &&
            !Singleton<GameManager>.Instance.GameFlow.IsSomeWindow())
        {
            _overTimer += Time.deltaTime;
            if (_overTimer >= 0.2f)
            {
                ShowPopup();
                _overTimer = 0;
            }
        }
    }

    private void Awake()
    {
        EventManager.OnHideGatePopupEvent += OnHideGatePopupEvent;
    }

    private void OnDestroy()
    {
        EventManager.OnHideGatePopupEvent -= OnHideGatePopupEvent;
    }
}
