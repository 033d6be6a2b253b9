/*
 * Resolves per-frame combat contact between characters in a 16.16 fixed-point world, where each
 * `>> 16` turns a position into whole pixels. It covers melee hitboxes against characters and
 * breakable obstacles, grabs, thrown bodies, item pickups, and the damage, life loss and knockback
 * that follow. The attack checks write b2_IsBeingHit or b4_IsBeingGrabbed, damageTaken and
 * attackerCharacterId onto the victim. CheckBeingHit and CheckGrab later consume those flags to
 * choose the victim's animation and object mode. Attacker and victim stay linked through
 * attackedCharacterId, attackerCharacterId and a three-slot history of earlier targets. Audio,
 * hit, quake and HUD effects and achievements are queued through frameInfo.Schedule and
 * ScheduleTrigger as lambdas over locals copied first, because C# lambdas cannot capture ref or in
 * parameters.
 */
namespace Sor2NewEra.Gameplay {
    using Sor2NewEra.RomExtract;
    using UnityEngine;
    using Achievement = AchievementsService.Achievement;

    public abstract partial class CharacterController {
        /// <summary>
        /// Each concrete controller supplies the movement step. The two-argument overload near the
        /// end of this class calls it and discards both out flags, which it names wasPushed and
        /// wasStopped.
        /// </summary>
        internal abstract void UpdatePositionAndCheckWorldCollisions(ref GameModel game, ref CharacterModel character, out bool bool_d3, out bool bool_d5);

        /// <summary> returns true if any of the hit or grab checkers return true </summary>
        public bool CheckHitsAndGrabs(IUpdateFrameControllableInfo frameInfo, ref CharacterModel character) {
            if (CheckBeingHit(frameInfo, ref character)) {
                return true;
            }
            if (CheckGrab(frameInfo, ref character)) {
                return true;
            }
            return false;
        }

        /// <summary> returns true if any of the hit or grab checkers return true </summary>
        public bool CheckGrabsAndHits(IUpdateFrameControllableInfo frameInfo, ref CharacterModel character) {
            if (CheckGrab(frameInfo, ref character)) {
                return true;
            }
            if (CheckBeingHit(frameInfo, ref character)) {
                return true;
            }
            return false;
        }

        /// <summary> Checks if the entity is being hit during current frame and updates the internal state to already represent being hit </summary>
        /// <returns> Returns true if entity was being hit </returns>
        internal bool CheckBeingHit(IUpdateFrameControllableInfo frameInfo, ref CharacterModel character) {
            ref GameModel game = ref frameInfo.EditableGameState;
            ref ItemModel item = ref character.itemModel;
            ref SubItemModel subItem = ref item.subItemModel;
            // Facing is read before anything changes so that the keepDirectionOnHit option at the
            // end can restore it.
            bool isFacingRight = subItem.IsFacingRight;
            // This is a snapshot taken before b2 and b5 are cleared just below. The knocked-down
            // and being-grabbed tests that follow read the pre-clear values, while the
            // grab-animation decision reads item.status1 live.
            ObjectStatus1 status1 = item.status1;
            if (!status1.HasFlag(ObjectStatus1.b2_IsBeingHit)) {
                return false;
            }

            frameInfo.Controller.ClearReferencedItems_570A(ref game, ref subItem);

            // The AND keeps only the blocking bit of status5 and drops every other bit. The
            // surviving bit decides, a few lines down, whether the hit is absorbed.
            item.status5 &= ObjectStatus5.b0_IsBlocking;

            FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b2_IsBeingHit, false);
            FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b5_IsGrabbing, false);
            subItem.currentAnimationId = -1;

            // build the kdkdKey
            int kdkdDirectionKey = (int) status1;
            // Only the lowest bit of the captured status1 survives, giving a direction key of 0 or
            // 1. The branches below OR an animation base onto it.
            kdkdDirectionKey &= 1;

            // A blocking character returns true with its hit flags already cleared, but health,
            // lives and animation stay untouched.
            if (item.status5.HasFlag(ObjectStatus5.b0_IsBlocking)) {
                return true;
            }

            // damageTaken was written by the attacker's hit check
            // (CheckCharacterHittingOtherCharacter or CheckThrownKnockingOtherCharacters). Health
            // may go negative here before LoseLife clamps or refills it.
            character.health -= character.damageTaken;
            // The && short-circuits, so LoseLife runs only when health reached zero or below.
            // isDead is true only when LoseLife reports a real death, not a spent spare life.
            bool isDead = character.health <= 0 && LoseLife(frameInfo, ref character, kdkdDirectionKey);
            // Runs for every unblocked hit, fatal or not, and reports the attacker's id along with
            // the new health.
            UpdateVisualHealth(frameInfo, in character, character.attackerCharacterId, true, false);
            // Only enemy controllers feed the combo counter, and they do so before the death
            // early-out, so killing blows count too.
            if (this is EnemyController) {
                (this as EnemyController).CheckComboAchievement(frameInfo, ref character, 1);
            }
            if (isDead) {
                return true;
            }

            // This branch handles a knockdown, which fully releases any grab, launches the body
            // and drops the weapon.
            if (status1.HasFlag(ObjectStatus1.b6_IsKnockedDown)) {
                //Should act on grabbed first in case of a lethal damage received while being grabbed
                if (status1.HasFlag(ObjectStatus1.b4_IsBeingGrabbed)) {
                    FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b4_IsBeingGrabbed, false);
                    // The grabber is looked up by the victim's attackerCharacterId, so both sides
                    // of the grab are released together.
                    game.ActOnItem(character.attackerCharacterId, (ref GameModel gameState, ref ItemModel otherItem) => {
                        FlagUtilities.SetFlag(ref otherItem.status1, ObjectStatus1.b5_IsGrabbing, false);
                    });
                }
                // OR-ing 20 onto the 0 or 1 direction key gives animation 20 or 21.
                kdkdDirectionKey |= 20;
                subItem.nextAnimationId = kdkdDirectionKey;
                FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b6_IsKnockedDown, false);
                FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b7_Vulnerable, false);
                // status5 is zeroed outright here, unlike the single-bit mask used for a plain
                // hit.
                item.status5 = 0;
                subItem.objectMode = (int) SuleObjectMode.b0A_Flying;
                // These launch values feed OnKnockoutMoveEnded. That method adds velocity.y to the
                // height every step and then adds 0x4000 to velocity.y. Starting from -343040, it
                // takes 21 steps (343040 / 16384 ≈ 20.9) before velocity.y is no longer negative.
                character.knockedAndThrownVelocityX = 2;
                item.velocity.y = -343040;
                DisposeWeapon(ref game, ref character);
                return true;
            }

            // Plain hit stun: the key becomes 16 or 17, and it is raised by 2 to 18 or 19 unless
            // the being-grab-attacked animation is kept.
            kdkdDirectionKey |= 16;
            bool useBeingGrabAttackedAnimation = item.status1.HasFlag(ObjectStatus1.b4_IsBeingGrabbed);
            if (useBeingGrabAttackedAnimation) {
                // The grab-attacked animation is kept only when the attacker's CodeId is non-zero
                // or its current attack is not a static grab attack. If the attacker id is not
                // found, the lambda never runs and the flag stays as read.
                game.ActOnCharacter(character.attackerCharacterId, (ref GameModel gameState, ref CharacterModel attacker) => {
                    useBeingGrabAttackedAnimation &= attacker.itemModel.subItemModel.CodeId != 0 || !attacker.isStaticGrabAttack;
                });
            }
            if (!useBeingGrabAttackedAnimation) {
                kdkdDirectionKey += 2;
            }
            subItem.nextAnimationId = kdkdDirectionKey;
            subItem.objectMode = (int) SuleObjectMode.b04_BeingHitDown;
            // Facing is restored only for the ordinary hit-stun animation, and only when the
            // session option asks for it.
            if (!useBeingGrabAttackedAnimation && GameSessionConfiguration.data.keepDirectionOnHit) {
                subItem.IsFacingRight = isFacingRight;
            }

            return true;
        }

        /// <summary>
        /// Drops the held weapon, if any, by detaching it and sending it off in a small arc.
        /// Calling it when no weapon is held only clears the flag, so it is harmless to call
        /// repeatedly.
        /// </summary>
        internal static void DisposeWeapon(ref GameModel game, ref CharacterModel character) {
            ref ItemModel item = ref character.itemModel;
            // The flag is read before it is cleared, so the launch below runs at most once per
            // held weapon.
            bool hadWeapon = item.status4.HasFlag(ObjectStatus4.b0_HasWeapon);
            FlagUtilities.SetFlag(ref item.status4, ObjectStatus4.b0_HasWeapon, false);
            if (!hadWeapon) return;
            // Facing is copied into a local because the ref parameter cannot be captured by the
            // lambda. The lambda parameter named item shadows the holder's item inside the
            // callback.
            bool isFacingRight = item.subItemModel.IsFacingRight;
            game.ActOnItem(item.heldItemId, (ref GameModel gameState, ref ItemModel item) => {
                ref SubItemModel subItem = ref item.subItemModel;
                subItem.ignoreRendering = false;
                FlagUtilities.SetFlag(ref item.status4, ObjectStatus4.b0_HasWeapon, false);
                subItem.objectMode = (int) SuleObjectMode.b04_BeingHitDown;
                // In 16.16, -196608 is three pixels per step upward and 65536 is one pixel per
                // step sideways. The horizontal sign is flipped when the holder faces right, so
                // the weapon flies away from the facing direction.
                item.velocity.y = -196608;
                subItem.nextAnimationId = (int) AnimationId.i14_BeingFrontHitKnockedDown;
                item.velocity.x = 65536;
                if (isFacingRight) {
                    item.velocity.x = -item.velocity.x;
                }
                subItem.IsFacingRight = false;
            });
        }

        /// <summary>
        /// Convenience overload that derives the direction bit from the character's current facing:
        /// 1 when facing right, 0 otherwise.
        /// </summary>
        public bool LoseLife(IUpdateFrameControllableInfo frameInfo, ref CharacterModel character) {
            return LoseLife(frameInfo, ref character, character.itemModel.subItemModel.IsFacingRight ? 1 : 0);
        }

        /// <summary>
        /// Returns true when the character dies. That happens for every player-type entity and for
        /// anything with no spare lives. Otherwise one life is spent, health is refilled and false
        /// is returned. d1 must be 0 or 1, because it is OR-ed into the knockdown animation id.
        /// </summary>
        public bool LoseLife(IUpdateFrameControllableInfo frameInfo, ref CharacterModel character, int d1) {
            ref GameModel game = ref frameInfo.EditableGameState;
            ref ItemModel item = ref character.itemModel;
            ref SubItemModel subItem = ref item.subItemModel;

            // Players always take the death path here, whatever their lives field holds. Only
            // other entities with lives left use the spare-life refill below.
            if (GameModel.IsPlayer(subItem.entityType) || character.lives == 0) {
                // Clearing every status1 bit also removes b7_Vulnerable, so the dying body cannot
                // be hit again on later frames.
                item.status1 = 0;
                character.knockedAndThrownVelocityX = 3;
                item.velocity.y = -343040;
                subItem.nextAnimationId = d1 | (int) AnimationId.i14_BeingFrontHitKnockedDown;
                subItem.objectMode = (int) SuleObjectMode.b06_BeingDeadMode;
                DisposeWeapon(ref game, ref character);
                // Health is clamped to exactly 0, even when damage pushed it negative.
                character.health = 0;
                return true;
            }

            // The refill is additive. Health of -6 becomes 98, and the maximum is reset to 104 in
            // case it had been changed.
            character.lives--;
            CharacterController.UpdateVisualLives(frameInfo, in character);

            character.health += 104;
            character.MaximumHealth = 104;

            return false;
        }

        /// <summary>
        /// Runs one attack hitbox against every player and/or enemy. A null hitbox means no active
        /// attack frame, and the method returns false. It returns true when at least one victim was
        /// hit, after applying hit pause to the attacker and setting b1_IsHittingSomeone.
        /// </summary>
        private bool CheckHittingCharacters(IUpdateFrameControllableInfo frameInfo, ref CharacterModel character, HitboxData hitboxData, bool checkPlayers = true, bool checkEnemies = true) {
            if (hitboxData == null) {
                return false;
            }
            ref GameModel game = ref frameInfo.EditableGameState;
            ref ItemModel item = ref character.itemModel;
            ref SubItemModel subItem = ref item.subItemModel;
            int entityId = subItem.objectIndex;
            // d4 is shared by every victim callback through the ref parameter. Each successful hit
            // overwrites it, so the attacker's pause comes from the last victim hit, not a sum.
            int d4 = 0;

            if (checkPlayers) {
                // The attacker is passed through Iterate as ch because the ref parameter cannot be
                // captured. Returning true from the callback continues the iteration.
                game.players.Iterate(ref game, ref character, (ref GameModel g, ref CharacterModel ch, ref CharacterModel otherCharacter) => {
                    CheckCharacterHittingOtherCharacter(frameInfo, ref ch, ref otherCharacter, hitboxData, ref d4);
                    return true;
                }, false);
            }
            if (checkEnemies) {
                // Masking with -2 clears bit 0, so both facings of one move compare equal. For
                // example, 71 and 70 both give 70.
                int nextPlayerAnimation = subItem.nextAnimationId & -2;
                int numNewEnemiesHit = 0;
                game.enemies.Iterate(ref game, ref character, (ref GameModel g, ref CharacterModel attacker, ref CharacterModel victim) => {
                    // The victim's attacker id and blocking state are read before the hit check,
                    // because a successful hit overwrites both.
                    int previousAttackerId = victim.attackerCharacterId;
                    var kdkdDirectionKey = victim.itemModel.subItemModel.currentAnimationId & -2;
                    // A victim counts as already blocking if its current animation, with bit 0
                    // cleared, is 18, or if its blocking flag is set.
                    bool wasBlocking = kdkdDirectionKey == 18 || victim.itemModel.status5.HasFlag(ObjectStatus5.b0_IsBlocking);
                    if (CheckCharacterHittingOtherCharacter(frameInfo, ref attacker, ref victim, hitboxData, ref d4)) {
                        // The crowd counter skips a victim that was already blocking this same
                        // attacker, so repeated contact with one blocker is not counted as a new
                        // enemy.
                        if (!wasBlocking || previousAttackerId != entityId) {
                            ++numNewEnemiesHit;
                            if (nextPlayerAnimation == 70 || nextPlayerAnimation == 74) {
                                frameInfo.ScheduleTrigger(() => {
                                    return new AchievementTrigger(Achievement.CrowdControl);
                                });
                            }
                        }
                        // Fires only when this hit will empty a victim with no spare lives, judged
                        // before CheckBeingHit applies the damage.
                        if (nextPlayerAnimation == 98 && victim.lives == 0 && victim.damageTaken >= victim.health) {
                            frameInfo.ScheduleTrigger(() => {
                                return new AchievementTrigger(Achievement.Knockout);
                            });
                        }
                    }
                    return true;
                }, false);

                // Check 5 enemies hit
                if (numNewEnemiesHit >= 5 && subItem.CodeId == 0 && nextPlayerAnimation == 82) {
                    frameInfo.ScheduleTrigger(() => {
                        return new AchievementTrigger(Achievement.EverybodyIn);
                    });
                }
                // Any new enemy hit (re)triggers Handshake. A check with none resets it, so the
                // achievement tracking depends on consecutive hitting checks.
                if (numNewEnemiesHit > 0) {
                    frameInfo.ScheduleTrigger(() => {
                        return new AchievementTrigger(Achievement.Handshake);
                    });

                    // Check hit with back punch/kick
                    if ((nextPlayerAnimation == 54 || nextPlayerAnimation == 56)
                        && ((item.velocity.x < 0 && subItem.IsFacingRight)
                        || (item.velocity.x > 0 && !subItem.IsFacingRight))
                    ) {
                        frameInfo.ScheduleTrigger(() => {
                            return new AchievementTrigger(Achievement.BackwardHit);
                        });
                    }
                } else {
                    frameInfo.ScheduleTrigger(() => {
                        return new AchievementResetTrigger(Achievement.Handshake);
                    });
                }
            }

            if (d4 != 0) {
                // The attacker freezes for the same number of frames as the last victim.
                // customHitPauseDelayFrames accumulates, while hitPauseTimer is overwritten.
                item.customHitPauseDelayFrames += d4;
                item.hitPauseTimer = (byte) d4;
                FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b1_IsHittingSomeone, true);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Tests one attacker hitbox against one victim and applies the hit when it lands. That
        /// means setting b2_IsBeingHit, damage, hit pause, effects, score and the attacker–victim
        /// links. d4 receives the hit-pause frame count. Reject tests run in order: knocked-down
        /// protection, self, invincibility, vulnerability, lane, horizontal and vertical overlap,
        /// then repeat-hit guards.
        /// </summary>
        private bool CheckCharacterHittingOtherCharacter(IUpdateFrameControllableInfo frameInfo, ref CharacterModel character, ref CharacterModel otherCharacter, HitboxData hitboxData, ref int d4) {
            ref ItemModel item = ref character.itemModel;
            ref SubItemModel subItem = ref item.subItemModel;
            ref ItemModel otherItem = ref otherCharacter.itemModel;
            ref SubItemModel otherSubItem = ref otherItem.subItemModel;

            // Do not dispose easier to catch gang enemies during knocked moves
            if (GameSessionConfiguration.data.hasImprovements && otherItem.status1.HasFlag(ObjectStatus1.b6_IsKnockedDown) && otherCharacter.damageTaken > hitboxData.damage) {
                return false;
            }
            if (subItem.objectIndex == otherSubItem.objectIndex) {
                return false;
            }
            // Invincible, non-vulnerable and out-of-lane victims are rejected before any status
            // bit is touched.
            if (otherItem.invincibilityTimer > 0 || !otherItem.status1.HasFlag(ObjectStatus1.b7_Vulnerable) || !AreInSameLine(in item, otherItem.position.y, otherItem.CollisionBox.depth)) {
                return false;
            }
            // The hitbox spans [x, x + width] when facing right and [x - width, x] when facing
            // left. A negative width mirrors it, swapping the starting offset and toggling the
            // hit-side flag.
            int hitBoxModelWidth = hitboxData.hitBox.width;
            int xPixelOffset = 0;
            ObjectStatus1 newOtherStatus1 = otherItem.status1;
            if (subItem.IsFacingRight) {
                // Facing right, the hit-side flag equals hitBackwards. Facing left, it is the
                // opposite. A negative width then toggles it once more.
                FlagUtilities.SetFlag(ref newOtherStatus1, ObjectStatus1.b0_WasHitFromRight, hitboxData.hitBackwards);
                xPixelOffset = hitBoxModelWidth;
                if (hitBoxModelWidth < 0) {
                    hitBoxModelWidth = -hitBoxModelWidth;
                    xPixelOffset = 0;
                    FlagUtilities.ToggleFlag(ref newOtherStatus1, ObjectStatus1.b0_WasHitFromRight);
                }
            } else {
                FlagUtilities.SetFlag(ref newOtherStatus1, ObjectStatus1.b0_WasHitFromRight, !hitboxData.hitBackwards);
                xPixelOffset = 0;
                if (hitBoxModelWidth < 0) {
                    hitBoxModelWidth = -hitBoxModelWidth;
                    xPixelOffset = hitBoxModelWidth;
                    FlagUtilities.ToggleFlag(ref newOtherStatus1, ObjectStatus1.b0_WasHitFromRight);
                }
            }
            // Halving the animation id drops the direction bit, so 82 and 83 both give 41.
            int nextPlayerAnimationHalf = subItem.nextAnimationId >> 1;
            // hack to allow using a single hitbox for both directions
            if ((subItem.CodeId == 0 && nextPlayerAnimationHalf == 41) || (subItem.CodeId == 3 && nextPlayerAnimationHalf == 25)) {
                FlagUtilities.ToggleFlag(ref newOtherStatus1, ObjectStatus1.b0_WasHitFromRight);
            }
            // The offset is measured from the victim box's left edge (victim x minus half-width
            // w). A hit needs 0 <= offset < 2w + hitbox width. For example: attacker at 100 facing
            // right with width 20 gives 120; victim at 110 with w 10 has its left edge at 100; the
            // offset is 20, which is inside [0, 40), so the hit lands.
            xPixelOffset += subItem.screenPosition.x >> 16;
            int otherScreenX = otherSubItem.screenPosition.x >> 16;
            int collisionBoxModelWidth = otherItem.CollisionBox.rect.width;
            otherScreenX -= collisionBoxModelWidth;
            xPixelOffset -= otherScreenX;
            if (xPixelOffset < 0) {
                return false;
            }
            collisionBoxModelWidth *= 2;
            collisionBoxModelWidth += hitBoxModelWidth;
            if (xPixelOffset >= collisionBoxModelWidth) {
                return false;
            }
            // The vertical reference is the hitbox top, meaning the attacker's screen y minus the
            // hitbox height.
            int yPixelOffset = subItem.screenPosition.y >> 16;
            yPixelOffset -= hitboxData.hitBox.height;
            // The lower bound row uses the attacker's own ground row plus the victim's vertical
            // offset, velocity3.y.
            int otherY = item.position.y >> 16;
            otherY += otherItem.velocity3.y >> 16;
            int yPixelOffsetMax = otherY;
            if (otherItem.velocity3.y != 0) {
                // otherScreenX is reused here to hold half the victim box height. For an airborne
                // victim, the hitbox top must clear the reference row by that much.
                otherScreenX = otherItem.CollisionBox.rect.height >> 1;
                yPixelOffsetMax -= otherScreenX;
            }
            if (yPixelOffset > yPixelOffsetMax) {
                return false;
            }
            // The hitbox top must also lie no higher than one full victim box height above the
            // reference row.
            otherY -= otherItem.CollisionBox.rect.height;
            if (yPixelOffset < otherY) {
                return false;
            }
            // The hit-side bits are stored once overlap is confirmed, before the repeat-hit
            // guards. A rejected repeat still updates the victim's hit direction.
            otherItem.status1 = newOtherStatus1;
            // This limits the same attacker–victim pair to one hit per attack, while
            // b1_IsHittingSomeone is still set from an earlier hit.
            if ((character.attackedCharacterId == otherSubItem.objectIndex || otherCharacter.attackerCharacterId == subItem.objectIndex)
                && item.status1.HasFlag(ObjectStatus1.b1_IsHittingSomeone)
                ) {
                return false;
            }
            // With improvements on, an attacker already mid-hit cannot hit a player that appears
            // in its last three targets.
            if (GameSessionConfiguration.data.hasImprovements && item.status1.HasFlag(ObjectStatus1.b1_IsHittingSomeone) && GameModel.IsPlayer(otherSubItem.objectIndex)) {
                if (character.previousAttackedCharacterId_1 == otherSubItem.objectIndex
                    || character.previousAttackedCharacterId_2 == otherSubItem.objectIndex
                    || character.previousAttackedCharacterId_3 == otherSubItem.objectIndex
                ) {
                    return false;
                }
            }
            FlagUtilities.SetFlag(ref otherItem.status1, ObjectStatus1.b2_IsBeingHit, true);
            int num = hitboxData.damage;
            // Player-on-player damage is quartered, so 16 becomes 4. The reduced value drives the
            // hit pause, damage and score, while the effect size below uses the raw hitbox damage.
            if (GameModel.IsPlayer(subItem.objectIndex) && GameModel.IsPlayer(otherSubItem.objectIndex)) {
                num = num >> 2;
            }

            // Hit pause is damage / 4 + 4, capped at 8. Damage 12 gives 3 + 4 = 7 frames; damage
            // 20 gives 9, which is capped to 8.
            d4 = num;
            d4 = d4 >> 2;
            d4 = d4 + 4;
            if (d4 > 8) {
                d4 = 8;
            }
            // The victim pause is skipped only when improvements are on, the victim is blocking,
            // and its recorded attacker is someone else.
            if (!GameSessionConfiguration.data.hasImprovements || !otherItem.status5.HasFlag(ObjectStatus5.b0_IsBlocking) || otherCharacter.attackerCharacterId == subItem.objectIndex) {
                otherItem.customHitPauseDelayFrames += d4;
                otherItem.hitPauseTimer = (byte) d4;
            }
            FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b3_IsAttacking, true);
            if (hitboxData.knockDown) {
                FlagUtilities.SetFlag(ref otherItem.status1, ObjectStatus1.b6_IsKnockedDown, true);
            }
            otherCharacter.damageTaken = num;
            int characterIndex = subItem.objectIndex;
            int hitDirectionSign = subItem.IsFacingRight ? 1 : -1;
            frameInfo.Schedule(() => {
                // Raw hitbox damage of 8 or more picks the big effect. The x extent is mirrored by
                // facing.
                int hitEffectType = (hitboxData.damage >= 8) ? (int) HitEffect.EffectType.big : (int) HitEffect.EffectType.small;
                return new HitEffect(
                    (HitEffect.EffectType)hitEffectType,
                    characterIndex,
                    new Vector2((float) (hitboxData.hitBox.width * hitDirectionSign), (float) hitboxData.hitBox.height)
                );
            });
            // A blocked hit always plays "SE10" on the sfx channel. Otherwise sound ids of 32 and
            // up map to "SE" + (id - 32), capped at 0x31, on sfx, while lower ids play bare on the
            // voice channel. For example, 40 becomes "SE8" and 10 stays "10".
            int soundId = 10;
            string audioPrefix = "SE";
            if (!otherItem.status5.HasFlag(ObjectStatus5.b0_IsBlocking)) {
                soundId = hitboxData.soundId;
                if (soundId >= 32) {
                    soundId -= 32;
                    // Is missing these sounds
                    soundId = Mathf.Min(soundId, 0x31);
                } else {
                    audioPrefix = "";
                }
            }
            int playerEntityId = subItem.objectIndex;
            frameInfo.Schedule(() => {
                return new AudioEffect(playerEntityId, ContentPacks.OriginalPackHash, audioPrefix + soundId, audioPrefix.Length == 0 ? AudioEffect.Channel.voice : AudioEffect.Channel.sfx, false);
            });
            // Score comes from the possibly reduced damage value.
            AddScoreBasedOnDamage(frameInfo, ref character, num);
            // The three-slot history shifts down, and the current target moves into slot 1 before
            // the new target is assigned.
            character.previousAttackedCharacterId_3 = character.previousAttackedCharacterId_2;
            character.previousAttackedCharacterId_2 = character.previousAttackedCharacterId_1;
            character.previousAttackedCharacterId_1 = character.attackedCharacterId;
            // HACK: otherwise the wrong character is affected if something else than a grabbed character has disappeared before getting damaged
            bool isCurrentAttackedEnemyGrabbed = false;
            // The new victim replaces attackedCharacterId unless the attacker is grabbing a
            // different character that still carries b4_IsBeingGrabbed. In that case the grabbed
            // target id is kept.
            if (GameSessionConfiguration.data.hasImprovements && character.attackedCharacterId != -1 && character.attackedCharacterId != otherSubItem.objectIndex) {
                isCurrentAttackedEnemyGrabbed = item.status1.HasFlag(ObjectStatus1.b5_IsGrabbing);
                frameInfo.EditableGameState.ObserveItem(character.attackedCharacterId, (in GameModel game, in ItemModel item) => {
                    isCurrentAttackedEnemyGrabbed &= item.status1.HasFlag(ObjectStatus1.b4_IsBeingGrabbed);
                });
            }
            if (!isCurrentAttackedEnemyGrabbed) {
                character.attackedCharacterId = otherSubItem.objectIndex;
            }
            // Linking: the attacker forgets its own attacker, the victim records this attacker and
            // loses its target and history, and any grab between them ends.
            character.attackerCharacterId = -1;
            otherCharacter.attackerCharacterId = subItem.objectIndex;
            otherCharacter.attackedCharacterId = -1;
            otherCharacter.previousAttackedCharacterId_1 = -1;
            otherCharacter.previousAttackedCharacterId_2 = -1;
            otherCharacter.previousAttackedCharacterId_3 = -1;
            FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b4_IsBeingGrabbed, false);
            FlagUtilities.SetFlag(ref otherItem.status1, ObjectStatus1.b5_IsGrabbing, false);
            // hack: an airborne victim is always knocked down
            if (otherItem.velocity3.y != 0) {
                FlagUtilities.SetFlag(ref otherItem.status1, ObjectStatus1.b6_IsKnockedDown, true);
            }
            // For a blocking victim the health display is refreshed here, because CheckBeingHit
            // returns early on a block without doing so.
            if (otherItem.status5.HasFlag(ObjectStatus5.b0_IsBlocking)) {
                UpdateVisualHealth(frameInfo, in character, character.attackedCharacterId, true, false);
            }
            return true;
        }
        private void AddScoreBasedOnDamage(IUpdateFrameControllableInfo frameInfo, ref CharacterModel character, int damage) {
            // Bits 2 to 5 of damage select one of 16 score ranks. Damage 20 (0b10100) masks to 20
            // and shifts to rank 5, while damage 64 or more wraps around through the mask.
            var scoreRankIndex = (damage & 0x3C) >> 2; // 0b111100
            AddScore(frameInfo, ref character, RomGuide.ScoreRanks[scoreRankIndex], true);
        }
        /// <summary>
        /// Lane test on the depth axis. It returns true when the pixel rows differ by at most the
        /// sum of both box depths, |y1 - y2| &lt;= depth1 + depth2, so argument order does not
        /// matter. With depths 4 and 4, rows 100 and 104 pass, and rows 100 and 110 fail.
        /// </summary>
        public static bool AreInSameLine(in ItemModel item1, int otherPositionY, int otherCollisionBoxDepth) {
            int a = item1.CollisionBox.depth + (item1.position.y >> 16);
            int b = item1.CollisionBox.depth;
            int c = (otherPositionY >> 16) - otherCollisionBoxDepth;
            int d = otherCollisionBoxDepth;
            a -= c;
            if (a < 0) {
                return false;
            }
            d += d;
            b += b;
            d += b;
            return a <= d;
        }

        /// <summary>
        /// Tests an attack hitbox against obstacle items and stops at the first one hit. That
        /// obstacle receives b2_IsBeingHit and a 6-frame pause. The attacker gets the same pause,
        /// b3_IsAttacking, a big hit effect and sound "2".
        /// </summary>
        internal void CheckHittingContainers(IUpdateFrameControllableInfo frameInfo, ref CharacterModel character, HitboxData hitbox) {
            if (hitbox == null) {
                return;
            }
            ref GameModel game = ref frameInfo.EditableGameState;
            ref ItemModel item = ref character.itemModel;
            ref SubItemModel subItem = ref item.subItemModel;
            int referenceY = item.position.y;
            int referenceBoxDepth = item.CollisionBox.depth;
            bool isFacingRight = subItem.IsFacingRight;
            bool hitContainer = false;
            int screenX = subItem.screenPosition.x;
            // The lambda parameter game shadows the outer local. Returning false stops the
            // iteration after the first hit.
            game.items.Iterate(ref game, (ref GameModel game, ref ItemModel checkedItem) => {
                if (!checkedItem.status4.HasFlag(ObjectStatus4.b6_IsObstacle) || !checkedItem.status1.HasFlag(ObjectStatus1.b7_Vulnerable)
                    || !AreInSameLine(in checkedItem, referenceY, referenceBoxDepth)) {
                    return true;
                }
                int a = hitbox.hitBox.width;
                ObjectStatus1 itemStatus1 = checkedItem.status1;
                int d;
                // The hit-side flag here is the reverse of the character version: facing left sets
                // it. A negative width flips both the offset and the flag.
                if (!isFacingRight) {
                    FlagUtilities.SetFlag(ref itemStatus1, ObjectStatus1.b0_WasHitFromRight, true);
                    d = 0;
                    if (a < 0) {
                        a *= -1;
                        d = a;
                        FlagUtilities.SetFlag(ref itemStatus1, ObjectStatus1.b0_WasHitFromRight, false);
                    }
                } else {
                    FlagUtilities.SetFlag(ref itemStatus1, ObjectStatus1.b0_WasHitFromRight, false);
                    d = a;
                    if (a < 0) {
                        a *= -1;
                        d = 0;
                        FlagUtilities.SetFlag(ref itemStatus1, ObjectStatus1.b0_WasHitFromRight, true);
                    }
                }
                ref SubItemModel itemSubItem = ref checkedItem.subItemModel;
                {
                    // The direction bit is stored for every obstacle that passes the lane test,
                    // even when the horizontal check below misses.
                    checkedItem.status1 = itemStatus1;
                    d += screenX >> 16;
                    int num = itemSubItem.screenPosition.x >> 16;
                    int num2 = checkedItem.CollisionBox.rect.width;
                    num -= num2;
                    // This is the same overlap rule as for characters: 0 <= offset < 2 × obstacle
                    // half-width + hitbox width.
                    d -= num;
                    if (d >= 0) {
                        num2 += num2;
                        num2 += a;
                        if (d < num2) {
                            hitContainer = true;
                            FlagUtilities.SetFlag(ref checkedItem.status1, ObjectStatus1.b2_IsBeingHit, true);
                            checkedItem.customHitPauseDelayFrames += 6;
                            checkedItem.hitPauseTimer = (byte) 6;
                            return false;
                        }
                        return true;
                    }
                    return true;
                }
            }, false);
            if (!hitContainer) {
                return;
            }
            item.customHitPauseDelayFrames += 6;
            item.hitPauseTimer = 6;
            FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b3_IsAttacking, true);
            int characterIndex = subItem.objectIndex;
            int hitDirectionSign = subItem.IsFacingRight ? 1 : -1;
            frameInfo.Schedule(() => {
                return new HitEffect(HitEffect.EffectType.big, characterIndex, new Vector2((float) (hitbox.hitBox.width * hitDirectionSign), (float) hitbox.hitBox.height));
            });
            frameInfo.Schedule(() => {
                return new AudioEffect(characterIndex, ContentPacks.OriginalPackHash, "2", AudioEffect.Channel.voice, false);
            });
        }

        /// <summary>
        /// Consumes a pending grab. A grabbed character enters the front- or back-grabbed mode. A
        /// grabbing character is handed to CheckGrabEnforcement. It returns false when neither flag
        /// is set.
        /// </summary>
        internal bool CheckGrab(IUpdateFrameControllableInfo frameInfo, ref CharacterModel character) {
            ref GameModel game = ref frameInfo.EditableGameState;
            ref ItemModel item = ref character.itemModel;
            ref SubItemModel subItem = ref item.subItemModel;
            if (item.status1.HasFlag(ObjectStatus1.b4_IsBeingGrabbed)) {
                frameInfo.Controller.ClearReferencedItems_570A(ref game, ref subItem);

                FlagUtilities.SetFlag(ref item.status5, ObjectStatus5.b0_IsBlocking, false);

                // A grabbed character drops its weapon, and blocking is switched off.
                DisposeWeapon(ref game, ref character);
                item.modeSpecificTimer = 10;
                int hurtDirectionKey = subItem.nextAnimationId;
                int nextAttackerAnimation = -1;
                // If the attacker id is not found, nextAttackerAnimation keeps -1, whose bit 0 is
                // 1.
                game.ActOnSubItem(character.attackerCharacterId, (ref GameModel gameState, ref SubItemModel attackerSubItem) => {
                    nextAttackerAnimation = attackerSubItem.nextAnimationId;
                });
                // Opposite direction bits (one facing each way) mean a front grab; matching bits
                // mean a back grab.
                int xor = hurtDirectionKey ^ nextAttackerAnimation;
                if (((int) xor & 1) == 1) {
                    subItem.SetAnimation(AnimationId.iC_BeingFrontGrabbed);
                    subItem.objectMode = (int) SuleObjectMode.b0C_IsBeingFrontGrabbed;
                }
                else {
                    subItem.SetAnimation(AnimationId.iE_BeingBackGrabbed);
                    subItem.objectMode = (int) SuleObjectMode.b0E_IsBeingBackGrabbed;
                    // With improvements on, the back-grabbed character's b2_MoveEnded is cleared.
                    if (GameSessionConfiguration.data.hasImprovements) {
                        FlagUtilities.SetFlag(ref item.status5, ObjectStatus5.b2_MoveEnded, false);
                    }
                }
                return true;
            }
            if (item.status1.HasFlag(ObjectStatus1.b5_IsGrabbing)) {
                // checks if the grab enforcement return true, returns true if so, false if not
                return CheckGrabEnforcement(frameInfo, ref character);
            }
            return false;
        }

        /// <summary>
        /// Puts the grabber into the static front or back grab, chosen the same way as in
        /// CheckGrab. It then snaps the grabber to the victim's position plus the per-character
        /// offset from logic data, which stays 0 when logic data is missing.
        /// </summary>
        internal bool CheckGrabEnforcement(IUpdateFrameControllableInfo frameInfo, ref CharacterModel character) {
            ref GameModel game = ref frameInfo.EditableGameState;
            ref ItemModel item = ref character.itemModel;
            ref SubItemModel subItem = ref item.subItemModel;
            DisposeWeapon(ref game, ref character);
            // The grabber's timer is 20, while the grabbed side gets 10 in CheckGrab.
            item.modeSpecificTimer = 20;
            int hurtKeyDir = subItem.nextAnimationId;
            int nextAnimId = -1;
            game.ActOnSubItem(character.attackedCharacterId, (ref GameModel gameState, ref SubItemModel attackedSubItem) => {
                nextAnimId = attackedSubItem.nextAnimationId;
            });
            int xor = hurtKeyDir ^ nextAnimId;
            int grappleOffsetX = 0;

            LogicData logicData = ContentPacksUtils.GetLogicData(subItem);

            if (((int) xor & 1) == 1) {
                subItem.SetAnimation(AnimationId.i8_GrabFront);
                subItem.objectMode = (int) SuleObjectMode.b1A_StaticGrabPerformFront;
                // Only a front grab resets grabComboCount.
                item.grabComboCount = 0;

                if (logicData != null) {
                    grappleOffsetX = logicData.frontGrabOffset;
                }
            }
            else {
                subItem.SetAnimation(AnimationId.iA_GrabBack);
                subItem.objectMode = (int) SuleObjectMode.b1C_StaticGrabPerformBack;

                if (logicData != null) {
                    grappleOffsetX = logicData.backGrabOffset;
                }
            }
            // Diable player being grabbed vaulting behavior to avoid imitating grabbing player movements by being in mid air (even if still not the case)
            character.isVaulting = false;
            IntVector2Model grabPosition = new IntVector2Model();
            game.ActOnItem(character.attackedCharacterId, (ref GameModel gameState, ref ItemModel attackedItem) => {
                // The victim position is converted to whole pixels, so the offset below is in
                // pixels.
                grabPosition = attackedItem.position >> 16;
            });
            // The offset is applied against facing. For example, a victim at x 200 with offset 12
            // puts a right-facing grabber at 188. The result is then shifted back to 16.16,
            // dropping any fraction.
            grabPosition.x += subItem.IsFacingRight ? -grappleOffsetX : grappleOffsetX;
            grabPosition.y += 1; // we don't want to test collision with boss only at grab start
            item.position = grabPosition << 16;
            UpdateVisualHealth(frameInfo, in character, character.attackedCharacterId, true, false);

            return true;
        }

        /// <summary>
        /// Searches for the first eligible character whose box overlaps the mover horizontally and
        /// starts a grab on it. It sets both grab flags, links attacker and target, and may clear
        /// the mover's combo. It returns whether a grab started.
        /// </summary>
        internal bool CheckGrabWhileMoving(IUpdateFrameControllableInfo frameInfo, ref PlayerModel player) {
            ref GameModel game = ref frameInfo.EditableGameState;
            ref CharacterModel character = ref player.characterModel;
            bool isPlayer = GameModel.IsPlayer(character.itemModel.subItemModel.objectIndex);
            bool grabbed = false;
            // comprovated is the moving player's character passed through the iterator. Returning
            // true skips to the next candidate.
            game.IterateCharacters(ref character, (ref GameModel game, ref CharacterModel comprovated, ref CharacterModel otherCharacter) => {
                ref ItemModel item = ref comprovated.itemModel;
                ref SubItemModel subItem = ref item.subItemModel;
                ref ItemModel otherItem = ref otherCharacter.itemModel;
                ref SubItemModel otherSubItem = ref otherItem.subItemModel;
                if (subItem.objectIndex == otherSubItem.objectIndex
                    || (isPlayer // when GameSessionConfiguration.HasFriendlyDamage is false && this is a player then..
                        && !GameSessionConfiguration.HasFriendlyDamage // .. Exclude when subItemComprovated is also a player
                        && GameModel.IsPlayer(otherSubItem.objectIndex))
                    || otherItem.invincibilityTimer > 0                              // .. or when its is invincible
                    || !otherItem.status1.HasFlag(ObjectStatus1.b7_Vulnerable) // .. or is not vulnerable
                    || otherItem.status1.HasFlag(ObjectStatus1.b4_IsBeingGrabbed)    // .. or is being grabbed
                    || otherItem.status1.HasFlag(ObjectStatus1.b5_IsGrabbing)        // .. or is grabbing
                    || otherItem.velocity3.y != 0                                    // .. or is jumping
                    || !AreInSameLine(in item, otherItem.position.y, otherItem.CollisionBox.depth) // .. or is not in the same line
                ) {
                    return true;
                }
                // j is the mover's x minus the target box's left edge. A grab needs -overlap <= j
                // < 2w + overlap.
                int j = subItem.screenPosition.x >> 16;
                int l = otherSubItem.screenPosition.x >> 16;
                int otherCollisionBoxModelWidth = otherItem.CollisionBox.rect.width;
                l -= otherCollisionBoxModelWidth;
                j -= l;
                int grabbingOverlap = 0;
                // With improvements, entity type 0 gets 3 pixels of slack on each side. For
                // example, mover 100, target 108, w 6 gives a left edge of 102 and j = -2:
                // rejected without slack, accepted with it.
                if (GameSessionConfiguration.data.hasImprovements && subItem.entityType == 0) {
                    grabbingOverlap = 3;
                }
                if (j < -grabbingOverlap) {
                    return true;
                }
                otherCollisionBoxModelWidth += otherCollisionBoxModelWidth;
                if (j >= otherCollisionBoxModelWidth + grabbingOverlap) { // check if its close enough

                    return true;
                }
                // The hit-side flag on the target is set opposite to the mover's facing.
                FlagUtilities.SetFlag(ref otherItem.status1, ObjectStatus1.b0_WasHitFromRight, !subItem.IsFacingRight);
                FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b5_IsGrabbing, true);
                FlagUtilities.SetFlag(ref otherItem.status1, ObjectStatus1.b4_IsBeingGrabbed, true);
                // The history shift and links match the ones used for melee hits.
                comprovated.previousAttackedCharacterId_3 = comprovated.previousAttackedCharacterId_2;
                comprovated.previousAttackedCharacterId_2 = comprovated.previousAttackedCharacterId_1;
                comprovated.previousAttackedCharacterId_1 = comprovated.attackedCharacterId;
                comprovated.attackedCharacterId = otherSubItem.objectIndex;
                comprovated.attackerCharacterId = -1;
                otherCharacter.attackerCharacterId = subItem.objectIndex;
                otherCharacter.attackedCharacterId = -1;
                otherCharacter.previousAttackedCharacterId_1 = -1;
                otherCharacter.previousAttackedCharacterId_2 = -1;
                otherCharacter.previousAttackedCharacterId_3 = -1;
                if (otherSubItem.entityType == 16) {
                    frameInfo.ScheduleTrigger(() => {
                        return new AchievementTrigger(Achievement.JetLag);
                    });
                }
                grabbed = true;
                return false; // break
            });
            if (grabbed) {
                StandingMoveController.ClearComboIfHasInprovements(ref player);
            }
            return grabbed;
        }

        /// <summary>
        /// Picks the closest overlapping item in the same lane. Weapons are equipped through
        /// SetupWeapon, while ids 0x46 to 0x4A are consumed for score, a life or health. It returns
        /// false when nothing is in reach.
        /// </summary>
        internal bool CheckPickUpItem(IUpdateFrameControllableInfo frameInfo, ref CharacterModel character) {
            ref GameModel game = ref frameInfo.EditableGameState;
            ref ItemModel item = ref character.itemModel;
            ref SubItemModel subItem = ref item.subItemModel;
            int positionY = item.position.y;
            int boxDepth = item.CollisionBox.depth;
            int boxWidth = item.CollisionBox.rect.width;
            int screenX = subItem.screenPosition.x >> 16;
            bool pickedUp = false;
            bool isWeapon = false;
            int itemId = -1;
            int itemType = -1;
            int nearestDeltaX = int.MaxValue;
            int positionXInPixels = item.position.x >> 16;
            game.items.Iterate(ref game, (ref GameModel game, ref ItemModel checkedItem) => {
                // Skipped items: inactive ones, already held weapons, non-vulnerable ones,
                // airborne ones and those out of lane.
                if (!checkedItem.status4.HasFlag(ObjectStatus4.b7_IsActive) || checkedItem.status4.HasFlag(ObjectStatus4.b0_HasWeapon) || !checkedItem.status1.HasFlag(ObjectStatus1.b7_Vulnerable) || checkedItem.velocity3.y != 0
                    || !AreInSameLine(in checkedItem, positionY, boxDepth)) {
                    return true;
                }
                // Overlap holds when item right edge minus player left edge is within [0, 2 ×
                // player half-width + 2 × item half-width).
                int checkedItemScreenX = checkedItem.subItemModel.screenPosition.x >> 16;
                checkedItemScreenX += checkedItem.CollisionBox.rect.width;
                int screenX_in_d0 = screenX;
                screenX_in_d0 -= boxWidth;
                checkedItemScreenX -= screenX_in_d0;
                if (checkedItemScreenX < 0) {
                    return true;
                }
                screenX_in_d0 = boxWidth * 2 + checkedItem.CollisionBox.rect.width * 2;
                if (checkedItemScreenX >= screenX_in_d0) {
                    return true;
                }
                ref SubItemModel checkedSubItem = ref checkedItem.subItemModel;
                // delta/positionX
                int deltaX = Mathf.Abs((checkedItem.position.x >> 16) - positionXInPixels);
                int codeId = checkedSubItem.CodeId;
                // check if its a power up
                bool isWeaponOrPowerup = codeId < 70 || codeId > 0x4A;
                // Weapons are penalised by both half-widths, so a nearby consumable wins. With
                // widths 8 and 6, a weapon at distance 5 scores 19 and loses to a consumable at
                // 10. Ties keep the first found, because the comparison is strict.
                if (isWeaponOrPowerup) {
                    deltaX += boxWidth;
                    deltaX += checkedItem.CollisionBox.rect.width;
                }
                if (deltaX < nearestDeltaX) {
                    nearestDeltaX = deltaX;
                    itemId = checkedSubItem.objectIndex;
                    itemType = codeId;
                    pickedUp = true;
                    isWeapon = isWeaponOrPowerup;
                }
                return true;
            }, false);
            if (!pickedUp) {
                return false;
            }
            if (isWeapon) {
                SetupWeapon(frameInfo, ref character, itemId);
                return true;
            }
            game.ActOnItem(itemId, (ref GameModel gameState, ref ItemModel item) => {
                ref SubItemModel subItem = ref item.subItemModel;
                // The consumed item is marked collected and its status1 cleared, which also drops
                // b7_Vulnerable so it is not picked up twice.
                subItem.objectMode = (int) ItemMode.Collected;
                item.status1 = 0;
                subItem.ignoreRendering = false;
            });
            int characterIndex = subItem.objectIndex;
            switch (itemType) {
                case 0x46:
                    AddScore(frameInfo, ref character, 1000, true);
                    frameInfo.Schedule(() => {
                        return new AudioEffect(characterIndex, ContentPacks.OriginalPackHash, "SE9", AudioEffect.Channel.prioritary, false);
                    });
                    break;
                case 0x47:
                    AddScore(frameInfo, ref character, 5000, true);
                    frameInfo.Schedule(() => {
                        return new AudioEffect(characterIndex, ContentPacks.OriginalPackHash, "SE9", AudioEffect.Channel.prioritary, false);
                    });
                    break;
                case 0x48:
                    character.lives++;
                    frameInfo.Schedule(() => {
                        return new AudioEffect(characterIndex, ContentPacks.OriginalPackHash, "SE8", AudioEffect.Channel.prioritary, false);
                    });
                    UpdateVisualLives(frameInfo, in character);
                    break;
                case 0x49:
                    // Health is capped at 104. For example, 90 + 32 becomes 104.
                    character.health += 32;
                    if (character.health > 104) {
                        character.health = 104;
                    }
                    frameInfo.Schedule(() => {
                        return new AudioEffect(characterIndex, ContentPacks.OriginalPackHash, "SE7", AudioEffect.Channel.prioritary, false);
                    });
                    UpdateVisualHealth(frameInfo, in character, -1, true, true);
                    break;
                case 0x4A:
                    character.health = 104;
                    frameInfo.Schedule(() => {
                        return new AudioEffect(characterIndex, ContentPacks.OriginalPackHash, "SE7", AudioEffect.Channel.prioritary, false);
                    });
                    UpdateVisualHealth(frameInfo, in character, -1, true, true);
                    break;
            }
            return true;
        }

        /// <summary>
        /// Equips a weapon by linking both items through heldItemId and putting the weapon in
        /// HeldByPlayer mode. Any weapon already held is dropped at the new weapon's spot before
        /// the link changes.
        /// </summary>
        internal void SetupWeapon(IUpdateFrameControllableInfo frameInfo, ref CharacterModel character, int weaponItemId) {
            ref GameModel game = ref frameInfo.EditableGameState;
            ref ItemModel item = ref character.itemModel;
            ref SubItemModel subItem = ref item.subItemModel;
            // The old flag is read first, because it is set unconditionally on the next line.
            bool alreadyHasWeapon = item.status4.HasFlag(ObjectStatus4.b0_HasWeapon);

            FlagUtilities.SetFlag(ref item.status4, ObjectStatus4.b0_HasWeapon, true);
            if (alreadyHasWeapon) {
                // The new weapon's position is copied out through a local, because one ActOnItem
                // callback cannot reach a second item.
                IntVector2Model newWeaponPosition = default;
                game.ActOnItem(weaponItemId, (ref GameModel gameState, ref ItemModel weapon) => {
                    newWeaponPosition = weapon.position;
                });
                game.ActOnItem(item.heldItemId, (ref GameModel gameState, ref ItemModel otherItem) => {
                    FlagUtilities.SetFlag(ref otherItem.status4, ObjectStatus4.b0_HasWeapon, false);
                    otherItem.position = newWeaponPosition;
                    otherItem.velocity3 = new IntVector2Model();
                    ref SubItemModel otherSubItem = ref otherItem.subItemModel;
                    otherSubItem.SetAnimation(AnimationId.i16_SpinKnife);
                    // On a dropped weapon, grabComboCount acts as a countdown. Each swap
                    // decrements it, and at zero the item leaves vulnerable play in PeakVelocityY
                    // mode.
                    ref int grabComboCount = ref otherItem.grabComboCount;
                    int tempBlinkingTimer = grabComboCount - 1;
                    grabComboCount = tempBlinkingTimer;
                    if (tempBlinkingTimer == 0) {
                        otherSubItem.objectMode = (int) ItemMode.PeakVelocityY;
                        FlagUtilities.SetFlag(ref otherItem.status1, ObjectStatus1.b7_Vulnerable, false);
                        // Hack to delay subsequent item disposal and avoid infinite loop bug
                        otherItem.grabComboCount = 60;
                    }
                    else {
                        otherSubItem.objectMode = (int) ItemMode.PeakVelocity0;
                    }
                });
            }
            // This must be set after the old weapon is handled, since that step looks up the old
            // heldItemId.
            item.heldItemId = weaponItemId;
            int characterId = subItem.objectIndex;

            bool isGrenade = false;
            game.ActOnItem(weaponItemId, (ref GameModel gameState, ref ItemModel item) => { 
                ref SubItemModel subItem = ref item.subItemModel;
                FlagUtilities.SetFlag(ref item.status4, ObjectStatus4.b0_HasWeapon, true);
                item.heldItemId = characterId;
                subItem.objectMode = (int) ItemMode.HeldByPlayer;
                FlagUtilities.SetFlag(ref item.status4, ObjectStatus4.b1_EffectPlayersOnly, false);
                isGrenade = subItem.entityType == 0x23;
            });

            // Achievements
            if (isGrenade) {
                frameInfo.ScheduleTrigger(() => {
                    return new AchievementTrigger(Achievement.HandGrenade);
                });
            }
        }

        /// <summary>
        /// Runs while a thrown body is in flight. It stops at the first character it knocks down,
        /// and it checks obstacles only when no character was hit.
        /// </summary>
        internal void CheckThrownKnockingOtherCharacters(IUpdateFrameControllableInfo frameInfo, ref CharacterModel character) {
            ref GameModel game = ref frameInfo.EditableGameState;
            bool hitSomeone = false;
            game.IterateCharacters(ref character, (ref GameModel game, ref CharacterModel thrownCharacter, ref CharacterModel otherCharacter) => {
                ref ItemModel item = ref thrownCharacter.itemModel;
                ref SubItemModel subItem = ref item.subItemModel;
                ref ItemModel otherItem = ref otherCharacter.itemModel;
                ref SubItemModel otherSubItem = ref otherItem.subItemModel;
                
                // The thrower is identified by the thrown character's attackerCharacterId and is
                // never hit. Players are spared when friendly damage is off.
                if(subItem.objectIndex == otherSubItem.objectIndex
                    || otherItem.invincibilityTimer != 0
                    || !otherItem.status1.HasFlag(ObjectStatus1.b7_Vulnerable)
                    || !AreInSameLine(in item, otherItem.position.y, otherItem.CollisionBox.depth)
                    || thrownCharacter.attackerCharacterId == otherSubItem.objectIndex // can't hurt the attacker
                ) {
                    return true;
                }
                if (!GameSessionConfiguration.HasFriendlyDamage && GameModel.IsPlayer(otherSubItem.objectIndex)) {
                    return true;
                }
                // The thrown body's point must fall inside the target box: x within [left edge,
                // left edge + 2w) and y within [top, top + height).
                int xPixelOffset = subItem.screenPosition.x >> 16;
                int screenX = otherSubItem.screenPosition.x >> 16;
                int collisionBoxModelWidthInPixels = otherItem.CollisionBox.rect.width;
                screenX -= collisionBoxModelWidthInPixels;
                xPixelOffset -= screenX;
                if (xPixelOffset < 0 || xPixelOffset >= collisionBoxModelWidthInPixels * 2) {
                    return true;
                }
                int num2 = subItem.screenPosition.y >> 16;
                int screenY = otherSubItem.screenPosition.y >> 16;
                int collisionBoxModelHeightInPixels = otherItem.CollisionBox.rect.height;
                screenY -= collisionBoxModelHeightInPixels;
                num2 -= screenY;
                if (num2 < 0 || num2 >= collisionBoxModelHeightInPixels) {
                    return true;
                }
                FlagUtilities.SetFlag(ref otherItem.status1, ObjectStatus1.b0_WasHitFromRight, !subItem.IsFacingRight);
                FlagUtilities.SetFlag(ref otherItem.status1, ObjectStatus1.b2_IsBeingHit, true);
                FlagUtilities.SetFlag(ref otherItem.status1, ObjectStatus1.b6_IsKnockedDown, true);
                // Base damage is 16, doubled to 32 when the thrower has CodeId 0.
                otherCharacter.damageTaken = 16;
                bool isThrownCharacterAttackedByMax = false;
                if (thrownCharacter.attackerCharacterId != -1) {
                    game.ActOnCharacter(thrownCharacter.attackerCharacterId, (ref GameModel gameState, ref CharacterModel attacker) => {
                        isThrownCharacterAttackedByMax = attacker.itemModel.subItemModel.CodeId == 0;
                    });
                }
                if (isThrownCharacterAttackedByMax) {
                    otherCharacter.damageTaken = 32;
                }
                otherItem.customHitPauseDelayFrames += 8;
                otherItem.hitPauseTimer = (byte) 8;
                // The thrown body also pauses, but only while in b0A_Flying mode.
                if (subItem.objectMode == (int) SuleObjectMode.b0A_Flying) {
                    item.customHitPauseDelayFrames += 8;
                    item.hitPauseTimer = (byte) 8;
                }
                int otherCharacterIndex = otherSubItem.objectIndex;
                frameInfo.Schedule(() => {
                    return new AudioEffect(otherCharacterIndex, ContentPacks.OriginalPackHash, "SE5", AudioEffect.Channel.sfx, false);
                });
                // Credit for the knockdown goes to the thrower, not to the thrown body.
                otherCharacter.attackerCharacterId = thrownCharacter.attackerCharacterId;
                otherCharacter.attackedCharacterId = -1;
                otherCharacter.previousAttackedCharacterId_1 = -1;
                otherCharacter.previousAttackedCharacterId_2 = -1;
                otherCharacter.previousAttackedCharacterId_3 = -1;
                hitSomeone = true;
                if(otherSubItem.entityType == 29) {
                    frameInfo.ScheduleTrigger(() => {
                        return new AchievementTrigger(Achievement.UpsetVelits);
                    });
                }
                return false;
            });
            if(hitSomeone) {
                // The counter is never reset within this method, so it adds up across calls for
                // this character.
                if(++character.thrownHitCount >= 3) {
                    frameInfo.ScheduleTrigger(() => {
                        return new AchievementTrigger(Achievement.LookoutBelow);
                    });
                }
                return;
            }
            CheckThrownKnockingItems(frameInfo, ref character);
        }
        /// <summary>
        /// This is the thrown-body version of the obstacle check. The overlap rule is the one used
        /// for pickups, and only the first obstacle is hit.
        /// </summary>
        internal void CheckThrownKnockingItems(IUpdateFrameControllableInfo frameInfo, ref CharacterModel character) {
            ref GameModel game = ref frameInfo.EditableGameState;
            ref ItemModel item = ref character.itemModel;
            ref SubItemModel subItem = ref item.subItemModel;
            int referenceY = item.position.y;
            int boxDepth = item.CollisionBox.depth;
            int boxWidth = item.CollisionBox.rect.width;
            bool isFacingRight = subItem.IsFacingRight;
            bool hitContainer = false;
            int screenX = subItem.screenPosition.x >> 16;
            game.items.Iterate(ref game, (ref GameModel game, ref ItemModel checkedItem) => {
                if (!checkedItem.status4.HasFlag(ObjectStatus4.b6_IsObstacle) || !checkedItem.status1.HasFlag(ObjectStatus1.b7_Vulnerable) || !AreInSameLine(in checkedItem, referenceY, boxDepth)) {
                    return true;
                }
                int checkedItemScreenX = checkedItem.subItemModel.screenPosition.x >> 16;
                checkedItemScreenX += checkedItem.CollisionBox.rect.width;
                int screenX_in_d0 = screenX;
                screenX_in_d0 -= boxWidth;
                checkedItemScreenX -= screenX_in_d0;
                if (checkedItemScreenX < 0) {
                    return true;
                }
                screenX_in_d0 = boxWidth * 2 + checkedItem.CollisionBox.rect.width * 2;
                if (checkedItemScreenX >= screenX_in_d0) {
                    return true;
                }
                hitContainer = true;
                FlagUtilities.SetFlag(ref checkedItem.status1, ObjectStatus1.b2_IsBeingHit, true);
                checkedItem.customHitPauseDelayFrames += 6;
                checkedItem.hitPauseTimer = (byte) 6;
                // The hit side is simply opposite to facing; here hitbox width plays no part.
                FlagUtilities.SetFlag(ref checkedItem.status1, ObjectStatus1.b0_WasHitFromRight, !isFacingRight);
                return false;
            }, false);
            if (!hitContainer) {
                return;
            }
            if (subItem.objectMode == (int) SuleObjectMode.b0A_Flying) {
                item.customHitPauseDelayFrames += 6;
                item.hitPauseTimer = 6;
            }
            int characterIndex = subItem.objectIndex;
            frameInfo.Schedule(() => {
                return new AudioEffect(characterIndex, ContentPacks.OriginalPackHash, "2", AudioEffect.Channel.voice, false);
            });
        }
        
        /// <summary>
        /// Ends either side of a grab and, by default, returns the character to standing and
        /// vulnerable. Health display is refreshed only if a grab flag was set beforehand.
        /// </summary>
        internal static void CancelGrab(IUpdateFrameControllableInfo frameInfo, ref CharacterModel character, bool returnToStanding = true) {
            ref ItemModel item = ref character.itemModel;
            ref SubItemModel subItem = ref item.subItemModel;
            bool wasGrabbed = item.status1.HasFlag(ObjectStatus1.b4_IsBeingGrabbed) || item.status1.HasFlag(ObjectStatus1.b5_IsGrabbing);
            FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b4_IsBeingGrabbed, false);
            FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b5_IsGrabbing, false);
            // Vertical offset is always zeroed. Horizontal offset and the combo timer are zeroed
            // only with improvements.
            item.velocity3.y = 0;
            if(GameSessionConfiguration.data.hasImprovements) {
                item.velocity3.x = 0;
                character.comboResetTimer =  0;
            }
            character.isStaticGrabAttack = false;
            if(returnToStanding) {
                FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b7_Vulnerable, true);
                FlagUtilities.SetFlag(ref item.status5, ObjectStatus5.b2_MoveEnded, false);
                subItem.SetAnimation(AnimationId.i0_Standing);
                subItem.objectMode = (int)SuleObjectMode.b02_Standing;
            }
            if (wasGrabbed) {
                UpdateVisualHealth(frameInfo, in character, character.attackedCharacterId, true, false);
            }
        }

        /// <summary>
        /// Launches the held character at the throw's release velocity and damage. Only
        /// b7_InitiateThrow survives in status5, and b6_CanLandSafely is added when the release has
        /// vertical speed.
        /// </summary>
        internal void ReleaseThrow(ref CharacterModel character, ThrowLogicData throwLogic) {
            ref ItemModel item = ref character.itemModel;
            ref SubItemModel subItem = ref item.subItemModel;
            // velocity3.x is moved into velocity2.x, then cleared.
            item.velocity2.x = item.velocity3.x;
            item.velocity3.x = 0;
            FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b7_Vulnerable, false);
            item.status5 &= ObjectStatus5.b7_InitiateThrow;
            subItem.objectMode = (int) SuleObjectMode.b0A_Flying;
            character.knockedAndThrownVelocityX = throwLogic.releaseVelocity.x;
            item.velocity.y = throwLogic.releaseVelocity.y;
            character.damageTaken = throwLogic.releaseDamage;
            if (item.velocity.y != 0) {
                FlagUtilities.SetFlag(ref item.status5, ObjectStatus5.b6_CanLandSafely, true);
            }
        }











        /// <summary>
        /// Wrapper for callers that do not need the push or stop results.
        /// </summary>
        internal void UpdatePositionAndCheckWorldCollisions(ref GameModel game, ref CharacterModel character) {
            UpdatePositionAndCheckWorldCollisions(ref game, ref character, out bool wasPushed, out bool wasStopped);
        }

        /// <summary>
        /// Picks the thrown or knocked-down quake strength from logic data. Missing logic data
        /// means no effect.
        /// </summary>
        public void CheckGroundBounceEffect_EADE(IUpdateFrameControllableInfo frameInfo, ref CharacterModel character, bool isThrownQuake = false) {
            ref SubItemModel subItem = ref character.itemModel.subItemModel;
            int entityId = subItem.objectIndex;
            LogicData logicData = ContentPacksUtils.GetLogicData(subItem);
            if (logicData == null) {
                return;
            }
            float strenght = isThrownQuake ? logicData.thrownQuakeEffect : logicData.knockedDownQuakeEffect;
            ApplyGroundBounceEffect(frameInfo, entityId, strenght);
        }

        /// <summary>
        /// A strength of zero or less does nothing. Otherwise a quake and sound "SE6" are queued,
        /// plus the rotor animation change in level 1 from scene 5 on.
        /// </summary>
        public static void ApplyGroundBounceEffect(IUpdateFrameControllableInfo frameInfo, int entityId, float strenght) {
            if(strenght <= 0) {
                return;
            }
            frameInfo.Schedule(() => {
                return new QuakeEffect(entityId, strenght);
            });
            frameInfo.Schedule(() => {
                return new AudioEffect(entityId, ContentPacks.OriginalPackHash, "SE6", AudioEffect.Channel.sfx, false);
            });
            ref GameModel game = ref frameInfo.EditableGameState;
            // Helicopter rotor blades only
            if (game.levelId != 1 || game.sceneId < 5) {
                return;
            }
            // Every sub-item of entity type 54 gets the fast rotor animation.
            game.subItems.Iterate((ref SubItemModel subItem) => {
                if (subItem.entityType == 54) {
                    subItem.SetAnimation(AnimationId.i02_HelicopterRotorBody_Fast);
                    subItem.currentAnimationId = -1; // Forces animation reload on next frame
                }
                return true;
            }, false);
        }

        // sule_character_UpdateKnockoutMovementAfterAttackedCentral_c0
        public void OnKnockoutMoveEnded(ref GameModel game, ref CharacterModel character) {
            ref ItemModel item = ref character.itemModel;
            ref SubItemModel subItem = ref item.subItemModel;
            if (item.velocity3.y < 0) {
                var velocityX = character.knockedAndThrownVelocityX;
                item.velocity2.x += (subItem.IsFacingRight ? -velocityX : velocityX) << 16;
                // Position is integrated before gravity is added, so the first step uses the full
                // launch speed.
                item.velocity3.y += item.velocity.y;
                item.velocity.y += 0x4000;
                // The early return keeps the body airborne until both the speed and the height are
                // non-negative.
                if (item.velocity.y < 0 || item.velocity3.y < 0) {
                    return;
                }
            }
            item.velocity3.y = 0;
            if (subItem.IsAnimationOver()) {
                subItem.SetAnimation(AnimationId.i18_StandUp);
                FlagUtilities.SetFlag(ref item.status5, ObjectStatus5.b2_MoveEnded, false);
                FlagUtilities.SetFlag(ref item.status5, ObjectStatus5.b3_IsLyingOnTheFloor, true);
            }
        }
        /// <summary>
        /// Refreshes another character's health display without naming an attacker.
        /// </summary>
        public static void UpdateVisualHealthOfOther(IUpdateFrameControllableInfo frameInfo, int otherObjectId) {
            frameInfo.EditableGameState.ObserveCharacter(otherObjectId, (in GameModel game, in CharacterModel character) => {
                UpdateVisualHealth(frameInfo, in character, -1, false, false);
            });
        }

        /// <summary>
        /// Counts the life thresholds crossed by a score change, meaning those with previous &lt; t
        /// &lt;= new. The break assumes ScoreForLives is in ascending order. For example,
        /// thresholds 50000 and 100000 with a change from 40000 to 120000 return 2.
        /// </summary>
        public static int GetExtraLivesFromScoreUpdate(int previousScore, int newScore) {
            int extraLives = 0;
            foreach (int threshold in RomGuide.ScoreForLives) {
                if(threshold <= previousScore) {
                    continue;
                }
                if(newScore < threshold) {
                    break;
                }
                ++extraLives;
            }
            return extraLives;
        }

        public static void UpdateVisualScore(IUpdateFrameControllableInfo frameInfo, in CharacterModel character) {
            int characterId = character.itemModel.subItemModel.objectIndex;
            // Score is copied now, so the queued effect shows the value at scheduling time.
            int characterScore = character.score;
            frameInfo.Schedule(() => {
                return new HudScoreEffect(characterId, characterScore);
            });
        }

        /// <summary>
        /// Players get a HUD lives effect. For other characters, the health display is refreshed
        /// instead.
        /// </summary>
        public static void UpdateVisualLives(IUpdateFrameControllableInfo frameInfo, in CharacterModel character) {
            // Only players have visible lives
            int objectIndex =  character.itemModel.subItemModel.objectIndex;
            if (GameModel.IsPlayer(objectIndex)) {
                int animationId = character.lives;
                frameInfo.Schedule(() => {
                    return new HudLivesEffect(objectIndex, animationId);
                });
                return;
            }
            UpdateVisualHealth(frameInfo, in character, -1, true, false);
        }


        /// <summary>
        /// Snaps another item onto this item's position and facing, and sets that item's vertical
        /// and horizontal offset to offset_d0_d1. The x part is mirrored when facing right.
        /// </summary>
        public void CopyPosition_10FC8(ref GameModel game, ref ItemModel item, int otherItemId, IntVector2Model offset_d0_d1 = default) {
            IntVector2Model position = item.position;
            bool isFacingRight = item.subItemModel.IsFacingRight;
            game.ActOnItem(otherItemId, (ref GameModel gameState, ref ItemModel item) => {
                ref SubItemModel subItem = ref item.subItemModel;
                item.position = position;
                subItem.screenPosition = position;
                item.velocity3 = offset_d0_d1;
                if (isFacingRight) {
                    item.velocity3.x = -item.velocity3.x;
                }
                subItem.IsFacingRight = isFacingRight;
            });
            return;
        }

        /// <summary>
        /// Builds a four-part explosion. It needs at least four free sub-item slots and one enemy
        /// slot, and otherwise does nothing. The enemy slot becomes a non-rendered mover of entity
        /// type 28 with no lives, and it points to the first of four chained sub-items.
        /// </summary>
        public static void SpawnSubExplosion_18C74(IUpdateFrameControllableInfo frameInfo, IntVector2Model position_d0_d1, int objectMode_d2, int direction_d3, int posX_d4, IntVector2Model pos_d5_d6, int velocityY_d7) {
            GameController controller = frameInfo.Controller;
            ref GameModel game = ref frameInfo.EditableGameState;

            // The slot count is checked up front, so the four GetFreeSubItemSlot calls below can
            // assume success.
            if (controller.GetNumberOfFreeSubItemSlots(ref game) < 4) {
                return;
            }
            int newEnemyEntityId = controller.GetFreeEnemySlot(ref game, false);
            if (newEnemyEntityId == -1) {
                return;
            }
            game.ActOnSubItem(newEnemyEntityId, (ref GameModel gameState, ref SubItemModel subItem) => {
                subItem.objectMode = objectMode_d2;
                subItem.paletteLine = 0;
            });
            int explosionSubItem1 = controller.GetFreeSubItemSlot(ref game);
            game.ActOnSubItem(explosionSubItem1, (ref GameModel gameState, ref SubItemModel subItem) => {
                subItem.objectMode = objectMode_d2;
            });
            int explosionSubItem2 = controller.GetFreeSubItemSlot(ref game);
            game.ActOnSubItem(explosionSubItem2, (ref GameModel gameState, ref SubItemModel subItem) => {
                subItem.objectMode = objectMode_d2;
            });
            int explosionSubItem3 = controller.GetFreeSubItemSlot(ref game);
            game.ActOnSubItem(explosionSubItem3, (ref GameModel gameState, ref SubItemModel subItem) => {
                subItem.objectMode = objectMode_d2;
            });
            int explosionSubItem4 = controller.GetFreeSubItemSlot(ref game);
            game.ActOnSubItem(explosionSubItem4, (ref GameModel gameState, ref SubItemModel subItem) => {
                subItem.objectMode = objectMode_d2;
            });
            game.ActOnEnemy(newEnemyEntityId, (ref GameModel gameState, ref EnemyModel enemy) => {
                ref CharacterModel character = ref enemy.characterModel;
                ref ItemModel item = ref character.itemModel;
                ref SubItemModel subItem = ref item.subItemModel;
                item.position.x = posX_d4;
                item.position.y = position_d0_d1.y;
                // Clearing the low 16 bits drops the fractional part of the 16.16 value.
                velocityY_d7 &= -65536;
                item.velocity3.y = velocityY_d7;
                subItem.pack = ContentPacks.OriginalPackHash;
                subItem.entityType = 28;
                subItem.nextAnimationId = 48;
                subItem.ignoreRendering = false;
                item.status1 = 0;
                subItem.screenPosition = item.position;
                character.lives = 0;
                character.health = 0;
                character.DisplayName = "";
                item.status4 = 0;
                // The explosion mover ignores walls and moves at speed 0xF in direction_d3.
                enemy.enemyStatus = EnemyStatus.b4_IgnoreWalls;
                enemy.modeTimer = 0;
                enemy.distance = direction_d3;
                enemy.movementSpeed = 0xF;
                enemy.movingDinrection = direction_d3;
                subItem.referencedObjectId = explosionSubItem1;
                item.CollisionBox = new BoundingBox {
                    rect = new IntRect2Model {
                        width = 8,
                        height = 8
                    },
                    depth = 8
                };
            });
            // Each sub-item references the next one, and the last ends the chain with -1.
            // Animations 48, 49, 50 and 52 all share position pos_d5_d6.
            SetupExplosionSubItem_18D9A(ref game, explosionSubItem1, 48, pos_d5_d6, explosionSubItem2);
            SetupExplosionSubItem_18D9A(ref game, explosionSubItem2, 49, pos_d5_d6, explosionSubItem3);
            SetupExplosionSubItem_18D9A(ref game, explosionSubItem3, 50, pos_d5_d6, explosionSubItem4);
            SetupExplosionSubItem_18D9A(ref game, explosionSubItem4, 52, pos_d5_d6, -1);
        }

        /// <summary>
        /// sule_sub_item_SetupExplosionSubItem_18D9A_24
        /// </summary>
        private static void SetupExplosionSubItem_18D9A(ref GameModel game, int subItemId, int nextAnimationId, IntVector2Model position, int referenceId) {
            // Sets pack, entity type, animation, position and chain link on one sub-item; the -1
            // current animation pairs with the new nextAnimationId.
            game.ActOnSubItem(subItemId, (ref GameModel gameState, ref SubItemModel subItem) => {
                // The small inner explosion
                subItem.pack = ContentPacks.OriginalPackHash;
                subItem.entityType = 28;
                // a1_78
                subItem.currentAnimationId = -1;
                subItem.nextAnimationId = nextAnimationId;
                subItem.screenPosition = position;
                subItem.ignoreRendering = false;
                subItem.referencedObjectId = referenceId;
            });
        }
    }
}
