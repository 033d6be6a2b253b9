namespace Sor2NewEra.Gameplay
{
    public partial class VehelitsHitReactionController_20B16 : IEnemyMoveController
    {
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            Update(frameInfo, ref enemy, controller);
        }

        /// <summary>
        /// Flashes (bit 1 of the timer) for modeSpecificTimer frames while it keeps flying its
        /// course, then shows again and resumes standing (mode 2). A further hit restarts it.
        /// </summary>
        public static void Update(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref ItemModel item = ref enemy.characterModel.itemModel;
            ref SubItemModel subItem = ref item.subItemModel;

            if (VehelitsStandingController_2099C.CheckBeingHit_20B4C(frameInfo, ref enemy, controller))
                return;

            VehelitsDeathController_20B94.sub_209E0(frameInfo, ref enemy, controller);
            if (--item.modeSpecificTimer > 0)
            {
                subItem.ignoreRendering = (item.modeSpecificTimer & 2) != 0;
                return;
            }

            subItem.ignoreRendering = false;
            subItem.objectMode = 2;
        }
    }
}
