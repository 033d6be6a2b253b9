namespace Sor2NewEra.Gameplay
{
	public class JetController_1A3FE : IEnemyMoveController
	{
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
