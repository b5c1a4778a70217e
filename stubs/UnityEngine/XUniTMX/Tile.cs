// Stand-in for the X-UniTMX plug-in's Tile: a tileset tile, or its copy placed in a layer with its own GameObject.
using UnityEngine;

namespace X_UniTMX
{
    public class Tile
    {
        private readonly PropertyCollection _properties;
        private readonly bool _flipX;
        private readonly bool _flipY;

        public TileSet TileSet { get; private set; }
        // The global tile id, without the flip bits.
        public int OriginalID { get; private set; }
        public Sprite TileSprite { get; private set; }
        public GameObject TileGameObject { get; private set; }

        internal Tile(TileSet tileSet, int originalId, Sprite sprite, PropertyCollection properties)
        {
            TileSet = tileSet;
            OriginalID = originalId;
            TileSprite = sprite;
            _properties = properties;
        }

        internal Tile(Tile source, bool flipX, bool flipY)
            : this(source.TileSet, source.OriginalID, source.TileSprite, source._properties)
        {
            _flipX = flipX;
            _flipY = flipY;
        }

        internal void CreateTileObject(string name, Transform parent, Material material, int sortingOrder)
        {
            TileGameObject = new GameObject(name);
            TileGameObject.transform.SetParent(parent, false);
            TileGameObject.transform.localScale = new Vector3(_flipX ? -1f : 1f, _flipY ? -1f : 1f, 1f);
            var renderer = TileGameObject.AddComponent<SpriteRenderer>();
            renderer.sprite = TileSprite;
            renderer.material = material;
            renderer.sortingOrder = sortingOrder;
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
    }
}
