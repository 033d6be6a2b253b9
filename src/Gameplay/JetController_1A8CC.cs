namespace Sor2NewEra.Gameplay
{
	public partial class JetController_1A8CC : IEnemyMoveController
	{
		/// <summary>
		/// Hands the frame to the static Update so other code can call it directly.
		/// </summary>
		public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
		{
			JetController_1A8CC.Update(frameInfo, ref enemy, controller);
		}

		/// <summary>
		/// Mode 2 entrance: he climbs from below the floor line at the speed set by the
		/// initialization until he reaches the hover height of 32 px, then becomes an ordinary
		/// vulnerable enemy.
		/// </summary>
		public static void Update(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
		{
			ref ItemModel itemModel = ref enemy.characterModel.itemModel;
			ref SubItemModel subItemModel = ref itemModel.subItemModel;
			itemModel.velocity3.y += itemModel.velocity.y;
			if (itemModel.velocity3.y > -2097152)
			{
				return;
			}
			itemModel.velocity = IntVector2Model.zero;
			enemy.enemySpecific_C0 = 0;
			subItemModel.customZOrder = 0;
			subItemModel.objectMode = ObjectMode.i2_GoingTowardsTarget;
			subItemModel.SetAnimation(AnimationId.i0_Standing);
			enemy.mode = 0;
			enemy.modeTimer = 0;
			FlagUtilities.SetFlag<ObjectStatus1>(ref itemModel.status1, ObjectStatus1.b7_Vulnerable, true);
			FlagUtilities.SetFlag<EnemyStatus>(ref enemy.enemyStatus, EnemyStatus.b0_IsExecutingAnEnemyMove, false);
		}
	}
}
