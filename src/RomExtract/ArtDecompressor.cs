/*
 * Unpacks a compressed art block into a new MemoryStream, which is returned rewound to position 0.
 * After a two-byte count, the top bits of each command byte pick one action: copy bytes from a
 * distance back in the output, continue copying after the last copied byte, repeat one input byte,
 * or pass input bytes through. A copy reads the output by seeking back, then seeks to the end of
 * the output to append.
 */
using System.IO;

namespace Sor2NewEra.RomExtract {
    public static class ArtDecompressor {
        public static Stream Run(Stream input, long artAddress) {
            int a, x, y = 0, dstart = 0;
            int d0 = 0;

            input.Seek(artAddress, SeekOrigin.Begin);
            var output = new MemoryStream();

            // The low byte comes first: bytes 0x10 then 0x02 give 0x0210, or 528.
            int length = 0;
            length = fgetc(input);
            length ^= fgetc(input) << 8;

            for(int i = 0; i < length; i++) {
                // Stops once the input read since artAddress, count bytes included, exceeds the
                // count.
                if(ftell(input) - artAddress > length) {
                    break;
                }

                a = fgetc(input);

                // Bits 5-6 give a copy of 4 to 7 bytes, and the low 5 bits with the next byte give
                // the distance back: 0xA5 then 0x10 copies 5 bytes from 1296 back.
                if((a & 0x80) == 0x80) {
                    x = (a & 0x60) / 32 + 4;
                    y = (a & 0x1F) * 256;
                    y ^= fgetc(input);
                    for(int j = 0; j < x; j++) {
                        fseek(output, -y, SeekOrigin.Current);
                        dstart = (int)ftell(output);
                        d0 = fgetc(output);
                        fseek(output, 0, SeekOrigin.End);
                        fputc(d0, output);
                    }

                    // 0x80 matches none of the later tests, so each command byte runs only one
                    // branch.
                    a = 0x80;
                }

                // Reached only when the top bits are 011. It copies as many bytes as the low 5
                // bits give, taken from just after dstart, the source of the last back-reference.
                if((a & 0x60) == 0x60) {
                    x = a & 0x1F;
                    for(int j = 0; j < x; j++) {
                        dstart++;
                        fseek(output, dstart, SeekOrigin.Begin);
                        d0 = fgetc(output);
                        fseek(output, 0, SeekOrigin.End);
                        fputc(d0, output);
                    }

                    a = 0x80;
                }

                if((a & 0x40) == 0x40) {
                    if((a & 0x10) == 0x10) {
                        // a ^ 0x50 keeps the low 4 bits, which form a 12-bit run length with the
                        // next byte, plus 4.
                        x = (a ^ 0x50) * 256;
                        x = (x ^ fgetc(input)) + 4;
                        d0 = fgetc(input);
                        for(int j = 0; j < x; j++) {
                            fputc(d0, output);
                        }

                        a = 0x40;
                    } else if((a & 0x10) == 0) {
                        x = a ^ 0x40;
                        x += 4;
                        d0 = fgetc(input);
                        for(int j = 0; j < x; j++) {
                            fputc(d0, output);
                        }

                        a = 0x40;
                    }
                }

                if((a & 0x20) == 0x20) {
                    x = (a ^ 0x20) * 256;
                    x ^= fgetc(input);
                    for(int j = 0; j < x; j++) {
                        d0 = fgetc(input);
                        fputc(d0, output);
                    }

                    a = 0x20;
                }

                if((a & 0xE0) == 0) {
                    x = a;
                    for(int j = 0; j < x; j++) {
                        d0 = fgetc(input);
                        fputc(d0, output);
                    }
                }
            }

            output.Position = 0;
            return output;
        }

        private static int fgetc(Stream stream) {
            return stream.ReadByte();
        }

        private static void fputc(int k, Stream stream) {
            stream.WriteByte((byte)k);
        }

        private static void fseek(Stream stream, int ammount, SeekOrigin pos) {
            stream.Seek(ammount, pos);
        }

        private static long ftell(Stream stream) {
            return stream.Position;
        }
    }
}
