/*
 * Runs the level-start sequence and reacts to reload and goal values. For a level with no saved
 * state, OnInit hides chips at once and, after 1.5 s (0 s on a reload), drops them in as falling
 * chips; 1 s after that, the board enters normal play. A restored level skips the animation and
 * enters normal play immediately. All timing comes from a ZActionWorker advanced in Update.
 */
using System.Collections.Generic;

using UnityEngine;

public class StartEndSequenceStrategy : IBoardStrategy
{
    private MatchBoard _board;
    private ZActionWorker _worker;
    /// <summary>
    /// Set by the constructor; a reloaded level starts its falling animation without the 1.5 s
    /// wait.
    /// </summary>
    private bool _reloaded;

    public StartEndSequenceStrategy(bool reloaded)
    {
        _reloaded = reloaded;
    }

    public void OnUnInit()
    {
    }

    public void OnInit(MatchBoard board)
    {
        _worker = new ZActionWorker();
        _board = board;
        float delay = _reloaded ? 0f : 1.5f;
        if (!Singleton<GameManager>.Instance.Player.IsCurrentLevelSaved())
        {
            SetChipsInvisible(false);
            _worker.AddParalelAction(new ExecuteAction(() =>
            {
                ShowChipsAsFalling();
            }, delay)).AddAction(new ExecuteAction(() =>
            {
                InitBoardAfterStart();
            }, 1f));
        }
        else
        {
            InitBoardAfterStart();
        }
    }

    private void InitBoardAfterStart()
    {
        // Keeps GBS_LevelTilesCleared if the restore already set it, so that state survives the
        // start sequence.
        if (_board.BoardState != GameBoardState.GBS_LevelTilesCleared)
        {
            _board.BoardState = GameBoardState.GBS_Normal;
        }
        // The no-more-moves check is switched on only now, after the start sequence, and the
        // removed-chip counter starts again from zero.
        _board.MatchCore.SetCheckNoMoreMove(true);
        _board.RemovedChipsCount = 0;
    }

    public void OnMatch(MatchBoard board, RefreshType type, BoardPos lastCell, List<Cell> aDellCell)
    {
    }

    public void Update(MatchBoard board, float dt)
    {
        _worker.UpdateActions(dt);
    }

    public void OnSetValue(MatchBoard board, BoardValueType type, int id, float value, BoardPos boardPos)
    {
        if (type == BoardValueType.BVT_AllLevelTilesCleared)
        {
            EventData ev = new EventData("OnShowGoalAchievedPopup");
            Singleton<GameManager>.Instance.EventManager.CallOnShowGoalAchievedPopup(ev);
        }
        if (type == BoardValueType.BVT_QuickReloadLevel)
        {
            // A quick reload fades the chips out over 0.25 s instead of hiding them at once.
            SetChipsInvisible(true);
        }
        if (type == BoardValueType.BVT_SaveLevel)
        {
        }
        else if (type == BoardValueType.BVT_RestoreLevel)
        {
        }
    }

    public void OnLevelComplete(MatchBoard board)
    {
    }

    /// <summary>
    /// Scans each column of the active rect, from row y-1 up to but not including w. Unlocked chips
    /// in area 0 get a falling NewCellAction, staggered 0.05 s per chip within a column, while
    /// every column starts at zero. Example: three chips in one column start at 0, 0.05 and 0.1 s.
    /// </summary>
    private void ShowChipsAsFalling()
    {
        Vector4 activeRect = _board.ActiveRect;
        for (int x = (int)activeRect.x; x < activeRect.z; x++)
        {
            float delay = 0f;
            for (int y = (int)activeRect.y - 1; y < activeRect.w; y++)
            {
                Cell cell = _board.GetCell(x, y);
                if ((cell != null) && cell.IsChip() && (!cell.Locked) && (cell.AreaIndex == 0))
                {
                    _board.AddParalelAction(new WaitAction(delay)).AddAction(new NewCellAction(_board, cell.ChipType, cell,
                        MatchConsts.NewCellOffset.y, true));
                    delay += 0.05f;
                }
            }
        }
    }

    /// <summary>
    /// Hides every unlocked chip, either by setting its sprite alpha to zero directly or, when
    /// animated, by tweening the alpha with LeanTween.
    /// </summary>
    private void SetChipsInvisible(bool animated = false)
    {
        for (int y = 0; y < _board.BoardSize.y; y++)
        {
            for (int x = 0; x < _board.BoardSize.x; x++)
            {
                Cell cell = _board.GetCell(x, y);
                if ((cell != null) && cell.IsChip() && (!cell.Locked))
                {
                    if (animated)
                    {
                        LeanTween.alpha(cell.ChipGameObject, 0, 0.25f);
                    }
                    else
                    {
                        SpriteRenderer rend = cell.ChipGameObject.GetComponent<SpriteRenderer>();
                        Color col = rend.color;
                        col.a = 0f;
                        rend.color = col;
                    }
                }
            }
        }
    }
}
