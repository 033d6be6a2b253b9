/*
 * Flies Jet forward in a rocket punch after hit checks and hit pause. Each frame his height rises
 * by 1/8 px, and his horizontal speed starts at velocity.x and grows by 0.25 px per frame in his
 * facing direction. Characters he touches are checked for hits. The move ends through
 * ReturnToStanding_1A2F8 when modeTimer runs out or he leaves the screen.
 */
namespace Sor2NewEra.Gameplay
{
	public class JetRocketPunchController_1A4A8 : IEnemyMoveController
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
			if (itemModel.hitPauseTimer != 0)
			{
				itemModel.hitPauseTimer--;
				return;
			}
			itemModel.velocity3.y -= 8192;
			// velocity2.x takes the speed from before the increase, for example 3 px on this frame
			// and 3.25 px on the next.
			itemModel.velocity2.x = itemModel.velocity.x;
			itemModel.velocity.x += 16384;
			if (!subItemModel.IsFacingRight)
			{
				itemModel.velocity2.x = -itemModel.velocity2.x;
			}
			controller.CheckHittingEntities_4FB2(frameInfo, ref ptr, true, false, false);
			// modeTimer is decremented before the test, so a timer of 40 ends the move on the 40th
			// frame.
			int num = enemy.modeTimer - 1;
			enemy.modeTimer = num;
			if (num == 0 || !EnemyController.IsItemInScreenBounds_1A94C(ref editableGameState, ref itemModel))
			{
				JetController_1A3FE.ReturnToStanding_1A2F8(ref enemy);
			}
		}
	}
}
