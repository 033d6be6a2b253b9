/*
 * Lifts Jet with an upward acceleration of 0.25 px per frame while any leftover
 * knockedAndThrownVelocityX fades. He then goes to mode 8 with a hover climb, either at once if
 * his height is 0 or below, or once his animation ends while airborne.
 */
namespace Sor2NewEra.Gameplay
{
	public class JetController_1A26E : IEnemyMoveController
	{
		public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
		{
			ref GameModel editableGameState = ref frameInfo.EditableGameState;
			ref CharacterModel ptr = ref enemy.characterModel;
			ref ItemModel itemModel = ref ptr.itemModel;
			ref SubItemModel subItemModel = ref itemModel.subItemModel;
			if (controller.CheckHitsAndGrabs(frameInfo, ref ptr))
			{
				return;
			}
			if (ptr.knockedAndThrownVelocityX != 0)
			{
				ptr.knockedAndThrownVelocityX--;
				// Example: knockedAndThrownVelocityX 3 becomes 2 and adds 2 px (2 << 16) to
				// velocity2.x, negated when he faces right.
				itemModel.velocity2.x += ptr.knockedAndThrownVelocityX * (subItemModel.IsFacingRight ? -1 : 1) << 16;
			}
			itemModel.velocity.y -= 16384;
			itemModel.velocity3.y += itemModel.velocity.y;
			if (itemModel.velocity3.y < 0)
			{
				if (!subItemModel.IsAnimationOver())
				{
					return;
				}
			}
			else
			{
				itemModel.velocity3.y = 0;
			}
			// The hover climb starts at -1.5 px per frame. movingDinrection takes bit 2 of
			// globalTimer, so it is 0 or 4 depending on the frame.
			enemy.enemySpecific_C0 = -98304;
			subItemModel.SetAnimation(AnimationId.i0_Standing);
			subItemModel.objectMode = ObjectMode.i2_GoingTowardsTarget;
			enemy.mode = 8;
			enemy.movementSpeed = 16;
			enemy.movingDinrection = (editableGameState.globalTimer & 4);
			enemy.modeTimer = 20;
		}
	}
}
