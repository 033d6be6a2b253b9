/*
 * Per-frame move handlers for a player fighter. Each receives the PlayerModel by ref and the
 * PlayerController that runs hit, grab and special-move checks. Several follow one order:
 * CheckBeingHit can take over the frame, and a nonzero hitPauseTimer freezes the move. A finished
 * animation returns the fighter to standing in objectMode 2; otherwise the move checks its hits
 * and advances. Airborne moves reuse the item motion model: velocity.y adds to the height in
 * velocity3.y, and 16384 of gravity is added to velocity.y until both are 0 or more. Grab handlers
 * read the opponent through ActOnItem and ActOnSubItem callbacks that write captured locals, since
 * lambdas cannot capture ref locals.
 */
namespace Sor2NewEra.Gameplay;

public class AlternativeGrabAttackMoveController : IPlayerMoveController
{
	public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref PlayerModel player, PlayerController controller)
	{
		ref GameModel editableGameState = ref frameInfo.EditableGameState;
		ref CharacterModel characterModel = ref player.characterModel;
		if (controller.CheckBeingHit(frameInfo, ref characterModel))
		{
			return;
		}
		ref ItemModel itemModel = ref characterModel.itemModel;
		ref SubItemModel subItemModel = ref itemModel.subItemModel;
		// With the improvements option, fighters with CodeId 0 or 3 can break out of this grab
		// move into a special, checked with reversed input. When that happens, the being-hit and
		// grabbing flags are cleared.
		if (GameSessionConfiguration.data.hasImprovements && (subItemModel.CodeId == 0 || subItemModel.CodeId == 3) && controller.CheckSpecialMoves(frameInfo, ref player, ref itemModel, ref subItemModel, true, inputIsReversed: true))
		{
			FlagUtilities.SetFlag(ref itemModel.status1, ObjectStatus1.b2_IsBeingHit, status: false);
			FlagUtilities.SetFlag(ref itemModel.status1, ObjectStatus1.b5_IsGrabbing, status: false);
			return;
		}
		bool shouldClearHoldFlag = false;
		// An opponent in objectMode 6 or 10 ends the grab, just as a finished animation does.
		// shouldClearHoldFlag stays false if the callback does not run.
		editableGameState.ActOnSubItem(characterModel.attackedCharacterId, (ref GameModel game, ref SubItemModel subItem) => shouldClearHoldFlag = subItem.objectMode == 6 || subItem.objectMode == 10);
		if (shouldClearHoldFlag || characterModel.itemModel.subItemModel.IsAnimationOver())
		{
			StandingMoveController.TryClearPauseTimerFix(ref itemModel);
			CharacterController.CancelGrab(frameInfo, ref characterModel);
		}
		else
		{
			controller.CheckHittingEntities_4FB2(frameInfo, ref characterModel, true, true, true);
		}
	}
}
public class AttackComboMoveController : IPlayerMoveController
{
	/// <summary>
	/// Punches, back attack and charged attack. A hit that connects lets the combo advance when
	/// the move ends; the back attack's hop lands on the MoveEnded flag.
	/// </summary>
	public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref PlayerModel player, PlayerController controller)
	{
		ref CharacterModel characterModel = ref player.characterModel;
		ref ItemModel itemModel = ref characterModel.itemModel;
		ref SubItemModel subItemModel = ref itemModel.subItemModel;
		if (controller.CheckBeingHit(frameInfo, ref characterModel))
		{
			return;
		}
		// While hitPauseTimer is nonzero the whole move is frozen. There is no animation-end
		// check, no hit check and no hop, only one tick off the timer.
		if (itemModel.hitPauseTimer != 0)
		{
			itemModel.hitPauseTimer--;
			return;
		}
		if (subItemModel.IsAnimationOver())
		{
			ReturnToStanding(frameInfo, ref player, ref itemModel, ref subItemModel, controller);
			return;
		}
		controller.CheckHittingEntities_4FB2(frameInfo, ref characterModel, true, true, true);
		// Once a hit connects, canAdvanceComboCount stays set. This handler never clears it;
		// ReturnToStanding reads it.
		if (itemModel.status1.HasFlag(ObjectStatus1.b1_IsHittingSomeone))
		{
			characterModel.canAdvanceComboCount = true;
		}
		// Only the back attack (animation 38 once halved) hops; it falls back with the usual 16384
		// gravity step and stays on the ground once landed.
		if (subItemModel.nextAnimationId >> 1 != 38 || itemModel.status5.HasFlag(ObjectStatus5.b2_MoveEnded))
		{
			return;
		}
		// Hop integration. Landing sets MoveEnded, so the check above stops further vertical
		// motion until ReturnToStanding clears the flag.
		itemModel.velocity3.y += itemModel.velocity.y;
		itemModel.velocity.y += 16384;
		if (itemModel.velocity.y >= 0 && itemModel.velocity3.y >= 0)
		{
			FlagUtilities.SetFlag(ref itemModel.status5, ObjectStatus5.b2_MoveEnded, status: true);
			itemModel.velocity.y = 0;
			itemModel.velocity3.y = 0;
		}
	}

	/// <summary>
	/// Ends the attack: drops the hop height, clears MoveEnded for the next back attack, and moves
	/// the horizontal offset built up in velocity3.x into velocity2.x. It then sets the standing
	/// animation in mode 2.
	/// </summary>
	private void ReturnToStanding(IUpdateFrameControllableInfo frameInfo, ref PlayerModel player, ref ItemModel item, ref SubItemModel subItem, CharacterController controller)
	{
		ref CharacterModel characterModel = ref player.characterModel;
		item.velocity3.y = 0;
		FlagUtilities.SetFlag(ref item.status5, ObjectStatus5.b2_MoveEnded, status: false);
		item.velocity2.x = item.velocity3.x;
		item.velocity3.x = 0;
		subItem.SetAnimation(AnimationId.i0_Standing);
		subItem.objectMode = 2;
		// comboCount steps by 2 per connected attack and wraps: 0, 2, 4, 6, then the next end
		// resets it to 0. An attack that did not connect also resets it.
		if (characterModel.canAdvanceComboCount && subItem.nextAnimationId >> 1 != 38 && characterModel.comboCount != 6)
		{
			characterModel.comboCount += 2;
		}
		else
		{
			characterModel.comboCount = 0;
		}
	}
}
public class AxelBlitzMoveController : IPlayerMoveController
{
	/// <summary>
	/// Flies forward and up with the speeds set by InitializeBlitz, hitting on the way; the
	/// fighter is invulnerable until the animation ends.
	/// </summary>
	public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref PlayerModel player, PlayerController controller)
	{
		ref CharacterModel characterModel = ref player.characterModel;
		ref ItemModel itemModel = ref characterModel.itemModel;
		ref SubItemModel subItemModel = ref itemModel.subItemModel;
		// There is no CheckBeingHit here, so only hit pause and the animation end interrupt the
		// blitz.
		if (itemModel.hitPauseTimer != 0)
		{
			itemModel.hitPauseTimer--;
			return;
		}
		if (subItemModel.IsAnimationOver())
		{
			// Vulnerability is restored only when the animation ends.
			FlagUtilities.SetFlag(ref itemModel.status1, ObjectStatus1.b7_Vulnerable, status: true);
			ReturnToStanding(frameInfo, ref player, ref itemModel, ref subItemModel, controller);
			return;
		}
		controller.CheckHittingEntities_4FB2(frameInfo, ref characterModel, true, true, true);
		// The horizontal speed is signed by facing, so velocity.x holds only a magnitude.
		itemModel.velocity2.x += subItemModel.IsFacingRight ? itemModel.velocity.x : -itemModel.velocity.x;
		itemModel.velocity3.y += itemModel.velocity.y;
		itemModel.velocity.y += 16384;
		// Once back on the ground the fighter stops and waits for the animation to end.
		if (itemModel.velocity.y >= 0 && itemModel.velocity3.y >= 0)
		{
			itemModel.velocity.x = 0;
			itemModel.velocity.y = 0;
			itemModel.velocity3.y = 0;
		}
	}

	private void ReturnToStanding(IUpdateFrameControllableInfo frameInfo, ref PlayerModel player, ref ItemModel item, ref SubItemModel subItem, CharacterController controller)
	{
		ref CharacterModel characterModel = ref player.characterModel;
		item.velocity3.y = 0;
		subItem.SetAnimation(AnimationId.i0_Standing);
		subItem.objectMode = 2;
		characterModel.comboResetTimer = 0;
	}
}
public class AxelDefSpecialMoveController : IPlayerMoveController
{
	public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref PlayerModel player, PlayerController controller)
	{
		ref CharacterModel characterModel = ref player.characterModel;
		ref ItemModel itemModel = ref characterModel.itemModel;
		ref SubItemModel subItemModel = ref itemModel.subItemModel;
		// There is also no CheckBeingHit here. Any connecting hit latches isHittingSomeone, so the
		// health cost is charged once at the end, however many frames hit.
		if (itemModel.hitPauseTimer != 0)
		{
			itemModel.hitPauseTimer--;
		}
		else if (!subItemModel.IsAnimationOver())
		{
			controller.CheckHittingEntities_4FB2(frameInfo, ref characterModel, true, true, true);
			if (itemModel.status1.HasFlag(ObjectStatus1.b1_IsHittingSomeone))
			{
				characterModel.isHittingSomeone = true;
			}
		}
		else
		{
			ReturnToStanding(frameInfo, ref player, ref itemModel, ref subItemModel, controller);
		}
	}

	/// <summary>
	/// Restores vulnerability and standing. The 8 health cost applies only when the move connected.
	/// The latch is cleared so the next use starts fresh, and UpdateVisualHealth is called with the
	/// new value.
	/// </summary>
	private void ReturnToStanding(IUpdateFrameControllableInfo frameInfo, ref PlayerModel player, ref ItemModel item, ref SubItemModel subItem, CharacterController controller)
	{
		ref CharacterModel characterModel = ref player.characterModel;
		FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b7_Vulnerable, status: true);
		item.velocity3.y = 0;
		subItem.SetAnimation(AnimationId.i0_Standing);
		subItem.objectMode = 2;
		characterModel.comboResetTimer = 0;
		if (characterModel.isHittingSomeone)
		{
			characterModel.isHittingSomeone = false;
			characterModel.health -= 8;
			CharacterController.UpdateVisualHealth(frameInfo, in characterModel);
		}
	}
}
public class AxelOffSpecialMoveController : IPlayerMoveController
{
	/// <summary>
	/// Rises with the upward speed given when the special started, hitting and drifting forward
	/// until it lands; the landing sets MoveEnded and the move ends with its animation.
	/// </summary>
	public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref PlayerModel player, PlayerController controller)
	{
		ref CharacterModel characterModel = ref player.characterModel;
		ref ItemModel itemModel = ref characterModel.itemModel;
		ref SubItemModel subItemModel = ref itemModel.subItemModel;
		if (controller.CheckBeingHit(frameInfo, ref characterModel))
		{
			return;
		}
		if (itemModel.hitPauseTimer != 0)
		{
			itemModel.hitPauseTimer--;
			return;
		}
		if (subItemModel.IsAnimationOver())
		{
			ReturnToStanding(frameInfo, ref player, ref itemModel, ref subItemModel, controller);
			return;
		}
		// After landing, the fighter only waits for the animation to end, and no further hits are
		// checked.
		if (itemModel.status5.HasFlag(ObjectStatus5.b2_MoveEnded))
		{
			return;
		}
		controller.CheckHittingEntities_4FB2(frameInfo, ref characterModel, true, true, true);
		itemModel.velocity3.y += itemModel.velocity.y;
		itemModel.velocity.y += 16384;
		if (itemModel.velocity.y >= 0 && itemModel.velocity3.y >= 0)
		{
			FlagUtilities.SetFlag(ref itemModel.status5, ObjectStatus5.b2_MoveEnded, status: true);
			// The object index is copied into a local because the scheduled lambda cannot capture
			// the ref local subItemModel. Because of the MoveEnded early return above, the landing
			// sound is scheduled once per move.
			int entityId = subItemModel.objectIndex;
			frameInfo.Schedule(() => new AudioEffect(entityId, ContentPacks.OriginalPackHash, "SE2", AudioEffect.Channel.sfx));
			itemModel.velocity3.y = 0;
			return;
		}
		// Forward drift of 1 << 16 (65536) per frame, signed by facing, applied only while
		// airborne.
		itemModel.velocity2.x += (subItemModel.IsFacingRight ? 1 : (-1)) << 16;
	}

	/// <summary>
	/// Unlike AxelDefSpecialMoveController, this charges the 8 health cost every time the move
	/// ends, whether or not it hit.
	/// </summary>
	private void ReturnToStanding(IUpdateFrameControllableInfo frameInfo, ref PlayerModel player, ref ItemModel item, ref SubItemModel subItem, CharacterController controller)
	{
		ref CharacterModel characterModel = ref player.characterModel;
		FlagUtilities.SetFlag(ref item.status5, ObjectStatus5.b2_MoveEnded, status: false);
		item.velocity3.y = 0;
		subItem.SetAnimation(AnimationId.i0_Standing);
		subItem.objectMode = 2;
		characterModel.comboResetTimer = 0;
		characterModel.health -= 8;
		CharacterController.UpdateVisualHealth(frameInfo, in characterModel);
	}
}
public class BackGrabThrowMoveController : IPlayerMoveController
{
	public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref PlayerModel player, PlayerController controller)
	{
		ref CharacterModel characterModel = ref player.characterModel;
		ref ItemModel itemModel = ref characterModel.itemModel;
		ref SubItemModel subItemModel = ref itemModel.subItemModel;
		// The thrower is invulnerable on every frame of this move.
		FlagUtilities.SetFlag(ref itemModel.status1, ObjectStatus1.b7_Vulnerable, status: false);
		if (subItemModel.IsAnimationOver())
		{
			// When the animation ends, the thrower gets 200 points and the grab is cancelled.
			CharacterController.AddScore(frameInfo, ref characterModel, 200);
			CharacterController.CancelGrab(frameInfo, ref characterModel);
			return;
		}
		// Only a fighter with CodeId 1 moves during this throw, and only from frame progress 29.
		// From 29 up to 60 it also slides 98304 (1.5 << 16) per frame toward its facing, and from
		// 29 on it follows the vertical motion.
		if (subItemModel.CodeId != 1 || subItemModel.currentAnimationFrameProgress < 29)
		{
			return;
		}
		if (subItemModel.currentAnimationFrameProgress < 61)
		{
			itemModel.velocity2.x += 98304 * (subItemModel.IsFacingRight ? 1 : (-1));
		}
		itemModel.velocity3.y += itemModel.velocity.y;
		itemModel.velocity.y += 16384;
		if (itemModel.velocity.y < 0 || itemModel.velocity3.y < 0)
		{
			return;
		}
		itemModel.velocity.y = 0;
		itemModel.velocity3.y = 0;
	}
}
public class BeingBackGrabbedMoveController : IPlayerMoveController
{
	public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref PlayerModel player, PlayerController controller)
	{
		ref GameModel editableGameState = ref frameInfo.EditableGameState;
		ref CharacterModel characterModel = ref player.characterModel;
		ref ItemModel itemModel = ref characterModel.itemModel;
		ref SubItemModel subItemModel = ref itemModel.subItemModel;
		// A throw started by the attacker switches this fighter to objectMode 18, clears hit
		// pause, drops the weapon and picks the thrown animation from the attacker's CodeId.
		// CodeId 0, which is also the value left if the callback does not run, gives
		// i28_BackSlammedByMax; unlisted CodeIds give i2C_ThrownByMax.
		if (itemModel.status5.HasFlag(ObjectStatus5.b7_InitiateThrow))
		{
			subItemModel.objectMode = 18;
			itemModel.hitPauseTimer = 0;
			CharacterController.DisposeWeapon(ref editableGameState, ref characterModel);
			int opponentCodeId = 0;
			editableGameState.ActOnSubItem(characterModel.attackerCharacterId, (ref GameModel game, ref SubItemModel subItem) => opponentCodeId = subItem.CodeId);
			subItemModel.SetAnimation(opponentCodeId switch
			{
				0 => AnimationId.i28_BackSlammedByMax, 
				2 => AnimationId.i26_BackSlammedByBlaze, 
				17 => AnimationId.i26_BackSlammedByBlaze, 
				3 => AnimationId.i2E_BackSlammedBySkate, 
				1 => AnimationId.i36_BackThrownByAxe, 
				19 => AnimationId.i36_BackThrownByAxe, 
				_ => AnimationId.i2C_ThrownByMax, 
			});
			return;
		}
		bool isJet = false;
		bool isBeingGrabbed = false;
		// isJet and isBeingGrabbed default to false, so an attacker the callback does not reach
		// counts as not grabbing, and the grab is cancelled below.
		editableGameState.ActOnItem(characterModel.attackerCharacterId, (ref GameModel game, ref ItemModel item) =>
		{
			isJet = item.subItemModel.CodeId == 16;
			isBeingGrabbed = item.status1.HasFlag(ObjectStatus1.b5_IsGrabbing);
		});
		// With improvements, escaping takes a special move. Otherwise any held direction or button
		// costs one modeSpecificTimer tick per frame, and the grab breaks when the timer hits
		// exactly 0, e.g. from 3 on the third frame with input. Neither escape works against an
		// attacker with CodeId 16.
		if (GameSessionConfiguration.data.hasImprovements)
		{
			if (!isJet && controller.CheckSpecialMoves(frameInfo, ref player, ref itemModel, ref subItemModel))
			{
				frameInfo.ScheduleTrigger(() => new AchievementTrigger(AchievementsService.Achievement.NoStruggle));
				return;
			}
		}
		else if (!isJet && (player.inputState & (InputButtons.Up | InputButtons.Down | InputButtons.Left | InputButtons.Right | InputButtons.B | InputButtons.C | InputButtons.A)) != 0 && --itemModel.modeSpecificTimer == 0)
		{
			CharacterController.CancelGrab(frameInfo, ref characterModel);
			frameInfo.ScheduleTrigger(() => new AchievementTrigger(AchievementsService.Achievement.NoStruggle));
			return;
		}
		// An attacker that has let go ends the grab; otherwise incoming hits are processed while
		// the fighter is held.
		if (!isBeingGrabbed)
		{
			CharacterController.CancelGrab(frameInfo, ref characterModel);
		}
		else
		{
			controller.CheckBeingHit(frameInfo, ref characterModel);
		}
	}
}
public class BeingFrontGrabbedMoveController : IPlayerMoveController
{
	public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref PlayerModel player, PlayerController controller)
	{
		ref GameModel editableGameState = ref frameInfo.EditableGameState;
		ref CharacterModel characterModel = ref player.characterModel;
		ref ItemModel itemModel = ref characterModel.itemModel;
		ref SubItemModel subItemModel = ref itemModel.subItemModel;
		// A front throw uses objectMode 16. The animation depends on the attacker: CodeId 2 with
		// next animation 78 or higher gets the Blaze slam, and CodeId 0 with 80 or higher gets the
		// Max throw. Anything else gets the front slam.
		if (itemModel.status5.HasFlag(ObjectStatus5.b7_InitiateThrow))
		{
			subItemModel.objectMode = 16;
			itemModel.hitPauseTimer = 0;
			CharacterController.DisposeWeapon(ref editableGameState, ref characterModel);
			int opponentCodeId = 0;
			AnimationId opponentNextAnimation = AnimationId.i0_Standing;
			editableGameState.ActOnSubItem(characterModel.attackerCharacterId, (ref GameModel game, ref SubItemModel subItem) =>
			{
				opponentCodeId = subItem.CodeId;
				opponentNextAnimation = (AnimationId)subItem.nextAnimationId;
			});
			if (opponentCodeId == 2 && (int)opponentNextAnimation >= 78)
			{
				subItemModel.SetAnimation(AnimationId.i2A_FrontSlammedByBlaze);
			}
			else if (opponentCodeId == 0 && (int)opponentNextAnimation >= 80)
			{
				subItemModel.SetAnimation(AnimationId.i2C_ThrownByMax);
			}
			else
			{
				subItemModel.SetAnimation(AnimationId.i24_FrontSlammedByMax);
			}
			return;
		}
		bool isJet = false;
		bool isBeingGrabbed = false;
		editableGameState.ActOnItem(characterModel.attackerCharacterId, (ref GameModel game, ref ItemModel item) =>
		{
			isJet = item.subItemModel.CodeId == 16;
			isBeingGrabbed = FlagUtilities.HasFlag(item.status1, ObjectStatus1.b5_IsGrabbing);
		});
		if (GameSessionConfiguration.data.hasImprovements)
		{
			// Same escape rules as BeingBackGrabbedMoveController, except the special check uses
			// reversed input.
			if (!isJet && controller.CheckSpecialMoves(frameInfo, ref player, ref itemModel, ref subItemModel, inputIsReversed: true))
			{
				frameInfo.ScheduleTrigger(() => new AchievementTrigger(AchievementsService.Achievement.NoStruggle));
				return;
			}
		}
		else if (!isJet && (player.inputState & (InputButtons.Up | InputButtons.Down | InputButtons.Left | InputButtons.Right | InputButtons.B | InputButtons.C | InputButtons.A)) != 0 && --itemModel.modeSpecificTimer == 0)
		{
			CharacterController.CancelGrab(frameInfo, ref characterModel);
			frameInfo.ScheduleTrigger(() => new AchievementTrigger(AchievementsService.Achievement.NoStruggle));
			return;
		}
		if (!isBeingGrabbed)
		{
			CharacterController.CancelGrab(frameInfo, ref characterModel);
		}
		else
		{
			controller.CheckBeingHit(frameInfo, ref characterModel);
		}
	}
}
public class BeingThrownMoveController : IPlayerMoveController
{
	public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref PlayerModel player, PlayerController controller)
	{
		ref GameModel editableGameState = ref frameInfo.EditableGameState;
		ref CharacterModel characterModel = ref player.characterModel;
		ref ItemModel itemModel = ref characterModel.itemModel;
		ref SubItemModel subItemModel = ref itemModel.subItemModel;
		// Every frame, the thrown fighter stays invulnerable and can knock into other characters.
		controller.CheckThrownKnockingOtherCharacters(frameInfo, ref characterModel);
		FlagUtilities.SetFlag(ref itemModel.status1, ObjectStatus1.b7_Vulnerable, status: false);
		int attackerPack = -1;
		int attackerName = -1;
		int attackerAnimationId = -1;
		bool isMaxThrow = false;
		int attackerVelY = 0;
		bool isAttacmerFacingRight = false;
		bool isSkateBackVaultThrow = false;
		// One callback reads the attacker's pack, entity type, halved next animation, height and
		// facing. isMaxThrow means CodeId 0 on animation 40; the vault throw means CodeId 3 on
		// animation 41.
		editableGameState.ActOnItem(characterModel.attackerCharacterId, (ref GameModel game, ref ItemModel item) =>
		{
			SubItemModel subItemModel2 = item.subItemModel;
			attackerPack = subItemModel2.pack;
			attackerName = subItemModel2.entityType;
			attackerAnimationId = subItemModel2.nextAnimationId >> 1;
			isMaxThrow = subItemModel2.CodeId == 0 && attackerAnimationId == 40;
			attackerVelY = item.velocity3.y;
			isSkateBackVaultThrow = subItemModel2.CodeId == 3 && attackerAnimationId == 41;
			isAttacmerFacingRight = subItemModel2.IsFacingRight;
		});
		// The vault flag stays set only when both fighters face the same way.
		isSkateBackVaultThrow &= isAttacmerFacingRight == subItemModel.IsFacingRight;
		int currentAnimationFrameProgress = subItemModel.currentAnimationFrameProgress;
		ThrowLogicData throwLogic = ContentPacksUtils.GetLogicData(attackerPack, attackerName)?.animationsLogic[attackerAnimationId]?.throwLogic;
		// If the attacker's animation has no throw data or offsets, the grab is cancelled and
		// nothing is positioned.
		if (throwLogic == null || throwLogic.offsets == null)
		{
			CharacterController.CancelGrab(frameInfo, ref characterModel);
			return;
		}
		// The current frame progress picks an offset entry, whose whole-unit x and y are shifted
		// left by 16 into velocity3. The x value is mirrored when facing right, so offset (10,
		// -20) becomes (-655360, -1310720).
		int offsetIndexForFrame = throwLogic.GetOffsetIndexForFrame(currentAnimationFrameProgress);
		OffsetData obj = throwLogic.offsets[offsetIndexForFrame];
		itemModel.velocity3.x = obj.offset.x << 16;
		itemModel.velocity3.y = obj.offset.y << 16;
		subItemModel.hasJustTeleported = true;
		if (subItemModel.IsFacingRight)
		{
			itemModel.velocity3.x *= -1;
		}
		if (isMaxThrow)
		{
			// For isMaxThrow the attacker's own height offset is added, so the thrown fighter
			// rises and falls with the thrower.
			itemModel.velocity3.y += attackerVelY;
		}
		// Release happens on the frame whose progress equals the frame of the last offset entry.
		// For the vault throw, the horizontal throw speed set by ReleaseThrow is then reversed.
		if (offsetIndexForFrame == throwLogic.offsets.Length - 1 && currentAnimationFrameProgress == obj.frame)
		{
			controller.ReleaseThrow(ref characterModel, throwLogic);
			if (isSkateBackVaultThrow)
			{
				characterModel.knockedAndThrownVelocityX *= -1;
			}
		}
	}
}
public class BeingHitMoveController : IPlayerMoveController
{
	/// <summary>
	/// Hit stun: a new hit restarts it, and when the hit animation ends the fighter goes back to
	/// the grabbed pose if still held, otherwise to standing.
	/// </summary>
	public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref PlayerModel player, PlayerController controller)
	{
		ref CharacterModel characterModel = ref player.characterModel;
		ref ItemModel itemModel = ref characterModel.itemModel;
		ref SubItemModel subItemModel = ref itemModel.subItemModel;
		if (controller.CheckBeingHit(frameInfo, ref characterModel))
		{
			return;
		}
		if (itemModel.hitPauseTimer != 0)
		{
			itemModel.hitPauseTimer--;
			return;
		}
		// Once the hit animation ends, CheckGrab is tried first. If it returns true, this handler
		// leaves the state to it; otherwise the fighter stands and comboCount is reset.
		if (!subItemModel.IsAnimationOver() || controller.CheckGrab(frameInfo, ref characterModel))
		{
			return;
		}
		subItemModel.SetAnimation(AnimationId.i0_Standing);
		subItemModel.objectMode = 2;
		characterModel.comboCount = 0;
	}
}
