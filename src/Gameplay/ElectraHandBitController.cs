using UnityEngine;
using Sor2NewEra;

namespace Sor2NewEra.Gameplay
{
    /// <summary>
    /// No move logic is defined in this class.
    /// </summary>
    public class ElectraHandBitController : IEnemyMoveController
    {
        /// <summary>
        /// The hand piece flies and settles exactly like a shawl piece.
        /// </summary>
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ElectraShawlBitController.Update(ref enemy.characterModel.itemModel);
        }
    }
}
