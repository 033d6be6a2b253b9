/*
 * Flies the dying machine between random points and blows it up. sub_209E0 moves it one step per
 * frame along a stored course while modeTimer lasts, then picks a new camera-relative target point
 * and sets an 80-frame course toward it; the hit-reaction controller calls it too. When UpdateMove
 * finds the timer at 0, it clears referenced items, puts the object in standby with its status
 * cleared, spawns an explosion and schedules a voice sound.
 */
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    public class VehelitsDeathController_20B94 : IEnemyMoveController
    {
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            GameController gameController = frameInfo.Controller;
            ref var game = ref frameInfo.EditableGameState;
            ref var item = ref enemy.characterModel.itemModel;
            ref var subItem = ref item.subItemModel;
                    
            // A course that ends with the timer at exactly 0 (a timer of 1 decremented to 0 still
            // moves) leads to the explosion on the next call.
            if (enemy.modeTimer == 0)
            {
                gameController.ClearReferencedItems_570A(ref game, ref subItem);
                subItem.objectMode = ObjectMode.i00_Standby;
                item.status1 = (ObjectStatus1)0;
                CharacterController.SpawnExplosion(frameInfo, ref item, new IntVector2Model(1376 << 16, 80 << 16), 8, 9);

                int objectIndex = subItem.objectIndex;
                frameInfo.Schedule((() => new AudioEffect(objectIndex, ContentPacks.OriginalPackHash, "25", AudioEffect.Channel.voice, false)), 0);
                return;
            }
            sub_209E0(frameInfo, ref enemy, controller);
        }

        /// <summary>
        /// Position x advances by velocity.x, position y by the value kept in
        /// character.lastAttackedCharacterId, and velocity3.y by velocity.y, so these three fields
        /// hold the course steps. A negative initialPosX makes the target x start from minus the
        /// camera x.
        /// </summary>
        public static void sub_209E0(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy,
            EnemyController controller, int initialPosX = -1)
        {
            GameController gameController = frameInfo.Controller;
            ref var game = ref frameInfo.EditableGameState;

            ref var character = ref enemy.characterModel;
            ref var item = ref character.itemModel;
            
            if (--enemy.modeTimer >= 0)
            {
                item.position.x += item.velocity.x;
                item.position.y += character.lastAttackedCharacterId;
                item.velocity3.y += item.velocity.y;
                VehelitsInitializationController_20822.sub_208C4(frameInfo, ref enemy);
                return;
            }

            int posX = (initialPosX < 0)? (-game.cameraPosition.x << 16): initialPosX;
            posX += EnemyController.GetRandomValue_2(ref game, 0, 320) << 16;
            int posY = (game.cameraPosition.y << 16) + 12058624;
            posY += EnemyController.GetRandomValue_2(ref game, 0, 32) << 16;            
            int posDepth = (int)(0xFFDF << 16);
            posDepth += EnemyController.GetRandomValue_2(ref game, 0, 32) << 16;

            posX -= item.position.x;
            posY -= item.position.y;
            posDepth -= item.velocity3.y;
            
            // Each step is the gap divided by 1280 and then shifted left 4, that is 1/80 of the
            // gap per frame, to match the 80-frame timer. Example: a gap of 80 << 16 gives 4096
            // and then 65536, one whole unit per frame for 80 frames. The division truncates
            // before the shift, so every step is a multiple of 16.
            posX /= 1280;
            posY /= 1280;
            posDepth /= 1280;
            
            posX <<= 4;
            posY <<= 4;
            posDepth <<= 4;
            
            item.velocity.x = posX;
            character.lastAttackedCharacterId = posY;
            item.velocity.y = posDepth;

            enemy.modeTimer = 80;
        }
    }
}
