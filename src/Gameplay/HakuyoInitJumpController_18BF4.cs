
/*
 * Starts Hakuyo's jump from where it stands. It faces the target's side, clears the enemy-move
 * flag, shows the sprite, sets object mode 30 and zeroes velocity. Both entrance paths call Update
 * directly instead of going through an instance.
 */
namespace Sor2NewEra.Gameplay
{
    public class HakuyoInitJumpController_18BF4 : IEnemyMoveController
    {
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            Update(frameInfo, ref enemy, controller);
        }

        public static void Update(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref var game = ref frameInfo.EditableGameState;
            ref var itemModel = ref enemy.characterModel.itemModel;
            ref var subItemModel = ref itemModel.subItemModel;

            var enemyData = new Gameplay.EnemyController.CheckDistanceData();
            // The return value is ignored; only the facing bit in enemyData is used.
            controller.CheckDistanceToPlayers(ref game, ref enemy, ref enemyData);

            subItemModel.SetAnimation(0x1C, enemyData.isTargetToTheRight_d1_0);
            enemy.enemyStatus.SetFlag(EnemyStatus.b0_IsExecutingAnEnemyMove, false);
            subItemModel.ignoreRendering = false;
            subItemModel.objectMode = 30;
            // With velocity zeroed, an entrance that was already lifted into the air starts its
            // arc from rest.
            itemModel.velocity = default;
        }
    }
}
