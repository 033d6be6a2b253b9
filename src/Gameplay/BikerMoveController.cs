
/*
 * Per-frame move controllers for a biker enemy and its paired bike, each selecting the next state
 * by writing subItem.objectMode. Most riding modes follow one pattern. They bail out when
 * CheckBeingHit reports a hit, call sub_1CFD0, and copy the speed magnitude in velocity.x into
 * velocity2.x, signed by facing. They then move with wall collisions, unless improvements are on
 * and EnemyStatus.b4_IgnoreWalls is set. Wall contact ends the ride through loc_1CD36. Leaving the
 * screen removes both objects through loc_1D1F8, which follows the enemySpecific_C0 link.
 * modeTimer and movingDinrection serve as per-mode frame counters and step counters.
 */
namespace Sor2NewEra.Gameplay
{

	

	/// <summary>
	/// Keeps the object hidden and invulnerable every frame, with no movement or hit checks.
	/// </summary>
	public class BikerController_1CB72 : IEnemyMoveController {
		public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller) {
			ref ItemModel item = ref enemy.characterModel.itemModel;
			item.subItemModel.ignoreRendering = true;
			FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b7_Vulnerable, false);
		}
	}

	public partial class BikerController_1CB80 : IEnemyMoveController {
		public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller) {
			Update(frameInfo, ref enemy, controller);
		}
	
		/// <summary>
		/// Drives at a fixed 393216 (6 px/frame) until the biker is inside the screen band. Once
		/// there, it switches to mode 42 and plays the voice effect.
		/// </summary>
		public static void Update (IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller) {
			ref GameModel game = ref frameInfo.EditableGameState;
			ref CharacterModel c = ref enemy.characterModel;
			ref ItemModel item = ref c.itemModel;
			ref SubItemModel subItem = ref item.subItemModel;
			if (controller.CheckBeingHit(frameInfo, ref c))
				return;
	
	
			BikerBikeRidingAirController_1CEE0.sub_1CFD0(frameInfo, ref enemy, controller);
	
			item.velocity.x = 393216;
			item.velocity2.x = item.velocity.x;
			if (subItem.IsFacingRight == false)
				item.velocity2.x *= -1;
	
			// Collisions are skipped only when improvements are enabled and the enemy has
			// b4_IgnoreWalls set. Otherwise walls can end the ride.
			if (GameSessionConfiguration.data.hasImprovements == false || enemy.enemyStatus.HasFlag(EnemyStatus.b4_IgnoreWalls) == false) {
				bool isAffectedByGravity, isInContactWithWall;
				controller.UpdatePositionAndCheckWorldCollisions(ref game, ref enemy.characterModel, out isAffectedByGravity, out isInContactWithWall);
				if (isInContactWithWall) {
					loc_1CD36(frameInfo, ref enemy, controller);
					return;
				}
			}
			int xPosOnScreen = game.cameraPosition.x + (item.position.x >> 16);
			// Screen x must be within -88..408 to proceed. For example, camera x -500 with
			// position 300 << 16 gives -200, so the biker keeps driving in.
			if (xPosOnScreen < -88 || xPosOnScreen > 408)
				return;
	
			subItem.objectMode = 42;
			var objectIndex = subItem.objectIndex;
			frameInfo.Schedule( () => new AudioEffect(objectIndex, ContentPacks.OriginalPackHash, "20", AudioEffect.Channel.voice, false), 0);
		}

		/// <summary>
		/// The ride ends against a wall: the rider is knocked off the bike. Knocked down in mode
		/// 10, the knock-out turns the bike loose and throws him up and back.
		/// </summary>
		public static void loc_1CD36(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller) {
			ref ItemModel item = ref enemy.characterModel.itemModel;
			ref SubItemModel subItem = ref item.subItemModel;
			// Clearing velocity2 and vulnerability before entering mode 10 stops the horizontal
			// motion stored for this frame.
			item.velocity2 = IntVector2Model.zero;
			FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b7_Vulnerable, false);
			subItem.objectMode = 10;
			subItem.SetAnimation(AnimationId.i14_KnockedDown);
		}
	}
	
	/// <summary>
	/// Brakes the bike by 16384 (0.25 px/frame) each frame until it stops. It then holds for 30
	/// frames in mode 44.
	/// </summary>
	public class BikerController_1CBDA : IEnemyMoveController {
		public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller) {
			ref GameModel game = ref frameInfo.EditableGameState;
			ref CharacterModel character = ref enemy.characterModel;
			ref ItemModel item = ref character.itemModel;
			ref SubItemModel subItem = ref item.subItemModel;
			if (controller.CheckBeingHit(frameInfo, ref character))
				return;
	
			BikerBikeRidingAirController_1CEE0.sub_1CFD0(frameInfo, ref enemy, controller);
			item.velocity2.x = item.velocity.x;
			if (subItem.IsFacingRight == false)
				item.velocity2.x *= -1;
	
			if (GameSessionConfiguration.data.hasImprovements == false || enemy.enemyStatus.HasFlag(EnemyStatus.b4_IgnoreWalls) == false) {
				bool isAffectedByGravity, isInContactWithWall;
				controller.UpdatePositionAndCheckWorldCollisions(ref game, ref enemy.characterModel, out isAffectedByGravity, out isInContactWithWall);
				if (isInContactWithWall) {
					BikerController_1CB80.loc_1CD36(frameInfo, ref enemy, controller);
					return;
				}
			}
	
			// The stop triggers only once velocity.x goes negative. Starting from 393216, the
			// speed hits 0 after 24 frames and the switch happens on the 25th.
			item.velocity.x -= 16384;
			if (item.velocity.x >= 0)
				return;
	
			item.velocity.x = 0;
			enemy.modeTimer = 30;
			subItem.objectMode = 44;
			var objectIndex = subItem.objectIndex;
			frameInfo.Schedule( () => new AudioEffect(objectIndex, ContentPacks.OriginalPackHash, "20", AudioEffect.Channel.voice, false), 0);
		}
	}
	
	/// <summary>
	/// Waits out modeTimer, then accelerates by 1 px/frame up to the difficulty speed. While the
	/// bike is on screen it only checks hits and moves. Once the bike leaves the screen it either
	/// removes both objects or turns around for another pass.
	/// </summary>
	public class BikerController_1CC2C : IEnemyMoveController {
		public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller) {
			ref GameModel game = ref frameInfo.EditableGameState;
			ref CharacterModel character = ref enemy.characterModel;
			ref ItemModel item = ref character.itemModel;
			ref SubItemModel subItem = ref item.subItemModel;
			if (controller.CheckBeingHit(frameInfo, ref character))
				return;
	
			BikerBikeRidingAirController_1CEE0.sub_1CFD0(frameInfo, ref enemy, controller);
			if (enemy.modeTimer > 0) {
				enemy.modeTimer--;
				return;
			}
	
			// velocity2.x is taken before the speed-up and before any turn below, so those changes
			// show up in next frame's copy.
			item.velocity2.x = item.velocity.x;
			if (subItem.IsFacingRight == false)
				item.velocity2.x *= -1;
	
			int bikerVelocityX = BikerBikeRidingInitializationController_1CA04.GetBikerVelocityX_FF(ref game);
	
			item.velocity.x += 65536;
			if (item.velocity.x > bikerVelocityX)
				item.velocity.x = bikerVelocityX;
	
			// b_3 records the exit side. It stays true when the bike leaves past x = -80 on the
			// left, so the bike turns to face right. It becomes false when the bike leaves at x >=
			// 400.
			bool b_3 = true;
			int xPosOnScreen = game.cameraPosition.x + (item.position.x >> 16);
			if (xPosOnScreen >= -80) {
				if (xPosOnScreen < (320 + 80)) {
					loc_1CCD4(frameInfo, ref enemy, controller);
					return;
				}
				b_3 = false;
			}
	
			// A counter value of 1 ends the pattern after the first pass and removes both the
			// rider and its linked object.
			if (enemy.bikerSpecialCounter_CB == 1) {
				loc_1D1F8(frameInfo, ref enemy, controller);
				return;
			}
	
			subItem.IsFacingRight = b_3;
			EnemyController.CheckDistanceData checkDistanceData;
			checkDistanceData = default(EnemyController.CheckDistanceData);
			if (controller.CheckDistanceToPlayers(ref game, ref enemy, ref checkDistanceData, false)) {
				int targetYPos = 0;
				// The target's y is read into a plain local and then copied over, so the next pass
				// lines up with the player's row.
				game.ActOnItem(enemy.homingTargetId, delegate(ref GameModel game, ref ItemModel item) {
					targetYPos = item.position.y;
				});
				item.position.y = targetYPos;
			}
			
	
			enemy.bikerNextAnimationId = subItem.nextAnimationId;
			item.velocity.x = bikerVelocityX;
			subItem.objectMode = 24;
			subItem.SetAnimation(48);
			loc_1CCD4(frameInfo, ref enemy, controller);
		}
	
		/// <summary>
		/// Unlike the other riding modes, this movement always checks walls and ignores
		/// b4_IgnoreWalls. It skips moving entirely when velocity2.x is zero.
		/// </summary>
		void loc_1CCD4(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller) {
			ref GameModel game = ref frameInfo.EditableGameState;
			ref CharacterModel character = ref enemy.characterModel;
			ref ItemModel item = ref character.itemModel;
			controller.CheckHittingEntitiesIfNotVeryEasy_1D56E(frameInfo, ref character);
			if (item.velocity2.x == 0)
				return;
	
			bool isAffectedByGravity, isInContactWithWall;
			controller.UpdatePositionAndCheckWorldCollisions(ref game, ref enemy.characterModel, out isAffectedByGravity, out isInContactWithWall);
			if (isInContactWithWall) {
				BikerController_1CB80.loc_1CD36(frameInfo, ref enemy, controller);
			}
		}
	
	
		/// <summary>
		/// Clears this object and then the one linked through enemySpecific_C0, so the rider and
		/// the bike disappear together.
		/// </summary>
		public static void loc_1D1F8(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller) {
			ref GameModel game = ref frameInfo.EditableGameState;
			sub_1D1D0(ref game, ref enemy.characterModel.itemModel);
			var index = enemy.enemySpecific_C0;
			game.ActOnItem(index, delegate(ref GameModel game, ref ItemModel item) {
				sub_1D1D0(ref game, ref item);
			});
		}
		public static void sub_1D1D0 (ref GameModel game, ref ItemModel item) {
			// The flag is read before it is cleared, so a held weapon is still found. That weapon
			// gets objectMode and status1 zeroed along with the holder.
			bool hasWeapon = item.status4.HasFlag(ObjectStatus4.b0_HasWeapon);
			FlagUtilities.SetFlag(ref item.status4, ObjectStatus4.b0_HasWeapon, false);
			if (hasWeapon) {
				game.ActOnItem(item.heldItemId, delegate(ref GameModel game, ref ItemModel item) {
					item.subItemModel.objectMode = 0;
					item.status1 = (ObjectStatus1) 0;
				});
			}
			ref SubItemModel subItem = ref item.subItemModel;
			subItem.objectMode = 0;
			item.status1 = (ObjectStatus1) 0;
		}
	}
	
	public class BikerController_1CCEE : IEnemyMoveController {
		public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller) {
			Update(frameInfo, ref enemy, controller);
		}
	
		/// <summary>
		/// Moves only while the bike is outside screen x 80..240. For example, camera x -500 with
		/// position 600 &lt;&lt; 16 gives 100, which is inside the band, so the ride ends through
		/// loc_1CD36.
		/// </summary>
		public static void Update(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller) {
			ref GameModel game = ref frameInfo.EditableGameState;
			ref CharacterModel character = ref enemy.characterModel;
			ref ItemModel item = ref character.itemModel;
			ref SubItemModel subItem = ref item.subItemModel;
			if (controller.CheckBeingHit(frameInfo, ref character))
				return;
	
			BikerBikeRidingAirController_1CEE0.sub_1CFD0(frameInfo, ref enemy, controller);
			controller.CheckHittingEntitiesIfNotVeryEasy_1D56E(frameInfo, ref character);
	
			item.velocity2.x = item.velocity.x;
			if (subItem.IsFacingRight == false)
				item.velocity2.x *= -1;
	
			int num = game.cameraPosition.x + (item.position.x >> 16);
			if (num < 80 || num > 240)
			{
				if (GameSessionConfiguration.data.hasImprovements == false || enemy.enemyStatus.HasFlag(EnemyStatus.b4_IgnoreWalls) == false) {
					bool isAffectedByGravity, isInContactWithWall;
					controller.UpdatePositionAndCheckWorldCollisions(ref game, ref enemy.characterModel, out isAffectedByGravity, out isInContactWithWall);
					if (isInContactWithWall == false)
						return;
				}
			}
			BikerController_1CB80.loc_1CD36(frameInfo, ref enemy, controller);
		}
		public static void SpawnBike_1D050(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller) {
			// Only a biker still riding produces a bike. Clearing the flag first prevents a second
			// spawn, and it also means the copied bike starts with isBikerRidingBike_CA false.
			if (enemy.isBikerRidingBike_CA == false)
				return;
	
			ref GameModel game = ref frameInfo.EditableGameState;
			ref CharacterModel character = ref enemy.characterModel;
			ref ItemModel item = ref character.itemModel;
			enemy.isBikerRidingBike_CA = false;
	
			int enemyId = enemy.enemySpecific_C0;
			// The copy is taken before the rider's velocities change below, so the bike does not
			// inherit the upward throw.
			CopyBikerEnemy_1CB44(ref game, enemy, enemyId);
			game.ActOnEnemy(enemyId, delegate(ref GameModel game, ref EnemyModel enemy) {
				ref CharacterModel character = ref enemy.characterModel;
				ref ItemModel item = ref character.itemModel;
				ref SubItemModel subItem = ref item.subItemModel;
				FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b7_Vulnerable, false);
				FlagUtilities.SetFlag(ref item.status4, ObjectStatus4.b0_HasWeapon, false);
				enemy.mode = 0;
				subItem.objectMode = 30;
				// The low bit of the stored bikerNextAnimationId is passed as SetAnimation's
				// second argument.
				subItem.SetAnimation(62, (enemy.bikerNextAnimationId & 1) == 1);
				item.velocity.x = BikerBikeRidingInitializationController_1CA04.GetBikerVelocityX_FF(ref game);
	
				// A random bit picks one of two setups. One sets lastAttackedCharacterId 8192 with
				// modeTimer 10. The other sets -1 with modeTimer 80.
				if ((game.ScrambleNumber() & 1) == 1) {
					character.lastAttackedCharacterId = 8192;
					enemy.modeTimer = 10;
				} else {
					character.lastAttackedCharacterId = -1;
					enemy.modeTimer = 80;
				}
			});
			// Throws the rider upward: velocity3.y is -40 << 16 and velocity.y is -4 << 16.
			item.velocity3.y = -2621440;
			character.knockedAndThrownVelocityX = 2;
			item.velocity.y = -262144;
			FlagUtilities.SetFlag(ref enemy.enemyStatus, EnemyStatus.b0_IsExecutingAnEnemyMove, false);
		}
		public static void CopyBikerEnemy_1CB44(ref GameModel game, EnemyModel copyOfOriginal, int targetEnemyId) {
			// Takes the target slot's objectIndex before the overwrite, because assigning the
			// whole model would replace it. The index is then put back.
			game.ActOnEnemy(targetEnemyId, delegate(ref GameModel game, ref EnemyModel enemy) {
				int objectIndex = enemy.characterModel.itemModel.subItemModel.objectIndex;
				enemy = copyOfOriginal;
				ref CharacterModel character = ref enemy.characterModel;
				ref ItemModel item = ref character.itemModel;
				ref SubItemModel subItem = ref item.subItemModel;
				subItem.objectIndex = objectIndex;
				FlagUtilities.SetFlag(ref item.status4, ObjectStatus4.b0_HasWeapon, false);
				subItem.objectMode = 68;
				subItem.SetAnimation(62);
			});
		}
	}
	
	/// <summary>
	/// Rides on with hit checks and wall collisions. Once the bike is past the widened screen
	/// edges, it removes both the rider and its linked object.
	/// </summary>
	public class BikerController_1CE98 : IEnemyMoveController {
		public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller) {
			ref GameModel game = ref frameInfo.EditableGameState;
			ref CharacterModel character = ref enemy.characterModel;
			ref ItemModel item = ref character.itemModel;
			ref SubItemModel subItem = ref item.subItemModel;
			int num2;
			if (controller.CheckBeingHit(frameInfo, ref character))
				return;
	
			BikerBikeRidingAirController_1CEE0.sub_1CFD0(frameInfo, ref enemy, controller);
			controller.CheckHittingEntitiesIfNotVeryEasy_1D56E(frameInfo, ref character);
			item.velocity2.x = item.velocity.x;
	
			if (subItem.IsFacingRight == false)
				item.velocity2.x *= -1;
	
			if (GameSessionConfiguration.data.hasImprovements == false || enemy.enemyStatus.HasFlag(EnemyStatus.b4_IgnoreWalls) == false) {
				bool isAffectedByGravity, isInContactWithWall;
				controller.UpdatePositionAndCheckWorldCollisions(ref game, ref enemy.characterModel, out isAffectedByGravity, out isInContactWithWall);
				if (isInContactWithWall) {
					BikerController_1CB80.loc_1CD36(frameInfo, ref enemy, controller);
					return;
				}
			}
	
			num2 = game.cameraPosition.x + (item.position.x >> 16);
			// The band is widened on both sides by GameModel.HalfScreenExtraWidth, so wider views
			// keep the bike alive longer.
			if (num2 < -48 - GameModel.HalfScreenExtraWidth || num2 > 368 + GameModel.HalfScreenExtraWidth) {
				BikerController_1CC2C.loc_1D1F8(frameInfo, ref enemy, controller);
			}
		}
	}
	
	public class BikerController_1CF2E : IEnemyMoveController {
		public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller) {
			ref GameModel game = ref frameInfo.EditableGameState;
			ref CharacterModel character = ref enemy.characterModel;
			ref ItemModel item = ref character.itemModel;
			ref SubItemModel subItem = ref item.subItemModel;
	
			int xPosOnScreen = game.cameraPosition.x + (item.position.x >> 16);
			// The screen bounds are checked before the hit check, so a bike already off screen is
			// removed even on a frame when it is hit.
			if (xPosOnScreen < -80 || xPosOnScreen > (320 + 80))
			{
				BikerController_1CC2C.loc_1D1F8(frameInfo, ref enemy, controller);
				return;
			}
			
			if (controller.CheckBeingHit(frameInfo, ref character))
				return;
	
			BikerBikeRidingAirController_1CEE0.sub_1CFD0(frameInfo, ref enemy, controller);
			controller.CheckHittingEntitiesIfNotVeryEasy_1D56E(frameInfo, ref character);
			item.velocity2.x = item.velocity.x;
			// The animation advances only on the frame when modeTimer reaches zero.
			if (--enemy.modeTimer != 0)
				return;
	
			int movingViewClockSeed = enemy.movingDinrection;
	
			// movingDinrection works as a step index here. Steps 0 through 2 set animations 52, 48
			// and 50 with waits of 5, 2 and 5 frames. Step 3 sets animation 48 and stops
			// advancing.
			switch (movingViewClockSeed) {
			case 0:
				enemy.modeTimer = 5;
				++enemy.movingDinrection;
				subItem.SetAnimation(52);
				return;
			case 1:
				enemy.modeTimer = 2;
				++enemy.movingDinrection;
				subItem.SetAnimation(48);
				return;
			case 2:
				enemy.modeTimer = 5;
				++enemy.movingDinrection;
				subItem.SetAnimation(50);
				return;
			case 3:
				subItem.SetAnimation(48);
				return;
			}
	
		}
	}
	
	public class BikerController_1D276 : IEnemyMoveController {
		public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller) {
			Update(frameInfo, ref enemy, controller);
		}
	
		public static void Update(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller) {
			ref GameModel game = ref frameInfo.EditableGameState;
			ref CharacterModel character = ref enemy.characterModel;
			ref ItemModel item = ref character.itemModel;
			ref SubItemModel subItem = ref item.subItemModel;
			// Mode 0 waits until CheckDistanceToPlayers succeeds with a horizontal distance of 60
			// or less. Zeroing modeTimer makes the first step fire on the next decrement.
			if (enemy.mode == 0) {
				EnemyController.CheckDistanceData checkDistanceData;
				checkDistanceData = default(EnemyController.CheckDistanceData);
	
				if (controller.CheckDistanceToPlayers(ref game, ref enemy, ref checkDistanceData, false) == false || checkDistanceData.distance_d2_d3.x > 60) {
					FlagUtilities.SetFlag(ref enemy.enemyStatus, EnemyStatus.b4_IgnoreWalls, true);
					return;
				}
	
				enemy.mode++;
				enemy.modeTimer = 0;
			}
	
			// Every 50 frames the object uses up one movingDinrection step, each raising
			// screenPosition.y by 16 px in mode 64. For example, a count of 2 raises the object
			// twice, 50 frames apart. The third step, 100 frames after the first, starts the drop
			// in mode 72.
			if (--enemy.modeTimer < 0) {
				enemy.modeTimer = 50;
				if (--enemy.movingDinrection < 0) {
					enemy.modeTimer = 30;
					item.velocity.y = 65536;
					subItem.objectMode = 72;
					subItem.SetAnimation(AnimationId.i0_Standing);
				} else {
					subItem.objectMode = 64;
					subItem.SetAnimation(6);
					subItem.screenPosition.y -= 1048576;
				}
			}
			// The flag is set again on every frame and on both paths.
			FlagUtilities.SetFlag(ref enemy.enemyStatus, EnemyStatus.b4_IgnoreWalls, true);
	
		}
	}
	
	public class BikerController_1D2EE : IEnemyMoveController {
		public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller) {
			ref GameModel game = ref frameInfo.EditableGameState;
			ref CharacterModel character = ref enemy.characterModel;
			ref ItemModel item = ref character.itemModel;
	
			// Applies velocity.y to screenPosition.y, then adds 0.25 px/frame of gravity. For
			// example, starting at 65536 with modeTimer 30, it falls 30 frames totalling 138.75 px
			// before sub_1D1D0 clears it.
			item.subItemModel.screenPosition.y += item.velocity.y;
			item.velocity.y += 16384;
	
			if (--enemy.modeTimer == 0) {
				BikerController_1CC2C.sub_1D1D0(ref game, ref item);
				return;
			}
			FlagUtilities.SetFlag(ref enemy.enemyStatus, EnemyStatus.b4_IgnoreWalls, true);
		}
	}
	
	public class BikerController_1D52A : IEnemyMoveController {
		public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller) {
			ref GameModel game = ref frameInfo.EditableGameState;
			ref CharacterModel character = ref enemy.characterModel;
			ref ItemModel item = ref character.itemModel;
			ref SubItemModel subItem = ref item.subItemModel;
			// Hits and grabs are checked only while the animation is still playing.
			if (subItem.IsAnimationOver() == false) {
				controller.CheckHitsAndGrabs(frameInfo, ref character);
				return;
			}
			if (item.heldItemId != -1) {
				int itemCodeId = -1;
				game.ActOnSubItem(item.heldItemId, delegate(ref GameModel game, ref SubItemModel subItem) {
					itemCodeId = subItem.CodeId;
				});
				// Any held item other than CodeId 31 is disposed of. Facing is flipped around
				// DisposeWeapon and then restored, so the weapon is released as if facing the
				// opposite way.
				if (itemCodeId != 31) {
					subItem.IsFacingRight = !subItem.IsFacingRight;
					CharacterController.DisposeWeapon(ref game, ref character);
					subItem.IsFacingRight = !subItem.IsFacingRight;
				}
			}
			subItem.SetAnimation(AnimationId.i0_Standing);
			subItem.objectMode = 2;
		}
	}
	
	public class BikerDeathController_1CFF8 : IEnemyMoveController {
		public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller) {
			// When the biker dies while riding, the bike is spawned and the achievement trigger is
			// scheduled before the normal death handling.
			if (enemy.isBikerRidingBike_CA) {
				BikerController_1CCEE.SpawnBike_1D050(frameInfo, ref enemy, controller);
				frameInfo.ScheduleTrigger( () => new AchievementTrigger(AchievementsService.Achievement.BicycleRace), 0);
			}
			EnemyDeathController.Update(frameInfo, ref enemy, controller);
		}
	}
	
	public class BikerGrabController_1D436 : IEnemyMoveController {
		public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller) {
			ref GameModel game = ref frameInfo.EditableGameState;
			ref CharacterModel character = ref enemy.characterModel;
			ref ItemModel item = ref character.itemModel;
			ref SubItemModel subItem = ref item.subItemModel;
			if (controller.CheckBeingHit(frameInfo, ref character))
				return;
	
			// The grab lasts while the grabbed item still has b4_IsBeingGrabbed and modeTimer has
			// not reached zero. Otherwise it falls through to release.
			if (item.status1.HasFlag(ObjectStatus1.b5_IsGrabbing)) {
				bool isAttackedObjectBeingGrabbed = false;
				game.ActOnItem(character.attackedCharacterId, delegate(ref GameModel game, ref ItemModel item) {
					isAttackedObjectBeingGrabbed = item.status1.HasFlag(ObjectStatus1.b4_IsBeingGrabbed);
				});
	
				if (isAttackedObjectBeingGrabbed && --enemy.modeTimer != 0)
					return;
			}
	
			FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b7_Vulnerable, true);
			FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b4_IsBeingGrabbed, false);
			FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b5_IsGrabbing, false);
			if (GameSessionConfiguration.data.hasImprovements) {
				bool isTargetVulnerable = false;
				game.ActOnCharacter(enemy.homingTargetId, delegate(ref GameModel game, ref CharacterModel character) {
					isTargetVulnerable = character.itemModel.status1.HasFlag(ObjectStatus1.b7_Vulnerable);
				});
				// With improvements on, mode 11 is chosen only when the homing target is
				// vulnerable, and mode 0 otherwise. Without improvements, mode 11 is always used.
				enemy.mode = isTargetVulnerable ? (byte)11 : (byte)0;
			} else {
				enemy.mode = 11;
			}
			// Both bounds are RandomTimerMode_6_FD, and the result sets the wait before the next
			// mode.
			enemy.modeTimer = EnemyController.GetRandomValue_1(ref game, enemy.RandomTimerMode_6_FD, enemy.RandomTimerMode_6_FD);
			subItem.SetAnimation(AnimationId.i0_Standing);
			subItem.objectMode = 2;
	
		}
	}
	
}
