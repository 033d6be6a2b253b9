namespace Sor2NewEra.Gameplay
{
	/// <summary>
	/// Move controller for one ninja state; its members live elsewhere.
	/// </summary>
	public class NinjaController_1BC86 : IEnemyMoveController
	{
		/// <summary>
		/// A shuriken whose flight ran out: it plays the disappearing animation and is then freed.
		/// </summary>
		public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
		{
			ref ItemModel enemyItem = ref enemy.characterModel.itemModel;
			ref SubItemModel enemySub = ref enemyItem.subItemModel;
			enemyItem.velocity2 = IntVector2Model.zero;
			if (!enemySub.IsAnimationOver())
			{
				return;
			}
			enemySub.objectMode = 0;
			enemyItem.status1 = default;
			enemySub.ignoreRendering = false;
		}
	}
}
