/*
 * Runs an enemy's knockout mode each frame. A hit pause comes first; otherwise the frame goes to
 * the post-landing handler, the get-up wait while lying, or the airborne arc, checked in that
 * order. On landing, HitTheFloor raises dust, halves horizontal speed, marks the move ended and
 * starts a bounce. A thrown enemy also takes its stored damage then, which costs a life or
 * switches it to mode 6. HitTheFloor ends with CheckRandomizerMode, which in OnKO randomizer mode
 * rerolls the entity type through the threshold table in GetValidRandomEntityType.
 */
namespace Sor2NewEra.Gameplay
{
    public class EnemyKnockOutController : IEnemyMoveController
    {
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            Update(frameInfo, ref enemy, controller);
        }

        public static void Update(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref var game = ref frameInfo.EditableGameState;
            ref var character = ref enemy.characterModel;
            ref var item = ref character.itemModel;
            ref var subItem = ref item.subItemModel;

            // A non-zero hit pause skips everything else this frame.
            if (item.hitPauseTimer != 0)
            {
                /* Item trembles for some frames */
                item.hitPauseTimer--;
                return;
            }

            // Set by HitTheFloor; from then on the controller's knockout-ended handler runs
            // instead of the physics.
            if (item.status5.HasFlag(ObjectStatus5.b2_MoveEnded))
            {
                controller.OnKnockoutMoveEnded(ref game, ref character);
                return;
            }

            /* Lying on floor */
            if (item.status5.HasFlag(ObjectStatus5.b3_IsLyingOnTheFloor))
            {
                LyingOnTheFloor(ref game, ref enemy);
                return;
            }

            /* Moving */
            var knockedAndThrownVelocityX = character.knockedAndThrownVelocityX;
            // The horizontal push goes opposite to the facing side, shifted left 16; for example,
            // knockedAndThrownVelocityX 2 while facing left adds 131072 to velocity2.x. velocity.y
            // then gains 0x4000 per frame as gravity.
            item.velocity2.x += (subItem.IsFacingRight ? -knockedAndThrownVelocityX : knockedAndThrownVelocityX) << 16;
            /* Item velocity: Y = Player->unk64 ? -0x10000 : (item->unk35 != 0 ? 0x18000 : 0x1C000) */
            item.velocity3.y += item.velocity.y;
            item.velocity.y += 16384;

            // The enemy is still airborne while rising or while height velocity3.y is negative.
            // During a throw, each such frame checks whether the thrown body knocks other
            // characters down.
            if (item.velocity.y < 0 || item.velocity3.y < 0)
            {
                // Being thrown hit?
                if (item.status5.HasFlag(ObjectStatus5.b7_InitiateThrow))
                    controller.CheckThrownKnockingOtherCharacters(frameInfo, ref character);
                return;
            }

            FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b4_IsBeingGrabbed, false);

            // The throw flag is read before it is cleared, so the landing knows which path to
            // take.
            var isThrown = item.status5.HasFlag(ObjectStatus5.b7_InitiateThrow);
            FlagUtilities.SetFlag(ref item.status5, ObjectStatus5.b7_InitiateThrow, false);

            if (!isThrown)
            {
                controller.CheckGroundBounceEffect_EADE(frameInfo, ref character);
                HitTheFloor(frameInfo, ref character);
            }
            else
            {
                controller.CheckGroundBounceEffect_EADE(frameInfo, ref character, true);

                // A throw deals its stored damageTaken only on landing; zero damage means a plain
                // landing.
                if (character.damageTaken == 0)
                {
                    HitTheFloor(frameInfo, ref character);
                    return;
                }

                character.health -= character.damageTaken;

                if (character.health <= 0)
                {
                    // Example: health 10 and damageTaken 30 give -20. With 2 lives this leaves 1
                    // life and health -20 + 104 = 84, because the overshoot is kept rather than
                    // reset.
                    if (character.lives > 0)
                    {
                        /* Lose a life */
                        character.lives--;
                        CharacterController.UpdateVisualLives(frameInfo, character);
                        character.health += 104;
                        character.MaximumHealth = 104;
                    }
                    else
                    {
                        // With no lives left, status1 is cleared and objectMode becomes 6; the
                        // health display update and the landing below still run.
                        item.status1 = default;
                        subItem.objectMode = 6;
                    }
                }

                CharacterController.UpdateVisualHealth(frameInfo, character, -1, decreaseIfHealthIsZero: true);
                HitTheFloor(frameInfo, ref character);
            }
        }

        /// <summary>
        /// Hit > 115B6
        /// </summary>
        private static void LyingOnTheFloor(ref GameModel game, ref EnemyModel enemy)
        {
            // Waits on the floor until the current animation ends, then stands the enemy up:
            // standing animation, objectMode 2, vulnerable again and the lying flag cleared.
            ref var item = ref enemy.characterModel.itemModel;
            ref var subItem = ref item.subItemModel;

            if (!subItem.IsAnimationOver()) return;

            subItem.SetAnimation(AnimationId.i0_Standing);
            subItem.objectMode = 2;
            FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b4_IsBeingGrabbed, false);
            FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b7_Vulnerable, true);
            FlagUtilities.SetFlag(ref item.status5, ObjectStatus5.b3_IsLyingOnTheFloor, false);
            // Clearing mode and modeTimer resets the enemy's own state; enemies with
            // b3_ActivateInvincibilityTimer also get an invincibilityTimer of 30.
            enemy.mode = 0;
            enemy.modeTimer = 0;

            if (enemy.enemyStatus.HasFlag(EnemyStatus.b3_ActivateInvincibilityTimer))
                item.invincibilityTimer = 30;
        }

        /// <summary>
        /// Funciton assembled at sub_11555
        /// </summary>
        public static void HitTheFloor(IUpdateFrameControllableInfo frameInfo, ref CharacterModel character)
        {
            // Shared landing step. It raises dust, halves horizontal speed and marks the move
            // ended. It sets height to -1 so the bounce starts from the lying state, sets an
            // upward velocity of -0x1C000, zeroes the throw and combo counters and may reroll the
            // enemy type.
            ref var item = ref character.itemModel;
            ref var subItem = ref item.subItemModel;
            // Copied into a local because the scheduled lambda cannot capture ref locals.
            var entityId = subItem.objectIndex;

            FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b3_IsAttacking, true);
            frameInfo.Schedule(() => new GroundDustEffect(entityId), 0);

            character.knockedAndThrownVelocityX >>= 1;
            FlagUtilities.SetFlag(ref item.status5, ObjectStatus5.b2_MoveEnded, true);
            item.velocity2.y = 0;
            item.velocity3.y = -1;
            subItem.SetAnimation(AnimationId.i16_LyingDown);
            item.velocity.y = -0x1C000;
            /* Player->16E = 0; */
            character.thrownHitCount = 0;

            /* Player->16F = 0; */
            character.beingComboedCount = 0;

            CheckRandomizerMode(ref frameInfo.EditableGameState, ref subItem);
        }

        /// <summary>
        /// This is the replication to sub_26A2A
        /// </summary>
        public static void CheckRandomizerMode(ref GameModel game, ref SubItemModel subItem)
        {
            // Acts only in OnKO randomizer mode and only for enemy ids. The enemy loses boss mode
            // and has enemySpecific_C0 zeroed before its type is rerolled.
            if (GameSessionConfiguration.data.enemiesRandomizerMode != GameSessionData.RandomizerMode.OnKO || !GameModel.IsEnemy(subItem.objectIndex))
                return;

            game.ActOnEnemy(subItem.objectIndex, (ref GameModel game, ref EnemyModel enemy) =>
            {
                FlagUtilities.SetFlag(ref enemy.enemyStatus, EnemyStatus.b2_IsBossMode, false);
                enemy.enemySpecific_C0 = 0;
            });

            /* This should not generate a infinite loop, since no id is offline */
            var currentId = subItem.entityType;
            while (true)
            {
                // Rerolls until the type differs from the current one. Types 0x0B, 0x1A and 0x1B
                // are also refused in level 0 scene 1, level 2 scene 1 and level 5 scene 2.
                subItem.entityType = GetValidRandomEntityType(ref game);
                if (subItem.entityType == currentId)
                    continue;
                if (subItem.entityType is 0x0B or 0x1A or 0x1B)
                {
                    if (game.levelId == 0 && game.sceneId == 1) continue;
                    if (game.levelId == 2 && game.sceneId == 1) continue;
                    if (game.levelId == 5 && game.sceneId == 2) continue;
                }
                break;
            }

            /* This function is not replicated in the game (loads an uninitialized structure) */
            subItem.paletteLine = -subItem.entityType;
        }

        /// <summary>
        /// Maps one random value onto a cumulative threshold table. Each type owns the values from
        /// the previous bound up to its own bound minus one; for example, XSato gets 35 to 39 and
        /// TomaHawkU only 95. Values below 20, and any value of 111 or more, give MetaFly.
        /// </summary>
        public static int GetValidRandomEntityType(ref GameModel game)
        {
            var randomValue = game.GetRandomValue_1(111);
            /* Do not spawn some enemies like san.exe */
            if (randomValue < 20) return (int)EnemyId.MetaFly;
            if (randomValue < 35) return (int)EnemyId.Metaly;
            if (randomValue < 40) return (int)EnemyId.XSato;
            if (randomValue < 45) return (int)EnemyId.Pounchobon;
            if (randomValue < 50) return (int)EnemyId.MiniMilord;
            if (randomValue < 65) return (int)EnemyId.XLady;
            if (randomValue < 75) return (int)EnemyId.WaveCannon;
            if (randomValue < 80) return (int)EnemyId.ExplosiveTurret;
            if (randomValue < 84) return (int)EnemyId.LightningBall;
            if (randomValue < 91) return (int)EnemyId.ASoundBall;
            if (randomValue < 95) return (int)EnemyId.SpinningPunchU;
            if (randomValue < 96) return (int)EnemyId.TomaHawkU;
            if (randomValue < 99) return (int)EnemyId.CrossHuge;
            if (randomValue < 101) return (int)EnemyId.MiniDelete;
            if (randomValue < 103) return (int)EnemyId.MiniDeleteU;
            if (randomValue < 108) return (int)EnemyId.MiniInfernoU;
            if (randomValue < 109) return (int)EnemyId.MiniNorthPole;
            if (randomValue < 110) return (int)EnemyId.MiniNorthPoleU;
            if (randomValue < 111) return (int)EnemyId.WaveCannonU;
            return (int)EnemyId.MetaFly;
        }
    }
}
