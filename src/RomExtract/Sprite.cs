using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Sor2NewEra.RomExtract {
    /// <summary>
    /// A ROM sprite: pieces of tiles placed around the object's position (the origin, in pixels,
    /// y down as on the console).
    /// </summary>
    public class Sprite {
        private readonly List<PieceSettings> settings = new List<PieceSettings>();
        private readonly List<Piece> pieces = new List<Piece>();

        private int minX, minY, maxX, maxY;

        /// <summary>
        /// The origin in texture pixels (y up), from the bottom-left corner of CreateTexture.
        /// </summary>
        public Vector2Int Pivot { get; private set; }

        /// <summary>
        /// Reads a sprite mapping at mapAddress: a 16-bit piece count, then one 6-byte
        /// PieceSettings record per piece. Each piece takes (width + 1) x (height + 1) tiles from
        /// the art, starting at tile spriteIndex counted from artStreamAddress.
        /// </summary>
        public static Sprite Read(BinaryReaderBigEndian reader, long mapAddress, Stream artStream, long artStreamAddress) {
            var sprite = new Sprite();

            reader.BaseStream.Seek(mapAddress, SeekOrigin.Begin);
            int numPieces = reader.ReadUInt16();
            for(int i = 0; i < numPieces; i++) {
                sprite.settings.Add(PieceSettings.Read(reader));
            }
            // The art may be the same stream as the mapping, so it is read after all the records.
            foreach(var s in sprite.settings) {
                long artAddress = artStreamAddress + s.planeMap.spriteIndex * 32;
                sprite.pieces.Add(Piece.Read(artStream, artAddress, s.width + 1, s.height + 1));
            }
            sprite.ComputeBounds();
            return sprite;
        }

        /// <summary>
        /// Reads one piece of mapping.width x mapping.height tiles from the stream's current
        /// position, leaving it just after the art. The mapping's pivot is relative to the
        /// piece's size, from its bottom-left corner.
        /// </summary>
        public static Sprite Read(Stream artStream, CustomFrameMapping mapping) {
            var sprite = new Sprite();
            int width = mapping.width * 8;
            int height = mapping.height * 8;

            sprite.settings.Add(new PieceSettings {
                x = -Mathf.RoundToInt(mapping.pivot.x * width),
                y = -Mathf.RoundToInt((1 - mapping.pivot.y) * height),
                planeMap = new PlaneMapping()
            });
            sprite.pieces.Add(Piece.Read(artStream, artStream.Position, mapping.width, mapping.height));
            sprite.ComputeBounds();
            return sprite;
        }

        private void ComputeBounds() {
            if(settings.Count == 0)
                return;
            minX = minY = int.MaxValue;
            maxX = maxY = int.MinValue;
            for(int i = 0; i < settings.Count; i++) {
                minX = Mathf.Min(minX, settings[i].x);
                minY = Mathf.Min(minY, settings[i].y);
                maxX = Mathf.Max(maxX, settings[i].x + pieces[i].Width * 8);
                maxY = Mathf.Max(maxY, settings[i].y + pieces[i].Height * 8);
            }
            Pivot = new Vector2Int(-minX, maxY);
        }

        /// <summary>
        /// One R8 texture just large enough for every piece, index 0 transparent. Pieces are
        /// drawn last to first, so the first piece ends up in front, as on the console.
        /// </summary>
        public Texture2D CreateTexture() {
            var texture = Texture2DUtilities.Create(Mathf.Max(1, maxX - minX), Mathf.Max(1, maxY - minY), TextureFormat.R8);
            texture.Clear();
            for(int i = pieces.Count - 1; i >= 0; i--) {
                var s = settings[i];
                // Texture rows go up, so the piece's top edge at y becomes maxY - y and its
                // bottom-left corner sits a piece height lower.
                var offset = new Vector2Int(s.x - minX, maxY - (s.y + pieces[i].Height * 8));
                // Piece lays rows upwards in stored order; flipping y once more turns it upright.
                pieces[i].WriteToTexture2D(texture, offset, s.planeMap.flipX, !s.planeMap.flipY);
            }
            texture.Apply();
            return texture;
        }
    }
}
