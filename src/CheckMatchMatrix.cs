/*
 * Holds a boolean mask over a rectangle of board cells: either every cell, or those within a pixel
 * radius of a centre. Test shifts board coordinates into the rectangle and returns false outside
 * it.
 */
using UnityEngine;

public class CheckMatchMatrix
{
	private int _matrixWidth;
	private int _matrixHeight;

	private int _originOffsetX;
	private int _originOffsetY;

	private bool[,] _matrix;

	public CheckMatchMatrix(Vector4 rect)
	{
		// The rect holds inclusive corners (x, y) and (z, w); for example, x 2 and z 5 give a
		// width of 4.
		_matrixWidth = (int)(rect.z - rect.x) + 1;
		_matrixHeight = (int)(rect.w - rect.y) + 1;

		_originOffsetX = (int)rect.x;
		_originOffsetY = (int)rect.y;
		
		_matrix = new bool[_matrixWidth, _matrixHeight];
	}
	
	public void CreateFullFieldMatrix()
	{
		for (int x = 0; x < _matrixWidth; ++x)
		{
			for (int y = 0; y < _matrixHeight; ++y)
			{
				_matrix[x,y] = true;
			}
		}
	}
	
	public void CreateCircularMatrix(int radiusInPixels, BoardPos offset)
	{
		int r = radiusInPixels;

		var center = new BoardPos(_matrixWidth / 2, _matrixHeight / 2);
		center += offset;

		for (int x = 0; x < _matrixWidth; ++x)
		{
			for (int y = 0; y < _matrixHeight; ++y)
			{
				// Distance is measured between screen positions; the centre sits mid-matrix plus
				// the offset in cells.
				_matrix[x,y] = Vector2.Distance(center.ToVector2ScreenPos(), new BoardPos(x, y).ToVector2ScreenPos()) < r;
			}
		}
	}

	public bool Test(int x, int y)
	{
		x -= _originOffsetX;
		y -= _originOffsetY;

		if (x < _matrixWidth && x >= 0 && y < _matrixHeight && y >= 0)
		{
			return _matrix[x, y];
		}
		
		return false;
	}
}
