namespace Sor2NewEra.Gameplay
{
    /// <summary>
    /// Declared here with no members; the fire fist logic is not in this file.
    /// </summary>
    public class HakuyoFireFistController_18B7C : IEnemyMoveController
    {
        /// <summary>
        /// The fire fist plays out as the shared attack: hits are checked until the animation ends.
        /// </summary>
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            EnemyAttackController.Update(frameInfo, ref enemy, controller);
        }
    }
}
