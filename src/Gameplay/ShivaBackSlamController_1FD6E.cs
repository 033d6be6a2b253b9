namespace Sor2NewEra.Gameplay
{
    public partial class ShivaBackSlamController_1FD6E : IEnemyMoveController
    {
        /// <summary>
        /// The slam after a back grab: Shiva goes up with the 3 px speed set by the grab and comes
        /// down with 0x4000 gravity, shaking the floor on landing; the thrown player flies on its
        /// own. When the slam animation ends he stands, vulnerable again.
        /// </summary>
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref CharacterModel character = ref enemy.characterModel;
            ref ItemModel item = ref character.itemModel;

            if (item.velocity.y != 0 || item.velocity3.y < 0)
            {
                item.velocity3.y += item.velocity.y;
                item.velocity.y += 0x4000;
                if (item.velocity3.y < 0)
                    return;

                item.velocity3.y = 0;
                item.velocity = IntVector2Model.zero;
                controller.CheckGroundBounceEffect_EADE(frameInfo, ref character, true);
            }

            if (item.subItemModel.IsAnimationOver())
                ShivaFrontGrabController_1FCBC.ReturnToStanding_1FDCE(ref enemy);
        }
    }
}
