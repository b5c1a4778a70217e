/*
 * Scatters cloud prefabs over the opaque parts of a mask sprite. Init samples the mask's alpha at
 * the centre of each GridSizeW × GridSizeH pixel cell and stores cells at or above OpacityLimit as
 * local positions in FilledCells. CreateClouds then spawns child clouds in one of two ways. It
 * places one per filled cell with random jitter, or, with FullRandom, CloudsPerCell times the cell
 * count at random spots inside randomly chosen filled cells.
 */
using UnityEngine;
using System.Collections.Generic;

public class CloudsZone : MonoBehaviour 
{
	public Sprite Mask;
	public bool FullRandom;
	
	public float ScaleFactor = 1.0f;
	public int GridSizeW = 100;
	public int GridSizeH = 75;
	public float OpacityLimit = 0.5f;
	public float CloudsPerCell = 1.5f;
	public float maxDX = 0.75f;
	public float maxDY = 0.75f;
	
	public List<GameObject> CloudsPrefabs;
	
	private Vector2 _dXDy;
	
	public List<Vector2> FilledCells
	{
		get;
		set;
	}
	
	private void Start() 
	{
		Init();
	}
	
	public void Init()
	{
		Rect cloudRect = Mask.rect;
		
		float halfGridW = GridSizeW * ScaleFactor / 200;
		float halfGridH = GridSizeH * ScaleFactor / 200;
		// Shift that centres the grid on the object. For example, a 400×300 px mask with 100×75
		// cells at scale 1 gives (2 − 0.5, 1.5 − 0.375) = (1.5, 1.125).
		_dXDy = new Vector2(cloudRect.width/2 / 100 * ScaleFactor - halfGridW, cloudRect.height/2 / 100 * ScaleFactor - halfGridH);
		
		FilledCells = new List<Vector2>();
		// Integer division drops partial cells: a 430 px wide rect with 100 px cells gives 4
		// columns.
		int w = (int) cloudRect.width / GridSizeW;
		int h = (int) cloudRect.height / GridSizeH;
		
		
		Texture2D cloudTexture = Mask.texture;
		
		float diffX = 100.0f / GridSizeW / ScaleFactor;
		float diffY = 100.0f / GridSizeH / ScaleFactor;
		
		int halfGridWNoScale = GridSizeW / 2;
		int halfGridHNoScale = GridSizeH / 2;
		
		for (int y = 0; y < h; y++)
		{
			for (int x = 0; x < w; x++)
			{
				// GetPixel needs a texture with read access enabled. The sample point is the cell
				// centre in texture pixels.
				float opacity = cloudTexture.GetPixel((int)cloudRect.x + x * GridSizeW + halfGridWNoScale, (int)cloudRect.y + y * GridSizeH + halfGridHNoScale).a;
				if (opacity >= OpacityLimit)
				{
					// x / diffX equals x × GridSizeW × ScaleFactor / 100, so cell (2, 3) with
					// 100×75 cells at scale 1 lands at (2, 2.25).
					FilledCells.Add(new Vector2(x / diffX, y / diffY));
				}
			}
		}
		
		CreateClouds();
	}
	
	private void CreateClouds()
	{
		if (FullRandom)
		{
			// The cast truncates: 7 cells × 1.5 = 10.5 gives 10 clouds.
			int cloudsCount = (int) (CloudsPerCell * FilledCells.Count);
			if (cloudsCount <= 0)
			{
				cloudsCount = 1;
			}
			
			for (int i = 0; i < cloudsCount; ++i)
			{
				Vector2 pos = FilledCells[Random.Range(0, FilledCells.Count)];
				float x = Random.Range(pos.x, pos.x + GridSizeW / 100.0f) - _dXDy.x;
				float y = Random.Range(pos.y, pos.y + GridSizeH / 100.0f) - _dXDy.y;
				Vector3 cloudPos = new Vector3(x, y, 0.0f);
				
				CreateCloud(cloudPos);
			}
		}
		else
		{
			for (int i = 0; i < FilledCells.Count; ++i)
			{
				// The small z step by index gives every cloud its own depth.
				Vector3 cloudPos = new Vector3(FilledCells[i].x - _dXDy.x + RandomDx(), FilledCells[i].y - _dXDy.y + RandomDy(), i * 0.0001f);
				CreateCloud(cloudPos);
			}
		}
	}

	private float RandomDx()
	{
		return Random.Range(-maxDX, maxDX);
	}

	private float RandomDy()
	{
		return Random.Range(-maxDY, maxDY);
	}	
	
	private void CreateCloud(Vector3 pos)
	{
		GameObject newCloud = Instantiate(CloudsPrefabs[Random.Range(0, CloudsPrefabs.Count)], new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
		newCloud.transform.parent = transform;
		newCloud.transform.localPosition = pos;
	}
}
