/*
 * Loads a Tiled map into this GameObject, either from a text asset under MapsPath or from a fixed
 * test file, after destroying any previously built children and mesh filter. The Map constructor
 * receives OnMapLoaded as its completion callback, which stores the map in TiledMap and then
 * forwards it to the caller's callback, kept in OnMapFinishedLoading.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using X_UniTMX;
using System;

public class MapLoader : MonoBehaviour
{
	public Material defaultMaterial;

	public Material shiningMaterial;

	public int sortingOrder = 0;

	public string MapsPath = "Levels";

	public string LevelName = string.Empty;

	public Map TiledMap
	{
		get; private set;
	}

	void Start () 
	{
	}

	public void UnloadCurrentMap()
	{
		var toKill = new List<GameObject>();
		foreach(Transform child in transform)
		{
			toKill.Add(child.gameObject);
		}

		// Children are gathered into a list first so nothing is destroyed while the transform is
		// being enumerated.
		toKill.ForEach(child => Destroy(child));
		toKill.Clear();
		var meshFilter = GetComponent<MeshFilter>();
		if (meshFilter) 
		{
			Destroy(meshFilter);
		}

		// Destroy is deferred to the end of the frame, so detaching keeps the doomed children out
		// of the hierarchy the new map builds into.
		this.gameObject.transform.DetachChildren();

	}

	public void TestLoadMap(Action<Map> onMapFinishedLoading)
	{
		StartCoroutine(TestLoadMapCo(onMapFinishedLoading));
	}

	public System.Action<Map> OnMapFinishedLoading;

	private IEnumerator TestLoadMapCo(Action<Map> onMapFinishedLoading)
	{
		OnMapFinishedLoading = onMapFinishedLoading;

		string filePath = "file://d://testlevel.tmx";

		WWW www = new WWW(filePath);
		yield return www;

		string tmxFileContent = www.text;

		UnloadCurrentMap ();

		new Map ("Test level", tmxFileContent, MapsPath, gameObject, defaultMaterial, shiningMaterial, sortingOrder, true, OnMapLoaded);
	}

	public void LoadMap(string levelName, Action<Map> onMapFinishedLoading)
	{
		OnMapFinishedLoading = onMapFinishedLoading;
		LevelName = levelName;

		UnloadCurrentMap ();

		var tmxFile = Resources.Load<TextAsset> (MapsPath + "/" + levelName);

		new Map (tmxFile.name, tmxFile.text, MapsPath, gameObject, defaultMaterial, shiningMaterial, sortingOrder, true, OnMapLoaded);

	}

	private void OnMapLoaded(Map map)
	{
		TiledMap = map;

		if (OnMapFinishedLoading != null)
		{
			OnMapFinishedLoading( map );
		}
	}
}
