/*
 * Blows a full row or column outward from a starting cell. Start blows that cell at once, plays
 * the blast effect twice, mirrored, and then walks each way along the axis, scheduling a timed
 * blow on a private worker for each cell that can be hit. Each blow either hands a glowing chip to
 * the board or queues a GetCellAction with scoring, tile and gem handling and a panned pop sound.
 * The action completes once the worker has no actions left.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GetLineAction : ZAction
{
	private MatchBoard _board;
	private Cell _startingCell;
	private ZActionWorker _worker;
	private BlowLineType _lineType;
	private bool _playPanSounds;
	
	public GetLineAction(MatchBoard board, Cell startingCell, BlowLineType lineType, bool playPanSounds = true)
	{
		_board = board;
		_startingCell = startingCell;
		_worker = new ZActionWorker();
		_lineType = lineType;
		_playPanSounds = playPanSounds;
	}

	public override void Start()
	{
		BlowChip(_startingCell);		
		BoardPos boardPos = _startingCell.BoardPos;

		if (_lineType == BlowLineType.Horizontal)
		{
			GameObject blowEffect = MatchAnimFabrik.InstantiateBoardEffect("ComboBlowH", _startingCell.gameObject);
			UnityEngine.Object.Destroy(blowEffect, 2f);
			GameObject invertedBlowEffect = MatchAnimFabrik .InstantiateBoardEffect("ComboBlowH", _startingCell.gameObject);
			// Turning the copy by 180 degrees mirrors it, so the effect runs in both directions.
			invertedBlowEffect.transform.Rotate(Vector3.down, 180);
			UnityEngine.Object.Destroy(invertedBlowEffect, 2f);			
		}
		else
		{
			GameObject blowEffect = MatchAnimFabrik.InstantiateBoardEffect("ComboBlowV", _startingCell.gameObject);
			UnityEngine.Object.Destroy(blowEffect, 2f);
			GameObject invertedblowEffect = MatchAnimFabrik.InstantiateBoardEffect("ComboBlowV", _startingCell.gameObject);
			invertedblowEffect.transform.Rotate(Vector3.left, 180);
			UnityEngine.Object.Destroy(invertedblowEffect, 2f);			
		}
		
		//board size not more than 20 x 20
		for(int i = 1; i <= 20; i++)
		{
			// Each walk stops at the first cell that can't be hit, so a gap or a border ends the
			// line on that side.
			Cell cell = _board.GetCell(boardPos + new BoardPos(_lineType == BlowLineType.Horizontal ? i : 0, _lineType == BlowLineType.Vertical ? i : 0));
			if (!GetNextCell(cell, i))
				break;
		}
		
		for(int i = 1; i <= 20; i++)
		{
			Cell cell = _board.GetCell(boardPos - new BoardPos(_lineType == BlowLineType.Horizontal ? i : 0, _lineType == BlowLineType.Vertical ? i : 0));
			if (!GetNextCell(cell, i))
				break;
		}
	}

	private bool GetNextCell(Cell cell, int index)
	{
		// A cell can be hit if it exists, is not a border, and holds or will hold a chip, is a
		// blocker, or has a tile between TT_Usual and TT_EXIT_BLUE or TT_LevelTile.
		if (cell != null && !cell.IsBorder() && 
			(cell.IsChip() || cell.WillHaveChip() || cell.IsBlocker() ||
			(cell.TileType > TileType.TT_Usual && cell.TileType < TileType.TT_EXIT_BLUE || cell.TileType == TileType.TT_LevelTile)))
		{
			// Rock-item cells get no blow but don't end the walk.
			if (cell.CellType != CellType.CT_ItemInRock)
			{
				// The delay grows by 0.05 s per step, so the cell five away blows 0.25 s after the
				// start, giving a spreading wave.
				_worker.AddParalelAction(new ExecuteAction(() =>
				{
					BlowChip(cell);
				}, index / 20.0f));
			}
			return true;
		}
		return false;
	}

	void BlowChip(Cell cell)
	{
		// Glowing chips go to the board's special blow instead of being removed here.
		if (cell.IsGlowingChip())
		{
			_board.BlowSpecialChip(cell);
		}
		else
		{
			// CA_SpecialChecked makes the GetCellAction below last 0.3 s, and RemoveIceWithBomb
			// makes it clear all ice.
			cell.ChipAttributes.AddAttr(CellAttribute.CA_SpecialChecked);
			
			if (cell.IsIce())
				cell.RemoveIceWithBomb = true;
			
			List<Cell> cells = new List<Cell>();
			cells.Add(cell);			
			_board.AddParalelAction(new GetCellAction(_board, cell)).AddAction(new ExecuteAction(() =>
			{
				_board.OnMatch(RefreshType.RT_None, BoardPos.Zero, cells);
			}, 0));
			_board.AddScorePoints(cell, MatchConsts.POINTS_FOR_BOMBAMPHORA_PER_PIECE);								
			
			if (cell.TileType > TileType.TT_Usual && !cell.IsChain() && !cell.IsIce())
				_board.AddParalelAction(new GetTileAction(_board, cell));
			
			if (cell.IsGem())
				_board.SetBoardValue(BoardValueType.BVT_CollectPortalGem, 0, 0.0f, cell.BoardPos);
			
			if (_playPanSounds)
			{
				BoardPos relativePosition = cell.BoardPos - _startingCell.BoardPos;
				int delta = _lineType == BlowLineType.Horizontal ? relativePosition.x : relativePosition.y;
				GameObject go = new GameObject();
				go.transform.SetParent(cell.transform);
				AudioSource audioSource = go.AddComponent<AudioSource>();
				audioSource.loop = false;
				// Pan follows the signed distance from the start: three cells to the negative side
				// gives -0.3.
				audioSource.panStereo = delta * 0.1f;
				audioSource.clip = MusicManager.getSoundClip("piece_pop");
				audioSource.Play();
				audioSource.volume = Singleton<GameManager>.Instance.Player.SoundVolume;
				UnityEngine.Object.Destroy(go, 1f);
			}
		}
		
	}

	public override void End()
	{
	}

	public override void Update(float dt)
	{
		_worker.UpdateActions(dt);
		
		// Completes after the last scheduled blow has run; with no cell to hit, that is the first
		// Update.
		if (_worker.GetAAction().Count == 0)
		{
			SetComplete();
		}
	}
}
