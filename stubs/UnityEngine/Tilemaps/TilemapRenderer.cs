// Stand-in for UnityEngine.Tilemaps.TilemapRenderer (Tilemap module): the renderer of a Tilemap;
// the game sets its material (see Renderer).
namespace UnityEngine.Tilemaps
{
    public class TilemapRenderer : Renderer
    {
    }
}
