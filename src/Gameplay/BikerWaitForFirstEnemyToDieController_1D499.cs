/*
 * Holds four enemy move controllers, each driven only through UpdateMove with the frame info, the
 * enemy by ref and the shared controller. The first is a biker that stays standing while an enemy
 * with a given display name is active. The second is a Bongo breath that starts a throw once its
 * animation ends and arms another item's countdown. The third is a fall that hands off to the jump
 * kick controller on landing. The fourth is a fire particle that steers a chain of linked sprites
 * through world collision until its countdown ends.
 */
using Sor2NewEra.Gameplay;

namespace Sor2NewEra.Gameplay
{
    public class BikerWaitForFirstEnemyToDieController_1D49A : IEnemyMoveController
    {
        public void UpdateMove(
            IUpdateFrameControllableInfo frameInfo,
            ref EnemyModel enemy,
            EnemyController controller)
        {
            Update(frameInfo, ref enemy, controller);
        }

        /// <summary>
        /// Scans all enemies for an active one whose DisplayName is exactly "HAKUYO  ", including
        /// the two trailing spaces. The callback returns false once it finds one and true to keep
        /// going.
        /// </summary>
        private static bool IsHakuyoActive(ref GameModel game)
        {
            var isActive = false;
            game.enemies.Iterate(ref game, (ref GameModel _, ref EnemyModel item) =>
            {
                ref var characterModel = ref item.characterModel;
                var subItemModel = characterModel.itemModel.subItemModel;
                if (subItemModel.IsActive)
                {
                    var target = characterModel;
                    if (target.DisplayName == "HAKUYO  ")
                    {
                        isActive = true;
                        return false;
                    }
                }

                return true;
            });
            return isActive;
        }

        public static void Update(
            IUpdateFrameControllableInfo frameInfo,
            ref EnemyModel enemy,
            EnemyController controller)
        {
            ref var game = ref frameInfo.EditableGameState;
            // With improvements on, the wall-ignore flag is set every frame, even while waiting.
            if (GameSessionConfiguration.data.hasImprovements)
            {
                FlagUtilities.SetFlag(ref enemy.enemyStatus, EnemyStatus.b4_IgnoreWalls, true);
            }

            // While the named enemy is active nothing else changes. Afterwards each frame makes
            // him vulnerable, movable and standing; no mode change happens here.
            if (IsHakuyoActive(ref game))
                return;
            ref var characterModel = ref enemy.characterModel;
            ref var itemModel = ref characterModel.itemModel;
            ref var subItemModel = ref itemModel.subItemModel;
            FlagUtilities.SetFlag(ref enemy.enemyStatus, EnemyStatus.b0_IsExecutingAnEnemyMove, false);
            FlagUtilities.SetFlag(ref itemModel.status1, ObjectStatus1.b7_Vulnerable, true);
            subItemModel.objectMode = (int)(ObjectMode.i02_AttackAndMovementEnabled);
            subItemModel.SetAnimation(AnimationId.i0_Standing);
        }
    }

    public class BongoBreathInBeforeFireThrowController_170F4 : IEnemyMoveController
    {
        public void UpdateMove(
            IUpdateFrameControllableInfo frameInfo,
            ref EnemyModel enemy,
            EnemyController controller)
        {
            ref var game = ref frameInfo.EditableGameState;
            ref var characterModel = ref enemy.characterModel;
            ref var subItemModel = ref characterModel.itemModel.subItemModel;
            if (controller.CheckHitsAndGrabs(frameInfo, ref characterModel))
                return;
            // Nothing happens until the current animation finishes; then the throw starts with
            // object mode 32, distance 0 and timer 120.
            if (!subItemModel.IsAnimationOver())
                return;
            subItemModel.SetAnimation(AnimationId.i36_ThrowPunch);
            subItemModel.objectMode = 32;
            enemy.distance = 0;
            enemy.modeTimer = 120;
            // A negative id means there is no item to arm. BongoFireParticleController_1722A
            // decrements killCount on each update, so an item it runs that starts at 150 clears on
            // its 150th update.
            if (characterModel.lastAttackedCharacterId < 0)
                return;
            game.ActOnItem(characterModel.lastAttackedCharacterId,
                (ref GameModel _, ref ItemModel item) => { item.killCount = 150; });
        }
    }

    public partial class BongoFallController_174BA : IEnemyMoveController
    {
        /// <summary>
        /// Bongo drops in from above the screen and stands on landing.
        /// </summary>
        public void UpdateMove(
            IUpdateFrameControllableInfo frameInfo,
            ref EnemyModel enemy,
            EnemyController controller)
        {
            // Control passes to the jump kick controller's return routine only on a frame where
            // Fall returns true.
            if (GalsiaFallFromSkyController.Fall(frameInfo, ref enemy))
                BongoJumpKickController_172EA.ReturnToNormal_173C0(frameInfo, ref enemy, controller);
        }
    }

    public class
        BongoFireParticleController_1722A : IEnemyMoveController
    {
        public void UpdateMove(
            IUpdateFrameControllableInfo frameInfo,
            ref EnemyModel enemy,
            EnemyController controller)
        {
            ref var game = ref frameInfo.EditableGameState;
            ref var characterModel = ref enemy.characterModel;
            ref var itemModel = ref characterModel.itemModel;
            ref var subItemModel = ref itemModel.subItemModel;
            ref var killCount = ref itemModel.killCount;
            // killCount is decremented first. On the update where it reaches exactly 0, the linked
            // items are released and the object mode and status are cleared, which ends the
            // particle.
            if (--killCount == 0)
            {
                frameInfo.Controller.ClearReferencedItems_570A(ref game, ref subItemModel);
                subItemModel.objectMode = 0;
                itemModel.status1 = 0;
            }
            else
            {
                // Walks the chain of sub items through referencedObjectId until it reaches a
                // negative index. The next index is read inside the callback before any early
                // return, so hidden or finished items do not break the walk.
                var itemIndex = subItemModel.referencedObjectId;
                var targetPosition = itemModel.position;
                while (itemIndex >= 0)
                {
                    var currentIndex = itemIndex;
                    var skip = true;
                    game.ActOnSubItem(currentIndex, (ref GameModel _, ref SubItemModel subItem) =>
                    {
                        itemIndex = subItem.referencedObjectId;
                        if (subItem.ignoreRendering)
                            return;
                        if (subItem.IsAnimationOver())
                        {
                            subItem.ignoreRendering = true;
                            return;
                        }

                        // Each live sprite moves by its velocity. Its position, raised by 65536 *
                        // 64 in y, becomes the point run through world collision, and the same
                        // offset is removed again when the corrected point is written back.
                        subItem.screenPosition += subItem.customVelocity_DecBuffer_0_4;
                        targetPosition = subItem.screenPosition;
                        targetPosition.y += 65536 * 64;
                        skip = false;
                    });
                    if (!skip)
                    {
                        // The host item serves as a probe: it is moved to each sprite's point so
                        // the controller's collision routine can correct it, and a true d5 hides
                        // that sprite.
                        itemModel.position = targetPosition;
                        controller.UpdatePositionAndCheckWorldCollisions(ref game, ref characterModel, out var _,
                            out var d5);
                        targetPosition = itemModel.position;
                        game.ActOnSubItem(currentIndex, (ref GameModel _, ref SubItemModel subItem) =>
                        {
                            subItem.screenPosition = targetPosition;
                            subItem.screenPosition.y -= 65536 * 64;
                            subItem.customZOrder = targetPosition.y + 65536;
                            if (!d5)
                                return;
                            subItem.ignoreRendering = true;
                        });
                    }
                }

                // After the chain, the host is placed at the position of the item whose index is
                // stored in grenadeVelocity_78, plus 65536 in y. If that callback does not run,
                // the last computed point is used instead.
                game.ActOnItem(itemModel.grenadeVelocity_78,
                    (ref GameModel _, ref ItemModel item) => { targetPosition = item.position; });
                itemModel.position = targetPosition;
                itemModel.position.y += 65536;
            }
        }
    }
}
