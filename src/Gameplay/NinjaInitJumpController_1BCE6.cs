/*
 * Waits for the crouch animation to end, then launches the ninja into the jump mode 44.
 */
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
	public class NinjaInitJumpController_1BCE6 : IEnemyMoveController
	{
		public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
		{
			ref CharacterModel character = ref enemy.characterModel;
			ref ItemModel item = ref character.itemModel;
			ref SubItemModel sub = ref item.subItemModel;

			if (controller.CheckHitsAndGrabs(frameInfo, ref character))
			{
				return;
			}

			if (!sub.IsAnimationOver())
			{
				return;
			}

			sub.objectMode = 44;
			sub.SetAnimation(AnimationId.i32_NinjaJump);

			// Zeroing the height makes the arc start from the ground.
			item.velocity3.y = 0;

			// Values are 16.16 fixed point, so the launch is 3 px forward and 7 px up per frame.
			item.velocity.x = 3 << 16;
			item.velocity.y = -7 << 16;

			if(!sub.IsFacingRight)
			{
				item.velocity.x = -item.velocity.x;
			}
		}
	}
}
