namespace Sor2NewEra.Gameplay
{
    /// <summary>
    /// Triggers are created just to play a sound effect or something ephemeral.
    /// </summary>
    public abstract class AViewTrigger : AViewEffect
    {
        /// <summary>
        /// Triggers always use entity id -1, so they never take a view's delay into account.
        /// </summary>
        protected AViewTrigger() : base(-1) //The trigger does not refer to any entity.
        {

        }

    }
}
