/*
 * Keeps window mode, resolution, UI canvas scaling and the camera viewport in line with the
 * player's settings. Start applies the saved fullscreen flag and raises a resolution event marked
 * "fromuser". ResetAspectRatio, subscribed only while the component is enabled, handles every such
 * event. Update raises an unmarked event whenever the fullscreen state or screen size differs from
 * the last recorded values, or when no canvas is found. With AspectRatio on, SetAutoSize fits the
 * viewport to the design aspect; otherwise the camera fills the screen with the design aspect
 * forced.
 */
using UnityEngine;
using UnityEngine.UI;

public class MatchCameraAutoSize : MonoBehaviour
{
    private Rect _fullRect = new Rect(0, 0, 1, 1);

    private bool _isFullScreen;
    private float _screenWidth;
    private float _screenHeight;

    private Camera _camera;

    private GameObject _uiCanvas;
    private float _presetAspectRatio;

    void Start()
    {
        // Design aspect ratio, width divided by height, used when the camera is forced to the full
        // rect.
        _presetAspectRatio = UIConsts.DESIGN_RESOLUTION.x / UIConsts.DESIGN_RESOLUTION.y;

        _camera = GetComponent<Camera>();
        _uiCanvas = GameObject.Find("/UICanvas");
        _isFullScreen = Singleton<GameManager>.Instance.Player.Fullscreen;
        Screen.fullScreen = _isFullScreen;
        _screenWidth = Screen.width;
        _screenHeight = Screen.height;

        EventData eventData = new EventData("OnScreenResolutionChanged");
        eventData.Data["fromuser"] = true;
        Singleton<GameManager>.Instance.EventManager.CallOnScreenResolutionChangedEvent(eventData);
    }

    private void OnEnable()
    {
        EventManager.OnScreenResolutionChangedEvent += ResetAspectRatio;
    }

    private void OnDisable()
    {
        EventManager.OnScreenResolutionChangedEvent -= ResetAspectRatio;
    }

    private void ResetAspectRatio(EventData eventData)
    {
        // Events that arrive before Start has found the camera are ignored.
        if (_camera == null)
        {
            return;
        }

        // The canvas is looked up again on every event instead of reusing the one found in Start;
        // with no canvas or no CanvasScaler, nothing is changed.
        _uiCanvas = GameObject.Find("/UICanvas");
        if (_uiCanvas == null)
        {
            return;
        }

        CanvasScaler canvasScaler = _uiCanvas.GetComponent<CanvasScaler>();
        if (canvasScaler == null)
        {
            return;
        }

        var userData = Singleton<GameManager>.Instance.Player;

        _isFullScreen = true;
        // A request from the user, or Start applying the saved mode, keeps the saved preference;
        // otherwise the current window mode is adopted and saved.
        if (eventData.Data.ContainsKey("fromuser"))
        {
            _isFullScreen = userData.Fullscreen;
        }
        else
        {
            _isFullScreen = Screen.fullScreen;
        }
        userData.Fullscreen = _isFullScreen;

        // Fullscreen takes the last entry of Screen.resolutions. Windowed mode uses the design
        // resolution. Both are stored in the player data before being applied.
        if (_isFullScreen)
        {
            userData.screenWidth = Screen.resolutions[Screen.resolutions.Length - 1].width;
            userData.screenHeight = Screen.resolutions[Screen.resolutions.Length - 1].height;
            Screen.SetResolution(userData.screenWidth, userData.screenHeight, _isFullScreen);
        }
        else
        {
            userData.screenWidth = (int)UIConsts.DESIGN_RESOLUTION.x;
            userData.screenHeight = (int)UIConsts.DESIGN_RESOLUTION.y;
            Screen.SetResolution(userData.screenWidth, userData.screenHeight, _isFullScreen);
        }

        // The recorded size is what Update compares with on later frames.
        _screenWidth = Screen.width;
        _screenHeight = Screen.height;

        if (userData.AspectRatio)
        {
            canvasScaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            canvasScaler.referenceResolution = UIConsts.DESIGN_RESOLUTION;
            canvasScaler.screenMatchMode = CanvasScaler.ScreenMatchMode.Expand;

            SetAutoSize(); // меняет смещение области вывода строго под разрешение монитора
        }
        else
        {
            canvasScaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            canvasScaler.screenMatchMode = CanvasScaler.ScreenMatchMode.MatchWidthOrHeight;
            // With matchWidthOrHeight at 1, the canvas scales by height only.
            canvasScaler.matchWidthOrHeight = 1.0f;

            _camera.rect = _fullRect;
            _camera.aspect = _presetAspectRatio;
        }

        if (Singleton<GameManager>.Instance.GameFlow.GetCurrentScene() == UIConsts.SCENE_ID.MATCH3
            || Singleton<GameManager>.Instance.GameFlow.GetCurrentScene() == UIConsts.SCENE_ID.MATCH3_CHALLANGE
            || Singleton<GameManager>.Instance.GameFlow.GetCurrentScene() == UIConsts.SCENE_ID.MAINMENU)
        {
            // Half the design height divided by 100 pixels per unit; a height of 1080 would give
            // 5.4.
            _camera.orthographicSize = UIConsts.DESIGN_RESOLUTION.y / 2.0f / 100f;
        }
    }

    void Update()
    {
        // An unmarked event makes the handler adopt the current Screen.fullScreen. While no canvas
        // exists, this fires every frame.
        if (_isFullScreen != Screen.fullScreen || (_screenWidth != Screen.width) || (_screenHeight != Screen.height) || (_uiCanvas == null)) // присылает эвенты даже в игре, если юзер что-то тыкает с размером окна ;P
        {
            EventData eventData = new EventData("OnScreenResolutionChanged");
            Singleton<GameManager>.Instance.EventManager.CallOnScreenResolutionChangedEvent(eventData);
        }        
    }

    /// <summary>
    /// Computes scale as screen aspect divided by design aspect. For design 16:9 (1.778) on a 4:3
    /// screen (1.333), scale is 0.75: full width, height 0.75 and y 0.125, which gives bars above
    /// and below. On a 21:9 screen (2.333), scale is 1.3125: width 0.762 and x 0.119, which gives
    /// bars at the sides.
    /// </summary>
    private void SetAutoSize()
    {
        float referenceWidth = UIConsts.DESIGN_RESOLUTION.x;
        float referenceHeight = UIConsts.DESIGN_RESOLUTION.y;

        float referenceScale = referenceWidth / referenceHeight;

        float screenWidth = Screen.width;
        float screenHeight = Screen.height;

        float screenScale = screenWidth / screenHeight;

        float scale = screenScale / referenceScale;

        if (scale < 1.0f)
        {
            Rect vpRect = _camera.rect;

            vpRect.width = 1.0f;
            vpRect.height = scale;
            vpRect.x = 0;
            vpRect.y = (1.0f - scale) / 2.0f;

            _camera.rect = vpRect;
        }
        else
        {
            float scalewidth = 1.0f / scale;

            Rect vpRect = _camera.rect;

            vpRect.width = scalewidth;
            vpRect.height = 1.0f;
            vpRect.x = (1.0f - scalewidth) / 2.0f;
            vpRect.y = 0;

            _camera.rect = vpRect;
        }

        if (Singleton<GameManager>.Instance.GameFlow.GetCurrentScene() == UIConsts.SCENE_ID.MATCH3
            || Singleton<GameManager>.Instance.GameFlow.GetCurrentScene() == UIConsts.SCENE_ID.MATCH3_CHALLANGE
            || Singleton<GameManager>.Instance.GameFlow.GetCurrentScene() == UIConsts.SCENE_ID.MAINMENU)
        {
            _camera.orthographicSize = UIConsts.DESIGN_RESOLUTION.y / 2.0f / 100f;
        }
    }
}
