namespace Sor2NewEra.Gameplay
{
    public partial class EnemyAttackController : IEnemyMoveController
    {
        public void UpdateMove(
            IUpdateFrameControllableInfo frameInfo,
            ref EnemyModel enemy,
            EnemyController controller
        )
        {
            // Delegates the frame to the partial class's Update.
            Update(frameInfo, ref enemy, controller);
        }

        /// <summary>
        /// Plain attack shared by every enemy: the attack animation set by the standing logic
        /// plays to its end while it checks for hits, then the enemy stands again. The enemy mode
        /// is kept, so a combo the standing logic stepped (8 to 9 to 10) goes on from there.
        /// </summary>
        public static void Update(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref CharacterModel character = ref enemy.characterModel;
            ref ItemModel item = ref character.itemModel;
            ref SubItemModel subItem = ref item.subItemModel;
            if (controller.CheckHitsAndGrabs(frameInfo, ref character))
            {
                return;
            }
            // A landed hit freezes the attacker for the hit pause.
            if (item.hitPauseTimer != 0)
            {
                item.hitPauseTimer--;
                return;
            }
            if (subItem.IsAnimationOver())
            {
                subItem.SetAnimation(AnimationId.i0_Standing);
                subItem.objectMode = 2;
                return;
            }
            controller.CheckHittingEntities_4FB2(frameInfo, ref character, true, false, false);
        }
    }
}
