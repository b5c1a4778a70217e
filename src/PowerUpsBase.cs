/*
 * Base action for board power-ups. The static Create factory builds the subclass for a type, fills
 * in board, position and type, and returns null when the power-up cannot run now. Start records
 * the use on the board, and subclasses override the virtual checks and input hook. Instances whose
 * CanFinishBonus is true go into a shared static list, so FinishRunPowerUps can force every
 * running one complete; End removes them again. Static helpers test whether a cell can be picked
 * and raise cursor events.
 */
using System.Collections.Generic;
using UnityEngine;

public class PowerUpsBase : ZAction
{
    protected float _timer;
    protected GameData.PowerUpType _type;
    protected BoardPos _pos;
    protected MatchBoard _board;

    /// <summary>
    /// Shared by all instances; holds only power-ups registered by Create.
    /// </summary>
    protected static List<PowerUpsBase> _powerUps;

    public PowerUpsBase()
    {
        _timer = 0.0f;
        // The shared list is created once, so every registered power-up stays tracked by
        // FinishRunPowerUps until its End removes it.
        if (_powerUps == null)
            _powerUps = new List<PowerUpsBase>();
    }

    public GameData.PowerUpType GetPowerUpType()
    {
        return _type;
    }

    public static PowerUpsBase Create(GameData.PowerUpType type, BoardPos pos, MatchBoard board)
    {
        PowerUpsBase power_up = null;
        if (type == GameData.PowerUpType.Bomb)
        {
            // While tutorial step 8 is at state 2, a bomb is accepted only inside columns 11 to 13
            // and rows 16 to 18 inclusive; anywhere else Create returns null and nothing is used.
            if (PowerUpsDock._tutor_8_state == 2)
            {
                if (pos.x < 11 
                    || pos.x > 13 
                    || pos.y < 16 
                    || pos.y > 18)
                {
                    return null;
                }
                    
                // Resets the tutorial state, hides its hint, re-enables the main menu and queues
                // tutorials 34 and 35 at 1.5 and 1.6 seconds before creating the bomb.
                PowerUpsDock._tutor_8_state = 0;

                EventData tutorHintEvent = new EventData("Tutor8HintEvent");
                tutorHintEvent.Data["hide"] = true;
                GameManager.Instance.EventManager.CallTutor8HintEvent(tutorHintEvent);

                GameObject mainMenu = GameManager.Instance.GameFlow.GetFormFromID(UIConsts.FORM_ID.MATCH3_MAIN_MENU);
                Match3MainMenuWindowUIController mainMenuController = mainMenu.GetComponent<Match3MainMenuWindowUIController>();
                mainMenuController.EnableMenu();
                GameManager.Instance.ShowTutorialDelayed("34", 1.5f, false);
                GameManager.Instance.ShowTutorialDelayed("35", 1.6f, false);

                power_up = new Bomb();
            }
            else
            {
                power_up = new Bomb();
            }
        }
        else if (type == GameData.PowerUpType.Lightning)
            power_up = new Lightning();
        else if (type == GameData.PowerUpType.Tornado)
            power_up = new Tornado();
        else if (type == GameData.PowerUpType.Morningstar)
            power_up = new MorningStar();
        else if (type == GameData.PowerUpType.Boots)
            power_up = new Boots();
        else if (type == GameData.PowerUpType.Fire)
            power_up = new Fire();

        // An unrecognised type leaves power_up null, which is returned as is.
        if (power_up != null)
        {
            power_up._board = board;
            power_up._pos = pos;
            power_up._type = type;

            bool can_run = power_up.CanRunBonus();
            // Any pause state other than none, such as the input pause during the background fade,
            // rejects the power-up.
            bool generation = (board.PauseType != BoardPauseType.BPT_None);

            if (!can_run || generation)
                return null;

            // Only subclasses returning true here are tracked; the base class and Tornado return
            // false and are never added.
            if (power_up.CanFinishBonus())
                _powerUps.Add(power_up);
        }

        return power_up;
    }

    public override void Start()
    {
        if (_board != null)
        {
            Debug.Log(_type);
            // History and the board value are both keyed by the power-up type.
            _board.MatchBoardData.UsedPowerupsHistory.Add(_type);
            _board.SetBoardValue(BoardValueType.BVT_PowerUpUsed, (int)_type, 0, BoardPos.Zero);
        }
    }

    public override void End()
    {
        _powerUps.Remove(this);
    }

    public override void Update(float dt)
    {
    }

    public virtual bool CanRunBonus()
    {
        return true;
    }

    public virtual bool CanFinishBonus()
    {
        return false;
    }

    public virtual bool OnMouseDown(Cell cell)
    {
        return false;
    }

    public static List<Cell> GetCells(GameData.PowerUpType type, MatchBoard board, BoardPos pos)
    {
        return null;
    }


    public static void FinishRunPowerUps()
    {
        foreach (PowerUpsBase power_up in _powerUps)
        {
            if (!power_up.IsComplete())
                power_up.SetComplete();
        }
    }

    public static bool CanGetCell(MatchBoard board, Cell tc)
    {
        // A cell qualifies only if it exists, is enabled, holds a chip, isn't locked, lacks the
        // don't-move attribute and lies inside the board's active rect; cells locked by Tornado
        // therefore fail.
        if (tc && tc.Enabled && tc.IsChip() && !tc.Locked && !tc.ChipAttributes.ContainsAttr(CellAttribute.CA_DontMove) && MatchHelperTools.IsPointInRect(tc.BoardPos, board.ActiveRect))
        {
            return true;
        }
        return false;
    }

    public static void DetachPowerUpCursor(GameData.PowerUpType type)
    {
        // The cursor is named by the enum name of the type; a Morningstar also asks for the
        // original cursor to be shown again.
        EventData Data = new EventData("OnRemoveMatch3Cursor");
        Data.Data["cursor"] = type.ToString();
        if (type == GameData.PowerUpType.Morningstar)
        {
            Data.Data["show_original"] = true;
        }

        GameManager.Instance.EventManager.CallOnRemoveMatch3Cursor(Data);
    }
    
    public static void AttachPowerUpCursor(GameData.PowerUpType type)
    {
        // Mirrors DetachPowerUpCursor with the same cursor key, but a Morningstar asks for the
        // original cursor to be hidden.
        EventData Data = new EventData("OnSetMatch3Cursor");
        Data.Data["cursor"] = type.ToString();
        if (type == GameData.PowerUpType.Morningstar)
        {
            Data.Data["hide_original"] = true;
        }

        GameManager.Instance.EventManager.CallOnSetMatch3Cursor(Data);
    }

    protected void InitTimerAndIcon(float time)
    {
        // Adds one second to the given time; e.g. 3 becomes a timer of 4.
        _timer = time + 1.0f;
    }
}
