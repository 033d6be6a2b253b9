using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    //0x020822 in SOR2.
    public class VehelitsInitializationController_20822 : IEnemyMoveController
    {
        //0x020918.
        private static readonly int[] bodyOffsets_20918 = new int[] {0, 393216, 589824, 720896, 589824, 393216, 0};

        //0x020824.
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            // The body is built only once seven free sub-item slots exist; until then only the
            // collision box and the raised position are reapplied each frame.
            GameController game = frameInfo.Controller;
            ref GameModel editableGame = ref frameInfo.EditableGameState;
            ref ItemModel item = ref enemy.characterModel.itemModel;
            ref SubItemModel subItem = ref item.subItemModel;

            //0x020834 - 0x020826. El Fantasma.
            if (GameSessionConfiguration.data.hasImprovements)
            {
                item.CollisionBox.rect.width = 32;
                item.CollisionBox.rect.x = -16;
            }

            //0x020838.
            item.velocity3.y = -4194304;

            //0x02083C.
            subItem.screenPosition.y = -4194304;

            //0x020840 - Ensures free sub items exist to build a whole body.
            if (game.GetNumberOfFreeSubItemSlots(ref editableGame) < 7)
                return;

            //0x02084A.
            enemy.enemySpecific_C0 = 0;

            //0x020852.
            subItem.objectMode = 24;

            //0x02085A.
            subItem.SetAnimation(AnimationId.i0_Standing);

            //0x020864.
            FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b7_Vulnerable, false);

            //0x020878.
            int nextSubObject = subItem.objectIndex;
            // Every body segment starts hidden with no further link; the spawn controller makes
            // them visible once the camera has stopped.
            SubItems.ActionOnSubItem initializeBodyPart = (ref GameModel game, ref SubItemModel subItem) =>
            {
                //0x02089C.
                subItem.pack = ContentPacks.OriginalPackHash;
                subItem.entityType = 29;
                subItem.paletteLine = 2;
                subItem.ignoreRendering = true;
                subItem.objectMode = 2;
                subItem.currentAnimationId = -1;
                subItem.referencedObjectId = -1;
                subItem.SetAnimation(AnimationId.i28);
            };

            // Each new segment is linked from the previous one through referencedObjectId, so the
            // body forms a singly linked chain starting at the main sub-item.
            for (int i = 0; i < 7; i++)
            {
                //0x020884.
                int freeSubItem = game.GetFreeSubItemSlot(ref editableGame);
                editableGame.ActOnSubItem(nextSubObject, (ref GameModel game, ref SubItemModel subItem) => subItem.referencedObjectId = freeSubItem);

                //0x020860.
                editableGame.ActOnSubItem(freeSubItem, initializeBodyPart);
                nextSubObject = freeSubItem;
            }

            //0x0208C0.
            sub_208C4(frameInfo, ref enemy);

            //0x020894.
            VehelitsStandingController_2099C.Update(frameInfo, ref enemy, controller, 79691776);
        }
        
        //0x0208C4.
        public static void sub_208C4(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy)
        {
            GameController game = frameInfo.Controller;
            ref GameModel editableGame = ref frameInfo.EditableGameState;
            ref ItemModel item = ref enemy.characterModel.itemModel;
            ref SubItemModel subItem = ref item.subItemModel;

            //0x0208CA - Calculates the axis increment for the X and Y position of each sub object based on the main one and its current velocity.
            int d0 = item.position.x; //Was a (x value).
            int a3 = item.position.y; //Was d4 (y value).
            
            // Positions are 16.16 fixed point, so 32 << 16 is 32 pixels.
            a3 += item.velocity3.y;
            a3 -= (1 << 16) * 32;

            // The span between the body's current position and the fixed anchor (1376, 96) is
            // split into eighths; each segment moves one eighth further along that line.
            int d1 = 1376 * (1 << 16) - d0;
            int d2 = 96 * (1 << 16) - a3;

            d1 >>= 3;
            d2 >>= 3; //Divides into 8 parts to fill the length and height of the whole Vehelits.

            //0x0208E2 - Sets the axis of each sub object.
            int referencedObject = subItem.referencedObjectId;
            int i = 0;
            // The chain has at most seven links because the table has seven entries; a longer
            // chain would index past its end.
            while (referencedObject >= 0)
            {
                d0 += d1;
                a3 += d2; //Was a4.

                // Each segment gets a vertical offset from the table, rising to 11 pixels (720896
                // >> 16) at the middle segment and falling back to zero, so the body arches.
                int offset_d4 = bodyOffsets_20918[i] + a3; //Referenced as 0xD4.

                editableGame.ActOnSubItem(referencedObject,
                    (ref GameModel game, ref SubItemModel subItem) =>
                    {
                        subItem.screenPosition.x = d0;
                        subItem.screenPosition.y = offset_d4;
                        referencedObject = subItem.referencedObjectId;
                    });
                i++;
            }
        }
    }
}
