using Fusion;

namespace Sor2NewEra.Gameplay
{
    /// <summary>
    /// Per-frame context for simulation code that is allowed to change the game state.
    /// </summary>
    public interface IUpdateFrameControllableInfo
    {
        // Current game simulation frame
        public int CurrentFrame { get; }
        
        // Player inputs for current simulation frame
        public InputEvent[] PlayersInputs { get; }

        // Current game model
        public ref GameModel EditableGameState { get; }

        public GameController Controller { get; }

        // Schedule "visual only" events, like animations and effects
        public delegate AViewEffect EffectCreator();

        /// <summary>
        /// delay (frames in the future) defaults to 0.
        /// </summary>
        public void Schedule(EffectCreator effectCreator, int delay = 0);

        // Schedule soft events, similar to effects, but can modify the game state
        public delegate AViewTrigger TriggerCreator();

        /// <summary>
        /// Same scheduling as Schedule, but for triggers that may change the game state.
        /// </summary>
        public void ScheduleTrigger(TriggerCreator triggerCreator, int framesInTheFuture = 0);
    }

    /// <summary>
    /// Read-only counterpart used by view code. The ref readonly return prevents writes to the
    /// model.
    /// </summary>
    public interface IUpdateFrameViewableInfo
    {
        // Current game simulation frame
        public int CurrentFrame { get; }

        // Current game model readonly copy
        public ref readonly GameModel GameStateReadOnly { get; }
    }
}
