namespace Sor2NewEra.Gameplay
{
    public partial class GalsiaController_143B4 : IEnemyMoveController
    {
        /// <summary>
        /// Each frame the move is delegated to the shared Galsia update.
        /// </summary>
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            Update(frameInfo, ref enemy, controller);
        }

        /// <summary>
        /// Starts the drop of an enemy waiting hidden above the screen: it faces the nearest
        /// player, shows again and falls from rest in mode 32 (the particle enemy: 40).
        /// </summary>
        public static void Update(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, int fallMode = 32)
        {
            ref GameModel game = ref frameInfo.EditableGameState;
            ref ItemModel item = ref enemy.characterModel.itemModel;
            ref SubItemModel subItem = ref item.subItemModel;
            EnemyController.CheckDistanceData data = default;
            controller.CheckDistanceToPlayers(ref game, ref enemy, ref data, false);
            subItem.IsFacingRight = data.isTargetToTheRight_d1_0;
            FlagUtilities.SetFlag(ref enemy.enemyStatus, EnemyStatus.b0_IsExecutingAnEnemyMove, false);
            subItem.ignoreRendering = false;
            subItem.objectMode = fallMode;
            subItem.SetAnimation(AnimationId.i1E_FallingFromSky);
            item.velocity = IntVector2Model.zero;
        }
    }
}
