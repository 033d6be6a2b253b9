/*
 * Drives Electra's electric whip. After the hit and grab checks and a return to standing when the
 * animation ends, the whip is active only on animation frames 26 to 110. While active, it checks
 * hits, electrocutes any character struck and advances modeTimer, which sets how far the chain of
 * whip pieces reaches. UpdateWhipBits walks the chain through each piece's referencedObjectId, and
 * UpdateWhipBitPosition places one piece and returns the next id. At modeTimer 32 the pieces are
 * cleared and the frame jumps to 111, which ends the active window.
 */
using UnityEngine;
using Sor2NewEra;

namespace Sor2NewEra.Gameplay
{
    public class ElectraElectricWhipAttackController : IEnemyMoveController
    {
        /// <summary>
        /// The table is indexed 0 to 15 by modeTimer, and each entry is divided by 0x240 before
        /// use, so index 15 (0xE100) gives 100 and index 0 gives 0.
        /// </summary>
        public static readonly int[] WipProgression_1E626 = new int[] { 0x00000, 0x00100, 0x00400, 0x00900, 0x01000, 0x01900, 0x02400, 0x03100, 0x04000, 0x05100, 0x06400, 0x07900, 0x09000, 0x0A900, 0x0C400, 0x0E100 };

        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref GameModel gameModel = ref frameInfo.EditableGameState;
            
            ref CharacterModel character = ref enemy.characterModel;
            
            ref ItemModel item = ref character.itemModel;

            ref var subItem = ref item.subItemModel;

            GameController gameController = frameInfo.Controller;
            
            // A true result ends this frame's update here, before the check for the end of the
            // animation.
            if (controller.CheckHitsAndGrabs(frameInfo, ref character))
            {
                return;
            }

            if (subItem.IsAnimationOver())
            {
                ReturnToStanding(ref subItem);
                return;
            }
            
            // Outside frames 26 to 110 the whip neither hits nor moves, and modeTimer does not
            // advance.
            if (subItem.currentAnimationFrameProgress < 26 || subItem.currentAnimationFrameProgress >= 111)
            {
                return;
            }
            
            controller.CheckHittingEntities_4FB2(frameInfo, ref character, true);

            // The struck character is found through attackedCharacterId and switched to the
            // Electrocuted animation.
            if (item.status1.HasFlag(ObjectStatus1.b1_IsHittingSomeone))
            {
                gameModel.ActOnSubItem(character.attackedCharacterId, static (ref GameModel g, ref SubItemModel s) =>
                {
                     s.SetAnimation(AnimationId.i1A_Electrocuted);
                });
            }
            
            enemy.modeTimer++;

            // Timer values 1 to 15 extend the whip, because the index 15 - timer falls and the
            // reach grows. For example, timer 1 uses index 14: 0xC400 / 0x240 = 87, which
            // UpdateWhipBits turns into distance 0x63 - 87 = 12. Timer 15 uses index 0, giving 99.
            if (enemy.modeTimer <= 15)
            {
                int progresssionIndex = 15 - enemy.modeTimer;

                UpdateWhipBits(ref gameModel, ref item, WipProgression_1E626[progresssionIndex] / 0x240);
            } 
            else if (enemy.modeTimer <= 31)
            {
                // Timer values 16 to 31 retract the whip, reading the table upward from index 0,
                // and hide the last piece of the chain on each frame.
                int progresssionIndex = enemy.modeTimer - 16;

                int id = UpdateWhipBits(ref gameModel, ref item, WipProgression_1E626[progresssionIndex] / 0x240);

                if (id != -1)
                {
                    gameModel.ActOnSubItem(id, static (ref GameModel game, ref SubItemModel subItem) =>
                    {
                        subItem.ignoreRendering = true;
                    });
                }
            } 
            else
            {
                // Timer 32 clears the referenced items, forces frame progress to 111 so the window
                // check above stops the whip, and resets modeTimer.
                gameController.ClearReferencedItems_570A(ref gameModel, ref subItem);
                
                subItem.currentAnimationFrameProgress = 111;
                enemy.modeTimer = 0;
            }
        }
        
        /// <summary>
        /// Returns the id of the last piece reached, or -1 when Electra references no piece. The
        /// reach becomes 0x63 - distance_d1; the first piece goes at that value minus 4, and later
        /// pieces go at 1, 2, 3… times the reach shifted right by 3. For example, a reach of 12
        /// puts the first piece at 8 and the later pieces at 1, 2 and so on.
        /// </summary>
        private int UpdateWhipBits(ref GameModel game, ref ItemModel item, int distance_d1)
        {
            ref var subItem = ref item.subItemModel;

            int basePosX = item.position.x;
            bool isFacingRight = subItem.IsFacingRight;
            
            int itemIndex = subItem.referencedObjectId;

            if (itemIndex == -1)
            {
                return -1;
            }
            
            int itemIndex2 = itemIndex;
            
            distance_d1 = 0x63 - distance_d1;
            
            int distance_d0 = distance_d1 - 4;

            itemIndex = UpdateWhipBitPosition(ref game, itemIndex, basePosX, isFacingRight, distance_d0);
            
            distance_d1 >>= 3;
                    
            int distanceIncrement_d1 = distance_d1;
            distance_d0 = distance_d1;

            while (itemIndex != -1)
            {
                itemIndex2 = itemIndex;

                itemIndex = UpdateWhipBitPosition(ref game, itemIndex, basePosX, isFacingRight, distance_d0);
                        
                distance_d1 += distanceIncrement_d1;
                distance_d0 = distance_d1;
            }

            // Only the final piece is moved 4 to the left of the spot its position call gave it.
            game.ActOnSubItem(itemIndex2, static (ref GameModel game, ref SubItemModel subItem) =>
            {
                subItem.screenPosition.x -= 4;
            });

            return itemIndex2;
        }

        /// <summary>
        /// Adds 0x49 to distance_d0, shifts it left 16 bits, negates it when facing left and adds
        /// the base x; the piece is drawn at that value plus 4 and made visible. For example,
        /// distance 12 facing right gives basePosX + (85 &lt;&lt; 16) + 4. The lambda writes the
        /// piece's referencedObjectId into the captured itemIndex, which is returned as the next
        /// link.
        /// </summary>
        private int UpdateWhipBitPosition(ref GameModel game, int itemIndex, int basePosX, bool isFacingRight, int distance_d0)
        {
            distance_d0 += 0x49;
            
            distance_d0 <<= 0x10;

            if (!isFacingRight)
            {
                distance_d0 *= -1;
            }

            distance_d0 += basePosX;

            game.ActOnSubItem(itemIndex, (ref GameModel game, ref SubItemModel subItem) =>
            {
                subItem.screenPosition.x = distance_d0 + 0x04;
                subItem.ignoreRendering = false;

                itemIndex = subItem.referencedObjectId;
            });

            return itemIndex;
        }

        private void ReturnToStanding(ref SubItemModel subItem)
        {
            subItem.SetAnimation(AnimationId.i0_Standing);
            subItem.objectMode = 2;
        }
    }
}
