/*
 * Move controllers for one enemy kind, each an IEnemyMoveController whose UpdateMove runs once per
 * frame with the enemy model passed by ref. ParticleInitializationController_1D5DE is the entry
 * point: it either starts the enemy standing or hides it 256 px up and hands it to a drop
 * sequence, running through an optional player-distance gate, then the drop start, then the
 * fall-from-sky controller. The spike attacks place a chain of linked sub-items, following one
 * referencedObjectId hop after another. Each frame they test for damage by briefly borrowing a
 * free item slot as an 8x8 hit probe. The laser attack spawns a projectile item whose own
 * controller counts down its lifetime, and most attack and drop moves end in
 * ParticleController_1E540.loc_1E034, which resets the enemy to standing with objectMode 2.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    /// <summary>
    /// Waits out the current attack animation and, while the enemy's item is hitting someone,
    /// forces the attacked character's sub-item into AnimationId.i26_Culpable.
    /// </summary>
    public class ParticleController_1E540 : IEnemyMoveController
    {
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref var game = ref frameInfo.EditableGameState;
            ref var character = ref enemy.characterModel;
            ref var item = ref character.itemModel;
            ref var subItem = ref item.subItemModel;

            // A true result ends this frame's move here, so nothing below runs for an enemy that
            // this check has handled.
            if (controller.CheckHitsAndGrabs(frameInfo, ref character))
            {
                return;
            }

            // The animation-end test comes before the hit test, so on the last frame the enemy
            // returns to standing without hitting anyone.
            if (subItem.IsAnimationOver())
            {
                loc_1E034(ref enemy);
                return;
            }

            controller.CheckHittingEntities_4FB2(frameInfo, ref character);
            // This reads the flag as the preceding CheckHittingEntities_4FB2 call left it on this
            // frame.
            if (!item.status1.HasFlag(ObjectStatus1.b1_IsHittingSomeone))
            {
                return;
            }

            // The callback is static and captures nothing; it acts on whichever sub-item
            // character.attackedCharacterId selects.
            game.ActOnSubItem(character.attackedCharacterId, static (ref GameModel _, ref SubItemModel subItem2) =>
            {
              subItem2.SetAnimation(AnimationId.i26_Culpable);
            });
        }

        /// <summary>
        /// Shared exit used by the fall, spike and laser controllers: it clears mode and modeTimer
        /// so the next move starts counting from zero, and applies the same standing animation and
        /// objectMode 2 as the default path of the initialization controller.
        /// </summary>
        public static void loc_1E034(ref EnemyModel enemy)
        {
            ref var subItem = ref enemy.characterModel.itemModel.subItemModel;
            enemy.mode = 0;
            enemy.modeTimer = 0;
            subItem.SetAnimation(AnimationId.i0_Standing);
            subItem.objectMode = 2;
        }
    }

    /// <summary>
    /// Gate used by initialization mode 2 (objectMode 36): it starts the drop either when the enemy
    /// is near the left edge or when a player is within 80 px horizontally; otherwise it keeps
    /// waiting.
    /// </summary>
    public class ParticleController_1E576 : IEnemyMoveController
    {
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            Update(frameInfo, ref enemy, controller);
        }

        public static void Update(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref var game = ref frameInfo.EditableGameState;
            ref var item = ref enemy.characterModel.itemModel;
            // position.x is 16.16 fixed point, so >> 16 gives whole pixels; for example, camera x
            // 4 plus an enemy x of 0x000A0000 (10 px) gives 14, which is below 16 and starts the
            // drop at once.
            if (game.cameraPosition.x + (item.position.x >> 16) < 16)
            {
                ParticleController_1E59C.Update(frameInfo, ref enemy, controller);
                return;
            }

            EnemyController.CheckDistanceData checkDistanceData = default;
            // Because || short-circuits, checkDistanceData is read only when
            // CheckDistanceToPlayers succeeds; a distance of 80 starts the drop, while 81 keeps
            // waiting.
            if (!controller.CheckDistanceToPlayers(ref game, ref enemy, ref checkDistanceData) ||
                checkDistanceData.distance_d2_d3.x > 80)
            {
                // Mode is left untouched, so while the enemy stays under this controller the same
                // check repeats on later frames.
                enemy.enemyStatus.SetFlag(EnemyStatus.b4_IgnoreWalls, true);
                return;
            }

            ParticleController_1E59C.Update(frameInfo, ref enemy, controller);
        }
    }

    public partial class ParticleController_1E59C : IEnemyMoveController
    {
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            Update(frameInfo, ref enemy, controller);
        }

        /// <summary>
        /// Starts the drop: the hidden enemy, still 256 px up, faces the nearest player, shows
        /// itself and hands over to the fall-from-sky mode (40), falling from rest.
        /// </summary>
        public static void Update(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            GalsiaController_143B4.Update(frameInfo, ref enemy, controller, 40);
        }
    }

    public partial class ParticleFallFromSkyController_1E5C4 : IEnemyMoveController
    {
        /// <summary>
        /// Falls straight down with 0x4000 (0.25 px) gravity per frame; the landing raises dust
        /// and returns the enemy to standing.
        /// </summary>
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            // Vertical motion is held in velocity3.y as an offset from the ground: negative means
            // above it, and 0 means landed.
            ref var item = ref enemy.characterModel.itemModel;
            ref var subItem = ref item.subItemModel;

            // The offset moves by the current speed before gravity is added. Starting at rest from
            // -16777216 (-256 px), after k frames the offset is -2^24 + 0x4000*k(k-1)/2, which
            // first reaches 0 on the 46th frame (46*45/2 = 1035 ≥ 1024).
            item.velocity3.y += item.velocity.y;
            item.velocity.y += 0x4000;
            // The enemy is still above the ground, so it keeps falling next frame.
            if (item.velocity3.y < 0)
            {
                return;
            }

            // Any overshoot below the ground is discarded, and both velocity components are zeroed
            // so no speed carries over into standing.
            item.velocity3.y = 0;
            item.velocity = IntVector2Model.zero;
            // The id is copied into a plain local because C# lambdas cannot capture ref locals
            // such as subItem, and the scheduled effects run after this method returns.
            int enemyId = subItem.objectIndex;
            frameInfo.Schedule(() => new GroundDustEffect(enemyId), 0);
            frameInfo.Schedule(() => new AudioEffect(enemyId, ContentPacks.OriginalPackHash, "SE2", AudioEffect.Channel.sfx, true), 0);
            ParticleController_1E540.loc_1E034(ref enemy);
        }
    }

    /// <summary>
    /// Forward spike attack: every frame it runs the hit probe, advances modeTimer, and sets the x
    /// of four chained spikes from WipProgression_1E626. Frames 1–9 read table entries 8 down to 0,
    /// frames 10–19 read entries 0 up to 9, and on frame 20 the spikes are cleared and the enemy
    /// stands.
    /// </summary>
    public class ParticleForwardSpikeController_1E08A : IEnemyMoveController
    {
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            var gameController = frameInfo.Controller;
            ref var game = ref frameInfo.EditableGameState;
            ref var character = ref enemy.characterModel;
            ref var item = ref character.itemModel;
            ref var subItem = ref item.subItemModel;
            if (controller.CheckHitsAndGrabs(frameInfo, ref character))
            {
                return;
            }

            sub_1E33E(frameInfo, ref enemy, controller);
            // The probe in sub_1E33E runs before the timer advances, so it tests the spike
            // positions written on the previous frame.
            enemy.modeTimer++;
            if (enemy.modeTimer <= 9)
            {
                var i = 9 - enemy.modeTimer;
                UpdateSpikeX_1E196(ref game, ref item, ElectraElectricWhipAttackController.WipProgression_1E626[i] / 296);
                return;
            }

            if (enemy.modeTimer <= 19)
            {
                var k = enemy.modeTimer - 10;
                UpdateSpikeX_1E196(ref game, ref item, ElectraElectricWhipAttackController.WipProgression_1E626[k] / 296);

                return;
            }

            // Linked spike sub-items are cleared through ClearReferencedItems_570A before
            // returning to standing.
            gameController.ClearReferencedItems_570A(ref game, ref subItem);
            ParticleController_1E540.loc_1E034(ref enemy);
        }

        /// <summary>
        /// True only when all three hold: the stage-2 door flag is set (or requireDoorFlag is
        /// false), improvements are enabled, and more than 5 pickable item slots are in use (6
        /// passes, 5 does not). Both callers skip creating their item when it is true.
        /// </summary>
        public static bool CheckDeliberateGlitchWithImprovements(ref GameModel game, GameController gameController,
            bool requireDoorFlag = true)
        {
            return (!requireDoorFlag || game.stage2DoorBroken) && GameSessionConfiguration.data.hasImprovements &&
                   gameController.GetNumberOfUsedPickableItemSlots(ref game) > 5;
        }

        /// <summary>
        /// Per-frame damage probe for the spike attacks. It borrows a free item slot and configures
        /// it as an 8x8x8 box at the first chained spike's x and the enemy's y, with the vertical
        /// gap in velocity3.y, damage 20 and players-only effect, then runs the projectile hit
        /// check on it. The slot is released on both outcomes, so it only lives for this one test.
        /// </summary>
        public static void sub_1E33E(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy,
            EnemyController controller)
        {
            var gameController = frameInfo.Controller;
            ref var game = ref frameInfo.EditableGameState;
            ref var character = ref enemy.characterModel;
            ref var item = ref character.itemModel;
            ref var subItem = ref item.subItemModel;
            // Returning here skips the probe before any slot is touched.
            if (CheckDeliberateGlitchWithImprovements(ref game, gameController))
            {
                return;
            }

            var freeSlotIndex = gameController.GetFreeItemSlot_10F6C(ref game);
            // A negative index means no slot is free, and the spikes deal no damage this frame.
            if (freeSlotIndex < 0)
            {
                return;
            }

            // Values are copied out of the ref locals because the lambdas below cannot capture ref
            // locals.
            var enemyPos = item.position;
            var enemyId = subItem.objectIndex;
            var enemyAnimation = subItem.nextAnimationId;
            var itemScreenPos = IntVector2Model.zero;

            // Only the first sub-item of the chain is sampled; its screen position places the
            // probe.
            game.ActOnSubItem(subItem.referencedObjectId, (ref GameModel _, ref SubItemModel subItem2) =>
            {
                itemScreenPos = subItem2.screenPosition;
            });

            var shouldReturn = false;
            game.ActOnItem(freeSlotIndex, (ref GameModel _, ref ItemModel item2) =>
            {
                ref var subItem3 = ref item2.subItemModel;
                item2.status4 = default;
                item2.status4.SetFlag(ObjectStatus4.b1_EffectPlayersOnly, true);
                item2.position.x = itemScreenPos.x;
                item2.position.y = enemyPos.y;
                subItem3.screenPosition = itemScreenPos;
                // The probe's vertical offset is the spike's screen y minus the enemy's y, in the
                // same fixed-point units.
                item2.velocity3.y = itemScreenPos.y - enemyPos.y;
                // heldItemId records the enemy as the owner of the probe.
                item2.heldItemId = enemyId;
                item2.CollisionBox = new BoundingBox { rect = new IntRect2Model { width = 8, height = 8 }, depth = 8 };
                item2.customDamage_28 = 20;
                subItem3.nextAnimationId = enemyAnimation;
                item2.hitPauseTimer = 0;
                gameController.CheckProjectileHit_4B92(frameInfo, ref item2);
                // hitPauseTimer was zeroed just above, so a nonzero value here means
                // CheckProjectileHit_4B92 registered a hit.
                if (item2.hitPauseTimer != 0)
                {
                    return;
                }

                // On a miss the slot is released and the outer method must stop; the shouldReturn
                // flag exists because a return inside the lambda only leaves the lambda.
                subItem3.objectMode = 0;
                item2.status1 = default;
                subItem3.ignoreRendering = false;
                shouldReturn = true;
            });
            if (shouldReturn)
            {
                return;
            }

            item.status1.SetFlag(ObjectStatus1.b3_IsAttacking, true);
            var hitEffectPosition = default(Vector2);
            // The hit effect is placed relative to the enemy: x is mirrored when the enemy faces
            // left, and y is the enemy's y minus the spike's y.
            hitEffectPosition.x = itemScreenPos.x - enemyPos.x;
            if (!subItem.IsFacingRight)
            {
                hitEffectPosition.x = -hitEffectPosition.x;
            }

            hitEffectPosition.y = enemyPos.y - itemScreenPos.y;
            frameInfo.Schedule(() => new HitEffect(HitEffect.EffectType.small, enemyId, hitEffectPosition));
            frameInfo.Schedule(() => new AudioEffect(enemyId, ContentPacks.OriginalPackHash, "SE33", AudioEffect.Channel.sfx, false));

            // The slot is released after a hit in the same way as after a miss: objectMode 0,
            // status cleared and rendering re-enabled.
            game.ActOnItem(freeSlotIndex, static (ref GameModel _, ref ItemModel item2) =>
            {
                ref var i = ref item2.subItemModel;
                i.objectMode = 0;
                item2.status1 = default;
                i.ignoreRendering = false;
            });
        }

        /// <summary>
        /// The input d1 comes from the table entry divided by 296. The first spike sits at 70 - d1
        /// + 10 px ahead, and the other three at quarters of 70 - d1 plus 10. For example, d1 = 10
        /// gives offsets 70, 25, 40 and 55 px.
        /// </summary>
        public static void UpdateSpikeX_1E196(ref GameModel game, ref ItemModel item, int d1)
        {
            var d0 = 80 - d1 - 10;
            d1 = d0;
            var spikeItemId = item.subItemModel.referencedObjectId;
            UpdateSpikePos_1E1CA(ref game, ref item, d0, spikeItemId);
            // The arithmetic shift divides by 4 and rounds toward negative infinity; the quarter
            // step d2 is then added for the third and fourth spikes.
            d1 >>= 2;
            var d2 = d1;
            d0 = d1;
            // Each lookup replaces spikeItemId with the next link in the chain: the item
            // references spike one, spike one references spike two, and so on.
            game.ActOnSubItem(spikeItemId, (ref GameModel _, ref SubItemModel subItem) =>
            {
                spikeItemId = subItem.referencedObjectId;
            });

            UpdateSpikePos_1E1CA(ref game, ref item, d0, spikeItemId);
            d1 += d2;
            d0 = d1;
            game.ActOnSubItem(spikeItemId, (ref GameModel _, ref SubItemModel subItem) =>
            {
                spikeItemId = subItem.referencedObjectId;
            });

            UpdateSpikePos_1E1CA(ref game, ref item, d0, spikeItemId);
            d1 += d2;
            d0 = d1;
            game.ActOnSubItem(spikeItemId, (ref GameModel _, ref SubItemModel subItem) =>
            {
                spikeItemId = subItem.referencedObjectId;
            });

            UpdateSpikePos_1E1CA(ref game, ref item, d0, spikeItemId);
        }

        /// <summary>
        /// The pixel offset plus 10 is converted to 16.16, mirrored when the enemy faces left, and
        /// added to the enemy's position.x. Only the spike's screenPosition.x changes; its y is
        /// left as it is.
        /// </summary>
        private static void UpdateSpikePos_1E1CA(ref GameModel game, ref ItemModel item, int d0, int spikeItemId)
        {
            ref var subItem = ref item.subItemModel;
            d0 += 10;
            d0 <<= 16;
            if (!subItem.IsFacingRight)
            {
                d0 = -d0;
            }

            d0 += item.position.x;
            game.ActOnSubItem(spikeItemId, (ref GameModel _, ref SubItemModel subItem2) =>
            {
               subItem2.screenPosition.x = d0;
            });
        }
    }

    /// <summary>
    /// Reads the spawn mode once and clears it. Mode 1 hands off to InitEnemyByPlayerDistance with
    /// objectMode 22. Modes 2 and 3 hide the enemy 256 px up for a drop, either through the
    /// distance gate or straight to the drop start. Any other value makes it stand.
    /// </summary>
    public class ParticleInitializationController_1D5DE : IEnemyMoveController
    {
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref var item = ref enemy.characterModel.itemModel;
            ref var subItem = ref item.subItemModel;
            var mode = enemy.mode;
            // Clearing mode before the switch means the spawn value selects an entry path only
            // once.
            enemy.mode = 0;
            switch (mode)
            {
                case 1:
                    enemy.enemyStatus.SetFlag(EnemyStatus.b0_IsExecutingAnEnemyMove, false);
                    subItem.objectMode = 22;
                    subItem.SetAnimation(AnimationId.i0_Standing);
                    controller.InitEnemyByPlayerDistance(frameInfo, ref enemy);
                    return;
                case 2:
                    // -16777216 is -256 px in 16.16. Both the ground offset and the screen y are
                    // raised by that amount, and rendering is off until the drop reveals the
                    // enemy.
                    item.velocity3.y = -16777216;
                    subItem.screenPosition.y -= 16777216;
                    subItem.ignoreRendering = true;
                    subItem.objectMode = 36;
                    subItem.SetAnimation(AnimationId.i0_Standing);
                    ParticleController_1E576.Update(frameInfo, ref enemy, controller);
                    return;
                case 3:
                    // This matches case 2, except for objectMode 38 and the skipped
                    // player-distance gate.
                    item.velocity3.y = -16777216;
                    subItem.screenPosition.y -= 16777216;
                    subItem.ignoreRendering = true;
                    subItem.objectMode = 38;
                    subItem.SetAnimation(AnimationId.i0_Standing);
                    ParticleController_1E59C.Update(frameInfo, ref enemy, controller);
                    return;
            }

            enemy.enemyStatus.SetFlag(EnemyStatus.b0_IsExecutingAnEnemyMove, false);
            subItem.objectMode = 2;
            subItem.SetAnimation(AnimationId.i0_Standing);

            // If no standing controller instance exists, the enemy stays in standing with no
            // further move this frame.
            var controller2 = ParticleStandingController_1D812.Instance;
            if (controller2 == null)
            {
                return;
            }

            controller2.UpdateMove(frameInfo, ref enemy, controller);
        }
    }

    /// <summary>
    /// Knockout handling. The hit pause runs first, then the end-of-move and lying-down states;
    /// otherwise the enemy flies under gravity until it lands. On landing it raises dust, and if it
    /// was thrown it also takes the stored damage.
    /// </summary>
    public class ParticleKnockOutController_1DDBC : IEnemyMoveController
    {
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            Update(frameInfo, ref enemy, controller);
        }

        public static void Update(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy,
            EnemyController controller)
        {
            ref var game = ref frameInfo.EditableGameState;
            ref var character = ref enemy.characterModel;
            ref var item = ref character.itemModel;
            ref var subItem = ref item.subItemModel;

            // With improvements enabled, linked spike sub-items are cleared on every knockout
            // frame, so an interrupted attack leaves none behind.
            if (GameSessionConfiguration.data.hasImprovements)
            {
                frameInfo.Controller.ClearReferencedItems_570A(ref game, ref subItem);
            }

            // The hit pause freezes all other knockout logic; for example, a timer of 3 gives
            // three frames of decrementing only.
            if (item.hitPauseTimer != 0)
            {
                item.hitPauseTimer--;
                return;
            }

            if (item.status5.HasFlag(ObjectStatus5.b2_MoveEnded))
            {
                controller.OnKnockoutMoveEnded(ref game, ref character);
                return;
            }

            if (item.status5.HasFlag(ObjectStatus5.b3_IsLyingOnTheFloor))
            {
                LyingOnTheFloor_1DEF6(ref game, ref enemy);
                return;
            }

            var velocityX = character.knockedAndThrownVelocityX;
            // knockedAndThrownVelocityX is in whole pixels; shifted to 16.16 it pushes against the
            // facing direction, so 2 on a right-facing enemy adds -131072.
            item.velocity2.x += (subItem.IsFacingRight ? -velocityX : velocityX) << 16;
            item.velocity3.y += item.velocity.y;
            // 16384 (0x4000) is 0.25 px per frame of gravity, added after the offset moves.
            item.velocity.y += 16384;
            // The enemy counts as airborne while it is still rising or still above the ground;
            // only a thrown enemy can knock others down meanwhile.
            if (item.velocity.y < 0 || item.velocity3.y < 0)
            {
                if (item.status5.HasFlag(ObjectStatus5.b7_InitiateThrow))
                {
                    controller.CheckThrownKnockingOtherCharacters(frameInfo, ref character);
                }

                return;
            }


            item.status1.SetFlag(ObjectStatus1.b4_IsBeingGrabbed, false);
            // The throw flag is read and cleared together, so throw damage is applied only once,
            // on the first landing.
            var wasAThrow = item.status5.HasFlag(ObjectStatus5.b7_InitiateThrow);
            item.status5.SetFlag(ObjectStatus5.b7_InitiateThrow, false);
            if (!wasAThrow)
            {
                controller.CheckGroundBounceEffect_EADE(frameInfo, ref character);
                HitTheFloor_1DE64(frameInfo, ref character);
                return;
            }

            controller.CheckGroundBounceEffect_EADE(frameInfo, ref character,true);
            // When health drops to 0 or below and a life remains, the overflow carries into the
            // refill: health -10 becomes 94 out of a new maximum of 104. With no lives left,
            // status is cleared and objectMode becomes 6, but the landing below still runs.
            character.health -= character.damageTaken;
            if (character.health <= 0)
            {
                if (character.lives != 0)
                {
                    character.lives--;
                    CharacterController.UpdateVisualLives(frameInfo, in character);
                    character.health += 104;
                    character.MaximumHealth = 104;
                }
                else
                {
                    item.status1 = default;
                    subItem.objectMode = 6;
                }
            }

            CharacterController.UpdateVisualHealth(frameInfo, in character);
            HitTheFloor_1DE64(frameInfo, ref character);
        }

        /// <summary>
        /// While the lying animation plays, a horizontal shove of 32 px (2097152 in 16.16) is set
        /// only on the frame whose progress equals 9: positive when facing right, negative when
        /// facing left. When the animation ends the enemy stands, becomes vulnerable again and
        /// restarts its mode cycle.
        /// </summary>
        private static void LyingOnTheFloor_1DEF6(ref GameModel game, ref EnemyModel enemy)
        {
            ref var item = ref enemy.characterModel.itemModel;
            ref var subItem = ref item.subItemModel;
            if (!subItem.IsAnimationOver())
            {
                if (subItem.currentAnimationFrameProgress != 9)
                {
                    return;
                }

                item.velocity2.x = -2097152;
                subItem.hasJustTeleported = true;
                if (subItem.IsFacingRight)
                {
                    item.velocity2.x = -item.velocity2.x;
                }

                return;
            }

            subItem.SetAnimation(AnimationId.i0_Standing);
            subItem.objectMode = 2;
            item.status1.SetFlag(ObjectStatus1.b4_IsBeingGrabbed, false);
            item.status1.SetFlag(ObjectStatus1.b7_Vulnerable, true);
            item.status5.SetFlag(ObjectStatus5.b3_IsLyingOnTheFloor, false);
            enemy.mode = 0;
            enemy.modeTimer = 0;
            if (enemy.enemyStatus.HasFlag(EnemyStatus.b3_ActivateInvincibilityTimer))
            {
                // The invincibility timer is set to 20 only when the enemy's status asks for it.
                item.invincibilityTimer = 20;
            }
        }

        /// <summary>
        /// Marks the landing. It halves the stored knockback (an arithmetic shift, so 5 becomes 2
        /// and -5 becomes -3), sets MoveEnded so the next frame goes to OnKnockoutMoveEnded, and
        /// starts the lying animation with an upward speed of -114688 (-1.75 px per frame). Setting
        /// velocity3.y to -1 puts the enemy one fixed-point unit above the ground.
        /// </summary>
        public static void HitTheFloor_1DE64(IUpdateFrameControllableInfo frameInfo, ref CharacterModel character)
        {
            ref var item = ref character.itemModel;
            ref var subItem = ref item.subItemModel;
            var entityId = subItem.objectIndex;
            item.status1.SetFlag(ObjectStatus1.b3_IsAttacking, true);
            frameInfo.Schedule(() => new GroundDustEffect(entityId));
            character.knockedAndThrownVelocityX >>= 1;
            item.status5.SetFlag(ObjectStatus5.b2_MoveEnded, true);
            item.velocity2.y = 0;
            item.velocity3.y = -1;
            subItem.SetAnimation(AnimationId.i16_LyingDown);
            item.velocity.y = -114688;
            EnemyKnockOutController.CheckRandomizerMode(ref frameInfo.EditableGameState, ref subItem);
        }
    }

    /// <summary>
    /// Laser projectile step. It runs the hit test first, then counts down custom_52, frees the
    /// slot when the count hits 0 or the laser leaves the screen, and otherwise moves it and frees
    /// it on a wall collision.
    /// </summary>
    public class ParticleLaserController_1E050 : IEnemyMoveController
    {
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            var gameController = frameInfo.Controller;
            ref var game = ref frameInfo.EditableGameState;
            ref var item = ref enemy.characterModel.itemModel;

            gameController.CheckProjectileHit_4B92(frameInfo, ref item);

            item.velocity2.x = item.velocity.x;
            bool hitWall;
            // With the 60 set by the shooter, the slot is freed on the 60th update, after that
            // frame's hit test has already run.
            var remainingLifetime = item.custom_52 - 1;
            item.custom_52 = remainingLifetime;

            if (remainingLifetime == 0 || ParticleStandingController_1D812.IsOffscreen_10F3E(frameInfo, ref enemy, controller))
            {
                ClearObject(ref item);
                return;
            }

            bool otherCollision;
            EnemyController.UpdateItemPositionAndCheckWorldCollisions(ref game, ref item, out otherCollision, out hitWall, -1);
            if (hitWall)
            {
                ClearObject(ref item);
            }
        }

        /// <summary>
        /// Frees the item slot with the same three writes the spike probe uses to release its
        /// borrowed slot.
        /// </summary>
        private void ClearObject(ref ItemModel item)
        {
            item.subItemModel.objectMode = 0;
            item.status1 = default;
            item.subItemModel.ignoreRendering = false;
        }
    }

    /// <summary>
    /// Round spike attack. Each frame it steps an angle index through 0–35 and grows or shrinks a
    /// radius held in modeTimer. It then places four chained spikes along the vector read from
    /// byte_1E646 at that index and 9 entries further on, scaled by the radius.
    /// </summary>
    public class ParticleRoundSpikeController_1E230 : IEnemyMoveController
    {
        /// <summary>
        /// The table has 46 entries (indices 0–45); the highest index read is 35 + 9 = 44.
        /// </summary>
        public static int[] byte_1E646 =
        {
            0, 10, 21, 32, 40, 49, 55, 60, 62, 64, 62, 60, 55, 49, 40, 32, 21, 10, 0, -10, -21, -32, -40, -49, -55, -60,
            -62, -64, -62, -60, -55, -49, -40, -32, -21, -10, 0, 10, 21, 32, 40, 49, 55, 60, 62, 0
        };

        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            var gameController = frameInfo.Controller;
            ref var game = ref frameInfo.EditableGameState;
            ref var character = ref enemy.characterModel;
            ref var item = ref character.itemModel;
            ref var subItem = ref item.subItemModel;

            if (controller.CheckHitsAndGrabs(frameInfo, ref character))
            {
                return;
            }

            ParticleForwardSpikeController_1E08A.sub_1E33E(frameInfo, ref enemy, controller);
            // The index steps +1 when facing right and -1 when facing left, wrapping around: 35 +
            // 1 becomes 0, and 0 - 1 becomes 35.
            enemy.movingDinrection += subItem.IsFacingRight ? 1 : -1;
            if (enemy.movingDinrection < 0)
            {
                enemy.movingDinrection += 36;
            }
            else if (enemy.movingDinrection >= 36)
            {
                enemy.movingDinrection -= 36;
            }

            var d7 = 24;
            if (enemy.mode != 0)
            {
                d7 = -d7;
            }

            // The radius grows by 24 per frame while mode is 0 and shrinks by 24 afterwards.
            // Reaching 1784 bumps mode and clamps the radius to 1760; from there, 67 shrinking
            // frames take it below 160, which ends the attack.
            enemy.modeTimer += d7;
            if (enemy.modeTimer > 1760)
            {
                enemy.mode++;
                enemy.modeTimer = 1760;
            }
            else if (enemy.modeTimer < 160)
            {
                gameController.ClearReferencedItems_570A(ref game, ref subItem);
                ParticleController_1E540.loc_1E034(ref enemy);
                return;
            }

            d7 = enemy.movingDinrection;
            var d0 = byte_1E646[d7];
            var d2 = byte_1E646[d7 + 9];
            d7 = enemy.modeTimer;
            // The vertical part is table × radius / 2048 and the horizontal part table × radius /
            // 1024, both in whole pixels and then moved to 16.16. At radius 1760 a table entry of
            // 64 gives 55 px vertically and 110 px horizontally.
            d0 *= d7;
            d2 *= d7;
            d0 >>= 6;
            d2 >>= 6;
            d0 >>= 5;
            d2 >>= 4;
            d0 <<= 16;
            d2 <<= 16;
            // 720896 is 11 px in 16.16, a forward shift of the circle's centre that is mirrored
            // when the enemy faces left.
            d7 = 720896;
            if (!subItem.IsFacingRight)
            {
                d7 = -d7;
            }

            var offsetD0 = d0;
            var offsetD2 = d2;
            // The other three spikes sit at 1/4, 2/4 and 3/4 of the full offset; for 55 px these
            // are 13.75, 27.5 and 41.25 px.
            offsetD0 >>= 2;
            offsetD2 >>= 2;

            var d30 = offsetD0;
            var d32 = offsetD2;
            var spikeItemId = subItem.referencedObjectId;
            UpdateSpikePos_1E324(ref game, ref item, d7, d0, d2, spikeItemId);
            d0 = offsetD0;
            d2 = offsetD2;
            game.ActOnSubItem(spikeItemId, (ref GameModel _, ref SubItemModel subItem2) =>
            {
                spikeItemId = subItem2.referencedObjectId;
            });
            UpdateSpikePos_1E324(ref game, ref item, d7, d0, d2, spikeItemId);
            offsetD0 += d30;
            offsetD2 += d32;

            d0 = offsetD0;
            d2 = offsetD2;
            game.ActOnSubItem(spikeItemId, (ref GameModel _, ref SubItemModel subItem2) =>
            {
                spikeItemId = subItem2.referencedObjectId;
            });
            UpdateSpikePos_1E324(ref game, ref item, d7, d0, d2, spikeItemId);
            offsetD0 += d30;
            offsetD2 += d32;

            d0 = offsetD0;
            d2 = offsetD2;
            game.ActOnSubItem(spikeItemId, (ref GameModel _, ref SubItemModel subItem2) =>
            {
                spikeItemId = subItem2.referencedObjectId;
            });
            UpdateSpikePos_1E324(ref game, ref item, d7, d0, d2, spikeItemId);
        }

        /// <summary>
        /// Parameter d0 is the 11 px facing shift, d1 the vertical offset and d2 the horizontal
        /// offset. The spike is placed at the enemy position plus d2 and the facing shift, and 68
        /// px (4456448) is subtracted from y.
        /// </summary>
        private static void UpdateSpikePos_1E324(ref GameModel game, ref ItemModel item, int d0, int d1,
            int d2, int spikeItemId)
        {
            d2 += d0;
            d1 -= 4456448;
            d2 += item.position.x;
            d1 += item.position.y;
            game.ActOnSubItem(spikeItemId, (ref GameModel _, ref SubItemModel subItem) =>
            {
                subItem.screenPosition.x = d2;
                subItem.screenPosition.y = d1;
            });
        }
    }

    /// <summary>
    /// Laser attack. Only on the animation frame whose progress is 39 does it fill a free slot with
    /// an EnemyLaserProjectile 16x2x8 item moving 16 px per frame forward and 0.25 px per frame
    /// downward, with a 60-frame lifetime and damage 20, then play SE30. On every frame that
    /// reaches the end, the enemy returns to standing once the animation is over.
    /// </summary>
    public class ParticleShootLaserController_1DF60 : IEnemyMoveController
    {
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            var gameController = frameInfo.Controller;
            ref var game = ref frameInfo.EditableGameState;
            ref var character = ref enemy.characterModel;
            ref var item = ref character.itemModel;
            ref var subItem = ref item.subItemModel;

            if (controller.CheckHitsAndGrabs(frameInfo, ref character))
            {
                return;
            }

            if (subItem.currentAnimationFrameProgress != 39)
            {
                loc_1DF7C(ref enemy);
                return;
            }

            // Returning here also skips the animation-end check for this frame.
            if (ParticleForwardSpikeController_1E08A.CheckDeliberateGlitchWithImprovements(ref game, gameController))
            {
                return;
            }

            var freeSlotIndex = gameController.GetFreeItemSlot_10F6C(ref game);
            if (freeSlotIndex < 0)
            {
                loc_1DF7C(ref enemy);
                return;
            }

            // Pack and entity type are written before CopyPosition_10FC8 runs, and the rest of the
            // item is configured after it.
            game.ActOnItem(freeSlotIndex, static (ref GameModel _, ref ItemModel item2) =>
            {
                ref var subItem2 = ref item2.subItemModel;
                subItem2.pack = ContentPacks.OriginalPackHash;
                subItem2.entityType = EntityTypes.EnemyLaserProjectile;
            });

            // The offset is -21 px in x and -54 px in y, in 16.16.
            controller.CopyPosition_10FC8(ref game, ref item, freeSlotIndex, new IntVector2Model(-1376256, -3538944));
            var isFacingRight = subItem.IsFacingRight;
            var objectIndex = subItem.objectIndex;
            game.ActOnItem(freeSlotIndex, (ref GameModel _, ref ItemModel item2) =>
            {
                ref var subItem = ref item2.subItemModel;
                item2.status4.SetFlag(ObjectStatus4.b1_EffectPlayersOnly, true);
                subItem.SetAnimation(32, isFacingRight);
                subItem.objectMode = 32;
                item2.CollisionBox = new BoundingBox { rect = new IntRect2Model { width = 16, height = 2 }, depth = 8 };
                item2.customDamage_28 = 20;
                // -1048576 is -16 px per frame in 16.16; it is negated for a right-facing shooter.
                item2.velocity.x = -1048576;
                item2.velocity.y = 16384;
                if (isFacingRight)
                {
                    item2.velocity.x = -item2.velocity.x;
                }

                // Whatever velocity3.x holds after the copy is folded into both position.x and
                // screenPosition.x and then zeroed, so the laser starts with no horizontal offset.
                item2.position.x += item2.velocity3.x;
                subItem.screenPosition.x += item2.velocity3.x;
                item2.velocity3.x = 0;
                item2.custom_52 = 60;
                // heldItemId records the shooting enemy as the owner of the laser.
                item2.heldItemId = objectIndex;
            });

            var enemyId = subItem.objectIndex;
            frameInfo.Schedule(() => new AudioEffect(enemyId, ContentPacks.OriginalPackHash, "SE30", AudioEffect.Channel.sfx,
                false));
            loc_1DF7C(ref enemy);
        }

        private void loc_1DF7C(ref EnemyModel enemy)
        {
            if (enemy.characterModel.itemModel.subItemModel.IsAnimationOver())
            {
                ParticleController_1E540.loc_1E034(ref enemy);
            }
        }
    }
}
