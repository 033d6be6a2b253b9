/*
 * Holds the shadow entrance until it should drop. While enemy.mode is nonzero, it waits for
 * Zamza's screen x to be 256 or less and for a player within 64 on x, then sets mode 0. From then
 * on modeTimer counts down, and when it reaches zero the object mode becomes 52 with animation 32
 * and a music stop is scheduled.
 */
using System.Linq;
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    //0x01830E in SOR2.
    public class ZamzaShadowInitializationController_1830E : IEnemyMoveController
    {
        //0x018310.
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            Update(frameInfo, ref enemy, controller);
        }

        //0x018312.
        public static void Update(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref GameModel editableGame = ref frameInfo.EditableGameState;
            ref CharacterModel character = ref enemy.characterModel;
            ref ItemModel item = ref character.itemModel;
            ref SubItemModel subItem = ref item.subItemModel;
            EnemyController.CheckDistanceData checkDistData;

            //0x018320.
            if (enemy.mode != 0)
            {
                //0x018326.
                int cameraPosX = editableGame.cameraPosition.x;
                // Camera x plus the whole-unit part of his x gives the same screen test as
                // ZamzaController_17BAC, with a limit of 256.
                int itemPosX = item.position.x >> 16;
                if (cameraPosX + itemPosX > 256)
                    return;

                //Distance from any player to enemy.
                checkDistData = new EnemyController.CheckDistanceData();

                //0x018344.
                bool distVal = controller.CheckDistanceToPlayers(ref editableGame, ref enemy, ref checkDistData, false);
                //0x018352.
                if (!distVal || (checkDistData.distance_d2_d3.x > 64))
                    return;

                //else, go to 0x01835E.
                enemy.mode = 0;
            }

            //0x018368.
            ref int modeTimer = ref enemy.modeTimer;
            // This decrements and then tests, so the 60 set at initialization gives 60 updates in
            // mode 0 before the drop.
            var d0 = modeTimer - 1;
            modeTimer = d0;
            if (d0 != 0)
                return;

            //0x01837A.
            item.velocity = IntVector2Model.zero;
            character.lastAttackedCharacterId = -1;

            //0x018380.
            subItem.SetAnimation(AnimationId.i32);
            // The music stop is scheduled in the same frame, with the argument 2.5.
            subItem.objectMode = 52;

            //0x01839A.
            frameInfo.Schedule(() => new StopMusicEffect(2.5f), 0);
        }
    }
}
