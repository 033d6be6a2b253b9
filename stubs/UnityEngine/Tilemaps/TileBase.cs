// Stand-in for UnityEngine.Tilemaps.TileBase (Tilemap module): the base of the assets a Tilemap
// holds in its cells.
namespace UnityEngine.Tilemaps
{
    public abstract class TileBase : ScriptableObject
    {
    }
}
