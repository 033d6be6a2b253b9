
/*
 * Holds Jet in a grab until he launches the rocket slam. After the hit check, he is returned to
 * standing if his grabbing flag is gone or if the target at attackedCharacterId is no longer
 * flagged as grabbed. modeTimer counts the hold. When it runs out, he and the target become
 * non-vulnerable, he is marked as executing an enemy move, and he gets an upward speed of 4 px per
 * frame. He then enters rocket slam mode and a voice effect is scheduled.
 */
namespace Sor2NewEra.Gameplay
{
	public class JetRocketSlamController_1A5CE : IEnemyMoveController
	{
		public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
		{
			ref GameModel editableGameState = ref frameInfo.EditableGameState;
			ref CharacterModel ptr = ref enemy.characterModel;
			ref ItemModel itemModel = ref ptr.itemModel;
			ref SubItemModel subItemModel = ref itemModel.subItemModel;
			if (controller.CheckBeingHit(frameInfo, ref ptr))
			{
				return;
			}
			if ((itemModel.status1 & ObjectStatus1.b5_IsGrabbing) != ObjectStatus1.b5_IsGrabbing)
			{
				EnemyController.ReturnToStanding(ref enemy, false);
				return;
			}
			// Starts false, so the target counts as released if the callback does not run.
			bool isTargetGrabbed = false;
			editableGameState.ActOnItem(ptr.attackedCharacterId, new Items.ActionOnItem(CheckIfTargetIsStillReallyGrabbed));
			if (!isTargetGrabbed)
			{
				EnemyController.ReturnToStanding(ref enemy, false);
			}
			// modeTimer is decremented before the test: a timer of N (N of 1 or more) launches on
			// frame N, and a timer of 0 or less launches on the first frame.
			int num = enemy.modeTimer - 1;
			enemy.modeTimer = num;
			if (num > 0)
			{
				return;
			}
			FlagUtilities.SetFlag<ObjectStatus1>(ref itemModel.status1, ObjectStatus1.b7_Vulnerable, false);
			editableGameState.ActOnItem(ptr.attackedCharacterId, new Items.ActionOnItem(MakeTargetInvulnerable));
			FlagUtilities.SetFlag<EnemyStatus>(ref enemy.enemyStatus, EnemyStatus.b0_IsExecutingAnEnemyMove, true);
			// -4 px per frame in 16.16; negative height is up.
			itemModel.velocity.y = -262144;
			subItemModel.objectMode = ObjectMode.i42_RocketSlam;
			int objectIndex = subItemModel.objectIndex;
			frameInfo.Schedule(() => new AudioEffect(objectIndex, ContentPacks.OriginalPackHash, "13", AudioEffect.Channel.voice, false), 0);

			void CheckIfTargetIsStillReallyGrabbed(ref GameModel game, ref ItemModel item)
			{
				isTargetGrabbed = (item.status1 & ObjectStatus1.b4_IsBeingGrabbed) == ObjectStatus1.b4_IsBeingGrabbed;
			}
		}

		/// <summary>
		/// A static callback, because it needs no captured state.
		/// </summary>
		private static void MakeTargetInvulnerable(ref GameModel game, ref ItemModel item)
		{
			FlagUtilities.SetFlag<ObjectStatus1>(ref item.status1, ObjectStatus1.b7_Vulnerable, false);
		}
	}
}
