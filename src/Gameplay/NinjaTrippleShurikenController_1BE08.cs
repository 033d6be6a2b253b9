/*
 * Runs the ninja's triple-shuriken move on each update. Being hit ends the update first. Then the
 * end of the animation returns him to standing, and only the update at animation frame progress 20
 * creates the three projectiles. Each SpawnShuriken_1BEF8 call claims a free item slot, copies the
 * ninja's position with an offset, and sets the projectile's animation, box, damage and mirrored
 * velocity. The ninja's facing and object index are copied into locals first, because the lambdas
 * can't use ref locals.
 */
namespace Sor2NewEra.Gameplay
{
    public partial class NinjaTrippleShurikenController_1BE08 : IEnemyMoveController
    {
        /// <summary>
        /// Three shurikens leave together at animation frame 20, straight, rising and falling; the
        /// ninja stands again when the animation ends.
        /// </summary>
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            // Hits take priority; while he is being hit, nothing else in the move runs.
            if (controller.CheckBeingHit(frameInfo, ref enemy.characterModel))
            {
                return;
            }
            // The animation end is checked before frame 20, so a finished animation returns him to
            // standing and spawns nothing.
            if (TryToReturnToStanding_1BE3C(ref enemy))
            {
                return;
            }
            // Only progress of exactly 20 spawns shurikens; any other value leaves the animation
            // playing.
            if (enemy.characterModel.itemModel.subItemModel.currentAnimationFrameProgress != 20)
            {
                return;
            }
            // Velocities are given for facing left; SpawnShuriken_1BEF8 mirrors them.
            SpawnShuriken_1BEF8(frameInfo, ref enemy, controller, new IntVector2Model(-0x40000, 0));
            SpawnShuriken_1BEF8(frameInfo, ref enemy, controller, new IntVector2Model(-0x40000, -0x10000));
            SpawnShuriken_1BEF8(frameInfo, ref enemy, controller, new IntVector2Model(-0x40000, 0x10000));
        }
        bool TryToReturnToStanding_1BE3C(ref EnemyModel enemy)
        {
            bool isAnimationOver = enemy.characterModel.itemModel.subItemModel.IsAnimationOver();
            if (isAnimationOver)
            {
                NinjaController_1BDA6.ReturnToStanding_1BBB4(ref enemy);
            }
            return isAnimationOver;
        }

        bool SpawnShuriken_1BEF8(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, IntVector2Model velocity)
        {
            GameController gameController = frameInfo.Controller;
            ref GameModel game = ref frameInfo.EditableGameState;
            ref ItemModel item = ref enemy.characterModel.itemModel;
            ref SubItemModel subItem = ref item.subItemModel;
            // A negative id means no free item slot: nothing is spawned and false is returned.
            // UpdateMove ignores that result, so a full item table just means fewer shurikens.
            int freeItemId = gameController.GetFreeItemSlot_10F6C(ref game);
            if (freeItemId < 0)
            {
                return false;
            }
            else
            {
                int itemId = freeItemId;
                game.ActOnItem(itemId, (ref GameModel game, ref ItemModel item) =>
                {
                    ref SubItemModel subItem = ref item.subItemModel;
                    subItem.pack = ContentPacks.OriginalPackHash;
                    subItem.entityType = 11;
                    item.velocity = velocity;
                });
                // The offset is applied to the ninja's position. His own velocity3.y is added to
                // the vertical part, so a ninja with vertical motion throws from a shifted height.
                controller.CopyPosition_10FC8(ref game, ref item, freeItemId, new IntVector2Model(-0x200000, -0x180000 + item.velocity3.y));
                bool isFacingRight = subItem.IsFacingRight;
                int objectIndex = subItem.objectIndex;
                game.ActOnItem(itemId, (ref GameModel game, ref ItemModel item) =>
                {
                    ref SubItemModel subItem = ref item.subItemModel;
                    FlagUtilities.SetFlag(ref item.status4, ObjectStatus4.b1_EffectPlayersOnly, true);
                    subItem.SetAnimation(AnimationId.i40_TrippleShuriken, isFacingRight);
                    subItem.objectMode = 0x22;
                    int side = 8;
                    item.CollisionBox = new BoundingBox() { rect = new IntRect2Model() { width = side, height = side }, depth = side };
                    item.customDamage_28 = 16;
                    // Mirroring only negates x. Facing right, (-0x40000, -0x10000) becomes
                    // (0x40000, -0x10000), so the rising and falling shots keep their slopes.
                    if (isFacingRight)
                    {
                        item.velocity.x = -item.velocity.x;
                    }
                    // Any velocity3.x on the new item is added to both its position and its screen
                    // position, then cleared.
                    item.position.x += item.velocity3.x;
                    subItem.screenPosition.x += item.velocity3.x;
                    item.velocity3.x = 0;
                    item.custom_52 = 60;
                    item.heldItemId = objectIndex;
                });
                return true;
            }
        }

    }
}
