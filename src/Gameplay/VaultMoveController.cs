/*
 * Runs a vault over a grabbed opponent frame by frame, reaching the opponent through the game's
 * ActOn callbacks with chara.attackedCharacterId. While the animation plays, both fighters are
 * kept not vulnerable. OnVaulting acts on frames 10 to 17: a Skater holding B turns the vault into
 * an atomic drop, otherwise OnTopVaultingOver tests the landing spot at frame 17. When the
 * animation ends, the vaulter lands in a front or back grab beside the opponent, and a vault
 * finishing while isVaulting is already set cancels that grab.
 */
namespace Sor2NewEra.Gameplay;

public class VaultMoveController : IPlayerMoveController
{
    public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref PlayerModel player, PlayerController controller)
    {
        ref var game = ref frameInfo.EditableGameState;
        ref var chara = ref player.characterModel;
        ref var item = ref chara.itemModel;
        ref var subItem = ref item.subItemModel;

        // Under improvements the vault stops and the grab is cancelled as soon as the opponent no
        // longer has its being-grabbed flag.
        if (GameSessionConfiguration.data.hasImprovements)
        {
            var isEnemyBeingGrabbed = false;
            game.ActOnItem(chara.attackedCharacterId, (ref GameModel game, ref ItemModel item) =>
            {
                isEnemyBeingGrabbed = item.status1.HasFlag(ObjectStatus1.b4_IsBeingGrabbed);
            });

            if (!isEnemyBeingGrabbed)
            {
                CharacterController.CancelGrab(frameInfo, ref chara, true);
                return;
            }
        }

        // The callbacks receive the opponent by ref, so its facing and x position are copied out
        // through these captured locals.
        var isOpponentFacingRight = false;
        var newPositionX = 0;

        FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b7_Vulnerable, false);
        game.ActOnItem(chara.attackedCharacterId, (ref GameModel game, ref ItemModel item) =>
        {
            FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b7_Vulnerable, false);
            isOpponentFacingRight = item.subItemModel.IsFacingRight;
            newPositionX = item.position.x;
        });

        if (!subItem.IsAnimationOver())
        {
            OnVaulting(frameInfo, ref player, controller, isOpponentFacingRight);
        }
        else
        {
            FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b7_Vulnerable, true);
            game.ActOnItem(chara.attackedCharacterId, (ref GameModel game, ref ItemModel item) =>
            {
                FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b7_Vulnerable, true);
            });
            item.velocity3 = default;
            subItem.hasJustTeleported = true;
            subItem.SetAnimation(AnimationId.i8_GrabFront);

            // Bit 0 of nextAnimationId is flipped after setting the front-grab animation.
            subItem.nextAnimationId ^= 1;

            subItem.objectMode = (int)ObjectModes.Grabbing;
            item.grabComboCount = 0;
            item.modeSpecificTimer = 20;

            var offsetX = 0;
            var logicData = ContentPacksUtils.GetLogicData(subItem);

            // Opposite facings give a front grab at frontGrabOffset. The same facing gives a back
            // grab, adding 2 to both nextAnimationId and objectMode and using backGrabOffset.
            if (subItem.IsFacingRight != isOpponentFacingRight)
            {
                offsetX = logicData != null ? logicData.frontGrabOffset : 0;
                game.ActOnSubItem(chara.attackedCharacterId, (ref GameModel game, ref SubItemModel subItem) =>
                {
                    subItem.SetAnimation(AnimationId.iC_BeingFrontGrabbed);
                    subItem.objectMode = (int)ObjectModes.BeingGrabbed;
                });
            }
            else
            {
                subItem.nextAnimationId += 2;
                subItem.objectMode += 2;
                offsetX = logicData != null ? logicData.backGrabOffset : 0;
                game.ActOnSubItem(chara.attackedCharacterId, (ref GameModel game, ref SubItemModel subItem) =>
                {
                    subItem.SetAnimation(AnimationId.iE_BeingBackGrabbed);
                    subItem.objectMode = (int)ObjectModes.BeingGrabbedB;
                });
            }

            // The multiply binds before the shift, so the offset is scaled by 65536 and put behind
            // the vaulter's facing. For example, facing right with offset 20 gives the opponent's
            // x minus 1310720.
            newPositionX += (subItem.IsFacingRight ? -1 : 1) * offsetX << 16;
            item.position.x = newPositionX;

            // isVaulting is set on every completed vault, so a vault that ends while it is already
            // set releases the grab instead of holding it.
            var isSuperVault = chara.isVaulting;
            chara.isVaulting = true;

            if (isSuperVault)
            {
                CharacterController.CancelGrab(frameInfo, ref chara, true);
            }
        }
    }

    private void OnVaulting(IUpdateFrameControllableInfo frameInfo, ref PlayerModel player, PlayerController controller, bool isOpponentFacingRight)
    {
        ref var game = ref frameInfo.EditableGameState;
        ref var chara = ref player.characterModel;
        ref var item = ref chara.itemModel;
        ref var subItem = ref item.subItemModel;

        // Only animation frames 10 to 17 can turn into an atomic drop or reach the frame-17
        // landing check.
        if (subItem.currentAnimationFrameProgress < 10 || subItem.currentAnimationFrameProgress >= 18)
        {
            return;
        }

        // The atomic drop is only for a Skater holding B. Any other case goes to the vault-over
        // check.
        var isPlayerPressingBut = subItem.CodeId == (int)PlayerIdentifier.Skater && player.inputState.HasFlag(InputButtons.B);

        if (!isPlayerPressingBut)
        {
            OnTopVaultingOver(ref game, ref player, controller, isOpponentFacingRight);
            return;
        }

        item.velocity3.x = 0;
        var entityId = subItem.objectIndex;
        frameInfo.Schedule(() => new AudioEffect(entityId, ContentPacks.OriginalPackHash, "44", AudioEffect.Channel.voice), 0);
        subItem.SetAnimation(AnimationId.i52_AtomicDrop);
        subItem.objectMode = (int)ObjectModes.AtomicDrop;

        // The vaulter leaves the grabbing state and becomes not vulnerable. The opponent is
        // flagged to start being thrown, and under improvements it records the vaulter as its
        // attacker.
        FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b7_Vulnerable, false);
        FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b5_IsGrabbing, false);

        var newPositionX = 0;

        var objectId = subItem.objectIndex;
        game.ActOnCharacter(chara.attackedCharacterId, (ref GameModel game, ref CharacterModel character) =>
        {
            ref var item = ref character.itemModel;
            FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b7_Vulnerable, false);
            FlagUtilities.SetFlag(ref item.status5, ObjectStatus5.b7_InitiateThrow, true);
            if (GameSessionConfiguration.data.hasImprovements)
            {
                character.attackerCharacterId = objectId;
            }
            newPositionX = item.position.x;
        });

        frameInfo.ScheduleTrigger(() => new AchievementTrigger(AchievementsService.Achievement.KuzushiKake), 0);

        var offsetX = 0;
        var logicData = ContentPacksUtils.GetLogicData(subItem);
        if (subItem.IsFacingRight != isOpponentFacingRight)
        {
            offsetX = logicData != null ? logicData.frontGrabOffset : 0;
            game.ActOnSubItem(chara.attackedCharacterId, (ref GameModel game, ref SubItemModel subItem) =>
            {
                subItem.SetAnimation(AnimationId.iC_BeingFrontGrabbed);
                subItem.objectMode = (int)ObjectModes.BeingGrabbed;
            });
        }
        else
        {
            offsetX = logicData != null ? logicData.backGrabOffset : 0;
            game.ActOnSubItem(chara.attackedCharacterId, (ref GameModel game, ref SubItemModel subItem) =>
            {
                subItem.SetAnimation(AnimationId.iE_BeingBackGrabbed);
                subItem.objectMode = (int)ObjectModes.BeingGrabbedB;
            });
        }
        // The sign is the reverse of the end-of-vault placement. Here the offset goes in front of
        // the vaulter's facing, so facing right with offset 20 gives the opponent's x plus
        // 1310720.
        newPositionX += (subItem.IsFacingRight ? 1 : -1) * offsetX << 16;
        item.position.x = newPositionX;
    }

    private void OnTopVaultingOver(ref GameModel game, ref PlayerModel player, PlayerController controller, bool isOpponentFacingRight)
    {
        ref var chara = ref player.characterModel;
        ref var item = ref chara.itemModel;
        ref var subItem = ref item.subItemModel;

        // The landing check runs on animation frame 17 only.
        if (subItem.currentAnimationFrameProgress != 17)
        {
            return;
        }

        // The vaulter's screen x is moved to the landing spot beside the opponent just long enough
        // to test container collision, then restored below.
        var initialPositionX = subItem.screenPosition.x;
        var newScreenPositionX = 0;
        game.ActOnSubItem(chara.attackedCharacterId, (ref GameModel game, ref SubItemModel subItem) => {
            newScreenPositionX = subItem.screenPosition.x;
        });

        var offsetX = 0;
        var logicData = ContentPacksUtils.GetLogicData(subItem);
        if (logicData != null)
        {
            // The offsets are swapped from the grab placements: opposite facings use
            // backGrabOffset, and the same facing uses frontGrabOffset.
            if (subItem.IsFacingRight != isOpponentFacingRight)
            {
                offsetX = logicData.backGrabOffset;
            }
            else
            {
                offsetX = logicData.frontGrabOffset;
            }
        }
        newScreenPositionX += (subItem.IsFacingRight ? 1 : -1) * offsetX << 16;
        subItem.screenPosition.x = newScreenPositionX;
        // Hitting a container flips bit 0 of the vaulter's nextAnimationId. Otherwise the
        // opponent's WasHitFromRight flag is toggled.
        if (PlayerController.CheckCollisionWithContainers(ref game, ref item))
        {
            subItem.nextAnimationId ^= 1;
        }
        else
        {
            game.ActOnItem(chara.attackedCharacterId, (ref GameModel game, ref ItemModel item) =>
            {
                item.status1 ^= ObjectStatus1.b0_WasHitFromRight;
            });
        }
        // Restoring the original screen x leaves the test with no effect on the vaulter's shown
        // position.
        subItem.screenPosition.x = initialPositionX;
    }
}
