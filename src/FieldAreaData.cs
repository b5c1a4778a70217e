/*
 * Keeps per-area data for one board area: a bounding rectangle, its center, badge statistics,
 * flags for sounds already played and a portal gem count. CalcCenter derives Center from the two
 * rectangle corners.
 */
using System;
using UnityEngine;

[Serializable]
public class FieldAreaData
{
    public int Index = 0;
    public BoardPos Center = new BoardPos();
    public BoardPos BoundRectTL = new BoardPos();
    public BoardPos BoundRectRB = new BoardPos();
    public BadgeStatistic BadgeStatistic;

    public bool PlayedLevelTilesClearedSound = false;
    public bool PlayedBoardClearedSound = false;

    public int PortalGems = 0;

    public FieldAreaData()
    {
        // The top-left corner starts at MatchConsts.FIELD_SIZE on both axes, while the
        // bottom-right corner keeps the value BoardPos gives it by default.
        BoundRectTL.x = MatchConsts.FIELD_SIZE;
        BoundRectTL.y = MatchConsts.FIELD_SIZE;
        BadgeStatistic = new BadgeStatistic();
        PlayedBoardClearedSound = false;
        PlayedLevelTilesClearedSound = false;
        PortalGems = 0;

    }

    public void CalcCenter()
    {
        // For TL (2,3) and RB (7,8), size is (5,5) and the midpoint is (4.5,5.5), which the int
        // casts truncate to (4,5).
        Vector2 size = new Vector2(BoundRectRB.x - BoundRectTL.x, BoundRectRB.y - BoundRectTL.y);
        Vector2 cenretPos = new Vector2(BoundRectTL.x, BoundRectTL.y) + size / 2;
        Center = new BoardPos((int)(cenretPos.x), (int)(cenretPos.y));
    }
}
