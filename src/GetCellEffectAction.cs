/*
 * Shows a copy of a cell's chip fading out and growing to 1.4 times its size over 0.3 s. The copy
 * is made in the constructor, before GetCellAction clears the real chip, and End stops its tweens
 * and destroys it.
 */
using UnityEngine;
using System;

public class GetCellEffectAction : ZAction
{
	private float _time;
	private float _endTime;
	private Cell _cell;
	GameObject _fakeChip;
	
	public GetCellEffectAction(MatchBoard board, Cell cell)
	{
		_time = 0.0f;
		_endTime = 0.3f;
		
		_cell = cell;
		_fakeChip = MatchAnimFabrik.InstantiateChipObject(_cell.ChipType, _cell.gameObject);
	}

	public override void Start()
	{
		LeanTween.alpha(_fakeChip, 0, _endTime);
		LeanTween.scale(_fakeChip, new Vector3(1.4f, 1.4f, 1f), _endTime);
	}
	
	public override void End()
	{
		LeanTween.cancel(_fakeChip);
		UnityEngine.Object.Destroy(_fakeChip);
		_fakeChip = null;
	}

	public override void Update(float dt)
	{
		_time += dt;
		// Completing at 1.01 × 0.3 s = 0.303 s gives the tweens time to reach their end before End
		// cancels them.
		float value = _time / (_endTime * 1.01f);
		if (value >= 1.0f)
		{
			value = 1.0f;
			SetComplete();
		}
	}
}
