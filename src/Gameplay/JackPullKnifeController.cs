
/*
 * Runs Jack's knife-drawing move frame by frame, keyed on how far his current animation has
 * progressed. Until the animation ends he is kept invulnerable and flagged as executing a move.
 * From progress 0x14 to 0x92 a knife item is spawned in a free slot and then moved each frame;
 * from 0x93 to 0x96 it is held at a fixed offset from Jack; from 0x97 on both Jack and the knife
 * carry the weapon flag. enemySpecific_C0 records whether the knife already exists, and heldItemId
 * links Jack to it; when the animation ends he is reset to a vulnerable standing pose with a
 * random wait.
 */
namespace Sor2NewEra.Gameplay
{
    public class JackPullKnifeController : IEnemyMoveController
    {
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref GameModel gameModel = ref frameInfo.EditableGameState;
            ref ItemModel itemModel = ref enemy.characterModel.itemModel;
            ref SubItemModel subItemModel = ref itemModel.subItemModel;
            if (subItemModel.IsAnimationOver())
            {
                // The next wait comes from GetRandomValue_2 with 4 and 0x1E, and the reset to mode
                // 0, object mode 2 and standing animation undoes everything the draw set up.
                enemy.modeTimer = EnemyController.GetRandomValue_2(ref gameModel, 4, 0x1E);
                enemy.mode = 0;
                subItemModel.SetAnimation(AnimationId.i0_Standing);
                subItemModel.objectMode = 2;
                FlagUtilities.SetFlag(ref itemModel.status1, ObjectStatus1.b7_Vulnerable, true);
                FlagUtilities.SetFlag(ref enemy.enemyStatus, EnemyStatus.b0_IsExecutingAnEnemyMove, false);
                return;
            }
            // Set again on every frame of the animation, so Jack stays unhittable for the whole
            // draw, including the frames before 0x14 where nothing else happens.
            FlagUtilities.SetFlag(ref itemModel.status1, ObjectStatus1.b7_Vulnerable, false);
            FlagUtilities.SetFlag(ref enemy.enemyStatus, EnemyStatus.b0_IsExecutingAnEnemyMove, true);
            int frames = subItemModel.currentAnimationFrameProgress;
            if (frames >= 0x14 && frames < 0x93)
            {
                SpawnAndUpdateKnife(frameInfo, ref enemy, controller);
                return;
            }
            if (frames >= 0x93 && frames < 0x97)
            {
                SetKnifeOffset(frameInfo, ref enemy, controller);
                return;
            }
            if (frames >= 0x97)
            {
                AchquireSpawnedKnife(frameInfo, ref enemy, controller);
                return;
            }
        }

        private void SpawnAndUpdateKnife(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref GameModel gameModel = ref frameInfo.EditableGameState;
            ref ItemModel itemModel = ref enemy.characterModel.itemModel;
            ref SubItemModel subItemModel = ref itemModel.subItemModel;
            int knifeObjectIndex;
            bool isFacingRight = subItemModel.IsFacingRight;
            // enemySpecific_C0 is set to 1 right after a successful spawn and cleared by the
            // standing controller's PullKnife, so a nonzero value means this draw already owns a
            // knife and only its motion is updated.
            if (enemy.enemySpecific_C0 != 0)
            {
                bool shouldReturn = false;
                gameModel.ActOnItem(itemModel.heldItemId, delegate (ref GameModel game, ref ItemModel item)
                {
                    // velocity3.y is moved by velocity.y, and velocity.y rises by 0x4000 each
                    // frame; from the spawn value of -0x30000 it reaches zero after 12 frames.
                    // While velocity3.y stays below -0x3D0000 the knife keeps moving; otherwise it
                    // is clamped to -0x3D0000 and its animation is reset.
                    item.velocity3.y += item.velocity.y;
                    item.velocity.y += 0x4000;
                    shouldReturn = item.velocity3.y < -0x3D0000;
                    if (shouldReturn)
                    {
                        return;
                    }
                    item.velocity3.y = -0x3D0000;
                    item.subItemModel.SetAnimation(0, isFacingRight);
                });
                if (shouldReturn)
                {
                    return;
                }
                // Moves Jack's animation progress into the 0x93 to 0x96 window, skipping the rest
                // of the spawn range so SetKnifeOffset takes over.
                subItemModel.currentAnimationFrameProgress = 0x93;
                return;
            }
            // With no free slot (-1) nothing is spawned and C0 stays 0, so the spawn is tried
            // again on each later frame while progress remains below 0x93.
            int freeItemSlot_10F6C = frameInfo.Controller.GetFreeItemSlot_10F6C(ref gameModel);
            if (freeItemSlot_10F6C == -1)
            {
                return;
            }
            // The link runs both ways: Jack's heldItemId names the knife slot, and the knife's
            // heldItemId gets knifeObjectIndex, which holds Jack's own objectIndex.
            itemModel.heldItemId = freeItemSlot_10F6C;
            enemy.enemySpecific_C0 = 1;
            knifeObjectIndex = subItemModel.objectIndex;
            gameModel.ActOnItem(freeItemSlot_10F6C, delegate (ref GameModel game, ref ItemModel item)
            {
                ref SubItemModel subItem = ref item.subItemModel;
                subItem.pack = ContentPacks.OriginalPackHash;
                subItem.entityType = SubItemModel.EntityType.Weapons_30;
                item.heldItemId = knifeObjectIndex;
                subItem.ignoreRendering = false;
                // Assigning status1 outright replaces every earlier flag in the slot with just the
                // vulnerable one.
                item.status1 = ObjectStatus1.b7_Vulnerable;
                item.subItemModel.SetAnimation(0x14, isFacingRight);
                subItem.objectMode = 2;
                // Upward start speed that the C0 branch above slows by 0x4000 per frame.
                item.velocity.y = -0x30000;
                item.CollisionBox = new BoundingBox
                {
                    rect = new IntRect2Model
                    {
                        width = 8,
                        height = 8,
                    },
                    depth = 8,
                };
                FlagUtilities.SetFlag(ref item.status4, ObjectStatus4.b7_IsActive, true);
                FlagUtilities.SetFlag(ref item.status4, ObjectStatus4.b0_HasWeapon, true);
                item.grabComboCount = 3;
            });
            // The spawn offset is 0x20000 higher (more negative y) than the -0x3D0000 offset
            // SetKnifeOffset uses later.
            IntVector2Model positionOffset = new IntVector2Model(-0x1E0000, -0x3F0000);
            controller.CopyPosition_10FC8(ref gameModel, ref itemModel, itemModel.heldItemId, positionOffset);
            // The sound is tied to knifeObjectIndex, which is Jack's objectIndex rather than the
            // knife slot.
            frameInfo.Schedule(() => new AudioEffect(knifeObjectIndex, ContentPacks.OriginalPackHash, "SE22", AudioEffect.Channel.sfx, false), 0);
        }

        private void SetKnifeOffset(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref GameModel gameModel = ref frameInfo.EditableGameState;
            ref ItemModel itemModel = ref enemy.characterModel.itemModel;
            // Guards the position copy for the case where no knife slot was ever linked, such as
            // when spawning failed throughout the window.
            if (itemModel.heldItemId == -1)
            {
                return;
            }
            IntVector2Model positionOffset = new IntVector2Model(-0x1E0000, -0x3D0000);
            controller.CopyPosition_10FC8(ref gameModel, ref itemModel, itemModel.heldItemId, positionOffset);
        }

        private void AchquireSpawnedKnife(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref GameModel gameModel = ref frameInfo.EditableGameState;
            ref ItemModel itemModel = ref enemy.characterModel.itemModel;
            // Both Jack and the knife get the flag on every frame from 0x97 until the animation
            // ends.
            FlagUtilities.SetFlag(ref itemModel.status4, ObjectStatus4.b0_HasWeapon, true);
            gameModel.ActOnItem(itemModel.heldItemId, delegate (ref GameModel game, ref ItemModel item)
            {
                FlagUtilities.SetFlag(ref item.status4, ObjectStatus4.b0_HasWeapon, true);
            });
        }
    }
}
