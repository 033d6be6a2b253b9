// Stand-in for UnityEngine.Tilemaps.Tilemap (Tilemap module): the tiles placed in cells, each with
// its transform matrix. cellBounds spans the cells holding a tile; GetTilesBlock reads the tiles of
// a block back (x fastest, then y, then z; null for an empty cell).
using System;
using System.Collections.Generic;

namespace UnityEngine.Tilemaps
{
    public class Tilemap : Behaviour
    {
        private readonly Dictionary<Vector3Int, TileBase> tiles = new Dictionary<Vector3Int, TileBase>();

        private readonly Dictionary<Vector3Int, Matrix4x4> transforms = new Dictionary<Vector3Int, Matrix4x4>();

        public BoundsInt cellBounds
        {
            get
            {
                if (tiles.Count == 0)
                {
                    return new BoundsInt(new Vector3Int(0, 0, 0), new Vector3Int(0, 0, 0));
                }

                var min = new Vector3Int(int.MaxValue, int.MaxValue, int.MaxValue);
                var max = new Vector3Int(int.MinValue, int.MinValue, int.MinValue);
                foreach (Vector3Int cell in tiles.Keys)
                {
                    min = new Vector3Int(Math.Min(min.x, cell.x), Math.Min(min.y, cell.y), Math.Min(min.z, cell.z));
                    max = new Vector3Int(Math.Max(max.x, cell.x), Math.Max(max.y, cell.y), Math.Max(max.z, cell.z));
                }

                return new BoundsInt(min, max - min + new Vector3Int(1, 1, 1));
            }
        }

        /// <summary>
        /// Places a tile (null empties the cell); the cell's transform goes back to identity.
        /// </summary>
        public void SetTile(Vector3Int position, TileBase tile)
        {
            transforms.Remove(position);
            if (tile == null)
            {
                tiles.Remove(position);
            }
            else
            {
                tiles[position] = tile;
            }
        }

        /// <summary>
        /// Sets the transform of the tile in a cell; an empty cell keeps none.
        /// </summary>
        public void SetTransformMatrix(Vector3Int position, Matrix4x4 transform)
        {
            if (tiles.ContainsKey(position))
            {
                transforms[position] = transform;
            }
        }

        public void ClearAllTiles()
        {
            tiles.Clear();
            transforms.Clear();
        }

        public TileBase[] GetTilesBlock(BoundsInt bounds)
        {
            Vector3Int size = bounds.size;
            var block = new TileBase[size.x * size.y * size.z];
            for (int z = 0; z < size.z; z++)
            {
                for (int y = 0; y < size.y; y++)
                {
                    for (int x = 0; x < size.x; x++)
                    {
                        tiles.TryGetValue(bounds.position + new Vector3Int(x, y, z), out block[x + size.x * (y + size.y * z)]);
                    }
                }
            }

            return block;
        }
    }
}
