/*
 * Sets up a freshly spawned ninja. Entity types 26 and 27 first get a weapon spawned with
 * parameter 34 or 33, and its damage is set to 16 or 32. InitNormalNinja_1AA44 then reads
 * enemy.mode to pick the entry: standing, laughing, hanging from a hook, or hidden above the
 * screen. The chosen move's controller runs at once on the same frame.
 */
using UnityEngine;


namespace Sor2NewEra.Gameplay
{
	public class NinjaInitializationController_1AA0E : IEnemyMoveController
	{
		public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller){
			GameController ctrl = frameInfo.Controller;
			ref GameModel game = ref frameInfo.EditableGameState;

			ref ItemModel enemyItem = ref enemy.characterModel.itemModel;
			ref SubItemModel enemySub = ref enemyItem.subItemModel;

			if (enemySub.entityType == 26)
            {
				// If the spawn fails, the ninja falls back to normal initialisation without a
				// weapon.
				bool wasItemSpawned = BikerInitializationController_1C2EA.SpawnWeapon(frameInfo, ref enemy, controller, 34, 8, 2);
				if (!wasItemSpawned)
				{
					SetAsNormalNinja_1ACCE(frameInfo, ref enemy, controller);
					return;
				}

				game.ActOnItem(enemyItem.heldItemId, static (ref GameModel _, ref ItemModel item) => item.customDamage_28 = 16);
            }else if (enemySub.entityType == 27)
			{
				bool wasItemSpawned = BikerInitializationController_1C2EA.SpawnWeapon(frameInfo, ref enemy, controller, 33, 8, 2);
				if (!wasItemSpawned)
				{
					SetAsNormalNinja_1ACCE(frameInfo, ref enemy, controller);
					return;
				}
				
				game.ActOnItem(enemyItem.heldItemId, static (ref GameModel _, ref ItemModel item) => item.customDamage_28 = 32);
			}

			InitNormalNinja_1AA44(frameInfo, ref enemy, controller);
		}

		public void SetAsNormalNinja_1ACCE(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
		{
			InitNormalNinja_1AA44(frameInfo, ref enemy, controller);
		}

		public void InitNormalNinja_1AA44(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
		{
			ref ItemModel enemyItem = ref enemy.characterModel.itemModel;
			ref SubItemModel enemySub = ref enemyItem.subItemModel;

			int mode = enemy.mode;
			// Mode is cleared before the switch, so the entry choice is read only once.
			enemy.mode = 0;
			switch (mode)
			{
				case 0:
				default:
				{
					FlagUtilities.SetFlag(ref enemy.enemyStatus, EnemyStatus.b0_IsExecutingAnEnemyMove, false);
					enemySub.objectMode = 2;
					enemySub.SetAnimation(AnimationId.i0_Standing);

					NinjaStandingController_1AD20 standingMove = NinjaStandingController_1AD20.Instance;
					if(standingMove is null)
					{
						return;
					}
					// Running the standing move now avoids an idle first frame. This step is
					// skipped if no instance exists.
					standingMove.UpdateMove(frameInfo, ref enemy, controller);
					return;
				}
				case 1:
				{
					FlagUtilities.SetFlag(ref enemy.enemyStatus, EnemyStatus.b0_IsExecutingAnEnemyMove, false);
					enemySub.objectMode = 70;
					enemySub.SetAnimation(AnimationId.i26_Laugh);

					controller.InitEnemyByPlayerDistance(frameInfo, ref enemy);
					return;
				}
				case 2:
				{
					// Converts the hook height in pixels to 16.16. For example, 100 becomes
					// -6553600.
					enemyItem.velocity3.y = -enemy.initialNinjaHookHeigh << 16;

					// The screen position is moved by the same offset so the drawing matches the
					// raised height.
					enemySub.screenPosition.y += enemyItem.velocity3.y;
					FlagUtilities.SetFlag(ref enemyItem.status1, ObjectStatus1.b7_Vulnerable, false);

					enemySub.objectMode = 72;
					enemySub.SetAnimation(AnimationId.i76_NinjaAttack);
					
					NinjaWaitingHookedController_1C092.Update(frameInfo, ref enemy, controller);
					return;
				}
				case 3:
				{
					// This is -256 << 16, which matches the 256 px hidden drop that
					// NinjaBeforeInitJumpController_1C0B8 waits in.
					enemyItem.velocity3.y = -16777216;
					enemySub.screenPosition.y -= 16777216;

					enemySub.ignoreRendering = true;
									
					enemySub.objectMode = 76;
					enemySub.SetAnimation(AnimationId.i76_NinjaAttack);

					NinjaBeforeInitJumpController_1C0B8.Update(frameInfo, ref enemy, controller);
					return;
				}
			}
		}
	}
}
