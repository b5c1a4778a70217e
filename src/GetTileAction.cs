/*
 * Clears the special tile of a cell in one step. Start records badge statistics, plays the
 * matching sound, fades any blocker, spawns a destroy animation and resets the tile, then
 * completes at once. End turns a crate cell back to normal, restoring any tile held under the
 * blocker. It then checks badges and reports the cleared tile type to the board.
 */
using UnityEngine;

public class GetTileAction : ZAction
{

  private MatchBoard _board;
  private Cell _cell;
  private TileType _cellPrevTileType;

  public GetTileAction(MatchBoard board , Cell tc)
  {
    _board = board;
    _cell = tc;
    _cellPrevTileType = TileType.TT_None;
  }



  public static void PlaySoundEffectForTile(TileType tile)
  {
    if (tile == TileType.TT_Ground)
      MusicManager.playSingleSound("dirt_destroy");
    if (tile == TileType.TT_Sand)
      MusicManager.playSingleSound("sand_destroy");
    if (tile == TileType.TT_Grass)
      MusicManager.playSingleSound("grass_destroy");
    if (tile == TileType.TT_Crate)
      MusicManager.playSingleSound("crate_destroy");

    if (tile == TileType.TT_Dirt)
      MusicManager.playSingleSound("dirt_blocker_cleared");
    if (tile == TileType.TT_TopDirt)
      MusicManager.playSingleSound("dirt_blocker_cleared");
    if (tile == TileType.TT_LevelTile)
      MusicManager.playSingleSound("goal_tile_remove");
    if (tile == TileType.TT_ItemRock)
      MusicManager.playSingleSound("rune_rock_destroy");
  }


  public override void Start()
  {

    // Only types after the first two enum values are cleared, which also keeps animIndex below
    // from going negative.
    if ((int)_cell.TileType > 1)
    {
      BadgeStatistic badgeStat = _board.MatchBoardData.AreaData[_cell.AreaIndex].BadgeStatistic;


      // Each counter is kept both board-wide and for the cell's area.
      if (_cell.TileType == TileType.TT_Ground || _cell.TileType == TileType.TT_Sand || _cell.TileType == TileType.TT_Grass)
      {
        _board.MatchBoardData.BadgeStatistic.GroundTilesCollected++;
        badgeStat.GroundTilesCollected++;
      }

      if (_cell.TileType == TileType.TT_LevelTile)
      {
        _board.MatchBoardData.BadgeStatistic.ClearedLevelTiles++;
        badgeStat.ClearedLevelTiles++;

        // Flags an area with no level tiles left, so End runs a statistics update.
        if (!badgeStat.ContainsLevelTile()) badgeStat.TriggeredLevelTilesCleared = true;

        // Because the check is equality with 9, the tutorial is considered only on the clear that
        // brings this area's count to exactly nine.
        if (_cell.AreaIndex == 0 && badgeStat.ClearedLevelTiles == 9 && Singleton<GameManager>.Instance.Settings.User.CurrentLevelNumber == 3 && !Singleton<GameManager>.Instance.Settings.User.IsTutorialShowed("14")) Singleton<GameManager>.Instance.ShowTutorial("14", false);
      }

      PlaySoundEffectForTile(_cell.TileType);

      // A crate cell whose blocker object is already gone gets no destroy animation.
      bool underCrateRemoved = false;
      if (_cell.CellType == CellType.CT_Crate && _cell.BlockerGameObject == null)
        underCrateRemoved = true;

      // Chains and ice keep their blocker object here.
      if (_cell.BlockerGameObject != null && !_cell.IsChain() && !_cell.IsIce())
      {

        // The reference is dropped at once, while the tween fades the object over 0.5 s and then
        // destroys it.
        LeanTween.alpha(_cell.BlockerGameObject, 0f, 0.5f).setDestroyOnComplete(true);
        _cell.BlockerGameObject = null;
        if (_cell.TileType == TileType.TT_Dirt || _cell.TileType == TileType.TT_TopDirt)
          MusicManager.playSingleSound("dirt_blocker_cleared");
        if (_cell.TileType == TileType.TT_Crate)
          MusicManager.playSingleSound("crate_destroy");
      }
      string[] destroyAnims = { "tile2_destroy_anim", "tile3_destroy_anim", "tile4_destroy_anim", "tile5_destroy_anim", "tile6_destroy_anim", "tile7_destroy_anim", "tile8_destroy_anim", "itemsinrock_destroy_anim" };

      // The animation is chosen by enum value minus 2, so value 4 picks index 2,
      // tile4_destroy_anim. Values past the eight entries get no animation.
      int animIndex = (int)_cell.TileType - 2;
      if (animIndex < destroyAnims.Length && underCrateRemoved == false)
      {
        string animName = destroyAnims[animIndex];
        string path = "Prefabs/Match3/TilesAnims/" + animName;
        GameObject animPref = Resources.Load(path, typeof(GameObject)) as GameObject;

        if (animPref != null)
        {
          GameObject destroyAnim = Object.Instantiate(animPref, _cell.transform.position, Quaternion.identity) as GameObject;
          destroyAnim.transform.parent = _cell.transform;
          // Parented to the cell so it follows it, and removed after 1.5 s.
          Object.Destroy(destroyAnim, 1.5f);

        }
        else
          Debug.Log("GetTileAction: Could not instantiate prefab with name: " + path);
      }

      // Saved for End to report; it stays TT_None when Start cleared nothing.
      _cellPrevTileType = _cell.TileType;
      // A tile held under a blocker keeps its type here; End swaps in the held type once the crate
      // is gone.
      if (!_cell.ContainsUnderBlockerTile)
      {
        _cell.TileType = TileType.TT_Normal_2;
        _cell.UpdateTileObject();
      }
    }
    SetComplete();
  }

  public override void End()
  {
    if (_cell.CellType == CellType.CT_Crate)
    {
      _board.MatchBoardData.BadgeStatistic.ClearedCrates++;
      _board.MatchBoardData.AreaData[_cell.AreaIndex].BadgeStatistic.ClearedCrates++;
      _cell.CellType = CellType.CT_Normal;
      _cell.Enabled = true;

      if (_cell.ContainsUnderBlockerTile)
      {
        _cell.ContainsUnderBlockerTile = false;
        _cell.TileType = _cell.UnderBlockerTileType;
        _cell.UnderBlockerTileType = TileType.TT_None;
      }

      _cell.BlockerGameObject = null;
      _cell.UpdateTileObject();
    }

    BadgeStatistic badgeStat = _board.MatchBoardData.AreaData[_cell.AreaIndex].BadgeStatistic;
    badgeStat.CheckBadge();
    // Both triggers are reset after a single statistics update, which is told whether the cleared
    // tile was a level tile.
    if (badgeStat.TriggeredBadge || badgeStat.TriggeredLevelTilesCleared)
    {
      if (badgeStat.TriggeredBadge)
        badgeStat.TriggeredBadge = false;

      if (badgeStat.TriggeredLevelTilesCleared)
        badgeStat.TriggeredLevelTilesCleared = false;

      _board.UpdateBoardStatistic(_cellPrevTileType == TileType.TT_LevelTile);
    }

    // Passes the new tile type, and the previous one as a float.
    _board.SetBoardValue(BoardValueType.BVT_TileGet, (int)_cell.TileType, (float)((int)_cellPrevTileType), _cell.BoardPos);
    _cell = null;
  }
}
