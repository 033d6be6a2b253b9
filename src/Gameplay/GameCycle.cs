/*
 * Runs the fixed-step simulation over a ring of game states and rolls back when input arrives for
 * frames already simulated. UpdateFrame first asks InputBuffer for the oldest frame that received
 * new input and re-simulates from there up to the present. It then advances one frame and discards
 * input and effects that are out of range. Each step copies frame N into the slot for N+1 and lets
 * the GameController edit that copy, so slot nextFrameId holds the latest state. While catching
 * up, presentFrameId holds the frame being returned to so scheduled effects are tagged with it.
 */
using Sor2NewEra.Menu;
using Sor2NewEra.Netplay;
using System;
using System.Linq;
using UnityEngine;
using static Sor2NewEra.Gameplay.ViewEffectsBuffer;

namespace Sor2NewEra.Gameplay
{
    public class GameCycle : IUpdateFrameViewableInfo, IUpdateFrameControllableInfo
    {
        readonly GameModel[] statesBuffer;
        public InputBuffer InputBuffer { get; private set; }
        readonly ViewEffectsBuffer effectsBuffer;

        int nextFrameId;
        int presentFrameId = -1;
        GameController gameController;

        public GameController Controller => gameController;

        /// <summary>
        /// One less than the slot count. ProcessRollback refuses any rollback that reaches this
        /// many frames back.
        /// </summary>
        internal int BufferCapacity => statesBuffer.Length - 1;

        #region Interfaces
        public int CurrentFrame => nextFrameId;

        public int OldestFrame
        {
            get
            {
                // With 61 slots, InputBuffer.MaxFrame 30 and nextFrameId 100, this gives 100 - 31
                // = 69. Early in a session the result is clamped to 0.
                var frame = nextFrameId - (statesBuffer.Length - InputBuffer.MaxFrame);
                return frame < 0 ? 0 : frame;
            }
        }

        /// <summary>
        /// Slot nextFrameId + 1 holds the copy InternalUpdateFrame made just before calling the
        /// controller, so edits land in the frame being produced.
        /// </summary>
        public ref GameModel EditableGameState => ref GetState(nextFrameId + 1);

        public InputEvent[] PlayersInputs => InputBuffer.GetPlayersInput(nextFrameId);

        /// <summary>
        /// The latest simulated state, the one the view shows.
        /// </summary>
        public ref readonly GameModel GameStateReadOnly => ref GetState(nextFrameId);

        public void Schedule(IUpdateFrameControllableInfo.EffectCreator effectCreator, int framesInTheFuture = 0)
        {
            // presentFrameId is positive only inside RollbackFromFrame. Effects scheduled during
            // catch-up are therefore tagged with the frame the rollback is returning to, not the
            // re-simulated one.
            effectsBuffer?.Schedule(nextFrameId + framesInTheFuture, presentFrameId > 0 ? presentFrameId : nextFrameId, effectCreator.Invoke());
        }

        public void ScheduleTrigger(IUpdateFrameControllableInfo.TriggerCreator triggerCreator, int framesInTheFuture = 0)
        {
            // Triggers are dropped entirely when there is no effects buffer or the play is not
            // valid.
            if (effectsBuffer == null || GameSessionConfiguration.IsValidPlay == false)
            {
                return;
            }
            effectsBuffer.Schedule(nextFrameId + framesInTheFuture, presentFrameId > 0 ? presentFrameId : nextFrameId, triggerCreator.Invoke());
        }
        #endregion

        public GameCycle(in GameModel initialState, GameController gameController, int bufferCapacity, int inputBufferCapacity, ViewEffectsBuffer effectsBuffer = null, int frameId = 0)
        {
            this.gameController = gameController;
            this.effectsBuffer = effectsBuffer;
            statesBuffer = (new GameModel[bufferCapacity + 1]);
            InputBuffer = new InputBuffer(Players.Count, inputBufferCapacity);

            // The start frame maps into the ring by modulo, so a cycle can begin at a nonzero
            // frame id.
            statesBuffer[frameId % statesBuffer.Length] = initialState;
            nextFrameId = frameId;
        }

        public void UpdateFrame()
        {
            ProcessRollback();
            InternalUpdateFrame();
            InputBuffer.DiscardOldestInput(CurrentFrame);
            effectsBuffer?.DiscardOldestEffects(OldestFrame);
        }

        void ProcessRollback()
        {
            var oldestFrameWithNewInput = InputBuffer.CheckLowestFrameId();
            
            // CheckLowestFrameId returns int.MaxValue when nothing arrived. That case, like input
            // only for present or future frames, needs no re-simulation.
            if (oldestFrameWithNewInput >= nextFrameId)
            {
                return;
            }
            
            // A gap of BufferCapacity frames or more is not rolled back. It is logged and the
            // netplay session is disconnected instead.
            if (nextFrameId - oldestFrameWithNewInput >= BufferCapacity)
            {
                ErrorDisplayBehaviour.LogError("Network hickup");
                NetplayBehaviour.Instance?.Disconnect();
                return;
            }
            
            // Marking happens before re-simulation and confirmation after it, so the cancellation
            // step brackets every effect scheduled while catching up.
            effectsBuffer?.MarkNextEffectsForCancelation(oldestFrameWithNewInput);
            RollbackFromFrame(oldestFrameWithNewInput);
            effectsBuffer?.ConfirmCancelations();
        }

        void RollbackFromFrame(int frameId)
        {
            // For example, with nextFrameId 100 and new input at frame 97, the counter rewinds to
            // 97 and three steps run to return to 100.
            int framesToCatchUp = nextFrameId - frameId;
            presentFrameId = nextFrameId;
            nextFrameId = frameId;
            for (int i = 0; i < framesToCatchUp; i++)
            {
                InternalUpdateFrame();
            }
            // Resetting to -1 makes Schedule tag effects with nextFrameId again.
            presentFrameId = -1;
        }

        internal void InternalUpdateFrame()
        {
            ref GameModel currentState = ref GetState(nextFrameId);
            // The copy must come before the controller runs so that frame N stays intact in its
            // slot for later rollbacks.
            CopyStateToFrame(nextFrameId + 1, in currentState);
            gameController.UpdateFrame(this);
            nextFrameId++;
        }

        public void SetState(int frameId, in GameModel game)
        {
            CopyStateToFrame(frameId, in game);
            // The given state becomes the latest frame. Input frame tracking is reset, but stored
            // input is kept.
            nextFrameId = frameId;
            InputBuffer.Reset(false);
        }

        public void SetFrame(int newCurrentFrame)
        {
            // Moving forward runs full updates, including rollback and discards. A target behind
            // the current frame only moves the counter; no older state is restored.
            while (nextFrameId < newCurrentFrame)
            {
                UpdateFrame();
            }

            if (nextFrameId >= newCurrentFrame)
            {
                nextFrameId = newCurrentFrame;
            }
        }

        #region Receivers
        internal ref GameModel GetState(int frameId) => ref statesBuffer[frameId % statesBuffer.Length];

        internal void CopyStateToFrame(int frameId, in GameModel gameState) => statesBuffer[frameId % statesBuffer.Length] = gameState;
        #endregion
    }
}
