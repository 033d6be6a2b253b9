/*
 * Runs an enemy's defeated mode each frame. It zeroes health and, on the first frame it reaches
 * the lock block, may trigger a death lock that kills all enemies, plays a voice and starts slow
 * motion. It then carries the body through a fall and one bounce, credits the attacker's score and
 * hands off to mode 8. UpdateMove forwards to the static Update, which calls HasMoreBosses to
 * detect the last boss. Between frames the state is kept in the item velocities and in the
 * b2_MoveEnded and b5_DeathLockControls flags.
 */
namespace Sor2NewEra.Gameplay
{
    /// <summary>
    /// Animação de morte do inimigo (com Death-Lock)
    /// </summary>
    public class EnemyDeathController : IEnemyMoveController
    {
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            Update(frameInfo, ref enemy, controller);
        }

        /// <summary>
        /// Reports whether any enemy still has the boss flag and is alive. The local only ever
        /// flips to true; the callback returns false at the first live boss and true otherwise.
        /// </summary>
        private static bool HasMoreBosses(ref GameModel game)
        {
            var hasMoreBosses = false;
            game.enemies.Iterate(ref game, (ref GameModel game, ref EnemyModel enemy) =>
            {
                if (enemy.enemyStatus.HasFlag(EnemyStatus.b2_IsBossMode) && enemy.IsAlive)
                {
                    hasMoreBosses = true;
                    return false;
                }
                return true;
            });
            return hasMoreBosses;
        }

        /*	Mode 7: Defeated */
        /// <summary>
        /// slot - x19716
        /// </summary>
        public static void Update(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref CharacterModel character = ref enemy.characterModel;
            ref ItemModel item = ref character.itemModel;
            ref SubItemModel subItem = ref item.subItemModel;
            // Health is pinned to 0 on every frame spent in this mode.
            character.health = 0;

            /* Activate death lock */
            if (subItem.CodeId != 25 || (GameSessionConfiguration.data.enemiesRandomizerMode != GameSessionData.RandomizerMode.None && !enemy.enemyStatus.HasFlag(EnemyStatus.b2_IsBossMode)))
            {
                // Reached when CodeId is not 25, or when a randomizer mode is on and this enemy is
                // not a boss. If this is the last live boss, it kills all enemies and falls
                // through into the death-lock block. Any other enemy loses its boss flag and jumps
                // to L1, which skips the lock effects.
                if (enemy.enemyStatus.HasFlag(EnemyStatus.b2_IsBossMode) && !HasMoreBosses(ref frameInfo.EditableGameState))
                {
                    EnemyController.KillAllEnemies(ref frameInfo.EditableGameState, subItem.objectIndex);
                }
                else
                {
                    FlagUtilities.SetFlag(ref enemy.enemyStatus, EnemyStatus.b2_IsBossMode, false);
                    goto L1;
                }
            }

            {
                // The flag is read before it is set, so the kill, voice and slow-motion effects
                // below fire only once per enemy.
                var state = enemy.enemyStatus.HasFlag(EnemyStatus.b5_DeathLockControls);
                FlagUtilities.SetFlag(ref enemy.enemyStatus, EnemyStatus.b5_DeathLockControls, true);

                if (!state)
                {
                    /* Kill all enemies if they have fist -> -00E0 */
                    var enemyId = subItem.objectIndex;
                    // The index is copied into a plain local because the scheduled lambda cannot
                    // capture the ref local subItem.
                    EnemyController.KillAllEnemies(ref frameInfo.EditableGameState, subItem.objectIndex);

                    frameInfo.Schedule(() => new AudioEffect(enemyId, ContentPacks.OriginalPackHash, "11", AudioEffect.Channel.voice, false), 0);
                    controller.TriggerSlowMotion(frameInfo, 340);
                }
            }
        L1:
            /* Hit pause is only valid for the anim 10 and 11 */
            if (item.hitPauseTimer > 0)
            {
                item.hitPauseTimer--;
            }
            else if (!item.status5.HasFlag(ObjectStatus5.b2_MoveEnded))
            {
                /* Sets attack velocity if face is on the ground */
                item.velocity2.x += ((int)character.knockedAndThrownVelocityX) * (subItem.IsFacingRight ? -1 : 1) << 16;
                /* Item velocity: Y = Player->unk64 ? -0x10000 : (item->unk35 != 0 ? 0x18000 : 0x1C000) */
                item.velocity3.y += item.velocity.y;
                /* -> It starts with velocity 0 and lerps -0x10000, -0x4000, +0x4000 */
                item.velocity.y += 16384;

                // While airborne, knockedAndThrownVelocityX times a sign (negative when facing
                // right) is shifted left 16 and added to velocity2.x; for example, 3 while facing
                // right adds -196608. Height velocity3.y accumulates velocity.y, which gains
                // 0x4000 each frame. Landing happens once both are non-negative, and it repeats
                // EnemyKnockOutController.HitTheFloor without the counter resets or the randomizer
                // check.
                if (item.velocity.y >= 0 && item.velocity3.y >= 0)
                {
                    controller.CheckGroundBounceEffect_EADE(frameInfo, ref character, false);
                    var entityId = subItem.objectIndex;
                    FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b3_IsAttacking, true);
                    frameInfo.Schedule(() => new GroundDustEffect(entityId), 0);

                    character.knockedAndThrownVelocityX >>= 1;
                    FlagUtilities.SetFlag(ref item.status5, ObjectStatus5.b2_MoveEnded, true);
                    item.velocity2.y = 0;
                    // A height of -1 makes the lying branch below run on the next frame.
                    item.velocity3.y = -1;
                    subItem.SetAnimation(AnimationId.i16_LyingDown);

                    item.velocity.y = -0x1C000; // Bouce effect
                }
            }
            else
            {
                // Bounce after landing: velocity.y starts at -0x1C000 and needs seven 0x4000 steps
                // to reach 0, so the body rises for seven frames, then falls until velocity3.y is
                // no longer negative.
                if (/* Is Lying */ item.velocity3.y < 0)
                {
                    /* Sets attack velocity if face is on the ground */
                    item.velocity2.x += ((int)character.knockedAndThrownVelocityX) * (subItem.IsFacingRight ? -1 : 1) << 16;
                    /* Item velocity: Y = Player->unk64 ? -0x10000 : (item->unk35 != 0 ? 0x18000 : 0x1C000) */
                    item.velocity3.y += item.velocity.y;
                    /* -> It starts with velocity 0 and lerps -0x10000, -0x4000, +0x4000 */
                    item.velocity.y += 16384;

                    if (item.velocity.y < 0)
                        return;
                }

                if (/* Is Lying */ item.velocity3.y < 0)
                    return;

                // Runs only once the bounce is over. It credits the killer, unlinks attacker and
                // target, clears status1 and switches to mode 8 with a timer of 60. CodeId 25, or
                // a boss that kept its flag, gets 100 instead.
                AddDeathScoreAndIncreaseKOCount(frameInfo, in character, controller);
                character.attackedCharacterId = -1;
                character.attackerCharacterId = -1;
                item.status1 = 0;
                subItem.objectMode = 8;
                item.modeSpecificTimer = 60;

                /* Delay to display last sprite if boss */
                if (subItem.CodeId == 25 || enemy.enemyStatus.HasFlag(EnemyStatus.b2_IsBossMode))
                {
                    item.modeSpecificTimer = 100;
                }
            }
        }
        /// <summary>
        /// Adds this character's score, with a KO count increase, to the attacker, but only when
        /// the attacker id is a player. score is copied first because an in parameter cannot be
        /// used inside a lambda; the lambda's own character is the attacker.
        /// </summary>
        public static void AddDeathScoreAndIncreaseKOCount(IUpdateFrameControllableInfo frameInfo, in CharacterModel character, CharacterController controller)
        {
            if (GameModel.IsPlayer(character.attackerCharacterId))
            {
                var score = character.score;
                frameInfo.EditableGameState.ActOnCharacter(character.attackerCharacterId, (ref GameModel game, ref CharacterModel character) =>
                    CharacterController.AddScore(frameInfo, ref character, score, increaseKOCount: true));
            }
        }
    }
}
