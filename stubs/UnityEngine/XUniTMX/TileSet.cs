// Stand-in for the X-UniTMX plug-in's TileSet: an embedded <tileset> with a blank placeholder sprite and the properties of each tile.
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using UnityEngine;

namespace X_UniTMX
{
    public class TileSet
    {
        // Keyed by global tile id (firstgid + local id).
        public Dictionary<int, Tile> Tiles { get; private set; }

        internal int FirstGid { get; private set; }

        internal TileSet(XElement tileSet)
        {
            if (tileSet.Attribute("source") != null)
            {
                throw new NotSupportedException("External tileset " + (string)tileSet.Attribute("source") + ": embed the tileset in the map.");
            }
            FirstGid = Map.ReadInt(tileSet, "firstgid");
            string name = (string)tileSet.Attribute("name");
            int width = Map.ReadInt(tileSet, "tilewidth");
            int height = Map.ReadInt(tileSet, "tileheight");
            int count = tileSet.Attribute("tilecount") != null ? Map.ReadInt(tileSet, "tilecount") : 0;
            var properties = new Dictionary<int, PropertyCollection>();
            foreach (XElement tile in tileSet.Elements("tile"))
            {
                int id = Map.ReadInt(tile, "id");
                properties[id] = new PropertyCollection(tile);
                count = Math.Max(count, id + 1);
            }

            Tiles = new Dictionary<int, Tile>();
            for (int id = 0; id < count; id++)
            {
                var texture = new Texture2D(width, height) { name = name + "_" + id };
                Sprite sprite = Sprite.Create(texture, new Rect(0f, 0f, width, height), new Vector2(0.5f, 0.5f), 100f);
                PropertyCollection tileProperties;
                if (!properties.TryGetValue(id, out tileProperties))
                {
                    tileProperties = new PropertyCollection(null);
                }
                Tiles[FirstGid + id] = new Tile(this, FirstGid + id, sprite, tileProperties);
            }
        }
    }
}
