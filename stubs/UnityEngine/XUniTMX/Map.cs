// Stand-in for the X-UniTMX plug-in's Map: reads a Tiled .tmx map and, given a parent, builds a Cell with its tile objects for every board position.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;
using UnityEngine;

namespace X_UniTMX
{
    public class Map
    {
        // Unity's default sprite import: one world unit is 100 tile pixels.
        private const float PixelsPerUnit = 100f;

        private readonly PropertyCollection _properties;
        private readonly Cell[,] _cells;

        public int Width { get; private set; }
        public int Height { get; private set; }
        public List<TileLayer> Layers { get; private set; }
        public GameObject MapObject { get; private set; }
        public Material ShiningMaterial { get; private set; }

        public Map(string mapName, string mapText, bool makeUnique, Action<Map> onMapFinishedLoading)
            : this(mapName, mapText, string.Empty, null, null, null, 0, makeUnique, onMapFinishedLoading)
        {
        }

        public Map(string mapName, string mapText, string mapsPath, GameObject parent, Material baseTileMaterial, Material shiningMaterial, int sortingOrder, bool makeUnique, Action<Map> onMapFinishedLoading)
        {
            XElement map = XDocument.Parse(mapText).Root;
            Width = ReadInt(map, "width");
            Height = ReadInt(map, "height");
            ShiningMaterial = shiningMaterial;
            _properties = new PropertyCollection(map);

            var tileSets = new List<TileSet>();
            foreach (XElement tileSet in map.Elements("tileset"))
            {
                tileSets.Add(new TileSet(tileSet));
            }
            Layers = new List<TileLayer>();
            foreach (XElement layer in map.Elements("layer"))
            {
                Layers.Add(new TileLayer(this, layer, tileSets));
            }

            if (parent != null)
            {
                MapObject = new GameObject(mapName);
                MapObject.transform.SetParent(parent.transform, false);
                float cellWidth = ReadInt(map, "tilewidth") / PixelsPerUnit;
                float cellHeight = ReadInt(map, "tileheight") / PixelsPerUnit;
                _cells = new Cell[Width, Height];
                for (int y = 0; y < Height; y++)
                {
                    for (int x = 0; x < Width; x++)
                    {
                        var cellObject = new GameObject("Cell_" + x + "_" + y);
                        cellObject.transform.SetParent(MapObject.transform, false);
                        // Tiled counts rows down from the top; the row's bottom edge is at -(y + 1) tiles.
                        cellObject.transform.localPosition = new Vector3(x * cellWidth, -(y + 1) * cellHeight, 0f);
                        _cells[x, y] = cellObject.AddComponent<Cell>();
                        _cells[x, y].Initialize(new BoardPos(x, y));
                    }
                }
                foreach (TileLayer layer in Layers)
                {
                    for (int y = 0; y < Height; y++)
                    {
                        for (int x = 0; x < Width; x++)
                        {
                            Tile tile = layer.Tiles[x, y];
                            if (tile != null)
                            {
                                tile.CreateTileObject(layer.Name, _cells[x, y].transform, baseTileMaterial, sortingOrder);
                                _cells[x, y].OnAddTileToCell(tile, layer);
                            }
                        }
                    }
                }
            }

            if (onMapFinishedLoading != null)
            {
                onMapFinishedLoading(this);
            }
        }

        public Cell GetCell(int x, int y)
        {
            if (_cells == null || x < 0 || y < 0 || x >= Width || y >= Height)
            {
                return null;
            }
            return _cells[x, y];
        }

        public Cell GetCell(BoardPos pos)
        {
            return GetCell(pos.x, pos.y);
        }

        public bool HasProperty(string name)
        {
            return _properties.Contains(name);
        }

        public int GetPropertyAsInt(string name)
        {
            return _properties.GetInt(name);
        }

        public string GetPropertyAsString(string name)
        {
            return _properties.GetString(name);
        }

        internal static int ReadInt(XElement element, string attribute)
        {
            return int.Parse((string)element.Attribute(attribute), CultureInfo.InvariantCulture);
        }
    }
}
