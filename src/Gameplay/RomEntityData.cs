/*
 * Builds an entity's animations, sprites and gameplay logic directly from the game ROM, reading
 * fixed tables indexed by character id. The constructor first converts the character's art and
 * animations. It then fills logic fields from separate ROM tables, and finally builds a small icon
 * for ids below 30 and a portrait for ids 0 to 3. The portrait tile art is decompressed once and
 * cached in a static field shared by all instances.
 */
using System.IO;
using Sor2NewEra.RomExtract;
using UnityEngine;
namespace Sor2NewEra.Gameplay
{
    public class RomEntityData : AEntityData
    {
        private static RomTiledTexture2D portraitsArt;
        public override bool UsePalette => true;

        /// <summary>
        /// Each helper below seeks to an absolute address before reading, so none depends on where
        /// the previous read left the stream.
        /// </summary>
        public RomEntityData(string entityName, int characterId, Character character, BinaryReaderBigEndian reader) : base(ContentPacks.OriginalPackHash, entityName)
        {
            this.logicData = new LogicData();
            character.ToData(reader, characterId, out this.animationsSetData, out this.logicData.animationsLogic, out this.spriteFrames);
            this.animationsSetData.PrecomputeInitialFramesOnAllAnimations();
            
            this.logicData.codeId = characterId;
            // Only ids 0 to 3 count as playable; only they get a walk speed, and others keep zero.
            this.logicData.isPlayable = characterId < 4;
            if (this.logicData.isPlayable)
                this.logicData.walkSpeed = ReadSpeed(reader, characterId);

            AddGrabOffsetsToLogicsJson(reader, this.logicData, characterId);
            AddQuakeForcesToLogicsJson(reader, this.logicData, characterId);

            if (characterId < 30)
                this.iconSprite = ReadIconSprite(reader, characterId);

            if (characterId < 4)
                this.largeIconSprite = ReadLargeIconSprite(reader, characterId);
        }

        private int ReadSpeed(BinaryReaderBigEndian reader, int characterId)
        {
            // Speeds are 16-bit entries, hence the stride of 2 per character id.
            reader.BaseStream.Seek(0x0C0EA + characterId * 2, SeekOrigin.Begin);
            return reader.ReadUInt16();
        }

        private void AddGrabOffsetsToLogicsJson(BinaryReaderBigEndian reader, LogicData logicData, int characterId)
        {
            // Both grab tables use a 4-byte stride per character, but only the first signed 16-bit
            // value of each entry is read.
            reader.BaseStream.Seek(0x0561A + characterId * 4, SeekOrigin.Begin);
            logicData.frontGrabOffset = reader.ReadInt16();

            reader.BaseStream.Seek(0x05692 + characterId * 4, SeekOrigin.Begin);
            logicData.backGrabOffset = reader.ReadInt16();
        }

        private void AddQuakeForcesToLogicsJson(BinaryReaderBigEndian reader, LogicData logicData, int characterId)
        {
            reader.BaseStream.Seek(0x0EB0E + characterId * 2, SeekOrigin.Begin);
            // Two consecutive bytes per character; dividing by 63 scales each to a float, so a
            // byte of 63 becomes 1.0.
            logicData.knockedDownQuakeEffect = reader.ReadUInt8() / 63f;
            logicData.thrownQuakeEffect = reader.ReadUInt8() / 63f;
        }

        private ASpriteProvider ReadIconSprite(BinaryReaderBigEndian reader, int characterId)
        {
            reader.BaseStream.Seek(27938 + characterId * 4, SeekOrigin.Begin);
            long address = reader.ReadUInt32();

            Piece whole = Piece.Read(reader.BaseStream, address, 8 / 4, 8 / 4);
            // Row count comes from the tile count divided by the width, e.g. 6 tiles at width 2
            // gives 3 rows and a 16×24 texture.
            int height = whole.tiles.Length / whole.Width;
            Texture2D texture = Texture2DUtilities.Create(whole.Width * 8, height * 8, TextureFormat.R8);
            texture.Clear();
            for (int x = 0; x < whole.Width; x++)
            {
                for (int y = 0; y < height; y++)
                {
                    Vector2Int offset = new(1 + (y * 8), 1 + (x * 8));
                    whole.GetTile(x, whole.Height - 1 - y).WriteToTexture2D(texture, offset);
                }
            }
            texture.Apply();
            return new RomSpriteProvider(texture, new(4, 4));
        }

        private IGameObjectProvider ReadLargeIconSprite(BinaryReaderBigEndian reader, int characterId)
        {
            if (characterId > 3)
                return null;

            portraitsArt ??= RomScrollableBackground.ReadCompressedArtTiles(reader.BaseStream, 0x34A98);

            reader.BaseStream.Seek(RomGuide.CharacterPortraitsPlaneMapAddress[characterId], SeekOrigin.Begin);
            return new RomTileMapsObjectProvider(PlaneMap.Read(reader), portraitsArt);
        }

        /// <summary>
        /// Does not call the base implementation, so the data built in the constructor is not
        /// cleared on unload.
        /// </summary>
        protected override void UnloadProtectedFields()
        {

        }
    }
}
