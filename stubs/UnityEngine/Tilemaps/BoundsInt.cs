// Stand-in for UnityEngine.BoundsInt: a block of cells given by its first cell and its size, as
// returned by Tilemap.cellBounds.
namespace UnityEngine
{
    public struct BoundsInt
    {
        public BoundsInt(Vector3Int position, Vector3Int size)
        {
            this.position = position;
            this.size = size;
        }

        public Vector3Int position { get; set; }

        public Vector3Int size { get; set; }
    }
}
