using System.Runtime.CompilerServices;

namespace Sor2NewEra.Gameplay
{
    /// <summary>
    /// Stab move for Jack; it defines no behaviour of its own.
    /// </summary>
    public class JackStabController : IEnemyMoveController
    {
        /// <summary>
        /// The stab is a plain attack: the knife animation plays out through the shared attack.
        /// </summary>
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            EnemyAttackController.Update(frameInfo, ref enemy, controller);
        }
    }
}
