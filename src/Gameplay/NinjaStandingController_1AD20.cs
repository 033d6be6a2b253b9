/*
 * Runs one ninja enemy for one frame while it holds no weapon. UpdateMove marks the ninja
 * vulnerable and hands it to a sub-controller when its held weapon's entityType is 26 or 27.
 * Otherwise hits and grabs go first, and then a table indexed by enemy.mode picks the action. The
 * movement modes walk or stand while modeTimer counts down. Once the timer goes below zero,
 * CheckPickUpOrArea_1AF5C chooses from the distance to the target: pick up a weapon, grab, jump,
 * punch, kick, throw, evade with two shadow copies, or take a random mode. The class keeps no
 * per-enemy fields, so all state goes through the EnemyModel passed by ref and the game state
 * reached through frameInfo.
 */
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
	// 0x1AD20
	public partial class NinjaStandingController_1AD20 : IEnemyMoveController
	{
		/// <summary>
		/// Indexed by enemy.mode in ExecuteEnemyAction_1AD5E, so each entry's position in the
		/// constructor is its mode number: 0 is StayIdle and 11 is LowKick.
		/// </summary>
		private readonly EnemyController.EnemyActionMode[] enemyActions;
		/// <summary>
		/// Assigned in the constructor, so it refers to the most recently built instance.
		/// </summary>
		public static NinjaStandingController_1AD20 Instance;

		/// <summary>
		/// Gets every frame of a ninja whose held weapon has entityType 26, the type
		/// CheckPickUpOrArea_1AF5C sets when it picks up a ground weapon of type 34.
		/// </summary>
		private readonly NinjaStandingKunaiController_1B2C4 kunaiController;
		/// <summary>
		/// Gets every frame of a ninja whose held weapon has entityType 27, set when a ground
		/// weapon of type 33 is picked up.
		/// </summary>
		private readonly NinjaStandingSwordController_1B698 swordController;

		public NinjaStandingController_1AD20()
		{
			// Method groups become EnemyActionMode delegates. Keep the order, because the index is
			// the mode value written elsewhere: loc_1B05C sets 9 to reach Punch and loc_1B028 sets
			// 8 to walk.
			enemyActions = new EnemyController.EnemyActionMode[]
			{
				StayIdle_1ADE2_0,
				TakeRandomDirection_1AE82_1,
				ChasePlayer_1AE74_2,
				KeepSafeDistance_1AE2C_3,
				CircleAround_1AE1A_4,
				Retreat_1AE48_5,
				Approach_1AE5E_6,
				SetEnemyMode5AndRepeat_1AD84_7,
				UpdateMovementWithWalkAnimation_1AEAE_8,
				Punch_1AEBC_9,
				HardPunch_1AEFA_A,
				LowKick_1AF3A_B
			};
			Instance = this;
			kunaiController = new NinjaStandingKunaiController_1B2C4();
			swordController = new NinjaStandingSwordController_1B698();
		}

		public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
		{
			ref var editableGame = ref frameInfo.EditableGameState;
			ref var characterModel = ref enemy.characterModel;
			ref var itemModel = ref characterModel.itemModel;
			ref var subItemModel = ref itemModel.subItemModel;

			// Set every frame before any branch, so both sub-controllers and all modes start from
			// a vulnerable ninja. The grab in loc_1B0A0 clears it again.
			itemModel.status1.SetFlag(ObjectStatus1.b7_Vulnerable, true);
			itemModel.velocity3.y = 0;

			// A held weapon leaves this controller only when its entityType is 26 or 27. Any other
			// type falls through to the unarmed logic below.
			if ((itemModel.status4 & ObjectStatus4.b0_HasWeapon) != 0)
			{
				if (subItemModel.entityType == 26)
				{
					kunaiController.UpdateMove(frameInfo, ref enemy, controller);
					return;
				}
				if (subItemModel.entityType == 27)
				{
					swordController.UpdateMove(frameInfo, ref enemy, controller);
					return;
				}
			}

			// A true result means a hit or grab took over this frame, so no mode action runs.
			if (controller.CheckHitsAndGrabs(frameInfo, ref characterModel))
			{
				return;
			}

			EnemyController.CheckDistanceData data = new();
			// When this check with true finds no player, OnAllPlayersInactive_1AD92 repeats it
			// with false before giving up.
			if (!controller.CheckDistanceToPlayers(ref editableGame, ref enemy, ref data, true))
			{
				OnAllPlayersInactive_1AD92(frameInfo, ref enemy, controller);
				return;
			}

			// Facing follows the target on every frame a player is found, before the mode action
			// runs.
			controller.UpdateOrientation(ref editableGame, ref enemy, data.isTargetToTheRight_d1_0);
			ExecuteEnemyAction_1AD5E(frameInfo, ref enemy, controller, ref data);
			return;
		}

		private void ExecuteEnemyAction_1AD5E(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
		{
			// 0x1AD5E
			if (enemy.mode >= 0 && enemy.mode < enemyActions.Length)
			{
				enemyActions[enemy.mode].Invoke(frameInfo, ref enemy, controller, ref data);
				return;
			}
			Debug.LogError("Invalid Ninja enemy mode " + enemy.mode);
		}

		// 0x1AD92
		private void OnAllPlayersInactive_1AD92(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
		{
			ref var editableGame = ref frameInfo.EditableGameState;

			EnemyController.CheckDistanceData data = new();
			// If the check with false also finds nobody, a ninja in mode 0 or 1 keeps idling or
			// walking unless modeTimer is exactly 1. Every other case asks the controller to set
			// mode 0 or 1 afresh.
			if (controller.CheckDistanceToPlayers(ref editableGame, ref enemy, ref data, false) == false)
			{
				if (enemy.modeTimer != 1)
				{
					if (enemy.mode == 0)
					{
						StayIdle_1ADE2_0(frameInfo, ref enemy, controller, ref data);
						return;
					}
					if (enemy.mode == 1)
					{
						UpdateMovementWithWalkAnimation_1AEAE_8(frameInfo, ref enemy, controller, ref data);
						return;
					}
				}
				controller.SetInactivityEnemyMode_0_Or_1(ref editableGame, ref enemy);
				return;
			}

			controller.UpdateOrientation(ref editableGame, ref enemy, data.isTargetToTheRight_d1_0);
			// Both paths below decrement modeTimer once, which leaves 1. If a later frame then
			// finds no player at all, the modeTimer != 1 test above resets the inactivity mode
			// instead of continuing.
			enemy.modeTimer = 2;

			// Asks for a direction that brings the ninja to distance 160. If there is no answer,
			// or the answer is Direction.Invalid, the ninja stands idle instead.
			if (!controller.CheckDirectionToReachDistance(ref editableGame, ref enemy, ref data, 160, out Direction direction) || direction == Direction.Invalid)
			{
				StayIdle_1ADE2_0(frameInfo, ref enemy, controller, ref data);
				return;
			}
			enemy.movingDinrection = (int)direction;
			enemy.movementSpeed = 12;

			UpdateMovementWithWalkAnimation_1AEAE_8(frameInfo, ref enemy, controller, ref data);
			return;
		}


		private void StayIdle_1ADE2_0(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
		{
			// 0x1ADE2
			ref var itemModel = ref enemy.characterModel.itemModel;
			// Sets the standing pose and zero planar velocity. SubtractTimerAndCheckArea_1ADFE may
			// still replace the animation with the weapon standby pose while invincibilityTimer
			// runs.
			itemModel.subItemModel.SetAnimation(AnimationId.i0_Standing);
			itemModel.velocity2 = IntVector2Model.zero;

			SubtractTimerAndCheckArea_1ADFE(frameInfo, ref enemy, controller);
		}

		private void TakeRandomDirection_1AE82_1(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
		{
			// 0x1AE82
			bool isTargetVulnerable = false;
			ref var editableGame = ref frameInfo.EditableGameState;
			ref ItemModel itemModel = ref enemy.characterModel.itemModel;
			// The lambda copies the flag out because a ref local cannot be captured. If the lambda
			// does not run, the flag stays false and the ninja walks.
			editableGame.ActOnItem(enemy.homingTargetId, (ref GameModel game, ref ItemModel targettedItem) =>
			{
				isTargetVulnerable = targettedItem.status1.HasFlag(ObjectStatus1.b7_Vulnerable);
			});
			// The ninja keeps walking if the target is not vulnerable, if it is itself still
			// invincible, or if the target is far: x + y of at least 26 with y above 7, or x of at
			// least 200. For example, x 30 and y 2 decides now because y is not above 7, x 20 and
			// y 10 walks (sum 30, y 10), and x 10 and y 10 decides now (sum 20).
			if (!isTargetVulnerable || itemModel.invincibilityTimer != 0 || ((data.distance_d2_d3.x + data.distance_d2_d3.y >= 26 && data.distance_d2_d3.y > 7) || data.distance_d2_d3.x >= 200))
			{
				UpdateMovementWithWalkAnimation_1AEAE_8(frameInfo, ref enemy, controller, ref data);
			}
			else
			{
				// Decides the next move at once instead of waiting for modeTimer to run out.
				CheckPickUpOrArea_1AF5C(frameInfo, ref enemy, controller);
			}
		}

		private void ChasePlayer_1AE74_2(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
		{
			// 0x1AE74
			Direction direction = controller.GetDirectionTowardsTarget(ref frameInfo.EditableGameState, ref enemy, ref data);
			// Mode 2 differs from mode 1 only in steering toward the target first; the
			// walk-or-decide test is shared.
			enemy.movingDinrection = (int)direction;
			this.TakeRandomDirection_1AE82_1(frameInfo, ref enemy, controller, ref data);
		}

		private void KeepSafeDistance_1AE2C_3(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
		{
			// 0x1AE2C
			if (!controller.CheckDirectionToReachDistance(ref frameInfo.EditableGameState, ref enemy, ref data, enemy.distance, out Direction direction) || direction == Direction.Invalid)
			{
				this.StayIdle_1ADE2_0(frameInfo, ref enemy, controller, ref data);
				return;
			}
			enemy.movingDinrection = (int)direction;
			this.TakeRandomDirection_1AE82_1(frameInfo, ref enemy, controller, ref data);
		}

		private void CircleAround_1AE1A_4(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
		{
			// 0x1AE1A
			data.manhattanDistance_d0 = enemy.distance;
			enemy.movingDinrection = (int)controller.GetCirclingDirection(ref frameInfo.EditableGameState, ref enemy, ref data);
			UpdateMovementWithWalkAnimation_1AEAE_8(frameInfo, ref enemy, controller, ref data);
		}

		private void Retreat_1AE48_5(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
		{
			// 0x1AE48
			Direction direction = controller.GetDirectionTowardsTarget(ref frameInfo.EditableGameState, ref enemy, ref data);
			// For directions 0 to 7, d ^ 4 equals (d + 4) & 7, which is half of the eight-step
			// cycle that Approach_1AE5E_6 wraps with & 7. For example, 1 gives 5 and 6 gives 2.
			enemy.movingDinrection = (int)direction ^ 4;
			UpdateMovementWithWalkAnimation_1AEAE_8(frameInfo, ref enemy, controller, ref data);
		}

		private void Approach_1AE5E_6(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
		{
			// 0x1AE5E
			Direction direction = controller.GetDirectionTowardsTarget(ref frameInfo.EditableGameState, ref enemy, ref data);
			// Turns the direction toward the target by enemy.distance steps and wraps it to 0 to
			// 7. For example, direction 6 with distance 3 gives 9 & 7 = 1.
			enemy.movingDinrection = ((int)direction + enemy.distance) & 7;
			UpdateMovementWithWalkAnimation_1AEAE_8(frameInfo, ref enemy, controller, ref data);
		}

		private void SetEnemyMode5AndRepeat_1AD84_7(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
		{
			// 0x1AD84
			ref var editableGame = ref frameInfo.EditableGameState;
			// Mode 7 switches to whatever SetEnemyMode_5 chooses, refreshes data, and runs that
			// mode's action in the same frame, so the switch costs no frame.
			controller.SetEnemyMode_5(ref editableGame, ref enemy);
			controller.CheckDistanceToPlayers(ref editableGame, ref enemy, ref data, false);
			ExecuteEnemyAction_1AD5E(frameInfo, ref enemy, controller, ref data);
		}

		private void UpdateMovementWithWalkAnimation_1AEAE_8(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
		{
			// 0x1AEAE
			controller.UpdateEnemyMoveInertia(ref frameInfo.EditableGameState, ref enemy, 4);
			SubtractTimerAndCheckArea_1ADFE(frameInfo, ref enemy, controller);
		}

		private void Punch_1AEBC_9(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
		{
			// 0x1AEBC
			ref var editableGame = ref frameInfo.EditableGameState;
			ref var subItemModel = ref enemy.characterModel.itemModel.subItemModel;
			// The mode waits while the decremented timer stays at 0 or above. With modeTimer 3,
			// the blow comes on the fourth call, when the timer reaches -1.
			if (--enemy.modeTimer >= 0)
			{
				return;
			}
			// Mode 9 becomes 10, HardPunch_1AEFA_A, and the timer for that mode is drawn here from
			// MinTimerMode_6_FC.
			++enemy.mode;
			enemy.modeTimer = EnemyController.GetRandomValue_1(ref editableGame, enemy.MinTimerMode_6_FC, enemy.MinTimerMode_6_FC);
			subItemModel.objectMode = 22;
			subItemModel.SetAnimation(AnimationId.i3A_Punching);
			// Copied to a plain local because the scheduled lambda cannot capture the ref local
			// subItemModel.
			int enemyId = subItemModel.objectIndex;
			frameInfo.Schedule(() =>
			{
				return new AudioEffect(enemyId, ContentPacks.OriginalPackHash, "SE50", AudioEffect.Channel.sfxBgm, false);
			}, 0);
		}

		private void SubtractTimerAndCheckArea_1ADFE(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
		{
			// 0x1ADFE
			ref var itemModel = ref enemy.characterModel.itemModel;
			if (itemModel.invincibilityTimer != 0)
			{
				// After being hit, play idle with weapon animation
				itemModel.subItemModel.SetAnimation(AnimationId.i4A_StandbyWithWeapon);
			}
			// The decrement comes first, so a modeTimer of 0 decides on this very call. A timer of
			// 5 gives five quiet calls before the sixth decides.
			if (--enemy.modeTimer < 0)
			{
				CheckPickUpOrArea_1AF5C(frameInfo, ref enemy, controller);
			}
		}

		// 0x1AF5C
		private void CheckPickUpOrArea_1AF5C(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
		{
			ref var editableGame = ref frameInfo.EditableGameState;
			ref var characterModel = ref enemy.characterModel;
			ref var itemModel = ref characterModel.itemModel;
			// While the ninja is invincible, no pickup or attack is chosen: loc_1AFC0 switches to
			// mode 1 and shows the weapon standby pose.
			if (itemModel.invincibilityTimer != 0)
			{
				loc_1AFC0(ref editableGame, ref enemy, controller);
				return;
			}
			// A negative result means there is no weapon to take, so the distance-based choice
			// follows.
			int weaponItemNumber = controller.GetGroundWeaponToPickUp_F736(ref editableGame, ref characterModel);
			if (weaponItemNumber < 0)
			{
				CheckArea_1AFAC(frameInfo, ref enemy, controller);
				return;
			}

			// Starts at -1 so that, if the lambda does not run, neither accepted type matches and
			// CheckArea_1AFAC runs.
			int subItemEntityType = -1;
			editableGame.ActOnSubItem(weaponItemNumber, (ref GameModel game, ref SubItemModel subItem) =>
			{
				subItemEntityType = subItem.entityType;
			});
			// Only ground weapons of type 34 or 33 are taken.
			if (subItemEntityType != 34 && subItemEntityType != 33)
			{
				CheckArea_1AFAC(frameInfo, ref enemy, controller);
				return;
			}
			ref var subItemModel = ref itemModel.subItemModel;
			// Maps the ground type to the held type before PickUpWeapon_F7AC: 34 becomes 26 and 33
			// becomes 27. These are the two types UpdateMove sends to kunaiController and
			// swordController.
			subItemModel.entityType = subItemEntityType == 34 ? 26 : 27;
			controller.PickUpWeapon_F7AC(frameInfo, ref characterModel, weaponItemNumber);
			enemy.mode = 0;
			enemy.modeTimer = 0;
			subItemModel.objectMode = 74;
			subItemModel.SetAnimation(AnimationId.i18_StartStandbyWithWeapon);
		}

		private void CheckArea_1AFAC(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
		{
			ref var editableGame = ref frameInfo.EditableGameState;
			enemy.characterModel.itemModel.subItemModel.SetAnimation(AnimationId.i0_Standing);
			EnemyController.CheckDistanceData data = new();
			// Finding no player leads to the same fallback as being invincible: mode 1 through
			// loc_1AFC0.
			if (!controller.CheckDistanceToPlayers(ref editableGame, ref enemy, ref data, true))
			{
				loc_1AFC0(ref editableGame, ref enemy, controller);
				return;
			}
			// Thresholds on the Manhattan distance: under 26 tries a grab and over 184 jumps.
			// Between them, a target more than 7 away in y gets a random mode, or a jump when
			// SetRandomEnemyMode returns false, and a level target goes to
			// CheckAreaSecondPart_1AFF0. For example, 100 with y 3 reaches the second part, and
			// 100 with y 12 gets a random mode.
			if (data.manhattanDistance_d0 < 26)
			{
				loc_1B0A0(frameInfo, ref enemy, controller, ref data);
				return;
			}
			if (data.manhattanDistance_d0 > 184)
			{
				Jump_1B208(frameInfo, ref enemy, controller, ref data);
				return;
			}
			if (data.distance_d2_d3.y > 7)
			{
				if (!controller.SetRandomEnemyMode(ref editableGame, ref enemy))
				{
					Jump_1B208(frameInfo, ref enemy, controller, ref data);
				}
				return;
			}
			CheckAreaSecondPart_1AFF0(frameInfo, ref enemy, controller, ref data);
		}


		// 0x1AFF0
		private void CheckAreaSecondPart_1AFF0(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
		{
			ref var editableGame = ref frameInfo.EditableGameState;
			bool isTargetVulnerable = false;
			editableGame.ActOnItem(enemy.homingTargetId, (ref GameModel game, ref ItemModel item) =>
			{
				isTargetVulnerable = item.status1.HasFlag(ObjectStatus1.b7_Vulnerable);
			});
			if (!isTargetVulnerable)
			{
				// A target that cannot be hit gets a random mode. The return value that
				// CheckArea_1AFAC uses to choose a jump is ignored here.
				controller.SetRandomEnemyMode(ref editableGame, ref enemy);
				return;
			}
			// Level with the target: punches under 48, the low kick under 80, and farther a
			// shuriken volley or the sword throw, picked by a random bit.
			if (data.distance_d2_d3.x < 48)
			{
				loc_1B05C(frameInfo, ref enemy, controller, ref data);
				return;
			}
			if (data.distance_d2_d3.x < 80)
			{
				loc_1B07E(frameInfo, ref enemy, controller, ref data);
				return;
			}
			if ((editableGame.ScrambleNumber() & 1) != 0)
			{
				loc_1B186(frameInfo, ref enemy, controller, ref data);
				return;
			}
			TrippleShuriken_1B1C6(frameInfo, ref enemy, controller, ref data);
		}

		private void HardPunch_1AEFA_A(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
		{
			// 0x1AEFA
			ref var editableGame = ref frameInfo.EditableGameState;
			ref var subItemModel = ref enemy.characterModel.itemModel.subItemModel;
			// The second blow of the combo; it then goes on to the low kick of mode 11.
			if (--enemy.modeTimer >= 0)
			{
				return;
			}
			++enemy.mode;
			enemy.modeTimer = EnemyController.GetRandomValue_1(ref editableGame, enemy.MinTimerMode_6_FC, enemy.MinTimerMode_6_FC);
			subItemModel.objectMode = 24;
			subItemModel.SetAnimation(AnimationId.i3C_ThirdPunch);
			int enemyId = subItemModel.objectIndex;
			frameInfo.Schedule(() => new AudioEffect(enemyId, ContentPacks.OriginalPackHash, "SE50", AudioEffect.Channel.sfxBgm, false), 0);
		}

		private void LowKick_1AF3A_B(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
		{
			// 0x1AF3A
			ref var subItemModel = ref enemy.characterModel.itemModel.subItemModel;
			// The low kick ends the combo, so the next idle frame decides afresh.
			if (--enemy.modeTimer >= 0)
			{
				return;
			}
			enemy.mode = 0;
			enemy.modeTimer = 0;
			subItemModel.objectMode = 50;
			subItemModel.SetAnimation(AnimationId.i3E_ComboEndA);
			int enemyId = subItemModel.objectIndex;
			frameInfo.Schedule(() => new AudioEffect(enemyId, ContentPacks.OriginalPackHash, "SE50", AudioEffect.Channel.sfxBgm, false), 0);
		}

		private void loc_1AFC0(ref GameModel game, ref EnemyModel enemy, EnemyController controller)
		{
			ref var itemModel = ref enemy.characterModel.itemModel;
			// Shared fallback when there is no target or the ninja is invincible: mode 1 from the
			// controller, with the weapon standby pose only while invincibilityTimer is running.
			controller.SetEnemyMode_1(ref game, ref enemy);
			if (itemModel.invincibilityTimer != 0)
			{
				itemModel.subItemModel.SetAnimation(AnimationId.i4A_StandbyWithWeapon);
			}
		}

		private void loc_1B0A0(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
		{
			// 0x1B0A0
			ref var editableGame = ref frameInfo.EditableGameState;
			bool shouldGoTo_1AFF0 = false;
			editableGame.ActOnItem(enemy.homingTargetId, (ref GameModel game, ref ItemModel item) =>
			{
				// Any of these sends the ninja to CheckAreaSecondPart_1AFF0 instead of grabbing:
				// the target is not vulnerable, already grabbed or grabbing, or moving vertically.
				// When hasImprovements is set, two more apply: the target is invincible, or its
				// animation id halves to 37 (ids 74 and 75) while frame progress is under 20.
				shouldGoTo_1AFF0 = !item.status1.HasFlag(ObjectStatus1.b7_Vulnerable)
				|| item.status1.HasFlag(ObjectStatus1.b4_IsBeingGrabbed)
				|| item.status1.HasFlag(ObjectStatus1.b5_IsGrabbing)
				|| item.velocity3.y != 0
				|| GameSessionConfiguration.data.hasImprovements && item.invincibilityTimer > 0
				|| GameSessionConfiguration.data.hasImprovements && item.subItemModel.currentAnimationId / 2 == 37 && item.subItemModel.currentAnimationFrameProgress < 20;
			});
			if (shouldGoTo_1AFF0)
			{
				CheckAreaSecondPart_1AFF0(frameInfo, ref enemy, controller, ref data);
				return;
			}
			// The grab happens only when the low byte of ScrambleNumber is below
			// RandomTimerMode_6_FD; otherwise SetEnemyMode_4 runs. With 64 there, 64 of the 256
			// values grab.
			if ((editableGame.ScrambleNumber() & 255) >= enemy.RandomTimerMode_6_FD)
			{
				controller.SetEnemyMode_4(ref editableGame, ref enemy);
				return;
			}
			ref var characterModel = ref enemy.characterModel;
			ref var itemModel = ref characterModel.itemModel;
			ref var subItemModel = ref itemModel.subItemModel;
			// This is the facing before any edge correction, and it decides which side the target
			// is marked as hit from.
			bool isFacingRight = subItemModel.IsFacingRight;
			itemModel.status1.SetFlag(ObjectStatus1.b5_IsGrabbing, true);
			itemModel.status1.SetFlag(ObjectStatus1.b7_Vulnerable, false);
			// Grabber and target are cross-linked: each side's attacker or attacked id points at
			// the other, and the id left unused is set to -1.
			characterModel.attackedCharacterId = enemy.homingTargetId;
			characterModel.attackerCharacterId = -1;
			int objectIndex = subItemModel.objectIndex;
			// The camera x plus the ninja's position.x >> 16 is compared below with 56 and 264.
			// For example, 0 + 40 = 40 is at most 56, so the ninja turns left and the target is
			// shifted by -24. Between the limits, facing and offset stay unchanged.
			int cameraOnScreenX = editableGame.cameraPosition.x + (itemModel.position.x >> 16);
			editableGame.ActOnCharacter(enemy.homingTargetId, (ref GameModel game, ref CharacterModel character) =>
			{
				ref var item = ref character.itemModel;
				ref var targettedSubItemModel = ref item.subItemModel;
				// Uses the facing read before the edge correction below.
				item.status1.SetFlag(ObjectStatus1.b0_WasHitFromRight, !isFacingRight);
				item.status1.SetFlag(ObjectStatus1.b4_IsBeingGrabbed, true);
				item.status1.SetFlag(ObjectStatus1.b7_Vulnerable, false);
				character.attackerCharacterId = objectIndex;
				character.attackedCharacterId = -1;
				targettedSubItemModel.SetAnimation(AnimationId.iC_BeingFrontGrabbed);
			});

			int targetOffsetX = 0;
			if (cameraOnScreenX <= 56)
			{
				subItemModel.IsFacingRight = false;
				targetOffsetX = -24;
			}
			else if (cameraOnScreenX >= 264)
			{
				subItemModel.IsFacingRight = true;
				targetOffsetX = 24;
			}

			// Re-read after the possible turn, so the target is set to face the opposite way from
			// the ninja's final facing.
			isFacingRight = subItemModel.IsFacingRight;
			editableGame.ActOnItem(enemy.homingTargetId, (ref GameModel game, ref ItemModel item) =>
			{
				item.position.x += targetOffsetX;
				item.subItemModel.IsFacingRight = !isFacingRight;
			});
			// Sets timer 14 and mode 0, then calls CheckGrab with the flags set above.
			enemy.modeTimer = 14;
			enemy.mode = 0;
			controller.CheckGrab(frameInfo, ref characterModel);
		}

		// 0x1B208
		private void Jump_1B208(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
		{
			ref SubItemModel subItem = ref enemy.characterModel.itemModel.subItemModel;
			// Faces the target, then sets objectMode 42 and the jump animation. Mode and timer are
			// left as they were.
			subItem.IsFacingRight = data.isTargetToTheRight_d1_0;
			subItem.objectMode = 42;
			subItem.SetAnimation(AnimationId.i6_JumpingFromStandby);
		}

		// 0x1B22C
		private void Evade_1B22C(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
		{
			ref var editableGame = ref frameInfo.EditableGameState;
			ref var characterModel = ref enemy.characterModel;
			ref var itemModel = ref characterModel.itemModel;
			ref var subItemObject = ref itemModel.subItemModel;
			// Each shadow takes a free enemy slot. Without a free slot, the ninja falls back to
			// the walk set up by loc_1B028.
			int freeEnemySlot = frameInfo.Controller.GetFreeEnemySlot(ref editableGame, false);
			if (freeEnemySlot == -1)
			{
				loc_1B028(frameInfo, ref enemy, controller, ref data);
				return;
			}

			// Set before the shadows are copied, so each copy starts from 40 and NinjaShadow_1B27A
			// lowers it to 38.
			itemModel.invincibilityTimer = 40;
			NinjaShadow_1B27A(frameInfo, ref enemy, controller, freeEnemySlot);
			int objectIndex = subItemObject.objectIndex;
			editableGame.ActOnCharacter(freeEnemySlot, (ref GameModel game, ref CharacterModel character) =>
			{
				// The first shadow records the ninja's objectIndex, and the second records the
				// first shadow's slot number.
				character.lastAttackedCharacterId = objectIndex;
			});
			int freeEnemySlot2 = frameInfo.Controller.GetFreeEnemySlot(ref editableGame, false);
			// If only one slot was free, the first shadow stays spawned and the ninja still
			// switches to the loc_1B028 walk.
			if (freeEnemySlot2 == -1)
			{
				loc_1B028(frameInfo, ref enemy, controller, ref data);
				return;
			}

			NinjaShadow_1B27A(frameInfo, ref enemy, controller, freeEnemySlot2);
			editableGame.ActOnCharacter(freeEnemySlot2, (ref GameModel game, ref CharacterModel character) =>
			{
				character.lastAttackedCharacterId = freeEnemySlot;
			});
			// With both shadows out, the ninja takes mode 1 and the weapon standby pose, and a
			// voice sound is scheduled.
			controller.SetEnemyMode_1(ref editableGame, ref enemy);
			subItemObject.SetAnimation(AnimationId.i4A_StandbyWithWeapon);
			frameInfo.Schedule(() => new AudioEffect(objectIndex, ContentPacks.OriginalPackHash, "49", AudioEffect.Channel.voice, false), 0);
		}

		private void NinjaShadow_1B27A(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, int shadowEnemyIndex)
		{
			ref var editableGame = ref frameInfo.EditableGameState;
			ref var subItemObject = ref enemy.characterModel.itemModel.subItemModel;
			// The shadow's objectIndex is its slot number plus one.
			int shadowObjectIndex = shadowEnemyIndex + 1;
			EnemyModel enemyCopy = enemy; // Copy the original enemy and update the copied version
			// The copy is taken outside the lambda because a ref parameter cannot be captured. The
			// lambda's own ref parameter then receives the whole copy before its fields change.
			editableGame.ActOnEnemy(shadowEnemyIndex, (ref GameModel game, ref EnemyModel enemy) =>
			{
				enemy = enemyCopy;

				ref var shadowCharacterModel = ref enemy.characterModel;
				ref var shadowItemModel = ref shadowCharacterModel.itemModel;
				ref var shadowSubItem = ref shadowItemModel.subItemModel;
				shadowSubItem.objectIndex = shadowObjectIndex;
				shadowSubItem.objectMode = 54;
				shadowSubItem.SetAnimation(AnimationId.i4A_StandbyWithWeapon);
				enemy.enemyStatus.SetFlag(EnemyStatus.b0_IsExecutingAnEnemyMove, true);
				shadowItemModel.invincibilityTimer -= 2;
				// The copy's position at spawn is kept: x in killCount and runTimer, y in
				// continues and comboCount.
				shadowItemModel.killCount = shadowCharacterModel.runTimer = shadowItemModel.position.x;
				shadowCharacterModel.continues = shadowCharacterModel.comboCount = shadowItemModel.position.y;
			});
		}

		private void TrippleShuriken_1B1C6(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
		{
			// Throw three weapons
			GameController gameController = frameInfo.Controller;
			ref var editableGame = ref frameInfo.EditableGameState;
			ref var itemModel = ref enemy.characterModel.itemModel;
			ref var subItemObject = ref itemModel.subItemModel;
			bool isOpponentInTheAir = false;
			editableGame.ActOnItem(enemy.homingTargetId, (ref GameModel game, ref ItemModel item) =>
			{
				// A target in the air makes the ninja evade instead of throwing.
				isOpponentInTheAir = item.velocity3.y != 0;
			});
			if (isOpponentInTheAir)
			{
				this.Evade_1B22C(frameInfo, ref enemy, controller, ref data);
				return;
			}
			// The throw needs the ninja within screen bounds, an enemyAgressiveness of 3 or more,
			// and a low byte of ScrambleNumber below MinTimerMode_7_FE; failing any one gives mode
			// 4. Because || stops early, ScrambleNumber is drawn only when the first two tests
			// pass.
			if (!EnemyController.IsItemInScreenBounds_1A94C(ref editableGame, ref itemModel) || enemy.enemyAgressiveness < 3 || (editableGame.ScrambleNumber() & 255) >= enemy.MinTimerMode_7_FE)
			{
				controller.SetEnemyMode_4(ref editableGame, ref enemy);
				return;
			}
			// With no free item slot, the ninja walks through loc_1B028 instead of throwing.
			if (gameController.GetFreeItemSlot_10F6C(ref editableGame) == -1)
			{
				this.loc_1B028(frameInfo, ref enemy, controller, ref data);
				return;
			}
			subItemObject.objectMode = 52;
			subItemObject.SetAnimation(AnimationId.i38_ThrowingShurikens);
		}

		private void loc_1B186(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
		{
			GameController gameController = frameInfo.Controller;
			ref var editableGame = ref frameInfo.EditableGameState;
			ref var itemModel = ref enemy.characterModel.itemModel;
			ref var subItemObject = ref itemModel.subItemModel;
			// Same gate as TrippleShuriken_1B1C6, but it needs an enemyAgressiveness of at least 4
			// and does not check whether the target is in the air.
			if (!EnemyController.IsItemInScreenBounds_1A94C(ref editableGame, ref itemModel) || enemy.enemyAgressiveness < 4 || (editableGame.ScrambleNumber() & 255) >= enemy.MinTimerMode_7_FE)
			{
				controller.SetEnemyMode_4(ref editableGame, ref enemy);
				return;
			}
			if (gameController.GetFreeItemSlot_10F6C(ref editableGame) == -1)
			{
				this.loc_1B028(frameInfo, ref enemy, controller, ref data);
				return;
			}
			// Throw a sword
			subItemObject.objectMode = 32;
			subItemObject.SetAnimation(AnimationId.i34_ThrowingSword);
		}

		private void loc_1B028(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
		{
			ref GameModel editableGame = ref frameInfo.EditableGameState;
			// Mode 8 is UpdateMovementWithWalkAnimation_1AEAE_8, run here at speed 16 with a timer
			// from GetRandomValue_2 over 15 and 20.
			enemy.mode = 8;
			enemy.movementSpeed = 16;
			// The direction starts as 0 or 2 and is then doubled to 0 or 4. It is 2 when the
			// target is above, and it is replaced by globalTimer & 2 when the y distance is at
			// most 1. For example, a target above with y 5 gives 2, doubled to 4; y 1 with a timer
			// of 6 gives 6 & 2 = 2, doubled to 4.
			int randomDirection = data.isTargetAbove_d1_1 ? 2 : 0;
			if (data.distance_d2_d3.y <= 1)
			{
				randomDirection = editableGame.globalTimer & 2;
			}

			randomDirection += randomDirection;
			enemy.movingDinrection = randomDirection;
			enemy.modeTimer = EnemyController.GetRandomValue_2(ref editableGame, 15, 20);
		}

		private void loc_1B05C(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
		{
			ref GameModel editableGame = ref frameInfo.EditableGameState;
			bool isOpponentInTheAir = false;
			editableGame.ActOnItem(enemy.homingTargetId, (ref GameModel game, ref ItemModel item) =>
			{
				isOpponentInTheAir = item.velocity3.y != 0;
			});
			// A target in the air is evaded rather than punched.
			if (isOpponentInTheAir)
			{
				this.Evade_1B22C(frameInfo, ref enemy, controller, ref data);
				return;
			}
			// Starts the combo at mode 9, Punch_1AEBC_9, which waits out this timer before the
			// first blow.
			enemy.mode = 9;
			enemy.modeTimer = EnemyController.GetRandomValue_1(ref editableGame, enemy.MinTimerMode_6_FC, enemy.MinTimerMode_6_FC);
		}

		private void loc_1B07E(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, ref EnemyController.CheckDistanceData data)
		{
			ref GameModel editableGame = ref frameInfo.EditableGameState;
			bool isOpponentInTheAir = false;
			editableGame.ActOnItem(enemy.homingTargetId, (ref GameModel game, ref ItemModel item) =>
			{
				isOpponentInTheAir = item.velocity3.y != 0;
			});
			// A target in the air is evaded rather than kicked.
			if (isOpponentInTheAir)
			{
				this.Evade_1B22C(frameInfo, ref enemy, controller, ref data);
				return;
			}
			// Skips the punches and goes straight to mode 11, LowKick_1AF3A_B, after this timer
			// runs out.
			enemy.mode = 11;
			enemy.modeTimer = EnemyController.GetRandomValue_1(ref editableGame, enemy.MinTimerMode_6_FC, enemy.MinTimerMode_6_FC);
		}
	}
}
