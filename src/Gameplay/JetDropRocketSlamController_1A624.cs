/*
 * Carries Jet upward together with the target he holds. Each frame his height adds velocity.y,
 * which then falls by 0.5 px, and the same height is copied onto the item at attackedCharacterId.
 */
namespace Sor2NewEra.Gameplay
{
	public class JetDropRocketSlamController_1A624 : IEnemyMoveController
	{
		public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
		{
			ref GameModel editableGameState = ref frameInfo.EditableGameState;
			ref CharacterModel ptr = ref enemy.characterModel;
			ref ItemModel itemModel = ref ptr.itemModel;
			ref SubItemModel subItemModel = ref itemModel.subItemModel;
			itemModel.velocity3.y += itemModel.velocity.y;
			itemModel.velocity.y -= 32768;
			// The height is copied to a local before the callback runs, because the delegate
			// cannot capture the ref locals.
			int vel3Y = itemModel.velocity3.y;
			editableGameState.ActOnItem(ptr.attackedCharacterId, new Items.ActionOnItem(AnimateDropRocketSlam));
			// The slam waits until his height is 370 px or more above the floor (-24248320 in
			// 16.16).
			if (vel3Y > -24248320)
			{
				return;
			}
			itemModel.velocity.y = 0;
			subItemModel.SetAnimation(AnimationId.i34_DropRocketSlam);
			subItemModel.objectMode = ObjectMode.i44_DropRocketSlam;

			void AnimateDropRocketSlam(ref GameModel game, ref ItemModel item)
			{
				item.velocity3.y = vel3Y;
			}
		}
	}
}
