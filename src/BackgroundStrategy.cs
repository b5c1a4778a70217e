/*
 * Places a level background sprite behind the match board and slides it as the camera moves across
 * the board. OnInit picks the sprite, either from the level-number ranges in map data or a fixed
 * cave sprite, and may scale it to the board. It then precomputes two ranges: the first and last
 * cell indices, and the background positions that match a camera centred on each. OnSetValue later
 * maps a camera target cell onto that position range. On a first load OnInit also fades out a copy
 * of the background while board input is paused, and Update keeps that copy aligned until it is
 * destroyed.
 */
using UnityEngine;

public class BackgroundStrategy : IBoardStrategy
{
    private GameObject _boardGameObject;
    private GameObject _backgroundObject;
    private GameObject _fieldFader;
    /// <summary>
    /// Background size in sprite pixels, multiplied by the fit scale when one is applied.
    /// </summary>
    private Vector2 _backSize;
    /// <summary>
    /// Stores the background position for the first cell in x and y and for the last cell in width
    /// and height, in hundredths of a world unit; it holds two endpoints, not an extent.
    /// </summary>
    private Rect _backLevelRect;
    /// <summary>
    /// Holds the first cell index in x and y and the last column and row index in width and height.
    /// </summary>
    private Rect _centersRect;
    /// <summary>
    /// When true, the cave fit-scaling and the opening fade are skipped.
    /// </summary>
    private bool _reloaded;

    public BackgroundStrategy(GameObject boardObject, bool reload)
    {
        _boardGameObject = boardObject;
        _backgroundObject = null;
        _reloaded = reload;
    }

    public void OnUnInit()
    {
        Object.Destroy(_backgroundObject);
        _backgroundObject = null;
    }

    public void OnInit(MatchBoard board)
    {
        float scale = 1f;
        if (board.MatchBoardData.LevelType != LevelType.Cave)
        {
            string name = string.Empty;
            int number = GameManager.Instance.Player.CurrentLevelNumber;

            // The first range whose inclusive bounds PointA..PointB contain the current level
            // number supplies the sprite id; e.g. level 12 with ranges 1–10 and 11–20 takes the
            // second.
            foreach (MapLevelsBackData data in GameManager.Instance.GameData.XMLmapData.BacksData)
            {
                if (number >= data.PointA && number <= data.PointB)
                {
                    name = data.BackId;
                    break;
                }
            }

            _backgroundObject = MatchAnimFabrik.InstantiateBackground(name, _boardGameObject);
        }
        else
        {
            _backgroundObject = MatchAnimFabrik.InstantiateBackground("CaveBackground", _boardGameObject);
        }
        
        // The sprite rect's max corner is used as its size in pixels.
        Rect texture_size = _backgroundObject.GetComponent<SpriteRenderer>().sprite.rect;
        _backSize = new Vector2(texture_size.xMax, texture_size.yMax);

        // Fit scaling applies to a cave on first load, or to level type 0 on level numbers up to
        // 2.
        if ((board.MatchBoardData.LevelType == LevelType.Cave && !_reloaded) || (board.MatchBoardData.LevelType == 0 && GameManager.Instance.Player.CurrentLevelNumber <= 2))
        {
            Vector2 size = board.BoardSize;
            size.x *= MatchConsts.CELL_SIZE.x;
            size.y *= MatchConsts.CELL_SIZE.y;

            // Takes the larger ratio so the background covers the board in both directions, then
            // caps it at 1 so it is never enlarged; e.g. a 600x900 board over a 1200x1200 sprite
            // gives max(0.5, 0.75) = 0.75.
            scale = Mathf.Max(size.x / _backSize.x, size.y / _backSize.y);
            scale = Mathf.Min(scale, 1);
            _backgroundObject.transform.localScale = new Vector3(scale, scale);
            _backSize *= scale;
        }

        _centersRect = new Rect(0f, 0f, board.BoardSize.x - 1, board.BoardSize.y - 1);
        // Cell world positions are multiplied by 100 to work in the same units as the sprite size;
        // OnSetValue divides by 100 again.
        Vector2 point1 = board.GetCell((int)_centersRect.x, (int)_centersRect.y).transform.position * 100f;
        Vector2 point2 = board.GetCell((int)_centersRect.width, (int)_centersRect.height).transform.position * 100f;

        // Each endpoint is the cell position offset by half the design resolution, with the end
        // also shifted back by the background size, so the range depends on both the board and the
        // sprite size.
        _backLevelRect = new Rect(point1.x - UIConsts.DESIGN_RESOLUTION.x / 2f, point1.y + UIConsts.DESIGN_RESOLUTION.y / 2f, point2.x + UIConsts.DESIGN_RESOLUTION.x / 2f - _backSize.x, point2.y - UIConsts.DESIGN_RESOLUTION.y / 2f + _backSize.y);

        if (!_reloaded)
        {
            // The copy starts as a duplicate of the background on the under-UI effects layer; it
            // waits 1 second, fades to alpha 0 over 0.5 seconds and then destroys itself.
            _fieldFader = Object.Instantiate(_backgroundObject);
            _fieldFader.transform.SetParent(_backgroundObject.transform.parent);

            SpriteRenderer renderer = _fieldFader.GetComponent<SpriteRenderer>();
            renderer.sortingLayerName = Consts.SORTING_LAYER_UNDERUIEFFECTS;

            // Input stays paused until the fade's completion callback clears it, so the board
            // can't be played during the fade.
            board.PauseType = BoardPauseType.BPT_Input;

            LeanTween.alpha(_fieldFader, 0.0f, 0.5f).setDestroyOnComplete(true).setDelay(1f).setOnComplete(() => 
            {
                // Clearing the field stops Update from touching the destroyed copy.
                _fieldFader = null;
                board.PauseType = BoardPauseType.BPT_None;
            });
        }
    }

    public void OnMatch(MatchBoard board, RefreshType type, BoardPos lastCell, System.Collections.Generic.List<Cell> aDellCell) {}

    public void Update(MatchBoard board, float dt) 
    {
        // Copies the background's position and scale so the fading copy follows any camera tween
        // that starts during the fade.
        if (_fieldFader != null)
        {
            _fieldFader.transform.localPosition = _backgroundObject.transform.localPosition;
            _fieldFader.transform.localScale = _backgroundObject.transform.localScale;
        }
    }

    public void OnSetValue(MatchBoard board, BoardValueType type, int id, float value, BoardPos boardPos)
    {
        // Only camera moves are handled: the target cell is clamped to the board's cell range,
        // turned into a 0–1 fraction per axis and used to interpolate between the endpoints in
        // _backLevelRect; e.g. with 9 columns the range is 0..8, so column 4 gives 0.5 and the
        // background moves halfway.
        if (type == BoardValueType.BVT_CameraMoves)
        {
            boardPos.x = Mathf.Max(boardPos.x, (int)_centersRect.x);
            boardPos.y = Mathf.Max(boardPos.y, (int)_centersRect.y);
            boardPos.x = Mathf.Min(boardPos.x, (int)_centersRect.width);
            boardPos.y = Mathf.Min(boardPos.y, (int)_centersRect.height);

            Vector2 maxDiff = new Vector2(_centersRect.width - _centersRect.x, _centersRect.height - _centersRect.y);

            if (maxDiff == Vector2.zero)
            {
                maxDiff = new Vector2(_centersRect.width, _centersRect.height);
            }

            Vector2 percent = new Vector2((boardPos.x - _centersRect.x) / maxDiff.x, (boardPos.y - _centersRect.y) / maxDiff.y);

            Vector2 pmove = new Vector2(_backLevelRect.x + (_backLevelRect.width - _backLevelRect.x) * percent.x, _backLevelRect.y + (_backLevelRect.height - _backLevelRect.y) * percent.y);
            // Back from hundredths to world units, matching the scaling used in OnInit.
            pmove /= 100f;

            // An id of 1 tweens over value seconds with ease-in-out; any other id moves the
            // background at once.
            if (id == 1)
            {
                LeanTween.move(_backgroundObject, pmove, value).setEase(LeanTweenType.easeInOutSine);
            }
            else
            {
                _backgroundObject.transform.localPosition = pmove;
            }
        }
    }

    public void OnLevelComplete(MatchBoard board) {}
}
