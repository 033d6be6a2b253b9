namespace Sor2NewEra.Gameplay
{
    /* Location: 0x15882 - 0x15888 */
    public partial class BarbonStartFallingFromSkyController_15882 : IEnemyMoveController
    {
        /// <summary>
        /// Each frame this only delegates to CheckFalling, which is also called on the spawn frame
        /// of the sky start.
        /// </summary>
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            CheckFalling(frameInfo, ref enemy, controller);
        }

        /// <summary>
        /// Holds Barbon hidden above the screen until a player is within 64 horizontally (or he
        /// is left of the screen), then shows him and starts the fall of mode 50 from rest.
        /// </summary>
        public static void CheckFalling(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref var game = ref frameInfo.EditableGameState;
            ref var itemModel = ref enemy.characterModel.itemModel;
            ref var subItemModel = ref itemModel.subItemModel;
            EnemyController.CheckDistanceData data = default;
            bool hasTarget = controller.CheckDistanceToPlayers(ref game, ref enemy, ref data, false);
            if (game.cameraPosition.x + (itemModel.position.x >> 16) >= 0 && (!hasTarget || data.distance_d2_d3.x > 64))
            {
                FlagUtilities.SetFlag(ref enemy.enemyStatus, EnemyStatus.b4_IgnoreWalls, true);
                return;
            }
            subItemModel.IsFacingRight = data.isTargetToTheRight_d1_0;
            FlagUtilities.SetFlag(ref enemy.enemyStatus, EnemyStatus.b0_IsExecutingAnEnemyMove, false);
            subItemModel.ignoreRendering = false;
            subItemModel.objectMode = 50;
            subItemModel.SetAnimation(AnimationId.i1E_FallingFromSky);
            itemModel.velocity = IntVector2Model.zero;
        }
    }
}
