/*
 * Collapses a matched group into the cell the player just swapped and turns that cell into a
 * glowing piece chosen by group size. Start peels one chain or ice level from covered cells,
 * reports the match, sends copies of the chips flying to the center along a spline and clears the
 * other cells' chips. Update unlocks those other cells after 30% of the 0.8 s. End destroys the
 * copies and creates the piece. If no group cell was just swapped, the action completes at once
 * and only moves FallCount.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class FlyCellToCenterAction : ZAction
{
	private int _chainSize;
	private float _time;
	private float _endTime;
	private List<Cell> _cells;
	private MatchBoard _board;
	private Cell _centerMatchCell;
	private List<GameObject> _flyingNodes;
	private bool _cellsUnlocked;
	private bool _isFirstMatch;

	public FlyCellToCenterAction(MatchBoard board, List<Cell> aCells, bool firstMatch)
	{
		_cells = aCells;
		_time = 0.0f;
		_endTime = 0.8f;
		_board = board;
		_centerMatchCell = null;
		_flyingNodes = new List<GameObject>();
		_cellsUnlocked = false;
		_isFirstMatch = firstMatch;
	}

	public override void Start()
	{
		// The center is the first group cell found in JustSwapedCells; it keeps its chip and later
		// receives the new piece.
		foreach (Cell cell in _cells)
		{
			if (_board.JustSwapedCells.Contains(cell))
			{
				_centerMatchCell = cell;
				break;
			}
		}

		// Size is taken before covered cells are dropped, so a four-cell match with one iced cell
		// still yields a four-piece.
		_chainSize = _cells.Count;
		
		// Iterating a copy lets covered cells be removed from _cells inside the loop.
		List<Cell> newCells = new List<Cell>();
		newCells.AddRange(_cells);
		foreach (Cell cell in newCells)
		{
			if (cell.IsIce() || cell.IsChain())
			{
				// Chain is peeled before ice, so a cell with both loses only one chain level this
				// time.
				if (cell.IsChain())
				{
					cell.Chain--;
					cell.UpdateChainObject(true);
				}
				else if (cell.IsIce())
				{
					cell.Ice--;
					cell.UpdateIceObject(true);
				}
				_board.SetBoardValue(BoardValueType.BVT_CheckCrate, cell.ChipType, 0.0f, cell.BoardPos);
				
				// A cell still covered after the peel keeps its chip and stays out of the flight;
				// a cell whose last level just went stays in the group.
				if (cell.Chain >= 1 || cell.Ice >= 1)
				{
					_cells.Remove(cell);
				}
			}

			_board.JustSwapedCells.Remove(cell);
		}

		if (_centerMatchCell)
		{
			BoardPos pos = _centerMatchCell.BoardPos;
			if (_isFirstMatch) 
			{
				// On the first match the board gets position (0,0) instead of the center cell's
				// position.
				pos = new BoardPos(0,0);
			}
			_board.OnMatch(RefreshType.RT_Humman, pos, _cells);
			
			foreach(Cell cell in _cells)
			{
				cell.Locked = true;
				if (cell.IsChip())
				{
					GameObject chip = MatchAnimFabrik.InstantiateChipObject(cell.ChipType, cell.gameObject);
					chip.GetComponent<SpriteRenderer>().sortingLayerName = "TopEffects";
					_board.SetBoardValue(BoardValueType.BVT_ChipGet, cell.ChipType, 0.0f, cell.BoardPos);
					_flyingNodes.Add(chip);
					Vector3 to = _centerMatchCell.gameObject.transform.position - cell.gameObject.transform.position;
					LeanTween.moveLocal(chip, to, _endTime - 0.01f).setEase(LeanTweenType.easeInOutBack);
					
					// Random.Range with int bounds excludes the maximum, so this picks
					// ChipGlowingMove1 or ChipGlowingMove2.
					List<Vector3> points = Singleton<GameManager>.Instance.GameData.XMLSplineData[string.Format("ChipGlowingMove{0}", UnityEngine.Random.Range(1, 3))];
					MoveSplineAction spline = new MoveSplineAction(chip, points, chip.transform.localPosition, to, _endTime - 0.01f); 
					
					_board.AddParalelAction(spline);
				}
			}

			foreach (Cell cell in _cells)
			{
				if (cell != _centerMatchCell)
				{
					cell.ChipType = (int)ChipType.CHT_None;
					cell.UpdateChipObject();
					_board.RemovedChipsCount ++;
				}
			}
			
			_board.SetMustRefresh(RefreshType.RT_Normal);
		}
		else
		{
			SetComplete();
		}
		
		FallCellAction.FallCount++;
	}

	public override void End()
	{
		if (_centerMatchCell)
		{
			_centerMatchCell.Locked = false;
			foreach (GameObject node in _flyingNodes)
			{
				UnityEngine.Object.Destroy(node);
			}
			createGlowingPiece(_centerMatchCell, _chainSize);
			_cells.Clear();
			_board.SetMustRefresh(RefreshType.RT_Normal);
		}
		FallCellAction.FallCount--;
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
		
		// With _endTime 0.8 this runs once after 0.24 s, freeing the non-center cells for
		// refilling while the copies still fly; the center stays locked until End.
		if (value > 0.3f && !_cellsUnlocked)
		{
			foreach (Cell cell in _cells)
			{
				if (cell != _centerMatchCell)
				{
					cell.Locked = false;
				}
			}
			
			_cellsUnlocked = true;
		}
	}

	private void createGlowingPiece(Cell cell, int size)
	{
		bool special = false;
		MusicManager.playSound("bomb_amphora_create");
		
		GameObject boardEffect = MatchAnimFabrik.InstantiateBoardEffect("BombAmphoreCreated", cell.gameObject);
		UnityEngine.Object.Destroy(boardEffect, 3);
		
		// Size 4 gives CHT_GlowingPiece and 5 or more CHT_GlowingPieceRare; smaller groups still
		// play the sound and board effect but keep their chip.
		if (size == 4)
		{
			cell.ChipType = (int)ChipType.CHT_GlowingPiece;
			cell.UpdateChipObject();
			special = true;
			
			if (Singleton<GameManager>.Instance.Settings.User.CurrentLevelNumber > 3 && !Singleton<GameManager>.Instance.Settings.User.IsTutorialShowed("5"))
			{
				Singleton<GameManager>.Instance.ShowTutorial("5", false);
			}
		}
		else if (size >= 5)
		{
			cell.ChipType = (int)ChipType.CHT_GlowingPieceRare;
			cell.UpdateChipObject();
			special = true;
			
			if (Singleton<GameManager>.Instance.Settings.User.CurrentLevelNumber > 3 && !Singleton<GameManager>.Instance.Settings.User.IsTutorialShowed("6"))
			{
				Singleton<GameManager>.Instance.ShowTutorial("6", false);
			}
		}
		
		// The statistics count only sizes 4 to 7; other sizes raise no counter.
		if (size == 4)
		{
			_board.MatchBoardData.Match4++;
		}
		if (size == 5)
		{
			_board.MatchBoardData.Match5++;
		}
		if (size == 6)
		{
			_board.MatchBoardData.Match6++;
		}
		if (size == 7)
		{
			_board.MatchBoardData.Match7++;
		}
		
		if (special)
		{
			MatchAnimFabrik.InstantiateBoardEffect("SpecialChipIdleEffect", cell.ChipGameObject);
		}	
	}
}
