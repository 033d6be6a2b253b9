/*
 * Represents one background layer. It builds a hidden object holding one tilemap for each palette
 * line except the high-priority one, and fills them from planes laid out in a grid. Each frame
 * UpdatePosition places that object from the camera position, parallax, auto-scroll, loop limits
 * and the layer's fixed offset. Subclasses override UpdatePosition for special movement, and
 * IsLoaded only tracks whether the object exists.
 */
using Sor2NewEra.RomExtract;
using UnityEngine;
using UnityEngine.Tilemaps;

namespace Sor2NewEra.Gameplay{
    public class RomScrollableLayer{
        public SceneBackgroundLayerData layerData;
        /// <summary>
        /// Indexed by palette line. The high-priority slot stays null, so AddToTilemap drops cells
        /// that use that line.
        /// </summary>
        public Tilemap[] maps;
        public TilemapRenderer[] mapRenderers;
        public GameObject backgroundObject;
        Vector2 autoScrollPosition;
        /// <summary>
        /// True as soon as InitializeTileMaps creates the object, even on the "Door" early return,
        /// which leaves every tilemap null.
        /// </summary>
        public bool IsLoaded => backgroundObject != null;
        public RomScrollableLayer(SceneBackgroundLayerData layerData){
            this.layerData = layerData;
        }

        public void InitializeTileMaps(Transform parent, PlaneMap[] planes, RomTiledTexture2D artBlockOne, RomTiledTexture2D artBlockTwo){
            this.maps = new Tilemap[4];
            this.mapRenderers = new TilemapRenderer[4];
            this.backgroundObject = new GameObject(layerData.layerName);
            backgroundObject.transform.SetParent(parent.transform);
            // The object stays hidden until Activate, so a layer can be built before its
            // background is shown.
            backgroundObject.SetActive(false);
            if(!GameSessionConfiguration.data.hasImprovements && layerData.layerName == "Door"){ // Only works in the improved version with boolean flags
                return;
            }
            // Before creating the tilemaps so GetComponent<Tilemap>() on them will be instant
            UpdateTransformPosition();
            for(int i = 0; i < 4; i++){
                if(i == (int)DefaultPaletteLines.HighPriorityPalette)
                        continue;
                var tilemapObj = new GameObject("Map " + i);
                tilemapObj.transform.SetParent(this.backgroundObject.transform, false);
                if(layerData.reactToQuakeEffect){
                    tilemapObj.AddComponent<QuakeEffectComponent>();
                }
                maps[i] = tilemapObj.AddComponent<Tilemap>();
                var renderer = tilemapObj.AddComponent<TilemapRenderer>();
                renderer.material = ViewConstants.PaletteIndexedMaterial;
                renderer.material.SetTexture("_Palette", PaletteLines.GetPaletteLine(i));
                mapRenderers[i] = renderer;
            }
            for(int i = 0; i < planes.Length; i++){
                // Planes fill rows of planesIndexesRowLimit, each plane 32 cells wide, with later
                // rows placed further down. With a limit of 2, plane 3 lands at cell (32, -32).
                // The default limit of int.MaxValue keeps every plane on one row.
                planes[i]?.AddToTilemap(maps, i % layerData.planesIndexesRowLimit * 32, -(i / layerData.planesIndexesRowLimit) * 32, artBlockOne, artBlockTwo, layerData.validLinesInMappings, layerData.priorityType);
            }
        }

        public void Activate(){
            backgroundObject.SetActive(true);
        }
        /// <summary>
        /// Destroys the object, then the Tile assets AddToTilemap created for each cell, then the
        /// tilemaps themselves. Clearing the fields afterwards makes IsLoaded false, so Load
        /// rebuilds the layer.
        /// </summary>
        public void Unload(){
            Object.Destroy(this.backgroundObject);
            foreach(var map in this.maps){
                if(map != null){
                    foreach(var tile in map.GetTilesBlock(map.cellBounds)){
                        Object.Destroy(tile);
                    }
                }
                Object.Destroy(map);
            }
            this.backgroundObject = null;
            this.maps = null;
            this.mapRenderers = null;
        }

        public void UpdatePalette(int paletteLine, Texture2D texture){
            // Fails if the slot has no renderer, such as the high-priority line or a layer that is
            // not loaded.
            this.mapRenderers[paletteLine].material.SetTexture("_Palette", texture);
        }
        public virtual void UpdatePosition(in GameModel game, Vector2 cameraPosition, bool lerp = false){
            // parallax - 1 gives how much the layer moves against the camera. With parallax x =
            // 0.5 and camera x = 100, offset.x becomes -50 before auto-scroll and looping.
            Vector2 cameraProportion = layerData.parallax - Vector2.one;
            cameraProportion.y *= -1; // Y axis is down in Unity but not in SOR2
            cameraPosition.x += GameModel.HalfScreenExtraWidth;
            // On a wide screen, layers with no horizontal parallax undo some or all of the extra
            // width shift, by the amount their static parallax type sets.
            if(GameSessionConfiguration.data.hasWideScreen && layerData.parallax.x == 0){
                switch(layerData.staticParallaxType){
                    case StaticParallaxType.Skyline: cameraPosition.x -= GameModel.HalfScreenExtraWidth; break;
                    case StaticParallaxType.Stage7Elevator: cameraPosition.x -= 2 * GameModel.HalfScreenExtraWidth; break;
                }
            }
            var offset = cameraPosition * cameraProportion;
            // Auto-scroll accumulates only while time advances, so a paused frame does not move
            // the layer.
            if(Time.deltaTime > 0){
                autoScrollPosition += layerData.autoScroll * Time.deltaTime;
            }
            offset += autoScrollPosition;
            if(layerData.scrollLoopLimits.x > 0){
                // Moves the offset by whole multiples of the loop limit so it stays within one
                // limit of -camera x. For example, camera x = 100, offset -50 and limit 32 give
                // (-100 + 50) / 32 = -1.56, truncated to -1, so offset.x = -82.
                offset.x += (int)((-cameraPosition.x-offset.x) / layerData.scrollLoopLimits.x) * layerData.scrollLoopLimits.x;
            }
            if(layerData.scrollLoopLimits.y > 0){
                offset.y += (int)((int)(-cameraPosition.y-offset.y) / layerData.scrollLoopLimits.y) * layerData.scrollLoopLimits.y;
            }
            UpdateTransformPosition(offset, lerp);
        }
        /// <summary>
        /// Does nothing while the layer is not loaded.
        /// </summary>
        protected void UpdateTransformPosition(Vector2 offset = default, bool lerp = false){
            if(backgroundObject == null)
                return;
            offset += layerData.positionOffset;
            offset.y += -34;
            // Converts pixels to world units at 0.01 per pixel, the scale of the 8-pixel grid
            // cells.
            offset *= 0.01f;
            if(lerp){ // Remove noise in the shaky backyard
                // Only y is smoothed. x and z are set directly.
                offset.y = Mathf.Lerp(backgroundObject.transform.localPosition.y, offset.y, 0.2f * ViewConstants.FrameFraction);
            }
            backgroundObject.transform.localPosition = new Vector3(offset.x, offset.y, layerData.zOrder);
        }
    }

    /// <summary>
    /// Describes one layer. Instances also serve as keys of the layer cache and match by reference.
    /// </summary>
    public class SceneBackgroundLayerData{
        public string layerName;
        public Vector2 parallax = Vector2.one; // X: -1 Layer does not move, 0 Layer moves constantly, 1 Layer moves with camera
        public Vector2 autoScroll;
        // Limits
        public Vector2 scrollLoopLimits; // if 0 or positive, loop layer when scrolling after the limit, if negative use full extent until infinity like when printing a number
        /// <summary>
        /// Number of planes per row when planes are laid out in InitializeTileMaps.
        /// </summary>
        public int planesIndexesRowLimit = int.MaxValue;
        // Layer Behaviour
        public LayerUpdateType updateType;
        public PriorityFlagType priorityType;
        public StaticParallaxType staticParallaxType;
        public bool reactToQuakeEffect;
        // Direct info from ROM
        public int[] planesIndexes;
        /// <summary>
        /// Map rows to place; null places every row.
        /// </summary>
        public int[] validLinesInMappings;
        public Vector2 positionOffset;
        /// <summary>
        /// Used as the object's z position, and compared with 10.1 to put a water layer in front.
        /// </summary>
        public float zOrder;
    }
}
