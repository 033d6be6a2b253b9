/*
 * Holds the hooked ninja in place on each update until he is near the left screen edge or a player
 * is within 96 horizontally, then starts his spin jump. InitNinjaJump_1C0B8 is public and static,
 * so other controllers can start the same jump.
 */
namespace Sor2NewEra.Gameplay
{
    public class NinjaWaitingHookedController_1C092 : IEnemyMoveController
    {
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            Update(frameInfo, ref enemy, controller);
        }

        public static void Update(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref GameModel game = ref frameInfo.EditableGameState;
            ref ItemModel item = ref enemy.characterModel.itemModel;
            // Adds the camera x to the ninja's own position with its 16 low bits shifted off.
            // Camera 10 and position 0x50000 give 15, which is under 16 and starts the jump.
            int playerXOnScreen = game.cameraPosition.x + (item.position.x >> 16);
            if (playerXOnScreen < 16)
            {
                InitNinjaJump_1C0B8(ref enemy); // Here ninja is jumping off wall.
            }
            EnemyController.CheckDistanceData checkDistanceData = new EnemyController.CheckDistanceData();
            // Both tests run on every update, so the jump can be started by either or both.
            // IgnoreWalls is set whenever the player test fails, even after the edge test started
            // the jump.
            if (controller.CheckDistanceToPlayers(ref game, ref enemy, ref checkDistanceData) && checkDistanceData.distance_d2_d3.x <= 96)
            {
                InitNinjaJump_1C0B8(ref enemy); // Here ninja is jumping off wall.
            }
            else
            {
                FlagUtilities.SetFlag(ref enemy.enemyStatus, EnemyStatus.b4_IgnoreWalls, true);
            }
        }

        public static void InitNinjaJump_1C0B8(ref EnemyModel enemy)
        {
            ref ItemModel item = ref enemy.characterModel.itemModel;
            ref SubItemModel subItem = ref item.subItemModel;
            // The jump clears the enemy-move flag, makes him visible and vulnerable, switches to
            // objectMode 0x2c with the spin animation, and zeroes his velocity.
            FlagUtilities.SetFlag(ref enemy.enemyStatus, EnemyStatus.b0_IsExecutingAnEnemyMove, false);
            subItem.ignoreRendering = false;
            FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b7_Vulnerable, true);
            subItem.objectMode = 0x2c;
            subItem.SetAnimation(AnimationId.i20_SpinInAir);
            item.velocity = IntVector2Model.zero;
        }

    }
}
