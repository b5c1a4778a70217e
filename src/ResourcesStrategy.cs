/*
 * Turns the chips removed by a match into collected resources for the player and raises UI events
 * for them. OnMatch counts removed chips per type 0..4, keeping chips cleared by bombs or
 * power-ups apart from those cleared by a normal match. It converts these counts into amounts and
 * passes each one to ReceiveResource, which updates CollectedResources and raises a collected
 * event. For type 4, a shield total past the commendation threshold is converted into royal
 * commendations, and other strategies can add resources through the BVT_ReceiveResource value.
 */
using System.Collections.Generic;
using UnityEngine;

public class ResourcesStrategy : IBoardStrategy
{
    private MatchBoard _board;

    public ResourcesStrategy()
    {
    }

    public void OnUnInit()
    {
    }

    public void OnInit(MatchBoard board)
    {
        _board = board;
    }

    public void CreateResourceEffect(Vector3 pos, int chipType)
    {
        pos = _board.ConvertPositionFromLocalToScreenSpace(pos);
        EventData ev = new EventData("OnShowAddResourceEffect");
        ev.Data["x"] = pos.x;
        ev.Data["y"] = pos.y;
        ev.Data["type"] = chipType;
        Singleton<GameManager>.Instance.EventManager.CallOnShowAddResourceEffect(ev);
    }

    public void OnMatch(MatchBoard board, RefreshType type, BoardPos lastCell, List<Cell> aDellCell)
    {
        UserData user = Singleton<GameManager>.Instance.Player;
        Dictionary<int, List<Cell>> type2cells = new Dictionary<int, List<Cell>>();
        Dictionary<int, int> cellCounts = new Dictionary<int, int>();
        // All five types start at zero so the loop below can read any of them.
        cellCounts.Add(0, 0);
        cellCounts.Add(1, 0);
        cellCounts.Add(2, 0);
        cellCounts.Add(3, 0);
        cellCounts.Add(4, 0);
        int[] destroyedCounts = new int[5];
        foreach (Cell cell in aDellCell)
        {
            if (cell.IsChip())
            {
                // ChipType is 1-based, so subtracting 1 gives the resource index; values of 5 and
                // above are ignored.
                int chipType = cell.ChipType - 1;
                if (chipType < 5)
                {
                    // Only normally matched chips are grouped for the flying effect, while bomb or
                    // power-up chips simply count one each.
                    if (!cell.DestroyedWithBombOrPowerup)
                    {
                        cellCounts[chipType]++;
                        if (!type2cells.ContainsKey(chipType))
                        {
                            type2cells[chipType] = new List<Cell>();
                        }
                        type2cells[chipType].Add(cell);
                    }
                    else
                    {
                        destroyedCounts[chipType]++;
                    }
                }
            }
        }
        // The amount is one per bomb-cleared chip, plus count-2 for a normal match of 3 or more.
        // Example: 4 matched and 2 bomb-cleared give 2+2=4, while 2 matched give nothing. Half of
        // ChipUpgrades[i] is then added, so an upgrade value of 3 adds 1.5.
        for (int i = 0; i < 5; i++)
        {
            int resourcesToAdd = destroyedCounts[i];
            if (cellCounts[i] >= 3)
            {
                resourcesToAdd += cellCounts[i] - 2;
            }
            if (resourcesToAdd > 0)
            { 
                if (i == 4)
                {
                    ReceiveResource(board, (ResourceType)i, resourcesToAdd + user.ChipUpgrades[i] / 2f);
                    // Reads the Shield total after this type has been credited.
                    float shieldsCount = user.MatchBoardData.CollectedResources[ResourceType.Shield];

                    if (shieldsCount >= MapConsts.SHIELDS_FOR_ROYAL_COMMENDATION)
                    {
                        MusicManager.playSound("notification chime");
                        // Splits the total into whole commendations and a remainder. If the
                        // threshold were 10, 23 shields would give 2 commendations and leave 3.
                        float newBadgeCount = shieldsCount % MapConsts.SHIELDS_FOR_ROYAL_COMMENDATION;
                        float commendationsFromShields = (shieldsCount - newBadgeCount) / MapConsts.SHIELDS_FOR_ROYAL_COMMENDATION;
                        user.RoyalCommendation += commendationsFromShields;
                        shieldsCount = newBadgeCount;
                        user.MatchBoardData.CollectedResources[ResourceType.Shield] = shieldsCount;

                        // The animation starts at the average position of the removed type-4
                        // chips, including bomb-cleared ones; if there are none, it stays at the
                        // local origin.
                        Vector3 royalPos = new Vector3(0,0,0);
                        int k = 0;
                        foreach (Cell cell in aDellCell)
                        {
                            if (cell.IsChip())
                            {
                                int chipType = cell.ChipType - 1;
                                if (chipType == 4)
                                {
                                    royalPos.x += cell.transform.position.x;
                                    royalPos.y += cell.transform.position.y;
                                    k++;
                                }

                            }
                        }
                        if (k > 0)
                        {
                            royalPos.x /= k;
                            royalPos.y /= k;
                        }
                        royalPos = _board.ConvertPositionFromLocalToScreenSpace(royalPos);
                        EventData ed = new EventData("OnNeedPlusCommedationAnimEvent");
                        ed.Data["x"] = (int)royalPos.x;
                        ed.Data["y"] = (int)royalPos.y;
                        ed.Data["useOffset"] = false;
                        Singleton<GameManager>.Instance.EventManager.CallOnNeedPlusCommedationAnimEvent(ed);
                    }
                }
                else
                {
                    ReceiveResource(board, (ResourceType)i, resourcesToAdd + user.ChipUpgrades[i] / 2f);
                }
            }
        }

        // Flying effects are created only for the normally matched chips grouped above.
        foreach (KeyValuePair<int, List<Cell>> cells in type2cells)
        {
            foreach (Cell cell in cells.Value)
            {
                CreateResourceEffect(cell.transform.position, cell.ChipType);
            }
        }
    }

    /// <summary>
    /// Adds the count to the player's collected total for the type, then raises the event with the
    /// new total truncated to int. For Powerup, the blue potions meter also grows by the truncated
    /// count, capped at MAX_FILLER_VALUE, and the event reports the meter instead.
    /// </summary>
    private void ReceiveResource(MatchBoard board, ResourceType rt, float count)
    {
        Singleton<GameManager>.Instance.Player.MatchBoardData.CollectedResources[rt] += count;
        float currentAmount = Singleton<GameManager>.Instance.Player.MatchBoardData.CollectedResources[rt];
        if (rt == ResourceType.Powerup)
        {
            Singleton<GameManager>.Instance.Player.BluePotionsMeter += (int)count;
            Singleton<GameManager>.Instance.Player.BluePotionsMeter = Mathf.Min(PowerupMetter.MAX_FILLER_VALUE, Singleton<GameManager>.Instance.Player.BluePotionsMeter);
            currentAmount = Singleton<GameManager>.Instance.Player.BluePotionsMeter;  // this way is more right - in case max filler value exceeded
        }
        EventData ev = new EventData("OnResourceCollectedEvent");
        ev.Data["type"] = (int)rt;
        ev.Data["amount"] = (int)currentAmount;
        Singleton<GameManager>.Instance.EventManager.CallOnResourceCollectedEvent(ev);
    }

    public void Update(MatchBoard board, float dt)
    {
    }

    public void OnSetValue(MatchBoard board, BoardValueType type, int id, float value, BoardPos boardPos)
    {
        if (type == BoardValueType.BVT_ReceiveResource)
        {
            // The value is cast to int here, so any fraction arriving through this path is
            // dropped.
            ReceiveResource(board, (ResourceType)id, (int)value);
        }
        else if (type == BoardValueType.BVT_SaveLevel)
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
