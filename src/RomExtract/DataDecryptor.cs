/*
 * Recovers packed data by XOR-ing it with a repeating key and inflating the result with Deflate.
 * It hands out the inflated bytes either as length-prefixed records or all at once. ReadNext and
 * ReadAll share one stream position, so ReadAll returns only what earlier ReadNext calls left.
 */
using System.IO;
using System.IO.Compression;
using UnityEngine;

namespace Sor2NewEra.RomExtract
{
    public class DataDecryptor
    {
        private BinaryReader dataStream;

        public DataDecryptor(in byte[] sourceBytes, in byte[] keyBytes)
        {
        
            var decompressStream = new DeflateStream(new MemoryStream(DecryptData(in sourceBytes, in keyBytes)), CompressionMode.Decompress);
            
            dataStream = new BinaryReader(decompressStream);
        }

        public byte[] ReadNext()
        {
            // The length prefix is a little-endian 32-bit count, as the plain BinaryReader reads
            // it.
            var size = dataStream.ReadInt32();
            return dataStream.ReadBytes(size);
        }
    
        public byte[] ReadAll()
        {
            using (MemoryStream output = new MemoryStream())
            {
                byte[] buffer = new byte[4096];
                int bytesRead;
                while ((bytesRead = dataStream.Read(buffer, 0, buffer.Length)) != 0)
                {
                    output.Write(buffer, 0, bytesRead);
                }
                return output.ToArray();
            }
        }

        private static byte[] DecryptData(in byte[] bytes, in byte[] keyBytes)
        {
            byte[] tempBytes = new byte[bytes.Length];

            for (int i = 0; i < bytes.Length; i++)
            {
                // The key repeats, so with a 3-byte key, byte 5 is XOR-ed with key byte 2.
                tempBytes[i] = (byte)(bytes[i] ^ keyBytes[i % keyBytes.Length]);
            }

            return tempBytes;
        } 
    }
}
