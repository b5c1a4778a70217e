/*
 * Serializable pair of integers X and Y, both zero by default.
 */
using UnityEngine;

[System.Serializable]
public class SerVect2i
{
	public int X;
	public int Y;
	
	public SerVect2i()
	{
		X = 0;
		Y = 0;
	}
	
	public SerVect2i(int x, int y)
	{
		X = x;
		Y = y;
	}
}
