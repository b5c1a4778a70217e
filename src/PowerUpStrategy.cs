/*
 * Handles power-up clicks and returns. A click spends one unit of the chosen power-up, and a
 * power-up that attaches to the cursor becomes the board's active power-up with a power-up mouse
 * state. OnInit and OnUnInit add and remove the click handler and must be paired. A UI click or
 * BVT_ReturnPowerUp puts an unused active power-up back: it refunds the unit, restores the
 * matching mouse state and raises the dropped event.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using Object = System.Object;
using Debug = UnityEngine.Debug;
using Hashtable = System.Collections.Hashtable;

public class PowerUpStrategy : IBoardStrategy
{
    MatchBoard _board;

    public PowerUpStrategy()
    {
    }

    public void OnUnInit()
    {
        EventManager.OnPowerUpClickedEvent -= OnPowerUpClickedEvent;
    }

    public void OnInit(MatchBoard board)
    {
        _board = board;

        EventManager.OnPowerUpClickedEvent += OnPowerUpClickedEvent;
    }

    void OnPowerUpClickedEvent(EventData e)
    {
        // The type arrives boxed in the event data, so it is unboxed as int before the enum cast.
        GameData.PowerUpType pt = (GameData.PowerUpType)(int)e.Data["type"];
        PowerUpData pd = GameManager.Instance.GameData.XMLPowerUpData[pt];

        // While a Morningstar is active, cursor-attached picks are ignored before any unit is
        // spent.
        if (_board.ActivePowerUp == GameData.PowerUpType.Morningstar
            && pd.AttachIconToCursor)
        {//cant pick another when have morningstar
            return;
        }

        // The unit is spent first, so the refund paths below restore the count.
        Use(pd.Type);

        if (pd.AttachIconToCursor)
        {
            PowerUpsBase.AttachPowerUpCursor(pd.Type);
			_board.ActivePowerUp = pd.Type;

            _board.MouseState = new BoardMousePowerUpState(_board);
        }

        // Boosters that run without a click are queued at once at BoardPos.Zero, but only when
        // CanRunBonus allows; otherwise one not held on the cursor is refunded here, and a held
        // one by ReturnPowerUp.
        if (pd.RunWithoutClick)
        {
            PowerUpsBase p = PowerUpsBase.Create(pd.Type, BoardPos.Zero, _board);
            if (p != null && p.CanRunBonus())
            {
                _board.PowerUpWorker.AddParalelAction(p);
            }
            else if (!pd.AttachIconToCursor)
            {
                GameManager.Instance.Player.PowerUpCounter[pd.Type]++;
                EventData refundData = new EventData("OnPowerUpChangedEvent");
                GameManager.Instance.EventManager.CallOnPowerUpChangedEvent(refundData);
            }
        }
    }

    public void OnMatch(MatchBoard board, RefreshType type, BoardPos lastCell, List<Cell> aDellCell)
    {
    }

    void ReturnPowerUp()
    {
        // Returns are skipped entirely while PowerUpsDock._tutor_8_state is 2.
        if (PowerUpsDock._tutor_8_state == 2)
        {
            return;
        }

        GameData.PowerUpType aPT = _board.ActivePowerUp;
        if (aPT != GameData.PowerUpType.None)
        {
            bool usedMorningstar = false;

            // For a Morningstar, the first Morningstar action in PowerUpWorker decides the
            // outcome. If it has been used, nothing is refunded and the cursor and mouse state
            // stay as they are. If it is unused, it is broken and the refund proceeds. With no
            // Morningstar action queued, the unit is refunded.
            if (aPT == GameData.PowerUpType.Morningstar)
            {
                List<ZAction> aActions = _board.PowerUpWorker.GetAAction();
                foreach (PowerUpsBase ms in aActions)
                {
                    if (ms.GetPowerUpType() == GameData.PowerUpType.Morningstar)
                    {
                        MorningStar m = (MorningStar)ms;
                        usedMorningstar = m.IsUsed;
                        if (!usedMorningstar)
                        {
                            m.Break();
                        }
                        break;
                    }
                }

                if (usedMorningstar)
                {//dont return if used
                    return;
                }
            }

            if (aPT != GameData.PowerUpType.Morningstar
                || (aPT == GameData.PowerUpType.Morningstar && !usedMorningstar))
            {//dont return if morningstar uses
                GameManager.Instance.Player.PowerUpCounter[aPT]++;
                
                EventData data = new EventData("OnPowerUpChangedEvent");
                GameManager.Instance.EventManager.CallOnPowerUpChangedEvent(data);
            }

            // The cursor, the active type and the mouse state are reset together, and the old
            // state is uninitialized before it is replaced.
            PowerUpsBase.DetachPowerUpCursor(aPT);
            _board.ActivePowerUp = GameData.PowerUpType.None;
			_board.MouseState.UnInit();
            _board.MouseState = new BoardMouseMatchingState(_board);

            bool waitForMouseUp = true;

            EventData dropData = new EventData("OnPowerUpDropedOnFieldEvent");
            dropData.Data["type"] = (int)aPT;
            dropData.Data["waitformouseup"] = waitForMouseUp;
            GameManager.Instance.EventManager.CallOnPowerUpDropedOnFieldEvent(dropData);
        }
    }

    /// <summary>
    /// Scans only the interior of the active rect, skipping its edge rows and columns, and returns
    /// true at the first cell with ChipType 7.
    /// </summary>
    bool IsFieldContainsBombs(MatchBoard board)
    {
        Vector4 AR = board.ActiveRect;

        for (int y = (int)AR.y + 1; y < AR.w; y++)
        {
            for (int x = (int)AR.x + 1; x < AR.z; x++)
            {
				Cell c = board.GetCell(x, y);
                if (c != null)
                {
                    if (c.ChipType == 7)
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }

    void Use(GameData.PowerUpType powerType)
    {
        Debug.Log("Use powerup:" + powerType.ToString());

        // Takes one unit and raises OnPowerUpChangedEvent.
        GameManager.Instance.Player.PowerUpCounter[powerType]--;
        EventData data = new EventData("OnPowerUpChangedEvent");
        GameManager.Instance.EventManager.CallOnPowerUpChangedEvent(data);
    }

    public void Update(MatchBoard board, float dt)
    {
    }

    public void OnSetValue(MatchBoard board, BoardValueType type, int id, float value, BoardPos boardPos)
    {
        if (type == BoardValueType.BVT_OnUIClicked
            || type == BoardValueType.BVT_ReturnPowerUp)
        {
            ReturnPowerUp();
        }
    }

    public void OnLevelComplete(MatchBoard board)
    {
    }
}
