/*
 * Gives a landed chip a short squash bounce over 0.2 s. The action registers itself as the cell's
 * FallingAction so GetCellAction can break it when the chip is removed, and End then skips
 * resetting the chip object.
 */
using UnityEngine;

public class SqueezeChipAction : ZAction
{
	private float _time;
	private float _endTime;
	private float _height;
	private float _pos;
	private float _prevOffset;
	private Cell _cell1;
	private MatchBoard _board;
	private bool _breaked;
	
	public SqueezeChipAction(MatchBoard board, Cell cell1)
	{
		_time = 0.0f;
		_endTime = 0.2f;
		_cell1 = cell1;
		_board = board;
		_cell1.FallingAction = this;
		_breaked = false;
	}

	public override void End()
	{
		_cell1.FallingAction = null;
		if (_cell1.ChipGameObject != null && !_breaked)
		{
			_cell1.ChipGameObject.transform.localScale = Vector3.one;
			_cell1.ChipGameObject.transform.localPosition = Vector3.zero;
		}
		_board.SetMustRefresh(RefreshType.RT_Normal);
	}
	
	public override void Update(float dt)
	{
		// Breaking when the chip object is gone also keeps End from touching it.
		if (_cell1.ChipGameObject == null)
		{
			Break();
			return;
		}

		_time += dt;
		float animationThresold = _time / _endTime;
		if (animationThresold >= 1.0f)
		{
			animationThresold = 1.0f;
			SetComplete();
		}

		float swingsCount = 2;
		// t' = sin(2t)/sin(2) rises quickly and ends at 1. Since amplitude·(1+π) ≈ 1, the height v
		// is 1 at both ends and dips to 1 - (1 - 0.2415·(π-1))/3 ≈ 0.84 at t' = 0.5, where the
		// width is 1 + (1-v)/2 ≈ 1.08.
		animationThresold = 1.0f / Mathf.Sin(swingsCount) * Mathf.Sin(animationThresold * swingsCount);

		float amplitude = 0.24145299f;
		float v = amplitude * (Mathf.Cos(2*Mathf.PI * animationThresold) + Mathf.PI);
		v = 1.0f - v;

		v /= 3;
		v = 1 - v;

		_cell1.ChipGameObject.transform.localScale = new Vector2(1 + (1 - v) / 2, v);

		// Shifting down by half the lost height, divided by 100 like the fall offset, keeps the
		// chip's bottom edge in place.
		float dV = MatchConsts.CELL_SIZE.y - MatchConsts.CELL_SIZE.y * _cell1.ChipGameObject.transform.localScale.y;
		dV /= 2;
		Vector3 offset = new Vector3(0, -dV / 100, 0);
		_cell1.ChipGameObject.transform.localPosition = offset;
	}

	public override void Break()
	{
		_breaked = true;
		SetComplete();
	}
}
