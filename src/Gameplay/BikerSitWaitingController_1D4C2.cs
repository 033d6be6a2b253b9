/*
 * Keeps a sitting biker waiting until either it is near the left edge or a player comes close. It
 * then switches to a jump, makes the biker vulnerable and clears the move flag. Any hit or grab
 * takes priority and ends the frame first.
 */
namespace Sor2NewEra.Gameplay
{
    using static ObjectStatus1;
    using static ObjectStatus4;

    public class BikerSitWaitingController_1D4C2 : IEnemyMoveController
    {
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            Update(frameInfo, ref enemy, controller);
        }
        public static void Update(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref GameModel game = ref frameInfo.EditableGameState;
            ref CharacterModel character = ref enemy.characterModel;
            ref ItemModel item = ref character.itemModel;
            ref SubItemModel subItem = ref item.subItemModel;

            if (controller.CheckHitsAndGrabs(frameInfo, ref character))
            {
                return;
            }

            // Left of 32 pixels the distance check is skipped, so the biker always jumps there.
            if (game.cameraPosition.x + (item.position.x >> 16) >= 0x20)
            {
                var distanceData = default(EnemyController.CheckDistanceData);
                // With no player found, or horizontal distance above 96 (0x60), it keeps waiting
                // and sets b4_IgnoreWalls, the flag the grenade throw checks before world
                // collisions.
                if (!controller.CheckDistanceToPlayers(ref game, ref enemy, ref distanceData, false) ||
                    distanceData.distance_d2_d3.x > 0x60)
                {
                    enemy.enemyStatus.SetFlag(EnemyStatus.b4_IgnoreWalls, true);
                    return;
                }
            }
            subItem.objectMode = 52;
            subItem.SetAnimation(AnimationId.i4_Jump);
            enemy.mode = 0;
            enemy.modeTimer = 0;
            item.velocity = default;
            item.status1.SetFlag(ObjectStatus1.b7_Vulnerable, true);
            enemy.enemyStatus.SetFlag(EnemyStatus.b0_IsExecutingAnEnemyMove, false);
        }
    }
}
