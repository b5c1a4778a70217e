/*
 * Makes level tiles shine periodically in normal levels and plays the screen effects for glow-chip
 * explosions. OnInit groups level-tile cells by area, and shining starts only after the
 * start-level animation event or a shine-tiles value unlocks it. Update then shines every tile of
 * the active area each time the timer passes a delay that grows with the number of tiles left
 * there. Taken tiles leave their group and the delay is recalculated. The event subscription made
 * in OnInit is removed in OnUnInit.
 */
using UnityEngine;
using System.Collections.Generic;

public class EffectsStrategy : IBoardStrategy {
    /// <summary>
    /// Level-tile cells keyed by area index; only areas that had at least one such tile get a key.
    /// </summary>
    private Dictionary<int, List<Cell>> _levelTiles;
    private bool _shineEnabled;
    private bool _shineUnlocked;
    private float _shineTimer;
    private float _shineDelay;
    private MatchBoard _board;

    public EffectsStrategy()
        : base() {
        _levelTiles = new Dictionary<int, List<Cell>>();
        _shineEnabled = false;
        _shineUnlocked = false;
        _shineTimer = 0;
    }

    public void OnUnInit() {
        EventManager.OnStartLevelAnimationFinishedEvent -= OnStartLevelAnimationFinishedEvent;
    }

    public void OnInit(MatchBoard board) {
        // The subscription is to a static event, so OnUnInit must run to release this instance.
        EventManager.OnStartLevelAnimationFinishedEvent += OnStartLevelAnimationFinishedEvent;
        _board = board;
        if (board.MatchBoardData.LevelType == MatchLevelType.MLS_Normal) {
            _shineEnabled = true;
            for (int j = 0; j < board.BoardSize.y; j++) {
                for (int i = 0; i < board.BoardSize.x; i++) {
                    var bufferCell = board.GetCell(i, j);
                    if (bufferCell && bufferCell.AreaIndex >= 0) {
                        if (bufferCell.TileType == TileType.TT_LevelTile) {
                            bufferCell.InitShineDelay(board.MatchBoardData.AreaData[bufferCell.AreaIndex]);
                            if (!_levelTiles.ContainsKey(bufferCell.AreaIndex)) {
                                _levelTiles.Add(bufferCell.AreaIndex, new List<Cell>());
                            }
                            _levelTiles[bufferCell.AreaIndex].Add(bufferCell);
                        }
                    }
                }
            }
        }
    }

    private void OnStartLevelAnimationFinishedEvent(EventData e) {
        if (_shineEnabled) {
            ShineLevelTiles();
        }        
    }

    public void OnMatch(MatchBoard board, RefreshType type, BoardPos lastCell, List<Cell> aDellCell) {
    }

    public void Update(MatchBoard board, float dt) {
        if (_shineEnabled && _shineUnlocked) {
            _shineTimer += Time.deltaTime;
            int index = board.MatchBoardData.ActiveArea;
            // All tiles of the active area shine together, then the timer restarts from zero.
            if (_shineTimer >= _shineDelay && _levelTiles.ContainsKey(index)) {
                foreach (var cell in _levelTiles[index]) {
                    cell.Shine();
                }
                _shineTimer = 0;
            }
        }
    }

    private void CalculateShineDelay() {
        int index = _board.MatchBoardData.ActiveArea;
        if (_levelTiles.ContainsKey(index)) {
            // Two seconds per remaining tile, at least 4. Example: 3 tiles give 6, and 1 tile
            // gives 4. With no group for the active area, the old delay is kept.
            _shineDelay = Mathf.Max(4, _levelTiles[index].Count * 2);
        }
    }

    private void ShineLevelTiles() {
        _shineUnlocked = true;
        CalculateShineDelay();
        // The timer starts at the delay so the first shine happens on the next Update.
        _shineTimer = _shineDelay;
    }

    public void OnSetValue(MatchBoard board, BoardValueType type, int id, float value, BoardPos boardPos) {
        if (type == BoardValueType.BVT_ShineLevelTiles) {
            ShineLevelTiles();
        } 
        if (type == BoardValueType.BVT_TileGet && _shineEnabled) {
            Cell cell = board.GetCell(boardPos);
            if (cell.AreaIndex >= 0 && _levelTiles.ContainsKey(cell.AreaIndex)) {
                _levelTiles[cell.AreaIndex].Remove(cell);
            }
            CalculateShineDelay();
        }

        if (type == BoardValueType.BVT_GlowChipExplosion) {
            // id 4 plays the bomb effect with a stronger wave and shake, and id 3 plays the
            // cross-bomb effect with weaker ones.
            if (id == 4) {
                Cell cell = board.GetCell(boardPos);
                MusicManager.playSound("bomb");
                GameObject go = MatchAnimFabrik.InstantiateBoardEffect("Bomb", cell.gameObject);
                // The effect object is destroyed one second after it is spawned.
                Object.Destroy(go, 1);
                Vector3 screenPos = cell.transform.position;
                screenPos = board.ConvertPositionFromLocalToScreenSpace(screenPos);
                // The wave effect needs screen coordinates, so the cell's position is converted
                // first.
                WaveExploPostProcessing.Get(Camera.main).StartIt((Vector2)screenPos, 0.03f);
                board.BoardShaker.ShakeBoard(0.03f, 0.3f);
            } else if (id == 3) {
                Cell cell = board.GetCell(boardPos);
                MusicManager.playSound("bomb");
                GameObject go = MatchAnimFabrik.InstantiateBoardEffect("CrossBomb", cell.gameObject);
                Object.Destroy(go, 1);
                Vector3 screenPos = cell.transform.position;
                screenPos = board.ConvertPositionFromLocalToScreenSpace(screenPos);
                WaveExploPostProcessing.Get(Camera.main).StartIt((Vector2)screenPos, 0.015f);
                board.BoardShaker.ShakeBoard(0.02f, 0.2f);
            }
        }

        if (type == BoardValueType.BVT_SaveLevel) {

        } else if (type == BoardValueType.BVT_RestoreLevel) {

        }
    }

    public void OnLevelComplete(MatchBoard board) {
    }
}
