/*
 * Turns a grid of tile mappings read from ROM data into cells of Unity tilemaps. Read fills a
 * width-by-height array of mappings from a big-endian stream. AddToTilemap then sends each cell to
 * the tilemap for its palette line, filters it by priority, takes its sprite from one of two art
 * blocks, and applies the mapping's flips. AddTilemapObject is a standalone path that builds its
 * own grid and two tilemaps, then places every cell of this map.
 */
using Sor2NewEra.RomExtract;
using UnityEngine;
using UnityEngine.Tilemaps;

namespace Sor2NewEra.Gameplay{
    public class PlaneMap{
        /// <summary>
        /// Indexed [x, y], with y counted from the bottom because Read stores rows upside down.
        /// </summary>
        public PlaneMapping[,] mappings;
        public int Width => mappings.GetLength(0);
        public int Height => mappings.GetLength(1);
        private PlaneMap(PlaneMapping[,] mappings){
            this.mappings = mappings;
        }
        /// <summary>
        /// Reads width × height entries row by row, top row first. Each entry is two bytes or one,
        /// as twoBytes selects. The stream must be positioned at the first entry and is left just
        /// past the last one.
        /// </summary>
        public static PlaneMap Read(BinaryReaderBigEndian reader, int width = 32, int height = 32, bool twoBytes = true){
            PlaneMapping[,] mappings = new PlaneMapping[width, height];
            // Top to bottom don't know why flip it yet, maybe because of the art blocks below in y axis?
            for(int y = 0; y < height; y++){
                for(int x = 0; x < width; x++){
                    if(twoBytes){
                        // With height 32, the first row read (y = 0) is stored at index 31, and
                        // the last one at index 0.
                        mappings[x, height - 1 - y] = PlaneMapping.ReadTwoBytes(reader);
                    }else{
                        mappings[x, height - 1 - y] = PlaneMapping.ReadOneByte(reader);
                    }
                }
            }
            return new PlaneMap(mappings);
        }

        /// <summary>
        /// The grid gives each cell 0.08 units, so one ROM pixel is 0.01 units. When palettes is
        /// not null it needs at least two entries, one for each tilemap built here.
        /// </summary>
        public void AddTilemapObject(GameObject root, RomTiledTexture2D tilesTexture, Texture2D[] palettes){
            var grid = root.AddComponent<Grid>();
            grid.cellSize = new Vector2(8, 8) * 0.01f; // This makes it possible to move it by floats

            var tilemaps = new Tilemap[2];
            for(int i = 0; i < 2; i++){
                var tilemapObj = new GameObject("Map " + i);
                tilemapObj.transform.SetParent(root.transform, false);
                tilemaps[i] = tilemapObj.AddComponent<Tilemap>();
                var renderer = tilemapObj.AddComponent<TilemapRenderer>();
                renderer.material = ViewConstants.PaletteIndexedMaterial;
                if(palettes != null){
                    renderer.material.SetTexture("_Palette", palettes[i]);
                }
            }
            // Both art slots get the same texture, every row is placed and priority flags are
            // ignored, so all cells are drawn.
            AddToTilemap(tilemaps, 0, 0, tilesTexture, tilesTexture, null, PriorityFlagType.Ignore);
        }

        public void AddToTilemap(Tilemap[] maps, int originTileX, int originTileY, RomTiledTexture2D artBlockOne, RomTiledTexture2D artBlockTwo, int[] allowedRows, PriorityFlagType priorityType){
            // A null row list means every row of the map is placed.
            if(allowedRows == null){
                allowedRows = new int[Height];
                for(int i=0;i<Height;i++){
                    allowedRows[i] = i;
                }
            }
            int maxSpriteIndex = artBlockOne.NumTiles;
            for(int x = 0; x < Width; x++){
                foreach(var y in allowedRows){
                    var mapInfo = mappings[x, y];

                    // The maps array is indexed by palette line. A null slot, such as the one
                    // RomScrollableLayer leaves empty, drops the cell.
                    Tilemap tilemap = maps[mapInfo.paletteLine];
                    if(tilemap == null)
                        continue;
                    // These three checks drop cells by palette line or by priority flag, as the
                    // caller's priorityType asks.
                    if(priorityType == PriorityFlagType.IgnoreDefaultPalette && mapInfo.paletteLine == 0)
                        continue;
                    if(!mapInfo.priorityFlag && priorityType == PriorityFlagType.OnlyPrioritary)
                        continue;
                    if(mapInfo.priorityFlag && priorityType == PriorityFlagType.OnlyNonPrioritary)
                        continue;
                    int spriteIndex = mapInfo.spriteIndex;
                    var art = artBlockOne;
                    // For example, block one with 200 tiles and a mapping index of 300: 300 ≥ 200
                    // and 300 ≥ 280, so tile 20 of block two is used.
                    if(spriteIndex >= maxSpriteIndex && spriteIndex >= 280){
                        spriteIndex -= 280;
                        art = artBlockTwo;
                    }
                    int fixedIndex = spriteIndex;
                    if(fixedIndex >= art.NumTiles){
                        Debug.LogError($"Mapping {x}x{y} is out of range ({spriteIndex} >= {art.NumTiles})");
                        continue;
                    }
                    // A new Tile asset is made for each cell. RomScrollableLayer.Unload destroys
                    // these again.
                    var tile = ScriptableObject.CreateInstance<UnityEngine.Tilemaps.Tile>();
                    tile.sprite = art.GetSprite(fixedIndex);
                    var tilePos = new Vector3Int(originTileX + x, originTileY + y, 0);

                    // A scale of -1 on an axis mirrors the tile in place, which is how the
                    // mapping's flip bits are shown.
                    var matrix = Vector3.one;
                    matrix.x = mapInfo.flipX? -1: 1;
                    matrix.y = mapInfo.flipY? -1: 1;
                    tilemap.SetTile(tilePos, tile);
                    tilemap.SetTransformMatrix(tilePos, Matrix4x4.Scale(matrix));
                }
            }
        }
    }
}
