/*
 * Steps a punch through modes 0 to 3, advancing on animation progress or on being hit, and toggles
 * vulnerability at each step. The phase code recurses after each advance so the new mode runs in
 * the same frame. UpdateMove then adds hit checks in mode 2 and a final standing reset.
 */
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    public class BearPunchController_124A2 : IEnemyMoveController
    {
	static void loc_124A2(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
	{
		ref CharacterModel enemyChr = ref enemy.characterModel;
		ref ItemModel enemyItem = ref enemyChr.itemModel;
		ref SubItemModel enemySubItem = ref enemyItem.subItemModel;

		int enemyId = enemySubItem.objectIndex;
		switch(enemy.mode)
		{
		default:
			break;
		case 0:

			FlagUtilities.SetFlag(ref enemyItem.status1, ObjectStatus1.b7_Vulnerable, false);
			// Mode 0 only marks the bear invulnerable and defers to
			// BearRunController_1255C.loc_1256C.
			BearRunController_1255C.loc_1256C(frameInfo, ref enemy, controller);
			break;
		case 1:
			FlagUtilities.SetFlag(ref enemyItem.status1, ObjectStatus1.b7_Vulnerable, true);
			// Frame progress 20 or a hit ends this vulnerable wind-up. Either way, mode 2 starts
			// at once through the recursive call.
			if(enemySubItem.currentAnimationFrameProgress >= 20 || controller.CheckBeingHit(frameInfo, ref enemyChr) == true)
			{
				enemy.mode++;
				FlagUtilities.SetFlag(ref enemyItem.status1, ObjectStatus1.b7_Vulnerable, false);
				frameInfo.Schedule(() => new AudioEffect(enemyId, ContentPacks.OriginalPackHash, "SE50", AudioEffect.Channel.sfxBgm, false), 0);
				loc_124A2(frameInfo, ref enemy, controller);
				return;
			}
			break;
		case 2:
			if (enemySubItem.IsAnimationOver() == true || controller.CheckBeingHit(frameInfo, ref enemyChr) == true)
			{
				enemy.mode++;
				FlagUtilities.SetFlag(ref enemyItem.status1, ObjectStatus1.b7_Vulnerable, true);
				frameInfo.Schedule(() => new AudioEffect(enemyId, ContentPacks.OriginalPackHash, "SE51", AudioEffect.Channel.sfxBgm, false), 0);
				loc_124A2(frameInfo, ref enemy, controller);
				return;
			}
			break;
		case 3:
			if (enemySubItem.IsAnimationOver() == true || controller.CheckBeingHit(frameInfo, ref enemyChr) == true)
			{
				// If Instance is null, nothing happens here.
				BearStandingController_1201A.Instance?.UpdateMove(frameInfo, ref enemy, controller);
			}
			break;
		}
    }

	/// <summary>
	/// Runs the punch sequence; the punch hits in its invulnerable phase. When the last phase
	/// has ended with the bear still in this mode, he stands.
	/// </summary>
	public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
	{
		ref SubItemModel enemySubItem = ref enemy.characterModel.itemModel.subItemModel;
		loc_124A2(frameInfo, ref enemy, controller);
		// Mode is read after the phase step, so hits are checked in the same frame that mode 2 is
		// entered.
		if (enemy.mode == 2)
			controller.CheckHittingEntities_4FB2(frameInfo, ref enemy.characterModel, true, false, false);
		else if (enemy.mode == 3 && enemySubItem.objectMode == 22 && enemySubItem.IsAnimationOver())
			EnemyController.ReturnToStanding(ref enemy);
	}
    }
}
