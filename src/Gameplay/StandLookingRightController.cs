
/*
 * Keeps an enemy waiting, ignoring walls and facing right, until it is woken, then sets mode 0.
 * Hits and grabs are checked first. An enemy whose screen x is at least 64 keeps waiting while no
 * player is found or the nearest is more than 64 across. Once its screen x is under 64, or a
 * player comes within 64, it switches to mode 0 with timer 20 and the walking object mode.
 */
namespace Sor2NewEra.Gameplay
{
    public class StandLookingRightController : IEnemyMoveController
    {
        public static void CallMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy,
            EnemyController controller)
        {
            ref var game = ref frameInfo.EditableGameState;
            ref var item = ref enemy.characterModel.itemModel;
            ref var subItem = ref item.subItemModel;

            if (controller.CheckHitsAndGrabs(frameInfo, ref enemy.characterModel))
            {
                return;
            }
        
            // Screen x of the whole-unit position; an enemy at 40, for example, wakes without
            // looking for players.
            if (game.cameraPosition.x + (item.position.x >> 16) >= 64)
            {
                EnemyController.CheckDistanceData distanceData = default;
                if (
                    !controller.CheckDistanceToPlayers(ref game, ref enemy, ref distanceData, false) ||
                    distanceData.distance_d2_d3.x > 64)
                {
                    FlagUtilities.SetFlag(ref enemy.enemyStatus, EnemyStatus.b4_IgnoreWalls, true);
                    subItem.IsFacingRight = true;
                    return;
                }
            }
            enemy.mode = 0;
            enemy.modeTimer = 20;
            subItem.objectMode = ObjectMode.i02_Walking;
        }

        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            CallMove(frameInfo, ref enemy, controller);
        }
    }
}
