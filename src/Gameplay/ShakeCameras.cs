/*
 * Two static generators of vertical camera offsets whose counters advance by render delta over
 * fixed delta, so they move in fixed-step units at any frame rate. BoatShakeCamera loops through a
 * 16-entry sway without stopping. TruckShakeCamera stays at 0 until the global timer hits a
 * multiple of 128, then runs a 64-unit jolt. Their state is static and shared by every caller.
 */
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    public class BoatShakeCamera
    {
        private static int[] offsets = new int[16]
        {
            0, 0, -1, -2,
           -4, -6, -7, -7,
           -7, -7, -6, -4,
           -3, -2, 0, 0
        };

        private static float frameCounter = 0f;

        public static int CurrentOffset { get; private set; }

        public static int GetOffset(in GameModel game)
        {
            // Masking with 120 keeps bits 3 to 6, so the index runs 0 to 15 and moves once every 8
            // units over a 128-unit cycle; for example, counter 37 gives 32, then 8, then 4, which
            // is offset -4.
            int absSubChargeSmokeDelay = (int)frameCounter & 120;
            int index = (absSubChargeSmokeDelay >> 2) / 2;

            // The index is taken before the counter advances.
            frameCounter += Time.deltaTime / Time.fixedDeltaTime;

            CurrentOffset = offsets[index];
            return CurrentOffset;
        }
    }

    public class TruckShakeCamera
    {
        private static int[] offsets = new int[16]
        {
            0, 1, 0, 2,
            0, 0, 0, 1,
            0, 1, 0, 2,
            0, 4, 0, 2
        };

        private static float frameCounter = 0f;

        public static int GetOffset(in GameModel game)
        {
            if(frameCounter <= 0f)
            {
                // Only exact multiples of 128 start a jolt; until then each call returns 0.
                if ((game.globalTimer & 127) == 0)
                {
                    frameCounter = 64f;
                }
                return 0;
            }

            frameCounter -= Time.deltaTime / Time.fixedDeltaTime;
            if(frameCounter < 0f)
            {
                frameCounter = 0f;
            }

            // Counts down, so the table is read backwards twice; counter 63 gives 31 % 16 = 15,
            // offset 2, and 13.5 gives 6, offset 0.
            return offsets[((int)frameCounter / 2) % offsets.Length];
        }
    }
}
