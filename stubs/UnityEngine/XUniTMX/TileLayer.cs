// Stand-in for the X-UniTMX plug-in's TileLayer: a <layer> with its tiles (csv, plain <tile gid> XML or uncompressed base64) and properties.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;

namespace X_UniTMX
{
    public class TileLayer
    {
        private const uint FlipX = 0x80000000;
        private const uint FlipY = 0x40000000;
        private const uint GidMask = 0x0FFFFFFF;

        public Map BaseMap { get; private set; }
        public string Name { get; private set; }
        // "New 2" or "New_2" gives "New" and 2; a name without a number has index 0.
        public string NameWithoutIndex { get; private set; }
        public int Index { get; private set; }
        public TileGrid Tiles { get; private set; }
        public PropertyCollection Properties { get; private set; }

        internal TileLayer(Map map, XElement layer, List<TileSet> tileSets)
        {
            BaseMap = map;
            Name = (string)layer.Attribute("name") ?? string.Empty;
            int end = Name.Length;
            while (end > 0 && char.IsDigit(Name[end - 1]))
            {
                end--;
            }
            Index = end < Name.Length ? int.Parse(Name.Substring(end), CultureInfo.InvariantCulture) : 0;
            NameWithoutIndex = Name.Substring(0, end).TrimEnd(' ', '_');
            Properties = new PropertyCollection(layer);

            uint[] gids = ReadData(layer.Element("data"), map.Width * map.Height);
            Tiles = new TileGrid(map.Width, map.Height);
            for (int i = 0; i < gids.Length; i++)
            {
                int gid = (int)(gids[i] & GidMask);
                if (gid != 0)
                {
                    Tiles[i % map.Width, i / map.Width] = new Tile(FindTile(tileSets, gid), (gids[i] & FlipX) != 0, (gids[i] & FlipY) != 0);
                }
            }
        }

        public int GetPropertyAsInt(string name)
        {
            return Properties.GetInt(name);
        }

        public string GetPropertyAsString(string name)
        {
            return Properties.GetString(name);
        }

        private uint[] ReadData(XElement data, int count)
        {
            string encoding = (string)data.Attribute("encoding");
            if (data.Attribute("compression") != null || data.Element("chunk") != null)
            {
                throw new NotSupportedException("Layer " + Name + ": compressed or infinite layer data is not read; save the map as CSV.");
            }
            var gids = new List<uint>();
            if (encoding == "csv")
            {
                foreach (string value in data.Value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    if (value.Trim().Length > 0)
                    {
                        gids.Add(uint.Parse(value.Trim(), CultureInfo.InvariantCulture));
                    }
                }
            }
            else if (encoding == "base64")
            {
                byte[] bytes = Convert.FromBase64String(data.Value.Trim());
                for (int i = 0; i + 4 <= bytes.Length; i += 4)
                {
                    gids.Add(BinaryPrimitives.ReadUInt32LittleEndian(new ReadOnlySpan<byte>(bytes, i, 4)));
                }
            }
            else if (encoding == null)
            {
                foreach (XElement tile in data.Elements("tile"))
                {
                    gids.Add(tile.Attribute("gid") != null ? uint.Parse((string)tile.Attribute("gid"), CultureInfo.InvariantCulture) : 0u);
                }
            }
            else
            {
                throw new NotSupportedException("Layer " + Name + ": encoding " + encoding + " is not read.");
            }
            if (gids.Count != count)
            {
                throw new FormatException("Layer " + Name + ": " + gids.Count + " tiles, the map has " + count + " cells.");
            }
            return gids.ToArray();
        }

        private Tile FindTile(List<TileSet> tileSets, int gid)
        {
            TileSet owner = null;
            foreach (TileSet tileSet in tileSets)
            {
                if (tileSet.FirstGid <= gid && (owner == null || tileSet.FirstGid > owner.FirstGid))
                {
                    owner = tileSet;
                }
            }
            Tile tile;
            if (owner == null || !owner.Tiles.TryGetValue(gid, out tile))
            {
                throw new FormatException("Layer " + Name + ": tile " + gid + " is in no tileset.");
            }
            return tile;
        }
    }
}
