/*
 * RomTileMapsObjectProvider passes its PlaneMap the ROM art tiles and palettes to build tilemap
 * objects under a root, with an optional single-palette override. SetPalette later swaps the
 * _Palette texture on the renderers of the root's children. HalfSizeTilemap doubles every
 * coordinate so tiles sit on a grid twice as fine. SetFloatTile uses the odd cells in between for
 * fractional positions.
 */
using Sor2NewEra.Realm;
using UnityEngine;
using Sor2NewEra.RomExtract;
using UnityEngine.Tilemaps;

namespace Sor2NewEra.Gameplay
{
    /// <summary>
    /// Tile map provider based on Rom planes
    /// </summary>
    public class RomTileMapsObjectProvider : IGameObjectProvider
    {
        private readonly RomTiledTexture2D artTiles;
        private readonly Texture2D[] palettes;
        private readonly PlaneMap planeMap;

        public RomTileMapsObjectProvider(PlaneMap planeMap, RomTiledTexture2D artTiles, Texture2D[] palettes = null, PaletteRotation paletteRotation = null)
        {
            this.planeMap = planeMap;
            this.artTiles = artTiles;
            this.palettes = palettes;
        }

        public void Setup(GameObject root, Texture2D palette = null)
        {
            var finalPalettes = palettes;

            // A given palette replaces the constructor palettes and fills both slots of the array.
            if (palette != null)
                finalPalettes = new[] {palette, palette};

            planeMap.AddTilemapObject(root, artTiles, finalPalettes);
        }

        public static void SetPalette(GameObject root, Texture2D palette)
        {
            // Only direct children are visited; TilemapRenderers deeper down keep their palette.
            // Reading renderer.material gives each renderer its own material instance.
            for (int i = 0; i < root.transform.childCount; i++)
            {
                var renderers = root.transform.GetChild(i).gameObject.GetComponents<TilemapRenderer>();
                foreach (var renderer in renderers)
                    renderer.material.SetTexture("_Palette", palette);
            }
        }
    }

    public class HalfSizeTilemap : SimpleTilemap
    {
        public HalfSizeTilemap(Transform root, Texture2D texture, Texture2D paletteTexture = null, string description = "Unspecified", bool useSmoothing = true) : base(root, texture, paletteTexture, description, useSmoothing: useSmoothing)
        {}


        /// <summary>
        /// Example: tile (3, 4) lands on cell (6, 8).
        /// </summary>
        public override void
            SetTile(int x, int y, int tileIndex, bool flipX = false, bool flipY = false) =>
            base.SetTile(x * 2, y * 2, tileIndex, flipX, flipY);

        protected override void SetTileBase(Vector3Int position, TileBase tile)
            => base.SetTileBase(position * 2, tile);


        public void SetFloatTile(float x, float y, int tileIndex, bool flipX = false, bool flipY = false)
        {
            var integerPositionX = (int)x;
            var integerPositionY = (int)y;

            // The remainder is 1 when x has a positive fraction. Example: 2.5 gives cell 5, while
            // 3.0 gives cell 6.
            int restX = Mathf.CeilToInt(x) - integerPositionX;
            int restY = Mathf.CeilToInt(y) - integerPositionY;

            base.SetTile(2 * integerPositionX + restX, 2 * integerPositionY + restY, tileIndex, flipX, flipY);
        }
    }
}
