namespace Sor2NewEra.Gameplay
{
	public partial class NinjaBeforeInitJumpController_1C0B8 : IEnemyMoveController
	{
		/// <summary>
		/// Delegates to the shared static Update in the other part of this partial class.
		/// </summary>
		public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
		{
			Update(frameInfo, ref enemy, controller);
		}

		/// <summary>
		/// Hidden 256 px above the ground until a player is within 80 on the x axis; then he
		/// shows and drops in the jump mode 44, which lands him.
		/// </summary>
		public static void Update(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
		{
			ref GameModel game = ref frameInfo.EditableGameState;
			ref ItemModel enemyItem = ref enemy.characterModel.itemModel;
			ref SubItemModel enemySub = ref enemyItem.subItemModel;
			EnemyController.CheckDistanceData checkDistanceData = default;
			if (!controller.CheckDistanceToPlayers(ref game, ref enemy, ref checkDistanceData, false)
				|| checkDistanceData.distance_d2_d3.x > 80)
			{
				FlagUtilities.SetFlag(ref enemy.enemyStatus, EnemyStatus.b4_IgnoreWalls, true);
				return;
			}
			enemySub.ignoreRendering = false;
			enemySub.IsFacingRight = checkDistanceData.isTargetToTheRight_d1_0;
			enemyItem.velocity = IntVector2Model.zero;
			FlagUtilities.SetFlag(ref enemy.enemyStatus, EnemyStatus.b0_IsExecutingAnEnemyMove, false);
			enemySub.objectMode = 44;
			enemySub.SetAnimation(AnimationId.i6_NinjaFalling);
		}
	}
}
