namespace Sor2NewEra.Gameplay
{
	/// <summary>
	/// Static helper that other Jet states call to begin the dropping rocket punch charge.
	/// </summary>
	public class JetDropChargeController_1A420 : IEnemyMoveController
	{
		/// <summary>
		/// Entering this mode only begins the charge, which then runs in mode 38.
		/// </summary>
		public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
		{
			InitDropRocketPunchCharge_1A444(ref enemy.characterModel.itemModel);
		}

		public static void InitDropRocketPunchCharge_1A444(ref ItemModel item)
		{
			ref SubItemModel subItemModel = ref item.subItemModel;
			// The height is set to 0 first so the charge begins from the ground plane.
			item.velocity3.y = 0;
			subItemModel.SetAnimation(AnimationId.i32_DropRocketPunchCharge);
			subItemModel.objectMode = ObjectMode.i38_DropRocketPunch;
		}
	}
}
