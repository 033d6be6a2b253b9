using UnityEngine;

namespace Sor2NewEra.Gameplay
{
	/// <summary>
	/// Move controller for one ninja state; its members live elsewhere.
	/// </summary>
	public class NinjaController_1C07A : IEnemyMoveController
	{
		/// <summary>
		/// Sword roll (mode 62): he rolls forward 3 px per frame with the blade out until the timer
		/// runs out or he leaves the screen.
		/// </summary>
		public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
		{
			ref GameModel game = ref frameInfo.EditableGameState;
			ref CharacterModel character = ref enemy.characterModel;
			ref ItemModel item = ref character.itemModel;
			if (controller.CheckBeingHit(frameInfo, ref character))
			{
				return;
			}
			if (item.hitPauseTimer != 0)
			{
				item.hitPauseTimer--;
				return;
			}
			item.velocity2.x = item.subItemModel.IsFacingRight ? 3 << 16 : -3 << 16;
			controller.CheckHittingEntities_4FB2(frameInfo, ref character, true, false, false);
			if (--enemy.modeTimer < 0 || !EnemyController.IsItemInScreenBounds_1A94C(ref game, ref item))
			{
				NinjaController_1BDA6.ReturnToStanding_1BBB4(ref enemy);
			}
		}
	}
}
