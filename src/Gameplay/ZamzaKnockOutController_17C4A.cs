/*
 * Drives Zamza from being knocked down or thrown until he stands again. After hit pause, status5
 * picks the phase. With neither MoveEnded nor IsLyingOnTheFloor set, he flies under gravity and
 * lands. With MoveEnded, he finishes any flight left and starts the stand-up while setting
 * IsLyingOnTheFloor. With IsLyingOnTheFloor, the stand-up plays with a small hop and he returns to
 * standing. Landing from a throw also costs health and can spend a life.
 */
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    //0x017C4A in SOR2.
    public class ZamzaKnockOutController_17C4A : IEnemyMoveController
    {
        //0x017C4C.
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            //0x017C5C.
            ref GameModel editableGame = ref frameInfo.EditableGameState;
            ref CharacterModel character = ref enemy.characterModel;
            ref ItemModel item = ref character.itemModel;
            ref SubItemModel subItem = ref item.subItemModel;

            //0x017C66.
            if (item.hitPauseTimer != 0)
            {
                //0x017C6E.
                item.hitPauseTimer--;
                return;
            }

            //0x017C70.
            ObjectStatus5 status5 = item.status5;
            if (status5.HasFlag(ObjectStatus5.b2_MoveEnded))
            {
                //0x017D2C.
                OnKnockoutMoveEnded_17D2A(ref editableGame, ref character);
                return;
            }

            //0x017C82.
            if (status5.HasFlag(ObjectStatus5.b3_IsLyingOnTheFloor))
            {
                //0x017D88.
                StandUp_17D84(ref editableGame, ref enemy);
                return;
            }

            //0x017C8E.
            int num;
            // The knock speed is pushed against his facing and shifted left 16 bits; for example,
            // 3 while facing right adds -196608 to velocity2.x each frame.
            num = character.knockedAndThrownVelocityX;

            //0x017C92 - Flips force direction if Zamza is right sided.
            item.velocity2.x += (subItem.IsFacingRight ? -num : num) << 16; //0x017CF0 - Applies knocked stat to the X velocity.
            // velocity3.y is his height, negative above the ground. velocity.y is the vertical
            // speed added to it each frame, and that speed grows by 16384 of gravity each frame.
            item.velocity3.y += item.velocity.y;
            item.velocity.y += 16384;
            // He lands only when he is falling or still and his height has returned to 0 or more.
            if (item.velocity.y >= 0 && item.velocity3.y >= 0)
            {
                //0x017D32.
                FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b4_IsBeingGrabbed, false);

                //0x017D48.
                bool throwEffect = status5.HasFlag(ObjectStatus5.b7_InitiateThrow);
                FlagUtilities.SetFlag(ref item.status5, ObjectStatus5.b7_InitiateThrow, false);

                //0x017D5E.
                if (throwEffect)
                {
                    // A thrown landing bounces with the true flag and costs damageTaken, while a
                    // plain knockdown bounces with false and takes no damage here.
                    controller.CheckGroundBounceEffect_EADE(frameInfo, ref character, true);
                    character.health -= character.damageTaken;
                    if (character.health <= 0)
                    {
                        //0x017D6C - d6 contains the enemy's health here.
                        var d0 = character.lives;
                        // For example, health 10 with damageTaken 30 drops to -20, and spending a
                        // life lifts it to 84 with maximum 104. With no lives left, status1 is
                        // cleared and object mode 6 takes over.
                        if (d0 != 0)
                        {
                            //0x017D80.
                            character.lives--;
                            CharacterController.UpdateVisualLives(frameInfo, character);
                            character.health += 104;
                            character.MaximumHealth = 104;
                        }
                        else
                        {
                            item.status1 = 0;
                            subItem.objectMode = 6;
                        }
                    }

                    //0x017DAE.
                    CharacterController.UpdateVisualHealth(frameInfo, character, -1, true, false);
                }
                else
                    controller.CheckGroundBounceEffect_EADE(frameInfo, ref character, false);
                
                EnemyKnockOutController.HitTheFloor(frameInfo, ref character);
            }
            else if (status5.HasFlag(ObjectStatus5.b7_InitiateThrow))
                controller.CheckThrownKnockingOtherCharacters(frameInfo, ref character);
        }

        //0x017D2A.
        void OnKnockoutMoveEnded_17D2A(ref GameModel game, ref CharacterModel character)
        {
            ref ItemModel item = ref character.itemModel;
            ref SubItemModel subItem = ref item.subItemModel;

            // While still in the air, this runs the same flight and landing test as the knocked
            // branch and returns until he is down.
            if (item.velocity3.y < 0)
            {
                //0x017C92 - Flips force direction if Zamza is right sided.
                int num = character.knockedAndThrownVelocityX;
                item.velocity2.x += (subItem.IsFacingRight ? -num : num) << 16; //0x017D4E - Applies knocked stat to the X velocity.
                item.velocity3.y += item.velocity.y;
                item.velocity.y += 16384;
                if (item.velocity.y < 0 || item.velocity3.y < 0)
                    return;
            }

            //0x017D4C.
            item.velocity3.y = 0;
            // On the ground the height is pinned to 0, and the knock animation must finish before
            // the stand-up starts; setting IsLyingOnTheFloor sends later frames to StandUp_17D84.
            if (!subItem.IsAnimationOver())
                return;

            //0x017D82.
            subItem.SetAnimation(AnimationId.i18_StandUp);

            //0x017D98.
            FlagUtilities.SetFlag(ref item.status5, ObjectStatus5.b2_MoveEnded, false);

            //0x017DB2.
            FlagUtilities.SetFlag(ref item.status5, ObjectStatus5.b3_IsLyingOnTheFloor, true);

            //0x017DBC.
            item.velocity3.y = 0;
        }

        //0x017D84.
        static void StandUp_17D84(ref GameModel game, ref EnemyModel enemy)
        {
            //0x017D8E.
            ref ItemModel item = ref enemy.characterModel.itemModel;
            ref SubItemModel subItem = ref item.subItemModel;
            int currentAnimationFrameProgress = subItem.currentAnimationFrameProgress;
            // Frame progress 16 to 57 is the hop: velocity.x moves him sideways under a gravity of
            // 28672 per frame. On touching down, all movement is cleared and progress jumps to 58,
            // skipping the rest of the hop frames.
            if (currentAnimationFrameProgress >= 16 && currentAnimationFrameProgress < 58)
            {
                item.velocity2.x = item.velocity.x;
                item.velocity3.y += item.velocity.y;
                item.velocity.y += 28672;

                if (item.velocity3.y >= 0)
                {
                    item.velocity3.y = 0;
                    item.velocity2.x = 0;
                    item.velocity = IntVector2Model.zero;
                    subItem.currentAnimationFrameProgress = 58;
                }
            }

            //0x017DD2.
            if (currentAnimationFrameProgress == 8)
            {
                //0x017DD6 - Only correct if the enemy's direction is right-sided.
                item.velocity3.y = 0;
                // At frame progress 8 the hop launches at 131072 (2 << 16) sideways and -262144
                // (-4 << 16) upward.
                item.velocity.x = (1 << 16) * 2;
                item.velocity.y = -262144;
                if (!subItem.IsFacingRight)
                    item.velocity.x = -item.velocity.x;
            }

            //0x017DA8.
            ReturnToStanding_17DA8(ref game, ref enemy);
        }

        //0x017DA8.
        static void ReturnToStanding_17DA8(ref GameModel game, ref EnemyModel enemy)
        {
            //0x017DA8.
            ref ItemModel item = ref enemy.characterModel.itemModel;
            ref SubItemModel subItem = ref item.subItemModel;
            
            // Runs on every stand-up frame but acts only once the animation is over; he then
            // stands in mode 2, vulnerable, no longer grabbed or lying, with 20 frames of
            // invincibility.
            if (!subItem.IsAnimationOver())
                return;

            //else, go to 0x017E32.
            subItem.SetAnimation(AnimationId.i0_Standing);
            subItem.objectMode = 2;
            
            //0x017E46.
            FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b4_IsBeingGrabbed, false);

            //0x017E62.
            FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b7_Vulnerable, true);

            //0x017E78.
            FlagUtilities.SetFlag(ref item.status5, ObjectStatus5.b3_IsLyingOnTheFloor, false);

            //0x017F04.
            item.invincibilityTimer = 20;
        }
    }
}
