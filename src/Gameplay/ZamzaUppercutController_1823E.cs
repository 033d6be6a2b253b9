namespace Sor2NewEra.Gameplay
{
    /// <summary>
    /// Move controller for the fighter's uppercut.
    /// </summary>
    public class ZamzaUppercutController_1823E : IEnemyMoveController
    {
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref CharacterModel character = ref enemy.characterModel;
            ref ItemModel item = ref character.itemModel;

            if (controller.CheckBeingHit(frameInfo, ref character))
                return;

            if (item.hitPauseTimer != 0)
            {
                item.hitPauseTimer--;
                return;
            }

            // The uppercut hits while its animation plays, then he stands again.
            item.velocity2 = IntVector2Model.zero;
            controller.CheckHittingEntities_4FB2(frameInfo, ref character, true, false, false);
            if (item.subItemModel.IsAnimationOver())
                ZamzaThrowEndController_17E30.loc_17E4E(frameInfo, ref enemy, controller);
        }
    }
}
