/*
 * Keeps the hidden Vehelits body waiting until the camera reaches it, then starts the fight. While
 * waiting it replays sound SE45 on a random timer. Once cameraPosition.x is exactly -1216, it
 * switches to object mode 2 with animation 48, makes the main object vulnerable and walks the
 * chain of body sub items to show each one.
 */
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    //0x020934 in SOR2.
    public class VehelitsSpawnController_20934 : IEnemyMoveController
    {
        //0x020936.
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref GameModel editableGame = ref frameInfo.EditableGameState;
            ref ItemModel item = ref enemy.characterModel.itemModel;
            ref SubItemModel subItem = ref item.subItemModel;

            //0x02093E.
            int objectIndex = subItem.objectIndex;
            // Going below zero reloads the counter from GetRandomValue_2 with bounds 160 and 200
            // and schedules SE45 on the prioritary channel, so the sound repeats on that interval.
            enemy.enemySpecific_C0--;
            if (enemy.enemySpecific_C0 < 0)
            {
                enemy.enemySpecific_C0 = EnemyController.GetRandomValue_2(ref editableGame, 160, 200);
                frameInfo.Schedule(() =>
                {
                    //0x020962.
                    return new AudioEffect(objectIndex, ContentPacks.OriginalPackHash, "SE45", AudioEffect.Channel.prioritary);
                }, 0);
            }

            //0x02096A.
            if (((-editableGame.cameraPosition.x) - 1216) != 0)
                return;

            //0x02096E.
            subItem.objectMode = 2;

            //0x020976.
            subItem.SetAnimation(AnimationId.i48);

            //0x020980.
            FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b7_Vulnerable, true);

            //0x020994.
            int referencedObject = subItem.referencedObjectId;
            // Each part's referencedObjectId names the next part, and the chain ends at a negative
            // id; the lambda both unhides the part and advances referencedObject, which is what
            // lets this loop end.
            while (referencedObject >= 0)
            {
                editableGame.ActOnSubItem(referencedObject, (ref GameModel game, ref SubItemModel subItem) =>
                {
                    //0x0209B8.
                    subItem.ignoreRendering = false;
                    referencedObject = subItem.referencedObjectId;
                });
            }
        }
    }
}
