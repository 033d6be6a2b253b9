/*
 * Drives Jet while he is thrown or knocked out. Hit pause is waited out first. If the move-ended
 * or lying-on-the-floor flag is set, control goes to OnKnockoutMoveEnded or the lying-down
 * recovery. Otherwise he flies with the slam animation: knockedAndThrownVelocityX pushes him
 * against his facing, and his height follows velocity.y, which grows by 0.25 px per frame. A
 * thrown landing costs damageTaken health and can use up a life; a plain landing only bounces and
 * hits the floor.
 */
namespace Sor2NewEra.Gameplay
{
	public class JetKnockOutController_1A0C6 : IEnemyMoveController
	{
		public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
		{
			ref GameModel editableGameState = ref frameInfo.EditableGameState;
			ref CharacterModel ptr = ref enemy.characterModel;
			ref ItemModel itemModel = ref ptr.itemModel;
			ref SubItemModel subItemModel = ref itemModel.subItemModel;
			if (itemModel.hitPauseTimer != 0)
			{
				itemModel.hitPauseTimer--;
				return;
			}
			if ((itemModel.status5 & ObjectStatus5.b2_MoveEnded) == ObjectStatus5.b2_MoveEnded)
			{
				controller.OnKnockoutMoveEnded(ref editableGameState, ref ptr);
				return;
			}
			if ((itemModel.status5 & ObjectStatus5.b3_IsLyingOnTheFloor) == ObjectStatus5.b3_IsLyingOnTheFloor)
			{
				LyingOnTheFloor_1A23A(ref editableGameState, ref enemy);
				return;
			}
			subItemModel.SetAnimation(AnimationId.i26_BackSlammedByAxel);
			// Example: knockedAndThrownVelocityX 3 adds 3 px (3 << 16) to velocity2.x each frame,
			// negated when he faces right.
			int num = (int)ptr.knockedAndThrownVelocityX;
			itemModel.velocity2.x += (subItemModel.IsFacingRight ? -num : num) << 16;
			itemModel.velocity3.y += itemModel.velocity.y;
			itemModel.velocity.y += 16384;
			// Once his vertical speed passes 4.25 px per frame (278528), the flight becomes
			// knocked-out mode. Animation progress is set to 60, the grab and throw flags are
			// cleared, and he gets 50 frames of invincibility.
			if (itemModel.velocity.y > 278528)
			{
				subItemModel.currentAnimationFrameProgress = 60;
				subItemModel.objectMode = ObjectMode.i24_KnockedOut;
				FlagUtilities.SetFlag<ObjectStatus1>(ref itemModel.status1, ObjectStatus1.b4_IsBeingGrabbed, false);
				FlagUtilities.SetFlag<ObjectStatus5>(ref itemModel.status5, ObjectStatus5.b7_InitiateThrow, false);
				FlagUtilities.SetFlag<ObjectStatus1>(ref itemModel.status1, ObjectStatus1.b7_Vulnerable, true);
				itemModel.invincibilityTimer = 50;
				return;
			}
			// While he is still airborne, only a thrown body checks for knocking into other
			// characters.
			if (itemModel.velocity3.y < 0)
			{
				if ((itemModel.status5 & ObjectStatus5.b7_InitiateThrow) == ObjectStatus5.b7_InitiateThrow)
				{
					controller.CheckThrownKnockingOtherCharacters(frameInfo, ref ptr);
				}
				return;
			}
			FlagUtilities.SetFlag<ObjectStatus1>(ref itemModel.status1, ObjectStatus1.b4_IsBeingGrabbed, false);
			// The throw flag is read before it is cleared, because only a thrown landing deals
			// damage.
			bool flag = (itemModel.status5 & ObjectStatus5.b7_InitiateThrow) == ObjectStatus5.b7_InitiateThrow;
			FlagUtilities.SetFlag<ObjectStatus5>(ref itemModel.status5, ObjectStatus5.b7_InitiateThrow, false);
			if (!flag)
			{
				controller.CheckGroundBounceEffect_EADE(frameInfo, ref ptr, false);
				EnemyKnockOutController.HitTheFloor(frameInfo, ref ptr);
				return;
			}
			controller.CheckGroundBounceEffect_EADE(frameInfo, ref ptr, true);
			// Example: health 20 with damageTaken 32 gives -12. With a life left, 104 is added for
			// a result of 92, and MaximumHealth becomes 104.
			ptr.health -= ptr.damageTaken;
			if (ptr.health <= 0)
			{
				if (ptr.lives != 0)
				{
					ptr.lives -= 1;
					CharacterController.UpdateVisualLives(frameInfo, in ptr);
					ptr.health += 104;
					ptr.MaximumHealth = 104;
				}
				else
				{
					// With no lives left, all status1 flags are cleared and he goes to dying mode;
					// the health display and floor hit below still run.
					itemModel.status1 = (ObjectStatus1)0;
					subItemModel.objectMode = ObjectMode.i6_Dying;
				}
			}
			CharacterController.UpdateVisualHealth(frameInfo, in ptr, -1, true, false);
			EnemyKnockOutController.HitTheFloor(frameInfo, ref ptr);
		}

		/// <summary>
		/// Waits for the lying animation to end, then stands him up as vulnerable again with 30
		/// frames of invincibility.
		/// </summary>
		private static void LyingOnTheFloor_1A23A(ref GameModel game, ref EnemyModel enemy)
		{
			ref ItemModel itemModel = ref enemy.characterModel.itemModel;
			ref SubItemModel subItemModel = ref itemModel.subItemModel;
			if (!subItemModel.IsAnimationOver())
			{
				return;
			}
			subItemModel.SetAnimation(AnimationId.i0_Standing);
			subItemModel.objectMode = ObjectMode.i2_GoingTowardsTarget;
			FlagUtilities.SetFlag<ObjectStatus1>(ref itemModel.status1, ObjectStatus1.b4_IsBeingGrabbed, false);
			FlagUtilities.SetFlag<ObjectStatus1>(ref itemModel.status1, ObjectStatus1.b7_Vulnerable, true);
			FlagUtilities.SetFlag<ObjectStatus5>(ref itemModel.status5, ObjectStatus5.b3_IsLyingOnTheFloor, false);
			itemModel.invincibilityTimer = 30;
		}
	}
}
