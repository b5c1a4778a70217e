// Stand-in for the X-UniTMX plug-in's TileGrid: a layer's tiles by column and row (row 0 at the top, as in Tiled); empty cells are null.
namespace X_UniTMX
{
    public class TileGrid
    {
        private readonly Tile[,] _tiles;

        public int Width { get; private set; }
        public int Height { get; private set; }

        internal TileGrid(int width, int height)
        {
            Width = width;
            Height = height;
            _tiles = new Tile[width, height];
        }

        public Tile this[int x, int y]
        {
            get { return _tiles[x, y]; }
            internal set { _tiles[x, y] = value; }
        }
    }
}
