/*
 * Plays Electra's bar activation animation and spawns one shawl particle on each of its frames 0
 * and 16. When the animation ends, it puts her back in the standing pose with objectMode 2. It
 * also clears her move flag, makes her vulnerable again and updates the enemy whose entityType is
 * 7. InitializeShawlParticle copies her position and facing, claims a free item slot and fills in
 * the new item's motion, animation and timer, mirroring the horizontal value when she faces right.
 */
using UnityEngine;
using Sor2NewEra;

namespace Sor2NewEra.Gameplay
{
    public class ElectraBarActivationController : IEnemyMoveController
    {
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref GameModel gameModel = ref frameInfo.EditableGameState;
            
            ref ItemModel item = ref enemy.characterModel.itemModel;
            ref var subItem = ref item.subItemModel;

            // Particles spawn only on the exact frames 0 and 16, so each one is created once per
            // play of the animation; on all other frames this only checks whether the animation
            // has ended.
            switch (subItem.currentAnimationFrameProgress)
            {
                case 0 : {
                    InitializeShawlParticle(frameInfo, ref item, 0, -3342336, 8, 32, 0, 49152, 30);
                    break;
                }
                
                case 16 : {
                    InitializeShawlParticle(frameInfo, ref item, 786432, -5505024, 10, 34, 131072, 65536, 4); 
                    break;
                }
            }
            
            // Nothing else changes until the animation finishes; the reset below runs on the frame
            // IsAnimationOver reports true.
            if (!subItem.IsAnimationOver())
            {
                return;   
            }
            
            subItem.SetAnimation(AnimationId.i0_Standing);
            subItem.objectMode = 2;
            
            enemy.enemyStatus.SetFlag(EnemyStatus.b0_IsExecutingAnEnemyMove, false);
            
            item.status1.SetFlag(ObjectStatus1.b7_Vulnerable, true);
            
            // The static callback's gameModel and enemy parameters shadow the outer ones, so
            // inside it enemy is the iterated enemy, not Electra. It returns false for an
            // entityType 7 match and true for every other enemy.
            gameModel.enemies.Iterate(ref gameModel, static (ref GameModel gameModel, ref EnemyModel enemy) =>
            {
                ref var subItem = ref enemy.characterModel.itemModel.subItemModel;
             
                if (subItem.entityType == 7)
                {
                    // These two values are raised by 2 rather than set, so the result depends on
                    // what that enemy's objectMode and nextAnimationId already held.
                    subItem.objectMode += 2;
                    subItem.nextAnimationId += 2;
                    subItem.IsFacingRight = true;
                    enemy.mode = 0;
                    return false;
                }

                return true;
            });
        }
        
        /// <summary>
        /// The _d0 to _d5 arguments become the particle's velocity3, animation, objectMode and
        /// velocity, and modeTimer becomes its modeSpecificTimer.
        /// </summary>
        private void InitializeShawlParticle(IUpdateFrameControllableInfo frameInfo, ref ItemModel item, int velocity3X_d0, int velocity3Y_d1, int animationId_d2, int objectMode_d3, int velocityX_d4, int velocityY_d5, int modeTimer)
        {
            GameController controller = frameInfo.Controller;

            ref var gameState = ref frameInfo.EditableGameState;

            // Position and facing are copied into locals because a ref parameter cannot be
            // captured by the lambda below; the lambda's own item parameter is the item in the new
            // slot.
            var basePosition = item.position;
            bool isFacingRight = item.subItemModel.IsFacingRight;

            int slot = controller.GetFreeItemSlot_10F6C(ref gameState);

            // -1 means no free slot, so the particle is skipped and nothing else happens.
            if (slot == -1)
            {
                return;
            }

            gameState.ActOnItem(slot, (ref GameModel game, ref ItemModel item) =>
            {
                ref var subItem = ref item.subItemModel;
                
                subItem.objectMode = objectMode_d3;
                
                item.velocity.x = velocityX_d4;
                item.velocity.y = velocityY_d5;
                
                item.position = basePosition;
                
                // If bit 0x100000 of the vertical value is clear, the particle starts 65536 lower
                // in y and its velocity3.y is raised by the same amount. For example, -3342336 has
                // that bit clear, so velocity3.y becomes -3276800.
                if ((velocity3Y_d1 & 0x100000) == 0)
                {
                    item.position.y -= 65536;
                    velocity3Y_d1 += 65536;
                }
                
                // screenPosition takes the adjusted position, so the 65536 shift applies to both
                // positions.
                subItem.screenPosition = item.position;
                
                // With 786432 and facing right, velocity3.x becomes -786432; the first call passes
                // 0, which mirroring leaves unchanged.
                if (isFacingRight)
                {
                    velocity3X_d0 = -velocity3X_d0;
                }
                
                item.velocity3.x = velocity3X_d0;
                item.velocity3.y = velocity3Y_d1;
                
                subItem.SetAnimation(animationId_d2);
                
                subItem.IsFacingRight = isFacingRight;
                
                subItem.pack = ContentPacks.OriginalPackHash;
                subItem.entityType = 8;
                
                subItem.ignoreRendering = false;
                subItem.currentAnimationId = -1;
                
                // These are reset so that no flags or motion from the slot's earlier contents
                // carry into the particle.
                item.status1 = default;
                item.status5 = default;
                item.velocity2 = default;
                
                subItem.customZOrder = -1;
                subItem.referencedObjectId = -1;
                
                item.modeSpecificTimer = modeTimer;
            });
        }
    }
}
