namespace Sor2NewEra.Gameplay
{
    /* Location: 0x157CA - 0x157D0 */
    public class BarbonBlockRecoilController_157CA : IEnemyMoveController
    {
        /// <summary>
        /// A blocked hit pushes Barbon back: the push speed in velocity.x slides him away from the
        /// way he faces and fades by a quarter pixel per frame. When the block animation ends the
        /// guard drops and he stands.
        /// </summary>
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref var itemModel = ref enemy.characterModel.itemModel;
            ref var subItemModel = ref itemModel.subItemModel;
            if (itemModel.velocity.x > 0)
            {
                itemModel.velocity2.x = subItemModel.IsFacingRight ? -itemModel.velocity.x : itemModel.velocity.x;
                itemModel.velocity.x -= 0x4000;
                if (itemModel.velocity.x < 0)
                {
                    itemModel.velocity.x = 0;
                }
            }
            if (!subItemModel.IsAnimationOver())
            {
                return;
            }
            itemModel.velocity.x = 0;
            FlagUtilities.SetFlag(ref itemModel.status5, ObjectStatus5.b0_IsBlocking, false);
            BarbonThrowController_15682.ReturnToStanding_15712(frameInfo, ref enemy, controller);
        }
    }
}
