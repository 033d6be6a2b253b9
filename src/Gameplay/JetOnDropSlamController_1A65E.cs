
/*
 * Brings Jet and the target he holds back down after the drop rocket slam. Each frame his height
 * adds velocity.y, which grows by 0.5 px, and the target at attackedCharacterId gets the same
 * height. Once he is within 120 px of the floor, he lets go. The target becomes a thrown,
 * non-vulnerable body with damageTaken 32. Jet becomes vulnerable again and bounces away at 4 px
 * per frame in his facing direction.
 */
namespace Sor2NewEra.Gameplay
{
	public class JetOnDropSlamController_1A65E : IEnemyMoveController
	{
		public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
		{
			ref GameModel editableGameState = ref frameInfo.EditableGameState;
			ref CharacterModel ptr = ref enemy.characterModel;
			ref ItemModel itemModel = ref ptr.itemModel;
			ref SubItemModel subItemModel = ref itemModel.subItemModel;
			itemModel.velocity3.y += itemModel.velocity.y;
			itemModel.velocity.y += 32768;
			// Speed and height are copied to locals because the callbacks, passed as delegates,
			// cannot capture the ref locals.
			int velY = itemModel.velocity.y;
			int vel3Y = itemModel.velocity3.y;
			editableGameState.ActOnItem(ptr.attackedCharacterId, new Items.ActionOnItem(AnimateDropSlam));
			// The release waits until his height is greater than -120 px (-7864320 in 16.16).
			if (vel3Y <= -7864320)
			{
				return;
			}
			editableGameState.ActOnCharacter(ptr.attackedCharacterId, new GameModel.ActionOnCharacter(GetAlteredState));
			FlagUtilities.SetFlag<ObjectStatus1>(ref itemModel.status1, ObjectStatus1.b7_Vulnerable, true);
			FlagUtilities.SetFlag<ObjectStatus1>(ref itemModel.status1, ObjectStatus1.b4_IsBeingGrabbed, false);
			FlagUtilities.SetFlag<ObjectStatus1>(ref itemModel.status1, ObjectStatus1.b5_IsGrabbing, false);
			FlagUtilities.SetFlag<EnemyStatus>(ref enemy.enemyStatus, EnemyStatus.b0_IsExecutingAnEnemyMove, false);
			itemModel.velocity.x = 262144;
			if (!subItemModel.IsFacingRight)
			{
				itemModel.velocity.x = -itemModel.velocity.x;
			}
			subItemModel.SetAnimation(AnimationId.i30_OnDropSlam);
			subItemModel.objectMode = ObjectMode.i46_OnDropRocketSlam;
			// Without improvements, he also gets 30 frames of invincibility.
			if (!GameSessionConfiguration.data.hasImprovements)
			{
				itemModel.invincibilityTimer = 30;
			}

			void AnimateDropSlam(ref GameModel game, ref ItemModel item)
			{
				item.velocity3.y = vel3Y;
			}

			void GetAlteredState(ref GameModel game, ref CharacterModel character)
			{
				ref ItemModel targetItem = ref character.itemModel;
				ref SubItemModel targetSubItem = ref targetItem.subItemModel;
				targetSubItem.SetAnimation(AnimationId.i16_LyingDown);
				targetSubItem.objectMode = ObjectMode.i10_BeingThrown;
				FlagUtilities.SetFlag<ObjectStatus1>(ref targetItem.status1, ObjectStatus1.b7_Vulnerable, false);
				FlagUtilities.SetFlag<ObjectStatus5>(ref targetItem.status5, ObjectStatus5.b7_InitiateThrow, true);
				FlagUtilities.SetFlag<ObjectStatus5>(ref targetItem.status5, ObjectStatus5.b2_MoveEnded, false);
				FlagUtilities.SetFlag<ObjectStatus5>(ref targetItem.status5, ObjectStatus5.b3_IsLyingOnTheFloor, false);
				FlagUtilities.SetFlag<ObjectStatus5>(ref targetItem.status5, ObjectStatus5.b1_IsJumpAttacking, false);
				FlagUtilities.SetFlag<ObjectStatus5>(ref targetItem.status5, ObjectStatus5.b6_CanLandSafely, false);
				// Keeps the low 16 bits of velocity2.x and takes the high 16 bits from
				// velocity3.x, then leaves only the low 8 bits in velocity3.x. For example,
				// 0x00018000 and 0x00050000 give 0x00058000.
				targetItem.velocity2.x = (targetItem.velocity2.x & 65535) + (targetItem.velocity3.x & -65536);
				targetItem.velocity3.x &= 255;
				// The target's vertical speed is Jet's plus 2 px per frame (131072).
				targetItem.velocity.y = velY + 131072;
				character.knockedAndThrownVelocityX = 3;
				character.damageTaken = 32;
			}
		}
	}
}
