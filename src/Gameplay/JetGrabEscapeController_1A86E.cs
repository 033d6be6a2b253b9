namespace Sor2NewEra.Gameplay
{
	public class JetGrabEscapeController_1A86E : IEnemyMoveController
	{
		/// <summary>
		/// Dazed in the air after breaking a back grab: the escape push carries him forward and
		/// up until the animation ends, then he hovers as usual.
		/// </summary>
		public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
		{
			ref ItemModel itemModel = ref enemy.characterModel.itemModel;
			ref SubItemModel subItemModel = ref itemModel.subItemModel;
			itemModel.velocity2.x = subItemModel.IsFacingRight ? itemModel.velocity.x : -itemModel.velocity.x;
			itemModel.velocity3.y += itemModel.velocity.y;
			if (!subItemModel.IsAnimationOver())
			{
				return;
			}
			itemModel.velocity = IntVector2Model.zero;
			enemy.enemySpecific_C0 = 0;
			FlagUtilities.SetFlag<ObjectStatus1>(ref itemModel.status1, ObjectStatus1.b7_Vulnerable, true);
			JetController_1A3FE.ReturnToStanding_1A2F8(ref enemy);
		}
	}
}
