/*
 * Stores per-frame, per-player input in a ring of arrays. It tracks the newest frame seen and the
 * oldest frame that received input since the last check, and GameCycle reads the latter to pick
 * its rollback point. Input for the same player and frame is merged by OR. On each step the slot
 * discardOffset frames ahead is cleared. When connected, input drifting that far either way
 * requests a resync.
 */
using Sor2NewEra.Menu;
using Sor2NewEra.Netplay;
using System;

namespace Sor2NewEra.Gameplay
{
    public class InputBuffer
    {
        readonly InputEvent[][] inputBuffer;
        readonly int numPlayers;

        public event Action<int, int, InputEvent> OnInputAdded;

        public int MaxFrame => discardOffset - 1;

        public int NewestFrameId { get; private set; } = -1;
        int oldestFrameId = int.MaxValue;
        readonly int discardOffset;

        public InputBuffer(int numPlayers, int bufferSize)
        {
            inputBuffer = new InputEvent[bufferSize + 1][];
            this.numPlayers = numPlayers;
            // For example, a size of 60 gives 61 slots, a discardOffset of 31 and a MaxFrame of
            // 30.
            discardOffset = (bufferSize / 2) + 1;
        }

        public void Reset(bool clearInput)
        {
            // Frame tracking is always reset. Stored input is wiped only when clearInput is true.
            NewestFrameId = -1;
            oldestFrameId = int.MaxValue;
            if (clearInput)
            {
                for (int bufferIndex = 0; bufferIndex < inputBuffer.Length; bufferIndex++)
                {
                    inputBuffer[bufferIndex] = null;
                }
            }
        }

        internal InputEvent[] GetPlayersInput(int frameId)
        {
            var playersInput = inputBuffer[frameId % inputBuffer.Length];
            if (playersInput != null)
            {
                return playersInput;
            }
            // A frame with no input gets a new array of nulls, which is not stored.
            return new InputEvent[numPlayers];
        }

        internal void DiscardOldestInput(int currentFrameId)
        {
            if (NetplayBehaviour.Instance != null && NetplayBehaviour.Instance.IsConnected)
            {
                // Newer input discardOffset or more frames ahead of the current frame counts as
                // behind the host. Input that old behind it counts as ahead. Both request a
                // resync.
                if (NewestFrameId - currentFrameId >= discardOffset)
                {
                    ErrorDisplayBehaviour.LogWarning("Resynching (behind host)");
                    GameSessionBehavior.Instance?.Network.Resync(false);
                }
                if (currentFrameId - oldestFrameId >= discardOffset)
                {
                    ErrorDisplayBehaviour.LogWarning("Resynching (ahead of host)");
                    GameSessionBehavior.Instance?.Network.Resync(false);
                }
            }

            // With 61 slots and an offset of 31, frame 100 clears slot 131 % 61 = 9. That slot
            // held frame 70's input and is next used by frame 131.
            inputBuffer[(currentFrameId + discardOffset) % inputBuffer.Length] = null;
        }

        public void AddPlayerInput(int playerId, int frameId, InputEvent inputEvent)
        {
            if (frameId > NewestFrameId)
            {
                // Slots are cleared by index from the one after the previous newest frame up to,
                // but not including, this frame's slot.
                int bufferFrameId = frameId % inputBuffer.Length;
                int lastBufferFrame = (NewestFrameId + 1) % inputBuffer.Length;
                for (int index = lastBufferFrame; index < bufferFrameId; index++)
                {
                    inputBuffer[index] = null;
                }
                NewestFrameId = frameId;
            }
            else if (NewestFrameId - frameId >= inputBuffer.Length)
            {
                if (NetplayBehaviour.Instance != null && NetplayBehaviour.Instance.IsConnected)
                {
                    GameSessionBehavior.Instance.Network.Resync(false);
                }
                ErrorDisplayBehaviour.LogError($"Adding input older than input buffer size " +
                    $"({frameId} << {NewestFrameId})");
                return;
            }

            AddInputOnBuffer(playerId, frameId, inputEvent);
            if (frameId < oldestFrameId)
            {
                // The running minimum is what CheckLowestFrameId later reports as the rollback
                // point.
                oldestFrameId = frameId;
            }
            OnInputAdded?.Invoke(playerId, frameId, inputEvent);
        }

        internal int CheckLowestFrameId()
        {
            // Reading resets the tracker, so each frame's rollback sees only input added since the
            // previous call.
            var oldestFrameId = this.oldestFrameId;
            this.oldestFrameId = int.MaxValue;
            return oldestFrameId;
        }

        void AddInputOnBuffer(int playerId, int frameId, InputEvent inputEvent)
        {
            var bufferId = frameId % inputBuffer.Length;
            var inputEvents = inputBuffer[bufferId];
            if (inputEvents == null)
            {
                inputEvents = new InputEvent[numPlayers];
                inputBuffer[bufferId] = inputEvents;
            }
            var input = inputEvents[playerId];
            // A second event for the same player and frame is OR-merged into the stored one rather
            // than replacing it.
            if (input != null)
            {
                input.Merge(inputEvent);
            }
            else
            {
                inputEvents[playerId] = inputEvent;
            }
        }
    }
}
