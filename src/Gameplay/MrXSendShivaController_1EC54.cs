/*
 * Once the current animation has ended, Mr X releases Shiva. Every enemy whose CodeId is 25 and
 * whose mode is still 0 gets mode 1, Mr X moves on to object mode 28 with animation 82, and a
 * music change is scheduled. The wall-ignore flag is set on every frame, both before and after the
 * switch.
 */
namespace Sor2NewEra.Gameplay
{
    public class MrXSendShivaController_1EC54 : IEnemyMoveController
    {
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref var game = ref frameInfo.EditableGameState;
            ref ItemModel item = ref enemy.characterModel.itemModel;
            ref SubItemModel subItem = ref item.subItemModel;

            // For enemies, charge means Shiva
            if (subItem.IsAnimationOver())
            {
                // Send Shiva by switching to Shiva controller on enemy 25 (confusingly enough)
                game.enemies.Iterate(ref game, (ref GameModel game, ref EnemyModel enemy) =>
                {
                    bool isShivaEnemy = enemy.characterModel.itemModel.subItemModel.CodeId == 25;
                    // Only enemies still in mode 0 are changed, so an enemy that is already in
                    // another mode keeps it.
                    if (isShivaEnemy && enemy.mode == 0)
                    {
                        enemy.mode = 1;
                    }

                    return true;
                }, false);

                // Switch to Mr X's 'Wait For Shiva' controller
                subItem.objectMode = 28;
                subItem.SetAnimation(82);

                frameInfo.Schedule(() =>
                {
                    return new MusicEffect(ContentPacks.OriginalPackHash, "M13", true);
                });
            }

            enemy.enemyStatus.SetFlag(EnemyStatus.b4_IgnoreWalls, true);
        }
    }
}
