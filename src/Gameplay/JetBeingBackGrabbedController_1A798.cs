
/*
 * Runs Jet each frame while another character holds him from behind or has started to throw him.
 * Until the throw flag is set, he reads the grabber's state through ActOnItem on
 * attackerCharacterId. If the grabber no longer grabs, he stands up; while a back grab lasts,
 * enemySpecificCounter_C5 counts down until he breaks free. Breaking free changes both sides:
 * GetFreeFromBackGrab_1A7EE pushes Jet away, and ReleaseGrabberAfterEscape clears the grabber's
 * grab and pushes it back. Once the throw flag is set, he waits to be thrown, with a slam
 * animation chosen by the grabber's CodeId.
 */
namespace Sor2NewEra.Gameplay
{
	public class JetBeingBackGrabbedController_1A798 : IEnemyMoveController
	{
		public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
		{
			ref GameModel editableGameState = ref frameInfo.EditableGameState;
			ref CharacterModel ptr = ref enemy.characterModel;
			ref ItemModel itemModel = ref ptr.itemModel;
			ref SubItemModel subItemModel = ref itemModel.subItemModel;
			// The throw flag is not set yet, so the grab is only held, and this frame just checks
			// whether it continues.
			if ((itemModel.status5 & ObjectStatus5.b7_InitiateThrow) != ObjectStatus5.b7_InitiateThrow)
			{
				bool opponentIsGrabbing = false;
				bool isOpponentGrabbingFromBack = false;
				// This is a local function, so the grabber's flags can be written back to these
				// locals from inside the ActOnItem callback.
				void ReadOpponentState(ref GameModel game, ref ItemModel item)
				{
					opponentIsGrabbing = (item.status1 & ObjectStatus1.b5_IsGrabbing) == ObjectStatus1.b5_IsGrabbing;
					isOpponentGrabbingFromBack = item.subItemModel.objectMode == ObjectMode.i28_BackGrabbing;
				}
				editableGameState.ActOnItem(ptr.attackerCharacterId, new Items.ActionOnItem(ReadOpponentState));
				if (!opponentIsGrabbing)
				{
					EnemyController.ReturnToStanding(ref enemy, false);
					return;
				}
				if (controller.CheckBeingHit(frameInfo, ref ptr))
				{
					return;
				}
				if (isOpponentGrabbingFromBack)
				{
					// The counter is decremented before the test and the escape comes only below
					// zero, so a counter of N frees him on frame N+1. For example, 2 becomes 1,
					// then 0, then -1, and he escapes on the third frame.
					int num = enemy.enemySpecificCounter_C5 - 1;
					enemy.enemySpecificCounter_C5 = num;
					if (num < 0)
					{
						this.GetFreeFromBackGrab_1A7EE(frameInfo, ref enemy, controller);
					}
				}
				return;
			}
			// With the throw flag set, he waits to be thrown and any pending hit pause is dropped.
			subItemModel.objectMode = ObjectMode.i18_WaitingForThrowing;
			itemModel.hitPauseTimer = 0;
			int opponentCodeId = 0;
			editableGameState.ActOnSubItem(ptr.attackerCharacterId, new SubItems.ActionOnSubItem(ReadOpponentItemState));
			AnimationId animationId;
			// CodeId 0 or 2 picks the Max slam, and every other CodeId picks the Axel slam. The
			// value also stays 0, and so picks Max, if the callback never runs.
			if (opponentCodeId == 0 || opponentCodeId == 2)
			{
				animationId = AnimationId.i28_BackSlammedByMax;
			}
			else
			{
				animationId = AnimationId.i26_BackSlammedByAxel;
			}
			subItemModel.SetAnimation(animationId);

			void ReadOpponentItemState(ref GameModel game, ref SubItemModel subItem)
			{
				opponentCodeId = subItem.CodeId;
			}
		}

		private void GetFreeFromBackGrab_1A7EE(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
		{
			ref GameModel editableGameState = ref frameInfo.EditableGameState;
			ref CharacterModel ptr = ref enemy.characterModel;
			ref ItemModel itemModel = ref ptr.itemModel;
			ref SubItemModel subItemModel = ref itemModel.subItemModel;
			// He gets 10 frames of invincibility, and his own being-grabbed flag is cleared before
			// the grabber is released.
			itemModel.invincibilityTimer = 10;
			FlagUtilities.SetFlag<ObjectStatus1>(ref itemModel.status1, ObjectStatus1.b4_IsBeingGrabbed, false);
			editableGameState.ActOnItem(ptr.attackerCharacterId, new Items.ActionOnItem(ReleaseGrabberAfterEscape));
			// The velocity is in 16.16 fixed point: x is 1 px per frame and y is -0.5 px per
			// frame.
			itemModel.velocity = new IntVector2Model(65536, -32768);
			subItemModel.SetAnimation(AnimationId.i50_BackGrabEscape);
			subItemModel.objectMode = ObjectMode.i48_DazedInTheAir;
		}

		/// <summary>
		/// Runs on the grabber: it clears its grabbing flag and sets its height to -16 px. It also
		/// sets velocity2.x to a raw 16, negated when the grabber faces right.
		/// </summary>
		private static void ReleaseGrabberAfterEscape(ref GameModel game, ref ItemModel item)
		{
			ref SubItemModel subItemModel = ref item.subItemModel;
			FlagUtilities.SetFlag<ObjectStatus1>(ref item.status1, ObjectStatus1.b5_IsGrabbing, false);
			item.velocity3.y = -1048576;
			item.velocity2.x = 16;
			subItemModel.hasJustTeleported = true;
			if (subItemModel.IsFacingRight)
			{
				item.velocity2.x = -item.velocity2.x;
			}
		}
	}
}
