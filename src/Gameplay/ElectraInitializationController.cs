/*
 * Starts Electra's entry according to her mode, which is read once and reset to 0. Mode 1 turns on
 * the invincibility timer and makes her invulnerable, with objectMode 22 and animation 4. Modes 2,
 * 3 and 4 offset her vertically by 0x1000000, hide her and run the fall-wait or fall-start step in
 * the same frame; mode 4 also turns on the invincibility timer. Any other mode returns her to
 * standing. ElectraShawlBitController.Update moves a spawned piece until it settles, then clears
 * it.
 */
using UnityEngine;
using Sor2NewEra;

namespace Sor2NewEra.Gameplay
{
    public class ElectraInitializationController : IEnemyMoveController
    {
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref ItemModel item = ref enemy.characterModel.itemModel;
            
            ref var subItem = ref item.subItemModel;

            // The mode is captured before it is cleared, so the switch sees the requested value
            // while enemy.mode is left at 0 whichever branch runs.
            int mode = enemy.mode;
            
            enemy.mode = 0;

            switch (mode)
            {
                // Mode 0, and any value outside 1 to 4, skips to the end and finishes the move in
                // the standing pose with objectMode 2.
                case 0: break;
                
                case 1: {
                    enemy.enemyStatus.SetFlag(EnemyStatus.b3_ActivateInvincibilityTimer);
                    item.status1.SetFlag(ObjectStatus1.b7_Vulnerable, false);
                    enemy.mode = 0;
                    subItem.objectMode = 22;
                    subItem.SetAnimation(4);
                    return;  
                }
                
                case 2:
                case 4: {
                     
                    // velocity3.y is set to -0x1000000 and the same amount is taken off
                    // screenPosition.y, so the drawn position matches in this same frame.
                    item.velocity3.y = -0x1000000;
                    subItem.screenPosition.y -= 0x1000000;
                    subItem.ignoreRendering = true;
                     
                    subItem.objectMode = 42;
                    subItem.SetAnimation(AnimationId.i0_Standing);
                    
                    if (mode == 4)
                    {
                        enemy.enemyStatus.SetFlag(EnemyStatus.b3_ActivateInvincibilityTimer);
                    }
                    
                    // This is called directly so that the next step starts in this frame rather
                    // than at a later dispatch.
                    ElectraWaitToFallController_162E0.Sub_162E0(frameInfo, ref enemy, controller);
                    return;  
                }

                case 3: {
                    item.velocity3.y = -0x1000000;
                    subItem.screenPosition.y -= 0x1000000;
                    subItem.ignoreRendering = true;
                    
                    subItem.objectMode = 44;
                    subItem.SetAnimation(AnimationId.i0_Standing);

                    // As with modes 2 and 4, the next step runs in this same frame.
                    ElectraInitiateFallController_16306.Sub_16306(frameInfo, ref enemy, controller);
                    return;  
                }
            }
            
            
            enemy.enemyStatus.SetFlag(EnemyStatus.b0_IsExecutingAnEnemyMove, false);
            subItem.objectMode = 2;
            subItem.SetAnimation(AnimationId.i0_Standing);
        }
    }

    public class ElectraInitiateFallController_16306 : IEnemyMoveController
    {
        /// <summary>
        /// Clears the move flag and sets her facing from the isTargetToTheRight result of
        /// CheckDistanceToPlayers. It then makes her visible with animation 50 and objectMode 30,
        /// zeroes her velocity and schedules voice sound "8" from the original pack for her object
        /// index.
        /// </summary>
        public static void Sub_16306(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref var game = ref frameInfo.EditableGameState;
            ref var item = ref enemy.characterModel.itemModel;

            ref SubItemModel subItem = ref item.subItemModel;
                
            EnemyController.CheckDistanceData data = default;
                
            // The boolean result is ignored; facing is taken from data whatever the call returns.
            controller.CheckDistanceToPlayers(ref game, ref enemy, ref data);
                
            subItem.IsFacingRight = data.isTargetToTheRight_d1_0;
            
            enemy.enemyStatus.SetFlag(EnemyStatus.b0_IsExecutingAnEnemyMove, false);
            
            subItem.ignoreRendering = false;
            subItem.SetAnimation(50);
            subItem.objectMode = 30;
        
            item.velocity = IntVector2Model.zero;
            
            
            // The index is copied to a local because the scheduled lambda cannot capture the ref
            // item.
            int entityIndex = item.subItemModel.objectIndex;
            
            
            frameInfo.Schedule(() => new AudioEffect(entityIndex, ContentPacks.OriginalPackHash, "8", AudioEffect.Channel.voice), 0);
        }

        /// <summary>
        /// This runs the same step as the direct call made for mode 3, so both routes behave alike.
        /// </summary>
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            Sub_16306(frameInfo, ref enemy, controller);
        }
    }

    public class ElectraShawlBitController : IEnemyMoveController
    {
        /// <summary>
        /// Puts a piece back at rest: no motion offsets, objectMode 0, no status flags, and
        /// visible.
        /// </summary>
        public static void ClearShawlBit(ref ItemModel item)
        {
            ref var subItem = ref item.subItemModel;
            
            item.velocity2 = IntVector2Model.zero;
            item.velocity3.y = 0;
            subItem.objectMode = 0;
            item.status1 = default;
            subItem.ignoreRendering = false;
        }

        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            Update(ref enemy.characterModel.itemModel);
        }

        /// <summary>
        /// A piece thrown off when Electra enters from the bar: it drifts by velocity.x (mirrored
        /// like its spawn offset) and sinks by velocity.y until it reaches the floor, lies there
        /// for modeSpecificTimer frames and is then cleared.
        /// </summary>
        public static void Update(ref ItemModel item)
        {
            ref var subItem = ref item.subItemModel;
            // A negative velocity3.y is the flying phase, and velocity.y is added to it each
            // frame. For example, -3276800 with 49152 added per frame reaches 0 on the 67th frame.
            if (item.velocity3.y < 0)
            {
                item.velocity2.x = subItem.IsFacingRight ? -item.velocity.x : item.velocity.x;
                item.velocity3.y += item.velocity.y;
                // The value is clamped so that it lands at exactly 0, which ends the flying phase;
                // the landing frame itself does not count down the timer.
                if (item.velocity3.y > 0)
                {
                    item.velocity3.y = 0;
                }
                return;
            }
            // Because of the pre-decrement, a timer of 4 clears the piece on the 4th grounded
            // frame, and a timer already at 0 or below clears it on the first.
            if (--item.modeSpecificTimer <= 0)
            {
                ClearShawlBit(ref item);
            }
        }
    }
}
