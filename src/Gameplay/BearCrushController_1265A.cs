using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    public class BearCrushController_1265A : IEnemyMoveController
    {
	/// <summary>
	/// Crush-jump state machine. Mode 0 or 5 waits, mode 1 aims, mode 2 hops toward the player,
	/// modes 3 and 4 are the attacking jump, and mode 6 chooses the follow-up.
	/// </summary>
	private static void loc_12666(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
	{
		// 16.16 fixed-point division. The low 16 bits of the integer quotient go in the high half
		// and the scaled remainder in the low half. For example, 82/41 gives 2<<16. A zero divisor
		// returns d4 unchanged.
		int sub_127C2(int d4, int d5)
		{
			if (d5 == 0)		// SUB: 127EE
				return d4;

			int d0 = ((d4 / d5) & 0xFFFF) << 16;
			int d4_09 = (d4 % d5) << 16;
			int d1 = d4_09 / d5;
			int result = d0 + d1;
			return result;
		}

		// Applies gravity. velocity3.y grows by the accumulator, and the accumulator then grows by
		// 0x4000 each frame.
		void sub_12796(ref EnemyModel enemy)
		{
			ref CharacterModel sbBossEnemy = ref enemy.characterModel;
			ref ItemModel sbBossEnemyItem = ref sbBossEnemy.itemModel;
			sbBossEnemyItem.velocity2 = sbBossEnemyItem.velocity;
			// lastAttackedCharacterId is used here as the gravity accumulator, not as an id.
			sbBossEnemyItem.velocity3.y += sbBossEnemy.lastAttackedCharacterId;
			sbBossEnemy.lastAttackedCharacterId += 0x00004000;
		}

		void PrepareJump_12738(ref EnemyModel enemy)
		{
			ref ItemModel item3 = ref enemy.characterModel.itemModel;
			ref SubItemModel sbBossEnemySub = ref item3.subItemModel;
			item3.velocity3.y = 0;
			item3.velocity2 = IntVector2Model.zero;
			enemy.mode = 5;
			sbBossEnemySub.SetAnimation(6);
		}
		ref GameModel game = ref frameInfo.EditableGameState;
		ref CharacterModel enemyChr = ref enemy.characterModel;
		ref ItemModel enemyItem = ref enemyChr.itemModel;
		ref SubItemModel enemySubItem = ref enemyItem.subItemModel;

		int animFrameProgress = enemySubItem.currentAnimationFrameProgress;
		int wait1Min = 0;
		int wait1Max = 99;
		// The mask ignores bit 0, so next animations 6 and 7 both select the longer 20 to 118 wait
		// window.
		if ((enemySubItem.nextAnimationId & -2) == 6)
		{
			wait1Min = 20;
			wait1Max = 119;
		}

		switch (enemy.mode)	// g_Struct5_1287E
		{
		default:		// 12678
			break;		// 1267C
		case 0: 			// 12684
		case 5:			// 1268C
			// Wait for animation end
			if (wait1Min <= animFrameProgress && animFrameProgress < wait1Max)
			{
				// Advances and re-runs in the same frame, so the next mode starts without a
				// one-frame gap.
				enemy.mode++;
				loc_12666(frameInfo, ref enemy, controller);
				return;
			}
			break;
		case 1: // 12694
			// Starts the gravity accumulator at -5<<16, which gives an upward launch that gravity
			// slows by 0x4000 per frame.
			enemyChr.lastAttackedCharacterId = -327680;
			enemy.mode++;

			// Get distance (unconditionally aiming at single player on this boss, other implementations are incomplete)
			EnemyController.CheckDistanceData cdd_1269A = default;
			controller.CheckDistanceToPlayers(ref game, ref enemy, ref cdd_1269A, false);

			// Implicit upcast from fix16_t d4 (distance) to fix32_t d4 (velocity)
			// Divide that by d5 (approx. magnitude) to determine the unit velocity in this direction.
			// Note: This removes the integer part from the distance and keeps only the fraction, calculated on d1 with the 16 MSB.
			int ug = sub_127C2(cdd_1269A.distance_d2_d3.x, 41);

			// Apply negative direction check
			if (cdd_1269A.isTargetToTheRight_d1_0 == false)	// 127B8
				ug = -ug;					// 127BA

			// We're done with X direction
			enemyItem.velocity.x = ug;	// 127C0

			// Duplicate everything for Y
			ug = sub_127C2(cdd_1269A.distance_d2_d3.y, 41);

			// Apply negative direction check
			if (cdd_1269A.isTargetAbove_d1_1 == false)	// 127B8
				ug = -ug;					// 127BA


			// We're done with Y direction
			enemyItem.velocity.y = ug;	// 127C0

			// Update if enemy is facing left
			enemySubItem.IsFacingRight = cdd_1269A.isTargetToTheRight_d1_0;
			break;
		case 2: // 126BA
			EnemyController.CheckDistanceData cdd_126CA = default;
			controller.CheckDistanceToPlayers(ref game, ref enemy, ref cdd_126CA, false);

			// If the distance to the player is pretty near, jump
			if (cdd_126CA.distance_d2_d3.x < 0x20)			// 126D6
			{
				enemy.mode++;
				enemySubItem.SetAnimation(62);
			}

			// Update velocity timer (since it won't happen in mid-air)
			sub_12796(ref enemy);

			// Prepare jump only if we're landing from a previous jump
			if(enemyItem.velocity3.y >= 0)						// 126FE
			{
				PrepareJump_12738(ref enemy);
				return;												// SUB: 12704
			}
			break;
		case 3: // 12714
			// Hit pause freezes the jump, so gravity and hit checks are skipped for that frame.
			if (enemyItem.hitPauseTimer != 0)						// 1271A
			{
				enemyItem.hitPauseTimer -= 1;							// 12734
				break;
			}

			// Update velocity timer (since it won't happen in mid-air)
			sub_12796(ref enemy);

			// Prepare jump only if we're done flying
			if (enemyItem.velocity3.y >= 0)						// 12762
			{
				PrepareJump_12738(ref enemy);
				return;												// SUB: 12778
			}

			// Check for any hits
			controller.CheckHittingEntities_4FB2(frameInfo, ref enemyChr, true, false, false);	// SUB: 127A0

			// Handle if we hit any player
			if (enemyItem.status1.HasFlag(ObjectStatus1.b1_IsHittingSomeone))
			{
				// After a hit, mode 4 keeps falling without further hit checks, so one jump hits
				// only once.
				enemy.mode = 4;
				break;
			}
			break;
		case 4: // 12744
			if (enemyItem.hitPauseTimer != 0)						// 12750
			{
				enemyItem.hitPauseTimer -= 1;							// 1276A
				break;
			}

			// Update velocity timer (since it won't happen in mid-air)
			sub_12796(ref enemy);

			// Prepare jump only if we're done flying
			if (enemyItem.velocity3.y >= 0)						// 12798
			{
				PrepareJump_12738(ref enemy);
				return;												// SUB: 127AE
			}
			break;
		case 6: // 12772
			EnemyController.CheckDistanceData cdd_12792 = default;
			// When no player is within a Manhattan distance of 40, the bear stands idle; otherwise
			// it follows up with animation 58 in object mode 36.
			if (controller.CheckDistanceToPlayers(ref game, ref enemy, ref cdd_12792, false) == false ||
				cdd_12792.manhattanDistance_d0 > 40)
			{
				enemy.mode = 0;
				enemySubItem.SetAnimation(AnimationId.i0_Standing);
				enemySubItem.objectMode = 2;										// 1279C
				break;
			}
			enemy.mode = 0;
			enemySubItem.SetAnimation(58);
			enemySubItem.objectMode = 36;
			break;
		}

		// No post-update flags, just return
		return;
	}

	public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
	{
		loc_12666(frameInfo, ref enemy, controller);
	}
    }
}
