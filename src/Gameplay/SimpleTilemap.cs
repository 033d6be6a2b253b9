using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;

namespace Sor2NewEra.Gameplay
{
    /// <summary>
    /// A tilemap on a new child of the root, drawing the 8x8 tiles of an art strip (laid out as
    /// RomScrollableBackground.ReadArt makes them) through a palette. Cells follow the Grid found
    /// above the root; one Tile asset per tile index is made on first use and shared.
    /// </summary>
    public class SimpleTilemap
    {
        private readonly Tilemap tilemap;
        private readonly TilemapRenderer renderer;
        private readonly RomExtract.RomTiledTexture2D art;
        private readonly Dictionary<int, UnityEngine.Tilemaps.Tile> tiles = new();

        public bool IsVisible => renderer.enabled;

        /// <summary>
        /// useSmoothing tells the palette material whether the smoothing filter may soften this
        /// layer; the HUD keeps its pixels sharp.
        /// </summary>
        public SimpleTilemap(Transform root, Texture2D texture, Texture2D paletteTexture = null, string description = "Unspecified", bool useSmoothing = true)
        {
            var tilemapObject = new GameObject(description);
            tilemapObject.transform.SetParent(root, false);
            tilemap = tilemapObject.AddComponent<Tilemap>();
            renderer = tilemapObject.AddComponent<TilemapRenderer>();
            renderer.material = ViewConstants.PaletteIndexedMaterial;
            if (paletteTexture != null)
            {
                renderer.material.SetTexture(ViewConstants.PaletteTextureName, paletteTexture);
            }
            renderer.material.SetFloat("_Smoothing", useSmoothing ? 1f : 0f);

            art = new RomExtract.RomTiledTexture2D(texture);
        }

        /// <summary>
        /// Places the tile at this cell; flips are a negative scale on the cell, as in PlaneMap.
        /// </summary>
        public virtual void SetTile(int x, int y, int tileIndex, bool flipX = false, bool flipY = false)
        {
            var position = new Vector3Int(x, y, 0);
            tilemap.SetTile(position, GetTile(tileIndex));
            tilemap.SetTransformMatrix(position, Matrix4x4.Scale(new Vector3(flipX ? -1 : 1, flipY ? -1 : 1, 1)));
        }

        protected virtual void SetTileBase(Vector3Int position, TileBase tile)
        {
            tilemap.SetTile(position, tile);
        }

        public void Clear()
        {
            tilemap.ClearAllTiles();
        }

        public void SetVisible(bool visible)
        {
            renderer.enabled = visible;
        }

        private UnityEngine.Tilemaps.Tile GetTile(int tileIndex)
        {
            if (!tiles.TryGetValue(tileIndex, out var tile))
            {
                tile = ScriptableObject.CreateInstance<UnityEngine.Tilemaps.Tile>();
                tile.sprite = art.GetSprite(tileIndex);
                tiles.Add(tileIndex, tile);
            }
            return tile;
        }
    }
}
