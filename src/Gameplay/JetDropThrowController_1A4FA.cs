
/*
 * Lands Jet after a drop and then tries to front-grab his homing target. Until his height reaches
 * 0, he falls with 0.25 px per frame of added speed. On landing, he charges a drop rocket punch
 * instead if no player is within a Manhattan distance of 31 or the target can't be grabbed.
 * Otherwise both sides are set to a front grab: Jet grabs the target, and the target is held by
 * Jet's objectIndex.
 */
namespace Sor2NewEra.Gameplay
{
	public class JetDropThrowController_1A4FA : IEnemyMoveController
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
			// Height adds velocity.y, which then grows by 0.25 px per frame, pulling him toward
			// the floor at 0.
			itemModel.velocity3.y += itemModel.velocity.y;
			itemModel.velocity.y += 16384;
			if (itemModel.velocity3.y < 0)
			{
				return;
			}
			// Snaps his height to the floor so that a landing step past 0 ends exactly on it.
			itemModel.velocity3.y = 0;
			EnemyController.CheckDistanceData checkDistanceData = default(EnemyController.CheckDistanceData);
			// A player at distance 32 or more, or no player at all, sends him to the charge.
			if (PlayerIsTooFarAway(controller.CheckDistanceToPlayers(ref editableGameState, ref enemy, ref checkDistanceData, true), ref checkDistanceData))
			{
				JetDropChargeController_1A420.InitDropRocketPunchCharge_1A444(ref itemModel);
				return;
			}
			bool shouldGoToPunchCharge = false;
			// The target is read through ActOnItem on homingTargetId. If the callback doesn't run,
			// shouldGoToPunchCharge stays false and the grab goes ahead.
			editableGameState.ActOnItem(enemy.homingTargetId, new Items.ActionOnItem(ReadDefenseState));
			if (shouldGoToPunchCharge)
			{
				JetDropChargeController_1A420.InitDropRocketPunchCharge_1A444(ref itemModel);
				return;
			}
			// Facing and objectIndex are copied to locals because the GetGrabbed delegate cannot
			// capture the ref locals.
			bool isFacingRight = subItemModel.IsFacingRight;
			FlagUtilities.SetFlag<ObjectStatus1>(ref itemModel.status1, ObjectStatus1.b5_IsGrabbing, true);
			ptr.attackedCharacterId = enemy.homingTargetId;
			// Jet becomes the grabber: his attacker is set to -1 and the homing target becomes his
			// attacked character.
			ptr.attackerCharacterId = -1;
			int objectIndex = subItemModel.objectIndex;
			editableGameState.ActOnCharacter(enemy.homingTargetId, new GameModel.ActionOnCharacter(GetGrabbed));
			// The grab is set up with modeTimer 15 and mode 0, then CheckGrab runs in this same
			// frame.
			enemy.modeTimer = 15;
			enemy.mode = 0;
			controller.CheckGrab(frameInfo, ref ptr);

			void ReadDefenseState(ref GameModel game, ref ItemModel item)
			{
				// A target can be grabbed only when it is vulnerable, neither held nor holding
				// someone, and at height 0.
				bool isGrabbable = (item.status1 & ObjectStatus1.b7_Vulnerable) == ObjectStatus1.b7_Vulnerable
					&& (item.status1 & ObjectStatus1.b4_IsBeingGrabbed) != ObjectStatus1.b4_IsBeingGrabbed
					&& (item.status1 & ObjectStatus1.b5_IsGrabbing) != ObjectStatus1.b5_IsGrabbing
					&& item.velocity3.y == 0;
				if (!isGrabbable)
				{
					shouldGoToPunchCharge = true;
					return;
				}
				// With improvements on, a target that is still invincible is not grabbed either.
				if (GameSessionConfiguration.data.hasImprovements && item.invincibilityTimer > 0)
				{
					shouldGoToPunchCharge = true;
					return;
				}
				// With improvements on, animation ids 74 and 75 (id / 2 == 37) also send him to
				// the charge while their progress is below 20.
				shouldGoToPunchCharge = GameSessionConfiguration.data.hasImprovements
					&& item.subItemModel.currentAnimationId / 2 == 37
					&& item.subItemModel.currentAnimationFrameProgress < 20;
			}

			void GetGrabbed(ref GameModel game, ref CharacterModel character)
			{
				ref ItemModel targetItem = ref character.itemModel;
				ref SubItemModel targetSubItem = ref targetItem.subItemModel;
				// The target is marked as hit from the right when Jet faces left, and it is turned
				// to face him.
				FlagUtilities.SetFlag<ObjectStatus1>(ref targetItem.status1, ObjectStatus1.b0_WasHitFromRight, !isFacingRight);
				FlagUtilities.SetFlag<ObjectStatus1>(ref targetItem.status1, ObjectStatus1.b7_Vulnerable, false);
				FlagUtilities.SetFlag<ObjectStatus1>(ref targetItem.status1, ObjectStatus1.b4_IsBeingGrabbed, true);
				character.attackedCharacterId = -1;
				character.attackerCharacterId = objectIndex;
				targetSubItem.SetAnimation(AnimationId.iC_BeingFrontGrabbed);
				targetSubItem.objectMode = ObjectMode.i12_BeingFrontGrabbed;
				targetSubItem.IsFacingRight = !isFacingRight;
				if (GameSessionConfiguration.data.hasImprovements)
				{
					// Only with improvements is the grabbed character's weapon disposed of.
					CharacterController.DisposeWeapon(ref game, ref character);
				}
			}
		}

		/// <summary>
		/// True when no player was found or the Manhattan distance is over 31; a distance of
		/// exactly 31 still counts as close enough.
		/// </summary>
		private static bool PlayerIsTooFarAway(bool isPlayerFound, ref EnemyController.CheckDistanceData checkDistanceData)
		{
			return !isPlayerFound || checkDistanceData.manhattanDistance_d0 > 31;
		}
	}
}
