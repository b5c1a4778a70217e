/*
 * Raises OnMatchSwapEvent with a main and a secondary chip type after each player-made match that
 * the board has not already handled. The main type comes from the chip at lastCell, or from the
 * first removed chip if none is there. The secondary type is the first different type among the
 * removed chips, or -1 when all are the same. A removal of more than three chips at BoardPos.Zero
 * is held back and paired with the next match instead of being reported alone.
 */
using System.Collections.Generic;

public class SignalsStrategy : IBoardStrategy
{
    /// <summary>
    /// -1 means nothing is pending; any other value is the chip type of a large removal at
    /// BoardPos.Zero that waits for the next match.
    /// </summary>
    private int _firstGlowPieceSequenceType;

    public SignalsStrategy()
    {
        _firstGlowPieceSequenceType = -1;
    }

    public void OnUnInit()
    {
    }

    public void OnInit(MatchBoard board)
    {
    }

    public void OnMatch(MatchBoard board, RefreshType type, BoardPos lastCell, List<Cell> aDellCell)
    {
        if ((type == RefreshType.RT_Humman) && (aDellCell.Count > 0) && (!board.MatchHandled))
        {
            int mainChipType = aDellCell[0].ChipType;
            int secondaryChipType = -1;
            foreach (Cell cell in aDellCell)
            {
                if (cell.BoardPos == lastCell)
                {
                    mainChipType = cell.ChipType;
                }
            }
            foreach (Cell cell in aDellCell)
            {
                if (cell.ChipType != mainChipType)
                {
                    secondaryChipType = cell.ChipType;
                    break;
                }
            }
            // Example: a 4-chip removal at Zero stores its type. A following 3-chip match of type
            // 2 then reports (2, stored), while a following larger match elsewhere reports
            // (stored, its first chip's type). Either way the pending type is reset.
            if (aDellCell.Count > 3) 
            {
                if (lastCell == BoardPos.Zero)
                {
                    _firstGlowPieceSequenceType = aDellCell[0].ChipType;
                }
                else
                {
                    if (_firstGlowPieceSequenceType == -1)
                    {
                        CallOnMatchSwapEvent(mainChipType, secondaryChipType);
                    }
                    else
                    {
                        CallOnMatchSwapEvent(_firstGlowPieceSequenceType, aDellCell[0].ChipType);
                    }
                    _firstGlowPieceSequenceType = -1;
                }
            }
            else
            {
                if (_firstGlowPieceSequenceType != -1)
                {
                    secondaryChipType = _firstGlowPieceSequenceType;
                    _firstGlowPieceSequenceType = -1;
                }
                CallOnMatchSwapEvent(mainChipType, secondaryChipType);
            }
        }
    }

    private void CallOnMatchSwapEvent(int type1, int type2)
    {
        EventData ed = new EventData("OnMatchSwapEvent");
        ed.Data["typeA"] = type1;
        ed.Data["typeB"] = type2;
        Singleton<GameManager>.Instance.EventManager.CallOnMatchSwapEvent(ed);
    }

    public void Update(MatchBoard board, float dt)
    {
    }

    public void OnSetValue(MatchBoard board, BoardValueType type, int id, float value, BoardPos boardPos)
    {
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
}
