using System;
using System.Collections;
using System.IO;
using SoundChips;
using UnityEngine;

namespace Sor2NewEra.Music
{
    /// <summary>
    /// Plays a VGM stream: the register writes a game made to the Mega Drive's sound chips, with
    /// the waits between them counted in samples at 44100 Hz. The AudioSource pulls the samples,
    /// the commands run as far as the waits allow and the chips render the time in between. At the
    /// end of the data a looping track goes on from the loop offset (or the start when there is
    /// none).
    /// </summary>
    public class VgmMusicPlayer : AMusicPlayer
    {
        private const int SampleRate = 44100;
        private const int Channels = 2;
        private const int Ident = 0x206D6756; // "Vgm "
        private const int Ym2612DacRegister = 0x2A;

        private readonly Stream vgmStream;
        private readonly MegaDriveSoundChips chips = new MegaDriveSoundChips();

        private byte[] vgm;
        private int endOffset;
        private int dataOffset;
        private int loopOffset;
        private int totalSamples;

        private byte[] dataBank;
        private int dataBankPosition;

        private int position;
        private int pendingWait;
        private bool loop;

        public VgmMusicPlayer(Stream vgmStream, AudioSource source) : base(source)
        {
            this.vgmStream = vgmStream;
        }

        public override IEnumerator LoadEnumerator()
        {
            if (vgm == null)
            {
                ReadHeader();
                clip = AudioClip.Create("VGM", totalSamples, Channels, SampleRate, true, OnAudioRead);
            }
            yield break;
        }

        /// <summary>
        /// Offsets in the header count from the field that holds them. Versions before 1.50 have
        /// no data offset field and their data starts at 0x40.
        /// </summary>
        private void ReadHeader()
        {
            vgm = new byte[vgmStream.Length];
            vgmStream.Position = 0;
            vgmStream.Read(vgm, 0, vgm.Length);

            if (ReadInt32(0x00) != Ident)
            {
                throw new InvalidDataException("Not a VGM stream");
            }
            int version = ReadInt32(0x08);
            endOffset = Math.Min(0x04 + ReadInt32(0x04), vgm.Length);
            totalSamples = ReadInt32(0x18);
            loopOffset = ReadInt32(0x1C) != 0 ? 0x1C + ReadInt32(0x1C) : 0;
            dataOffset = version >= 0x150 && ReadInt32(0x34) != 0 ? 0x34 + ReadInt32(0x34) : 0x40;
        }

        /// <summary>
        /// Starts from the beginning of the data each time.
        /// </summary>
        public override void Play(bool loop)
        {
            this.loop = loop;
            position = dataOffset;
            pendingWait = 0;
            dataBank = new byte[0];
            dataBankPosition = 0;
            base.Play(loop);
        }

        private void OnAudioRead(float[] data)
        {
            int frames = data.Length / Channels;
            int done = 0;
            while (done < frames)
            {
                if (pendingWait == 0 && !RunCommandsUntilWait())
                {
                    // The track has ended: the rest is silence.
                    Array.Clear(data, done * Channels, (frames - done) * Channels);
                    return;
                }
                int count = Math.Min(pendingWait, frames - done);
                chips.Render(data, done * Channels, count * Channels);
                pendingWait -= count;
                done += count;
            }
        }

        /// <summary>
        /// Returns false when the data ends and the track does not loop.
        /// </summary>
        private bool RunCommandsUntilWait()
        {
            while (pendingWait == 0)
            {
                if (position >= endOffset || vgm[position] == 0x66)
                {
                    if (!loop)
                    {
                        return false;
                    }
                    position = loopOffset != 0 ? loopOffset : dataOffset;
                    continue;
                }

                int command = vgm[position];
                switch (command)
                {
                    case 0x50:
                        chips.WritePsg(vgm[position + 1]);
                        position += 2;
                        break;
                    case 0x52:
                    case 0x53:
                        chips.WriteYm2612(command - 0x52, vgm[position + 1], vgm[position + 2]);
                        position += 3;
                        break;
                    case 0x61:
                        pendingWait = vgm[position + 1] | (vgm[position + 2] << 8);
                        position += 3;
                        break;
                    case 0x62:
                        pendingWait = 735; // one 60 Hz frame
                        position++;
                        break;
                    case 0x63:
                        pendingWait = 882; // one 50 Hz frame
                        position++;
                        break;
                    case 0x67:
                        ReadDataBlock();
                        break;
                    case 0xE0:
                        dataBankPosition = ReadInt32(position + 1);
                        position += 5;
                        break;
                    default:
                        if (command >= 0x70 && command <= 0x7F)
                        {
                            pendingWait = (command & 0x0F) + 1;
                            position++;
                        }
                        else if (command >= 0x80 && command <= 0x8F)
                        {
                            // Next byte of the data bank to the DAC, then wait n samples.
                            chips.WriteYm2612(0, Ym2612DacRegister, dataBank[dataBankPosition++]);
                            pendingWait = command & 0x0F;
                            position++;
                        }
                        else
                        {
                            Debug.LogWarning($"VGM command 0x{command:X2} at 0x{position:X} is not played; the track ends there");
                            position = endOffset;
                        }
                        break;
                }
            }
            return true;
        }

        /// <summary>
        /// 0x67 0x66 type size(4) data. Type 0 is YM2612 PCM data, appended to the data bank that
        /// the 0x8n commands read; other types are skipped.
        /// </summary>
        private void ReadDataBlock()
        {
            int type = vgm[position + 2];
            int size = ReadInt32(position + 3) & 0x7FFFFFFF;
            if (type == 0x00)
            {
                int start = dataBank.Length;
                Array.Resize(ref dataBank, start + size);
                Array.Copy(vgm, position + 7, dataBank, start, size);
            }
            position += 7 + size;
        }

        private int ReadInt32(int offset)
        {
            return BitConverter.ToInt32(vgm, offset);
        }
    }
}
