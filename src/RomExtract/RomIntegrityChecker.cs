/*
 * Runs six checks on a ROM file through a big-endian reader and ORs a flag into the result for
 * each check that fails, without stopping early. One call therefore reports every issue found. It
 * seeks before each read and leaves the stream wherever the checksum loop ends.
 */
using System;
using System.Linq;

namespace Sor2NewEra.RomExtract {
    using System;
    using System.IO;
    public static class RomIntegrityChecker {
        public static RomIntegrityIssues CheckRomIntegrity(BinaryReaderBigEndian reader) {
            var stream = reader.BaseStream;
            var issues = RomIntegrityIssues.None;

            //Check file size
            if(stream.Length != RomGuide.SizeInBytes) {
                issues |= RomIntegrityIssues.FileSizeIsNot2MB;
            }

            //Check internal header
            //It can't check where its in, rather its assumed its in the right place
            {
                stream.Seek(RomGuide.RomHeaderAddress, SeekOrigin.Begin);
                var shouldBe = RomGuide.RomHeader;
                var read = new byte[shouldBe.Length];
                // On a file too short to hold the header, the unread part of read stays zero and
                // the comparison fails.
                stream.Read(read, 0, shouldBe.Length);

                if(!read.SequenceEqual(shouldBe)) {
                    issues |= RomIntegrityIssues.DoesntContainSOR2Header;
                }
            }

            //Check checksum inside header
            stream.Seek(RomGuide.ChecksumAddress, SeekOrigin.Begin);
            var checksumInHeader = reader.ReadInt16();
            if(checksumInHeader != RomGuide.ChecksumInHeader) {
                issues |= RomIntegrityIssues.ChechsumIsIncorrect;
            }

            //Check rom size inside header
            stream.Seek(RomGuide.RomSizeAddress, SeekOrigin.Begin);
            var romSizeInHeader = reader.ReadInt32();
            if(romSizeInHeader != RomGuide.RomSizeInHeader) {
                issues |= RomIntegrityIssues.RomSizeIsIncorrect;
            }

            // For a correct 2097152-byte file, the expected field value of 2097151 equals the
            // stream length minus 1, so both this check and the one above pass.
            if(romSizeInHeader != stream.Length - 1) {
                issues |= RomIntegrityIssues.RomSizeIsInconsistent;
            }

            //Check checksum
            var checksum = ComputeChecksum(reader);
            if(checksumInHeader != checksum) {
                issues |= RomIntegrityIssues.ChecksumIsInconsistent;
            }

            return issues;
        }

        /// <summary>
        /// Adds signed two-byte big-endian words starting at RomBeginningAddress. Each sum is cast
        /// back to short, so in the default unchecked context it wraps modulo 65536.
        /// </summary>
        private static short ComputeChecksum(BinaryReaderBigEndian reader) {
            reader.BaseStream.Seek(RomGuide.RomBeginningAddress, SeekOrigin.Begin);
            short checksum = 0;
            // Each pass needs at least two bytes left. With a length of 515, the only read starts
            // at 512, and byte 514 is not summed.
            while(reader.BaseStream.Position < reader.BaseStream.Length - 1) {
                checksum += reader.ReadInt16();
            }

            return checksum;
        }

        /// <summary>
        /// CheckRomIntegrity can set every flag here except InvalidFile.
        /// </summary>
        [Flags]
        public enum RomIntegrityIssues {
            None = 0,
            FileSizeIsNot2MB = 1 << 0,
            DoesntContainSOR2Header = 1 << 1,
            ChechsumIsIncorrect = 1 << 2,
            RomSizeIsIncorrect = 1 << 3,
            ChecksumIsInconsistent = 1 << 4,
            RomSizeIsInconsistent = 1 << 5,
            InvalidFile = 1 << 6,
        }
    }
}
