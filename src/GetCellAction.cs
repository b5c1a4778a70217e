/*
 * Removes the chips of one or more cells for matches and blasts. Start sorts the cells:
 * bomb-flagged ice is cleared outright, unlocked ice or chain cells lose one level and keep their
 * chip, gems are left alone, and the rest are locked, reported and given a fade effect. The chip
 * data is cleared by an ExecuteAction on a private worker, so it runs on the first Update, after
 * the effect actions have copied the chips. End unlocks every touched cell unless a chip is
 * falling into it.
 */
using UnityEngine;
using System.Collections.Generic;

public class GetCellAction : ZAction
{
	private float _time;
	private float _endTime;
	private List<Cell> _cells;
	private bool _couldRefresh;
	private MatchBoard _board;
	private bool _showEffect;
	private List<Cell> _lockedCells;
	private ZActionWorker _worker;

	public GetCellAction(MatchBoard board, Cell cell, bool showEffect = true)
	{
		Init();
		_board = board;
		_cells.Add(cell);
		_showEffect = showEffect;
		// A plain chip marked CA_SpecialChecked, as GetLineAction marks the cells it blows, lasts
		// 0.3 s instead of 0.01 s; the attribute must be read here because Start resets it.
		if (!cell.IsGem() && !cell.IsIce() && !cell.IsChain() && cell.ChipAttributes.ContainsAttr(CellAttribute.CA_SpecialChecked))
			_endTime = 0.3f;
	}
	
	public GetCellAction(MatchBoard board, List<Cell> aCell, bool showEffect = true)
	{
		Init();
		_board = board;
		_cells.AddRange(aCell);
		_showEffect = showEffect;
	}
	
	private void Init()
	{
		_worker = new ZActionWorker();
		_time = 0.0f;
		_endTime = 0.01f;
		_cells = new List<Cell>();
		_couldRefresh = true;
		_board = null;
		_showEffect = true;
		_lockedCells = new List<Cell>();
	}

	public void SetDuration(float duration)
	{
		_endTime = duration;
	}

	private void TryRemoveOneLevelOfChain(Cell cell)
	{
		if (cell.IsChain())
		{
			cell.Chain--;
			cell.UpdateChainObject(true);
		}
	}

	private void TryRemoveOneLevelOfIce(Cell cell)
	{
		if (cell.IsIce())
		{
			cell.Ice--;
			if (cell.RemoveIceWithBomb)
			{
				cell.RemoveIceWithBomb = false;
				cell.Ice = 0;                                    
			}
			cell.UpdateIceObject(true);
		}
	}

	private void RemoveChipObjects()
	{
		foreach (Cell cell in _cells)
		{
			_board.RemovedChipsCount ++;
			cell.ChipType = (int)ChipType.CHT_None;
			cell.UpdateChipObject();	
		}
	}
	
	public override void Start()
	{
		List<Cell> copyCells = new List<Cell>();
		copyCells.AddRange(_cells);
		
		foreach (Cell cell in copyCells)
		{
			_board.JustSwapedCells.Remove(cell);
			cell.ChipAttributes.Reset();
			// RemoveIceWithBomb clears every ice level at once and spares the chip.
			if (cell.IsIce() && cell.RemoveIceWithBomb)
			{
				cell.RemoveIceWithBomb = false;
				cell.Ice = 0;                                    
				cell.UpdateIceObject(true);
				_cells.Remove(cell);
				cell.DestroyedWithBombOrPowerup = false;
			}
			if (cell.IsIce() || cell.IsChain())
			{
				if (!cell.Locked)
				{
					TryRemoveOneLevelOfChain(cell);
					TryRemoveOneLevelOfIce(cell);
					_cells.Remove(cell);
					cell.DestroyedWithBombOrPowerup = false;
					// Cells locked here leave _cells, so _lockedCells keeps them for End to
					// unlock.
					_lockedCells.Add(cell);
					cell.Locked = true;
				}
			}
			if (cell.IsGem())
			{
				_cells.Remove(cell);
				cell.DestroyedWithBombOrPowerup = false;
			}
		}

		foreach (Cell cell in _cells)
		{
			cell.Locked = true;
			if (cell.FallingAction != null)
			{
				// Breaks a squeeze still registered on the cell; that squeeze's End then leaves
				// the chip object's scale and position alone.
				cell.FallingAction.Break();
			}
			if (cell.IsChip())
			{
				_board.SetBoardValue(BoardValueType.BVT_ChipGet, cell.ChipType, 0.0f, cell.BoardPos);
				if (_showEffect)
				{
					_board.AddParalelAction(new GetCellEffectAction(_board, cell));
				}
			}
		}
		
		_worker.AddParalelAction(new ExecuteAction(() =>
		{
			RemoveChipObjects();
		}, 0));
		
		FallCellAction.FallCount++;
	}
	
	public override void End()
	{
		foreach (Cell cell in _cells)
		{
			// A FallCellAction into this cell keeps the lock until its own End.
			if (!cell.FallingIntoThisCell)
			{
				cell.Locked = false;
			}
			cell.DestroyedWithBombOrPowerup = false;
		}

		foreach (Cell cell in _lockedCells)
		{
			if (!cell.FallingIntoThisCell)
			{
				cell.Locked = false;
			}
			cell.DestroyedWithBombOrPowerup = false;
		}
		
		if (_couldRefresh)
		{
			_board.SetMustRefresh(RefreshType.RT_Normal);
		}
		_cells.Clear();

		FallCellAction.FallCount--;
	}

	public override void Update(float dt)
	{
		//update worker
		_worker.UpdateActions(dt);
		
		// The worker has already run above, so with the 0.01 s default the chips are cleared and
		// the action completes in the same frame once dt reaches 0.01 s.
		_time += dt;
		float value = _time / _endTime;
		if (value >= 1.0f)
		{
			value = 1.0f;
			SetComplete();
		}
	}

	public void SetCouldRefresh(bool refresh)
	{
		_couldRefresh = refresh;
	}
}
