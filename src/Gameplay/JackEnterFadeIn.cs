using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    public partial class JackEnterFadeIn : IEnemyMoveController
    {
        /// <summary>
        /// Enemy entry that fades in; this method only passes the call to EnterFadeIn.
        /// </summary>
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller) 
        {
            EnterFadeIn(frameInfo, ref enemy, controller);
        }
    }
}
