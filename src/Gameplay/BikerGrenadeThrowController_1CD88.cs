/*
 * Runs one frame of a biker's grenade throw. If the biker is hit, nothing else runs. Otherwise it
 * first applies the shared riding-air step and hit checks, then moves the biker with world
 * collisions unless improvements are enabled and walls are ignored. Once the biker is on screen,
 * it plays two sounds and switches to the throw animation. If the biker holds a weapon, the linked
 * held item is released as a thrown projectile placed beside the biker.
 */
namespace Sor2NewEra.Gameplay
{
    using static ObjectStatus1;
    using static ObjectStatus4;

    public class BikerGrenadeThrowController_1CD88 : IEnemyMoveController
    {
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            Update(frameInfo, ref enemy, controller);
        }
        public static void Update(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref GameModel game = ref frameInfo.EditableGameState;
            ref CharacterModel character = ref enemy.characterModel;
            ref ItemModel item = ref character.itemModel;
            ref SubItemModel subItem = ref item.subItemModel;

            if (controller.CheckBeingHit(frameInfo, ref character))
            {
                return;
            }
            BikerBikeRidingAirController_1CEE0.sub_1CFD0(frameInfo, ref enemy, controller);
            controller.CheckHittingEntitiesIfNotVeryEasy_1D56E(frameInfo, ref character);

            // velocity2.x mirrors velocity.x by facing, so 0x18000 becomes -0x18000 when facing
            // left.
            item.velocity2.x = item.velocity.x;
            if (!subItem.IsFacingRight)
            {
                item.velocity2.x *= -1;
            }
            if (!(GameSessionConfiguration.data.hasImprovements && enemy.enemyStatus.HasFlag(EnemyStatus.b4_IgnoreWalls)))
            {
                // A teleport hands control to BikerController_1CB80.loc_1CD36 and ends the frame,
                // so none of the throw steps below run.
                controller.UpdatePositionAndCheckWorldCollisions(ref game, ref enemy.characterModel, out var _, out var teleported);
                if (teleported)
                {
                    BikerController_1CB80.loc_1CD36(frameInfo, ref enemy, controller);
                    return;
                }
            }
            // Position is 16.16 fixed point, so the shift gives whole pixels. Outside 8..312 the
            // frame ends with the mode unchanged.
            var x = game.cameraPosition.x + (item.position.x >> 16);
            if (x < 8 || x > 312)
            {
                return;
            }
            // Ref locals cannot be captured by a lambda, so the index is copied to a plain local
            // first.
            var objectIndex = subItem.objectIndex;
            frameInfo.Schedule(() => new AudioEffect(objectIndex, ContentPacks.OriginalPackHash, "32", AudioEffect.Channel.voice, false), 0);
            frameInfo.Schedule(() => new AudioEffect(objectIndex, ContentPacks.OriginalPackHash, "SE29", AudioEffect.Channel.sfx, false), 0);

            subItem.objectMode = 58;
            subItem.SetAnimation(68);
            // The flag is read before it is cleared. Without a weapon the frame returns here and
            // b0_IsExecutingAnEnemyMove stays untouched.
            var hasWeapon = item.status4.HasFlag(b0_HasWeapon);
            item.status4.SetFlag(b0_HasWeapon, false);
            if (!hasWeapon)
            {
                return;
            }
            var pos = item.position;
            var isFacingRight = subItem.IsFacingRight;
            // Inside the lambda, item is the held item's slot, not the biker. Its velocity (-2, -4
            // pixels) and x offset (-16 pixels) flip sign when the biker faces right.
            game.ActOnItem(item.heldItemId, (ref GameModel game, ref ItemModel item) => {
                ref var subItem = ref item.subItemModel;
                item.status4.SetFlag(b0_HasWeapon, false);
                item.position = pos;
                subItem.ignoreRendering = false;
                subItem.objectMode = 6;
                subItem.SetAnimation(20, isFacingRight);
                item.velocity = new IntVector2Model(-0x20000, -0x40000);
                item.grenadeVelocity_78 = 0x4000;
                if ((game.globalTimer % 1) == 0)
                {
                    item.grenadeVelocity_78 *= -1;
                }
                var v2 = new IntVector2Model(-0x100000, -0x500000);
                if (isFacingRight)
                {
                    v2.x *= -1;
                    item.velocity.x *= -1;
                }
                item.position.x += v2.x;
                item.velocity3.x = 0;
                item.velocity3.y = v2.y;
                subItem.screenPosition = item.position;
                item.killCount = 200;
            });
            enemy.enemyStatus.SetFlag(EnemyStatus.b0_IsExecutingAnEnemyMove, false);
        }
    }
}
