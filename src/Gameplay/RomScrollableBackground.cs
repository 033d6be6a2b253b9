/*
 * Builds and runs one scene's scrolling background from ROM data. Read looks up the scene's
 * planes, art blocks and palettes through per-scene address tables. When a scene's entry is zero
 * it steps back through earlier scenes, reusing an already built background where one exists. Load
 * then builds each layer's tilemaps under a static container shared by all backgrounds. Activate
 * pushes palettes, shows the layers and sets up the water shader, and Update advances palette
 * rotation and layer positions each frame. Layers are cached in a static dictionary keyed by their
 * layer data object, so backgrounds can share layer instances; Unload relies on that to keep
 * shared layers alive.
 */
using System.Collections.Generic;
using Sor2NewEra.RomExtract;
using UnityEngine;

namespace Sor2NewEra.Gameplay{
    public class RomScrollableBackground: IScrollableBackground{
        /// <summary>
        /// Every plane decoded for this scene. It may be the same list object as an earlier
        /// scene's, since Read can adopt that scene's list instead of decoding.
        /// </summary>
        List<PlaneMap> allPlanes = new List<PlaneMap>(20);
        RomTiledTexture2D artBlockOne;
        RomTiledTexture2D artBlockTwo;
        Texture2D[] palettes;
        PaletteRotation paletteRotation;
        CameraEffectsMaterial cameraEffects;
        RomScrollableLayer[] layers;
        /// <summary>
        /// Static, so one container serves every background. Its destruction on scene load is what
        /// IsLoaded detects.
        /// </summary>
        static GameObject backgroundsContainer;
        public bool IsLoaded{
            get{
                // The Container gets destroyed when the scene is loaded so this is enough to unload everything
                if(backgroundsContainer == null)
                    return false;
                // Needs layers, which Read creates, so Read must run before IsLoaded is checked.
                for(int i=0;i<layers.Length;i++){
                    if(!layers[i].IsLoaded)
                        return false;
                }
                return true;
            }
        }
        /// <summary>
        /// Call order is Read, then Load, then Activate. Load only builds layers that are not yet
        /// loaded, so a layer shared with the previous background keeps its tilemaps.
        /// </summary>
        public void Load(){
            if(backgroundsContainer == null){
                backgroundsContainer = new GameObject("Backgrounds Container");
                var grid = backgroundsContainer.AddComponent<Grid>();
                grid.cellSize = new Vector2(8, 8) * 0.01f; // This makes it possible to move it by floats
            }
            // InitializeTileMaps reads palette lines when it creates renderers, so this
            // background's palettes are set on their lines first.
            for(int i=0;i<palettes.Length;i++){
                PaletteLines.SetPaletteLine(DefaultPaletteLines.CompilationPalette1 + i, palettes[i]);
            }
            for(int i=0;i<layers.Length;i++){
                var layer = layers[i];
                if(!layer.IsLoaded){
                    // Plane indexes outside the decoded range come back as null entries, which
                    // InitializeTileMaps skips.
                    var planes = GetPlanes(layer.layerData.planesIndexes);
                    layers[i].InitializeTileMaps(backgroundsContainer.transform, planes, artBlockOne, artBlockTwo);
                }
            }
        }

        public void Activate(){
            // Set again on activation because another background may have written the same palette
            // lines since Load.
            for(int i=0;i<palettes.Length;i++){
                PaletteLines.SetPaletteLine(DefaultPaletteLines.CompilationPalette1 + i, palettes[i]);
            }
            for(int i=0;i<layers.Length;i++){
                layers[i].Activate();
            }
            // Colour 0 of the first palette becomes the camera clear colour; Read may have
            // overwritten it with a fixed colour.
            PixelPerfectCameraReference.SetBackgroundColor(palettes[0].GetPixel(0, 0));
            SetupWaterEffect();
        }
        /// <summary>
        /// Only the first layer with a wave update type is used; the loop breaks on it. That
        /// layer's object and its direct children move to the effects layer so the effect camera
        /// can process them.
        /// </summary>
        private void SetupWaterEffect(){
            cameraEffects = CameraEffectsMaterial.Instance;
            var active = LayerUpdateType.Normal;
            bool isInFront = false;
            for(int i=0;i<layers.Length;i++){
                var layer = layers[i];
                if(layer.layerData.updateType == LayerUpdateType.WaveEffect || layer.layerData.updateType == LayerUpdateType.SmallWaveEffect){
                    layer.backgroundObject.layer = UnityLayers.LayerEffects;
                    foreach(Transform child in layer.backgroundObject.transform){
                        child.gameObject.layer = UnityLayers.LayerEffects;
                    }
                    active = layer.layerData.updateType;
                    // A layer with zOrder 10.1 or more counts as in front. Its effect camera gets
                    // depth -1 instead of 1.
                    isInFront = layer.layerData.zOrder >= 10.1f;
                    break;
                }
            }
            // With no wave layer the effect camera object is switched off, so a scene without
            // water clears any effect left from the previous scene.
            bool enabled = active != LayerUpdateType.Normal;
            if(enabled){
                cameraEffects.SetShader(ViewConstants.WaterEffectShader);
                var material = cameraEffects.Material;
                var (waveFunction, length) = GetWaveFunction(active);
                material.SetInteger("_WaveFunctionLength", length);
                material.SetFloatArray("_WaveFunction", waveFunction);
                cameraEffects.GetComponent<Camera>().depth = isInFront? -1: 1;
            }
            cameraEffects.gameObject.SetActive(enabled);
        }

        /// <summary>
        /// Layer l is kept only when the next background holds the very same instance at index l,
        /// which can happen through the shared layer cache. If the next background is null, not of
        /// this type, or has fewer layers, every unmatched layer is unloaded.
        /// </summary>
        public void Unload(IScrollableBackground nextBackground = null){
            var nextBackgroundResolved = nextBackground as RomScrollableBackground;
            for(int l=0;l<layers.Length;l++){
                if(nextBackgroundResolved == null || nextBackgroundResolved.layers.Length <= l || layers[l] != nextBackgroundResolved.layers[l])
                    layers[l].Unload();
            }
        }

        /// <summary>
        /// The result keeps the position of each requested index, because position decides where
        /// InitializeTileMaps places the plane. An index that is negative or past the end leaves a
        /// null gap.
        /// </summary>
        private PlaneMap[] GetPlanes(int[] planeIndexes){
            PlaneMap[] planes = new PlaneMap[planeIndexes.Length];
            for(int i = 0; i < planeIndexes.Length; i++){
                int planeIndex = planeIndexes[i];
                PlaneMap plane = null;
                if(planeIndex >= 0 && planeIndex < allPlanes.Count){
                    plane = allPlanes[planeIndexes[i]];
                }
                planes[i] = plane;
            }
            return planes;
        }

        private void CreateLayers(SceneBackgroundLayerData[] layersData){
            layers = new RomScrollableLayer[layersData.Length];
            for(int i=0;i<layersData.Length;i++){
                layers[i] = GetLayerForType(layersData[i]);
            }
        }

        /// <summary>
        /// SceneBackgroundLayerData does not override equality, so keys match by reference: a layer
        /// is reused only when the same data object is passed again. This class only adds entries
        /// and never removes them.
        /// </summary>
        static Dictionary<SceneBackgroundLayerData, RomScrollableLayer> loadedLayers = new ();
        private RomScrollableLayer GetLayerForType(SceneBackgroundLayerData data){
            if(loadedLayers.TryGetValue(data, out var layer)){
                return layer;
            }
            switch(data.updateType){
                case LayerUpdateType.BackyardRain:
                    // Backyard rain and arena spectators share one layer class and differ only in
                    // the rate passed, 4 or 8 divided by the frame rate.
                    layer = new RomScrollableLayerBackyardRain(data, 4f / ViewConstants.FramesPerSecond);
                    break;
                case LayerUpdateType.TruckBrokenDoor:
                    layer = new RomScrollableLayerTruck(data);
                    break;
                case LayerUpdateType.Stage4Elevator:
                    layer = new RomScrollableLayerStage4Elevator(data);
                    break;
                case LayerUpdateType.ArenaSpectators:
                    layer = new RomScrollableLayerBackyardRain(data, 8f / ViewConstants.FramesPerSecond);
                    break;
                case LayerUpdateType.Stage7Elevator:
                    layer = new RomScrollableLayerStage7Elevator(data);
                    break;
                case LayerUpdateType.Stage7ElevatorExtra:
                    layer = new RomScrollableLayerStage7ElevatorExtra(data);
                    break;
                case LayerUpdateType.Stage8Elevator:
                    layer = new RomScrollableLayerStage8Elevator(data);
                    break;
                case LayerUpdateType.AntiCameraY:
                    layer = new RomScrollableLayerAntiCameraY(data);
                    break;
                case LayerUpdateType.SwingingBoat:
                    layer = new RomScrollableLayerStage3SwingingBoat(data);
                    break;
                default:
                    layer = new RomScrollableLayer(data);
                    break;
            }
            loadedLayers.Add(data, layer);
            return layer;
        }

        /// <summary>
        /// Fills planes and art from the current scene or, failing that, from earlier scenes, then
        /// creates layers, reads palettes and palette rotation, and may force a background colour.
        /// </summary>
        public void Read(BinaryReaderBigEndian reader, int levelIndex, int sceneIndex, SceneBackgroundLayerData[] layersData, SceneData[] allScenes){
            // allPlanes
            int tempSceneIndex = sceneIndex;
            // Each pass reads the current scene's table entry, or adopts an earlier scene's built
            // planes. The post-decrement condition steps back one scene while nothing is found and
            // stops after scene 0. For example, sceneIndex 2 with zero entries for scenes 2 and 1
            // tries 2, then 1, then 0.
            do{
                RomScrollableBackground oldBackground = null;
                // Only earlier scenes are consulted for reuse; the current scene always reads its
                // own table entry.
                if(tempSceneIndex < sceneIndex){
                    oldBackground = (RomScrollableBackground)allScenes[tempSceneIndex]?.ScrollableBackground;
                }
                if(oldBackground?.allPlanes != null){
                    allPlanes = oldBackground.allPlanes;
                }else{
                    // The 4-byte entry is an absolute ROM address; zero means the scene has no
                    // data of its own.
                    RomContentPackSetup.PositionStreamOnSceneSpecificData(reader, 0x970E, levelIndex, tempSceneIndex, 4);
                    int romSceneAddress = reader.ReadInt32();
                    if(romSceneAddress != 0)
                        ReadPlanes(reader.BaseStream, romSceneAddress);
                }
            } while(allPlanes.Count == 0 && tempSceneIndex-- > 0);
            // artBlockOne
            tempSceneIndex = sceneIndex;
            do{
                RomScrollableBackground oldBackground = null;
                if(tempSceneIndex < sceneIndex){
                    oldBackground = (RomScrollableBackground)allScenes[tempSceneIndex]?.ScrollableBackground;
                }
                if(oldBackground?.artBlockOne != null){
                    this.artBlockOne = oldBackground.artBlockOne;
                }else{
                    RomContentPackSetup.PositionStreamOnSceneSpecificData(reader, 0x94B2, levelIndex, tempSceneIndex, 4);
                    int romArtAddress = reader.ReadInt32();
                    if(romArtAddress != 0)
                        artBlockOne = ReadCompressedArtTiles(reader.BaseStream, romArtAddress);
                }
            } while(artBlockOne == null && tempSceneIndex-- > 0);
            // artBlockTwo
            if(artBlockOne == null || artBlockOne.NumTiles < 280){
                tempSceneIndex = sceneIndex;
                do{
                    RomScrollableBackground oldBackground = null;
                    if(tempSceneIndex < sceneIndex){
                        oldBackground = (RomScrollableBackground)allScenes[tempSceneIndex]?.ScrollableBackground;
                    }
                    if(oldBackground?.artBlockTwo != null){
                        this.artBlockTwo = oldBackground.artBlockTwo;
                    }else{
                        RomContentPackSetup.PositionStreamOnSceneSpecificData(reader, 0x95E0, levelIndex, tempSceneIndex, 4);
                        int romArtAddress = reader.ReadInt32();
                        if(romArtAddress != 0)
                            artBlockTwo = ReadCompressedArtTiles(reader.BaseStream, romArtAddress);
                    }
                } while(artBlockTwo == null && tempSceneIndex-- > 0);
            }
            // Layers are created before palettes are read; the scene index change below affects
            // only palettes, rotation and colour.
            this.CreateLayers(layersData);
            
            // Level 6, scene 9 takes its palettes and palette rotation from scene 8. It still
            // meets the "sceneIndex >= 8" colour case below.
            if(levelIndex == 6 && sceneIndex == 9){
                sceneIndex--;
            }
            // Read Palettes
            ReadPalettes(reader, levelIndex, sceneIndex);
            this.paletteRotation = PaletteRotation.Load(reader, levelIndex, sceneIndex, palettes);

            // -1 means no override. Only one of the else-if cases can apply, but the level 2 case
            // stands apart from that chain.
            int backgroundColor = -1;
            if(levelIndex == 2 && sceneIndex == 1){
                backgroundColor = 0x6A;
            }
            if(levelIndex == 3 && sceneIndex > 4){
                backgroundColor = 0x400;
            }else if(levelIndex == 5 && sceneIndex <= 2){
                backgroundColor = 0xB22;
            }else if(levelIndex == 5 && sceneIndex == 5){
                backgroundColor = 0x602;
            }else if(levelIndex == 6 && sceneIndex >= 3 && sceneIndex < 7){
                backgroundColor = 0x944;
            }else if(levelIndex == 6 && sceneIndex == 7){
                backgroundColor = 0x964;
            }else if(levelIndex == 6 && sceneIndex >= 8){
                backgroundColor = 0xB96;
            }else if(levelIndex == 7){
                backgroundColor = 0xDB9;
            }
            if(backgroundColor >= 0){
                // The value is cast to a 16-bit colour word and written into the first palette,
                // which Activate later reads for the clear colour.
                var color = PaletteLoader.ToColor((short)backgroundColor);
                PaletteLoader.SetBackgroundColor(palettes[0], color);
            }
        }
        private void ReadPalettes(BinaryReaderBigEndian reader, int levelIndex, int sceneIndex){
            RomContentPackSetup.PositionStreamOnSceneSpecificData(reader, 0x983C, levelIndex, sceneIndex, 2);
            // Position is read before ReadInt16 advances the stream, so the signed 16-bit value is
            // an offset from the start of the table entry itself.
            int position = (int) reader.BaseStream.Position + reader.ReadInt16();
            this.palettes = new Texture2D[2];
            this.palettes[0] = PaletteLoader.Load(reader, position);
            // The second palette lies 32 bytes after the first.
            this.palettes[1] = PaletteLoader.Load(reader, position + 32);
        }
        private void ReadPlanes(System.IO.Stream stream, int sceneMappingsAddress){
            // The decompressed stream holds a run of planes back to back. Each is read as a 32 ×
            // 32 map of two-byte entries until the stream ends, and each is appended to allPlanes.
            var decompresedStream = ArtDecompressor.Run(stream, sceneMappingsAddress);
            var reader = new BinaryReaderBigEndian(decompresedStream);
            while(decompresedStream.Position < decompresedStream.Length){
                this.allPlanes.Add(PlaneMap.Read(reader));
            }
        }
        public static RomTiledTexture2D ReadCompressedArtTiles(System.IO.Stream fullStream, int sceneArtAddress){
            return new RomTiledTexture2D(ReadCompressedArt(fullStream, sceneArtAddress));
        }
        public static Texture2D ReadCompressedArt(System.IO.Stream fullStream, int sceneArtAddress){
            var decompresedStream = ArtDecompressor.Run(fullStream, sceneArtAddress);
            var art = ReadArt(decompresedStream);
            return art;
        }

        /// <summary>
        /// Reads 4-bit tiles of 32 bytes each from the given address. With no length given, it
        /// reads to the end of the stream. For example, a 1024-byte stream gives 32 tiles in a 320
        /// × 10 single-channel texture, one 10-pixel-wide slot per tile.
        /// </summary>
        public static Texture2D ReadArt(System.IO.Stream artStream, int address = 0, int lenght = -1){
            artStream.Seek(address, System.IO.SeekOrigin.Begin);
            if(lenght < 0)
                lenght = (int) artStream.Length - address;
            const int TileHeight = 8;
            const int TileWidth = 4;
            int tiles = artStream == null? 0: lenght / TileWidth / TileHeight; // 32 bytes = 8x8 pixels 4 bits each = 8x8 pixels 16 colors
            var newTex = Texture2DUtilities.Create(tiles*10, 10, TextureFormat.R8);
            for(int tileIndex = 0; tileIndex < tiles; tileIndex++){
                var tile = Tile.Read(artStream);
                tile.WriteToTexture2DSimplified(newTex, tileIndex);
            }
            newTex.Apply();
            return newTex;
        }

        public void Update(Vector2 cameraPosition, in GameModel game, bool isRunning){
            // Nothing moves or cycles while the game is not running.
            if(isRunning){
                // A new palette is pushed only on the frames when the rotation reports a change.
                if(paletteRotation != null && paletteRotation.TryUpdatedPalette(out var newPalette)){
                    PaletteLines.SetPaletteLine(paletteRotation.PaletteLine, newPalette);
                }
                for(int i=0;i<layers.Length;i++){
                    layers[i]?.UpdatePosition(in game, cameraPosition); // No lerp because each layer might react differently
                }
            }
        }

        // Water effect
        private static readonly float[] Stage3And6WaterEffectClassic = new float[] {
            0f, 0f, 0f, 1f, 1f, 1f, 2f, 2f, 3f, 3f, 3f, 4f, 4f, 4f, 5f, 5f, 5f, 5f, 6f, 6f, 6f, 6f, 7f, 7f, 7f, 7f, 7f, 7f, 7f, 7f, 7f, 7f, 7f, 7f, 7f, 7f, 7f, 7f, 7f, 7f, 7f, 7f, 7f, 6f, 6f, 6f, 6f, 5f, 5f, 5f, 5f, 4f, 4f, 4f, 3f, 3f, 3f, 2f, 2f, 1f, 1f, 1f, 0f, 0f, 0f, 0f, 0f, -1f, -1f, -1f, -2f, -2f, -3f, -3f, -3f, -4f, -4f, -4f, -5f, -5f, -5f, -5f, -6f, -6f, -6f, -6f, -7f, -7f, -7f, -7f, -7f, -7f, -7f, -7f, -7f, -7f, -7f, -7f, -7f, -7f, -7f, -7f, -7f, -7f, -7f, -7f, -7f, -6f, -6f, -6f, -6f, -5f, -5f, -5f, -5f, -4f, -4f, -4f, -3f, -3f, -3f, -2f, -2f, -1f, -1f, -1f, 0f, 0f
        };
        private static readonly float[] Stage3And6WaterEffect = new float[] {
            0f, 0.333f, 0.666f, 1f, 1.333f, 1.666f, 2f, 2.5f, 3f, 3.333f, 3.666f, 4f, 4.333f, 4.666f, 5f, 5.25f, 5.5f, 5.75f, 6f, 6.25f, 6.5f, 6.75f, 7f, 7.1f, 7.15f, 7.2f, 7.225f, 7.25f, 7.275f, 7.29f, 7.3f, 7.305f, 7.31f, 7.305f, 7.3f, 7.29f, 7.275f, 7.25f, 7.225f, 7.2f, 7.15f, 7.1f, 7f, 6.75f, 6.5f, 6.25f, 6f, 5.75f, 5.5f, 5.25f, 5f, 4.666f, 4.333f, 4f, 3.666f, 3.333f, 3f, 2.5f, 2f, 1.666f, 1.333f, 1f, 0.666f, 0.333f, 0f, -0.333f, -0.666f, -1f, -1.333f, -1.666f, -2f, -2.5f, -3f, -3.333f, -3.666f, -4f, -4.333f, -4.666f, -5f, -5.25f, -5.5f, -5.75f, -6f, -6.25f, -6.5f, -6.75f, -7f, -7.1f, -7.15f, -7.2f, -7.225f, -7.25f, -7.275f, -7.29f, -7.3f, -7.305f, -7.31f, -7.305f, -7.3f, -7.29f, -7.275f, -7.25f, -7.225f, -7.2f, -7.15f, -7.1f, -7f, -6.75f, -6.5f, -6.25f, -6f, -5.75f, -5.5f, -5.25f, -5f, -4.666f, -4.333f, -4f, -3.666f, -3.333f, -3f, -2.5f, -2f, -1.666f, -1.333f, -1f, -0.666f, -0.333f
        };

        private static readonly float[] Stage2WaterEffectClassic = new float[] {
            0f, 0f, 0f, 0f, 0f, 0f, 1f, 1f, 1f, 1f, 1f, 2f, 2f, 2f, 2f, 2f, 2f, 2f, 3f, 3f, 3f, 3f, 3f, 3f, 3f, 3f, 3f, 3f, 3f, 3f, 3f, 3f, 3f, 3f, 3f, 3f, 3f, 3f, 3f, 3f, 3f, 3f, 3f, 3f, 3f, 3f, 3f, 2f, 2f, 2f, 2f, 2f, 2f, 2f, 1f, 1f, 1f, 1f, 1f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, -1f, -1f, -1f, -1f, -1f, -2f, -2f, -2f, -2f, -2f, -2f, -2f, -3f, -3f, -3f, -3f, -3f, -3f, -3f, -3f, -3f, -3f, -3f, -3f, -3f, -3f, -3f, -3f, -3f, -3f, -3f, -3f, -3f, -3f, -3f, -3f, -3f, -3f, -3f, -3f, -3f, -2f, -2f, -2f, -2f, -2f, -2f, -2f, -1f, -1f, -1f, -1f, -1f, 0f, 0f, 0f, 0f, 0f
        };
        private static readonly float[] Stage2WaterEffect = new float[] {
            0f, 0.12f, 0.34f, 0.56f, 0.78f, 0.9f, 1f, 1.2f, 1.4f, 1.6f, 1.8f, 2f, 2.15f, 2.3f, 2.45f, 2.6f, 2.75f, 2.9f, 3f, 3.07f, 3.14f, 3.21f, 3.28f, 3.35f, 3.4f, 3.45f, 3.475f, 3.5f, 3.51f, 3.52f, 3.53f, 3.54f, 3.55f, 3.54f, 3.53f, 3.52f, 3.51f, 3.5f, 3.475f, 3.45f, 3.4f, 3.35f, 3.28f, 3.21f, 3.14f, 3.07f, 3f, 2.9f, 2.75f, 2.6f, 2.45f, 2.3f, 2.15f, 2f, 1.8f, 1.6f, 1.4f, 1.2f, 1f, 0.9f, 0.78f, 0.56f, 0.34f, 0.12f, 0f, -0.12f, -0.34f, -0.56f, -0.78f, -0.9f, -1f, -1.2f, -1.4f, -1.6f, -1.8f, -2f, -2.15f, -2.3f, -2.45f, -2.6f, -2.75f, -2.9f, -3f, -3.07f, -3.14f, -3.21f, -3.28f, -3.35f, -3.4f, -3.45f, -3.475f, -3.5f, -3.51f, -3.52f, -3.53f, -3.54f, -3.55f, -3.54f, -3.53f, -3.52f, -3.51f, -3.5f, -3.475f, -3.45f, -3.4f, -3.35f, -3.28f, -3.21f, -3.14f, -3.07f, -3f, -2.9f, -2.75f, -2.6f, -2.45f, -2.3f, -2.15f, -2f, -1.8f, -1.6f, -1.4f, -1.2f, -1f, -0.9f, -0.78f, -0.56f, -0.34f, -0.12f
        };

        (float[] function, int length) GetWaveFunction(LayerUpdateType layerEffect){
            if(layerEffect == LayerUpdateType.WaveEffect){
                if(!GameSessionConfiguration.data.hasImprovements){
                    return (Stage3And6WaterEffectClassic, 128);
                }
                return (Stage3And6WaterEffect, 128);
            }else if (layerEffect == LayerUpdateType.SmallWaveEffect){
                if(!GameSessionConfiguration.data.hasImprovements){
                    return (Stage2WaterEffectClassic, 126);
                }
                return (Stage2WaterEffect, 126);
            }
            return (null, 0);
        }
    }
}
