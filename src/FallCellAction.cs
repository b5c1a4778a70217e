/*
 * Animates one chip dropping from a source cell into a target cell. Start moves the chip data at
 * once and puts the target's chip object back at the source's screen spot; Update eases it down to
 * rest; End unlocks the target and may queue a squeeze bounce. The static FallCount goes up in
 * Start and down in End, here and in the other board actions, so it counts the actions under way.
 */
using UnityEngine;

public class FallCellAction : ZAction
{
	public static int FallCount = 0;
	private float _time;
	private float _endTime;
	private MatchBoard _board;
	private Cell _cellTo;
	private Cell _cellFrom;
	private bool _breaked;
	public static float FALL_TIME = 0.3f;
	Vector2 _offset;
	
	string _prevSortingLayer;

	public FallCellAction(MatchBoard board, Cell cell1, Cell cell2)
	{
		_cellFrom = cell1;
		_cellTo = cell2;
		_time = 0.0f;
		_endTime = FallCellAction.FALL_TIME;
		_board = board;
		_breaked = false;
	}
	
	public override void Start()
	{
		_cellTo.SwapChip(_cellFrom);
		// The screen delta is divided by 100 and its y flipped, giving the local offset at which
		// the moved chip still appears inside the source cell.
		_offset = (_cellFrom.GetScreenPosition() - _cellTo.GetScreenPosition()) / 100f;
		_offset.y *= -1; //invert offset
		_cellTo.ChipGameObject.transform.localPosition = _offset;
		_cellFrom.ChipType = (int)ChipType.CHT_None;
		_cellFrom.UpdateChipObject();

		// Locked and FallingIntoThisCell stay set until End, and GetCellAction's End reads
		// FallingIntoThisCell to leave such a cell locked.
		_cellTo.Locked = true;
		_cellTo.FallingIntoThisCell = true;
		
		FallCount++;
		
		SpriteRenderer s = _cellTo.ChipGameObject.GetComponent<SpriteRenderer>();
		_prevSortingLayer = s.sortingLayerName;
		s.sortingLayerName = Consts.SORTING_LAYER_NEWFALLINGCHIPS;
	}
	
	public override void End()
	{
		if (_cellTo != null)
		{
			if (_cellTo.ChipGameObject != null)
			{
				_cellTo.ChipGameObject.GetComponent<SpriteRenderer>().sortingLayerName = _prevSortingLayer;
			}
			_cellTo.Locked = false;
			_cellTo.FallingIntoThisCell = false;
			// Gems get no squeeze and neither does anything while the board is unloading; a gem
			// instead asks the board to check gems.
			if (!_breaked && !_cellTo.IsGem())
			if (_board.BoardState != GameBoardState.GBS_Unloading)
			{
				_board.AddParalelAction(new SqueezeChipAction(_board, _cellTo));
			}
			if (_cellTo.IsGem())
			{
				_board.SetBoardValue(BoardValueType.BVT_CheckGems);
			}
			_cellTo = null;
			_cellFrom = null;
			_board.SetMustRefresh(RefreshType.RT_Normal);
		}
		FallCount--;
	}
	
	public override void Update(float dt)
	{
		_time += dt;
		float value = _time / _endTime;
		if (value >= 1.0f)
		{
			value = 1.0f;
			SetComplete();
		}

		// Maps 0..1 to 1 - cos(v·π/2), an accelerating fall: halfway through (0.15 s of 0.3 s) v =
		// 0.5 gives about 0.29, so the chip is still 71% of the offset away from rest.
		value = Mathf.Sin(value * Mathf.PI / 2 - Mathf.PI / 2) + 1;

		if (_cellTo != null && _cellTo.ChipGameObject != null)
		{
			_cellTo.ChipGameObject.transform.localPosition = _offset * (1 - value);
		}
	}
	
	public override void Break()
	{
	}
}
