// Stand-in for UnityEngine.Tilemaps.Tile (Tilemap module): a tile showing one sprite.
namespace UnityEngine.Tilemaps
{
    public class Tile : TileBase
    {
        public Sprite sprite { get; set; }
    }
}
