namespace Sor2NewEra.Gameplay
{
    public class JackController_14AD6 : IEnemyMoveController
    {
        /// <summary>
        /// Picking up a knife from the ground: Jack can be hit while he bends down, and stands
        /// again, armed, once the pick-up animation ends.
        /// </summary>
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref SubItemModel subItemModel = ref enemy.characterModel.itemModel.subItemModel;
            if (!subItemModel.IsAnimationOver())
            {
                controller.CheckHitsAndGrabs(frameInfo, ref enemy.characterModel);
                return;
            }
            enemy.mode = 0;
            enemy.modeTimer = 0;
            subItemModel.SetAnimation(AnimationId.i0_Standing);
            subItemModel.objectMode = SubItemModel.ObjectMode.Idle_02;
        }
    }
}
