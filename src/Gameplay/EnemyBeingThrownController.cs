/*
 * Moves a thrown enemy each frame along a table of offsets taken from the attacker's current throw
 * animation. It reads the attacker's state once through a callback, looks up the throw logic for
 * that animation, and turns the offset for the current frame into this enemy's velocity. The throw
 * is released at the table's last frame or when the attacker's animation ends. Without a table,
 * release happens only when this enemy's own animation ends, or at once when improvements are on.
 */
namespace Sor2NewEra.Gameplay
{
    public class EnemyBeingThrownController : IEnemyMoveController
    {
        public void UpdateMove(
            IUpdateFrameControllableInfo frameInfo,
            ref EnemyModel enemy,
            EnemyController controller
        )
        {
            ref GameModel game = ref frameInfo.EditableGameState;
            ref var character = ref enemy.characterModel;
            ref var item = ref character.itemModel;
            ref var subItem = ref item.subItemModel;

            controller.CheckThrownKnockingOtherCharacters(frameInfo, ref character);

            // The thrown enemy is kept non-vulnerable on every frame of the throw.
            FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b7_Vulnerable, false);

            var attackerPack = -1;
            var attackerEntityId = -1;
            var attackerAnimationId = -1;
            var isMaxThrow = false;
            var attackerVelY = 0;
            var isSkateBackVaultThrow = false;
            var isAttackerFacingRight = false;
            var isAttackerAnimationOver = false;

            game.ActOnItem(character.attackerCharacterId, (ref GameModel game, ref ItemModel item) =>
            {
                ref SubItemModel subItem = ref item.subItemModel;
                attackerPack = subItem.pack;
                attackerEntityId = subItem.entityType;
                // The logic table is indexed by half the animation id. Next animations 0x50 and
                // 0x51 both give 0x28, which with CodeId 0 marks the Max throw. 0x52 gives 0x29,
                // the index checked for CodeId 3.
                attackerAnimationId = subItem.nextAnimationId >> 1;
                isMaxThrow = (subItem.CodeId == 0) && (attackerAnimationId == 0x28);
                attackerVelY = item.velocity3.y;
                isSkateBackVaultThrow = (subItem.CodeId == 3) && (attackerAnimationId == 0x29);
                isAttackerFacingRight = subItem.IsFacingRight;
                isAttackerAnimationOver = subItem.IsAnimationOver();
            });

            // The CodeId 3 case only counts when attacker and thrown enemy face the same way. It
            // later reverses the release velocity.
            isSkateBackVaultThrow = isSkateBackVaultThrow && (isAttackerFacingRight == subItem.IsFacingRight);

            var frameInAttackerAnimation = subItem.currentAnimationFrameProgress;

            var throwLogicData = ContentPacksUtils
                .GetLogicData(attackerPack, attackerEntityId)
                ?.animationsLogic[attackerAnimationId]
                ?.throwLogic;

            if (throwLogicData == null || throwLogicData.offsets == null)
            {
                // The fallback uses table index 0x32 >> 1 = 0x19. If that index has no offsets
                // either, an empty ThrowLogicData is passed to ReleaseThrow.
                if (subItem.IsAnimationOver() || (GameSessionConfiguration.data.hasImprovements))
                {
                    attackerAnimationId = (0x32 >> 1);
                    throwLogicData = ContentPacksUtils
                        .GetLogicData(attackerPack, attackerEntityId)
                        ?.animationsLogic[attackerAnimationId]
                        ?.throwLogic;

                    if (
                        (throwLogicData == null)
                        || (throwLogicData.offsets == null)
                    )
                    {
                        throwLogicData = new ThrowLogicData();
                    }

                    controller.ReleaseThrow(ref character, throwLogicData);
                }

                return;
            }

            // The frame is read from this enemy's own sub-item, and each offset entry covers
            // frames up to its frame value.
            var offsetIndex = throwLogicData.GetOffsetIndexForFrame(frameInAttackerAnimation);
            var offsetData = throwLogicData.offsets[offsetIndex];

            // Offsets are shifted into the velocity's upper 16 bits and mirrored when this enemy
            // faces right. hasJustTeleported is set alongside the new velocity.
            item.velocity3.x = offsetData.offset.x << 16;
            item.velocity3.y = offsetData.offset.y << 16;
            subItem.hasJustTeleported = true;

            if (subItem.IsFacingRight)
            {
                item.velocity3.x *= -1;
            }

            if (isMaxThrow)
            {
                item.velocity3.y += attackerVelY;
            }

            // Release happens when the attacker's animation is over, or on the exact frame of the
            // last table entry.
            if (
                isAttackerAnimationOver
                || ((offsetIndex == (throwLogicData.offsets.Length - 1))
                    && (frameInAttackerAnimation == offsetData.frame))
            )
            {
                controller.ReleaseThrow(ref character, throwLogicData);

                if (isSkateBackVaultThrow)
                {
                    character.knockedAndThrownVelocityX *= -1;
                }
            }
        }
    }
}
