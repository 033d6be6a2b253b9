/*
 * Sets up a newly spawned Hakuyo from the entry value held in enemy.mode. That value is read and
 * then cleared to 0, so the standing logic later starts from mode 0. Value 1 hands off to
 * InitEnemyByPlayerDistance. Values 2 and 3 lift a hidden Hakuyo into the air for an entrance: 2
 * waits on HakuyoController_18BCE and 3 jumps at once. Any other value stands Hakuyo up and runs
 * the standing controller in the same frame.
 */
namespace Sor2NewEra.Gameplay
{
    public class HakuyoInitializationController_1851E : IEnemyMoveController
    {
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref var itemModel = ref enemy.characterModel.itemModel;
            ref var subItemModel = ref itemModel.subItemModel;
            int currentMode = enemy.mode;
            enemy.mode = 0;
            switch (currentMode)
            {
                case 1:
                    enemy.enemyStatus.SetFlag(EnemyStatus.b0_IsExecutingAnEnemyMove, false);
                    subItemModel.objectMode = 34;
                    subItemModel.SetAnimation(8);
                    controller.InitEnemyByPlayerDistance(frameInfo, ref enemy);
                    return;
                case 2:
                    // velocity3.y acts as height, negative being up, and screenPosition.y is moved
                    // by the same 16777216 (256 pixels in 16.16) so the drawn sprite matches the
                    // height.
                    itemModel.velocity3.y = -16777216;
                    subItemModel.screenPosition.y -= 16777216;
                    subItemModel.ignoreRendering = true;
                    subItemModel.objectMode = 36;
                    subItemModel.SetAnimation(8);
                    // Object mode 36 and the hidden state last only until the jump starts, because
                    // HakuyoInitJumpController_18BF4 then sets mode 30 and shows the sprite.
                    HakuyoController_18BCE.Update(frameInfo, ref enemy, controller);
                    return;
                case 3:
                    itemModel.velocity3.y = -16777216;
                    subItemModel.screenPosition.y -= 16777216;
                    subItemModel.ignoreRendering = true;
                    subItemModel.objectMode = 38;
                    subItemModel.SetAnimation(8);
                    HakuyoInitJumpController_18BF4.Update(frameInfo, ref enemy, controller);
                    return;
            }
            enemy.enemyStatus.SetFlag(EnemyStatus.b0_IsExecutingAnEnemyMove, false);
            subItemModel.objectMode = 2;
            subItemModel.SetAnimation(AnimationId.i0_Standing);
            // Instance is assigned by the standing controller's constructor; if none has been
            // built, ?. skips the call.
            HakuyoStandingController_18752.Instance?.UpdateMove(frameInfo, ref enemy, controller);
        }
    }
}
