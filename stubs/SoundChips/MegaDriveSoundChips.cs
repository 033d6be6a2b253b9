// Stand-in for the Mega Drive's sound chips, the Yamaha YM2612 (FM synthesis and DAC) and the
// SN76489 PSG: a device that turns register writes into sound. This class takes the writes and
// renders silence.
using System;

namespace SoundChips
{
    public class MegaDriveSoundChips
    {
        private readonly byte[,] ym2612Registers = new byte[2, 256];
        private byte psgLastWrite;

        /// <summary>
        /// Port 0 holds the first three FM channels and the DAC, port 1 the other three.
        /// </summary>
        public void WriteYm2612(int port, int register, int value)
        {
            ym2612Registers[port, register] = (byte)value;
        }

        public void WritePsg(int value)
        {
            psgLastWrite = (byte)value;
        }

        /// <summary>
        /// Fills count interleaved samples of the buffer from offset on.
        /// </summary>
        public void Render(float[] buffer, int offset, int count)
        {
            Array.Clear(buffer, offset, count);
        }
    }
}
