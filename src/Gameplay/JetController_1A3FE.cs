namespace Sor2NewEra.Gameplay
{
	public class JetController_1A3FE : IEnemyMoveController
	{
		/// <summary>
		/// Recovery after a rocket move: he hovers in place until the animation ends and then
		/// takes the shared way out.
		/// </summary>
		public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
		{
			ref ItemModel itemModel = ref enemy.characterModel.itemModel;
			if (controller.CheckHitsAndGrabs(frameInfo, ref enemy.characterModel))
			{
				return;
			}
			itemModel.velocity2 = IntVector2Model.zero;
			JetController_1A77E.Hover_1A060(frameInfo, ref enemy, controller);
			if (itemModel.subItemModel.IsAnimationOver())
			{
				ReturnToStanding_1A2F8(ref enemy);
			}
		}

		/// <summary>
		/// Shared way out of the rocket moves: standing animation, walking toward the target, and
		/// the mode and timer reset to 0.
		/// </summary>
		public static void ReturnToStanding_1A2F8(ref EnemyModel enemy)
		{
			ref SubItemModel subItemModel = ref enemy.characterModel.itemModel.subItemModel;
			subItemModel.SetAnimation(AnimationId.i0_Standing);
			subItemModel.objectMode = ObjectMode.i2_GoingTowardsTarget;
			enemy.mode = 0;
			enemy.modeTimer = 0;
		}
	}
}
