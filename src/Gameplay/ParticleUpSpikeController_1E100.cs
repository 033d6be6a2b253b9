/*
 * Animates the four linked spikes of an up-spike throw. Each frame it stops on hits or grabs,
 * calls ParticleForwardSpikeController_1E08A.sub_1E33E and advances modeTimer. While modeTimer is
 * 1 to 9 it reads WipProgression_1E626 at indexes 8 down to 0, and while it is 10 to 19 at indexes
 * 0 to 9. Each table value is scaled into x and y offsets for the chain. Past 19 it clears the
 * chain's references and returns through ParticleController_1E540.loc_1E034.
 */
namespace Sor2NewEra.Gameplay
{
    public class ParticleUpSpikeController_1E100 : IEnemyMoveController
    {
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            GameController gameController = frameInfo.Controller;
            ref GameModel game = ref frameInfo.EditableGameState;
            ref CharacterModel self = ref enemy.characterModel;
            ref ItemModel item = ref self.itemModel;
            ref SubItemModel subitem = ref item.subItemModel;

            if (controller.CheckHitsAndGrabs(frameInfo, ref self))
                return;

            ParticleForwardSpikeController_1E08A.sub_1E33E(frameInfo, ref enemy, controller);

            enemy.modeTimer++;

            // The first window walks the table backwards and the second walks it forwards, so the
            // offsets change one way and then reverse.
            if (enemy.modeTimer <= 9)
            {
                int value = 9 - enemy.modeTimer;
                value = ElectraElectricWhipAttackController.WipProgression_1E626[value];
                // The same table value is divided by 296 for x and by 345 for y, so the two axes
                // move by different amounts.
                ParticleForwardSpikeController_1E08A.UpdateSpikeX_1E196(ref game, ref item, value / 296);
                UpdateSpikeY_1E1E6(ref game, ref item, value / 345);
            }
            else if (enemy.modeTimer <= 19)
            {
                int value = enemy.modeTimer - 10;
                value = ElectraElectricWhipAttackController.WipProgression_1E626[value];
                ParticleForwardSpikeController_1E08A.UpdateSpikeX_1E196(ref game, ref item, value / 296);
                UpdateSpikeY_1E1E6(ref game, ref item, value / 345);
            }
            else
            {
                //loc_1E048
                gameController.ClearReferencedItems_570A(ref game, ref subitem);

                ParticleController_1E540.loc_1E034(ref enemy);
            }
        }











        /// <summary>
        /// The first link is placed 60 − d1 px above the base offset. The other three are placed at
        /// one, two and three quarters of that, following referencedObjectId from link to link. For
        /// example, d1 = 0 puts the links 128, 83, 98 and 113 px above the body.
        /// </summary>
        public static void UpdateSpikeY_1E1E6(ref GameModel game, ref ItemModel item, int d1)
        {
            int spikeItemId = item.subItemModel.referencedObjectId;

            int value = 128 - d1 - 68;
            d1 = value;


            sub_1E21C(ref game, ref item, d1, spikeItemId);


            // step is a quarter of the first link's offset, with integer truncation. For example,
            // 60 gives 15.
            d1 >>= 2;

            int end = d1;
            value = d1;

            game.ActOnSubItem(spikeItemId, (ref GameModel game, ref SubItemModel subItem) => {
                // The lambda writes the captured local, which moves the walk on to the next spike
                // in the chain.
                spikeItemId = subItem.referencedObjectId;
            });

            sub_1E21C(ref game, ref item, value, spikeItemId);


            d1 += end;
            value = d1;

            game.ActOnSubItem(spikeItemId, (ref GameModel game, ref SubItemModel subItem) => {
                spikeItemId = subItem.referencedObjectId;
            });

            sub_1E21C(ref game, ref item, value, spikeItemId);


            d1 += end;
            value = d1;

            game.ActOnSubItem(spikeItemId, (ref GameModel game, ref SubItemModel subItem) => {
                spikeItemId = subItem.referencedObjectId;
            });

            sub_1E21C(ref game, ref item, value, spikeItemId);
        }

        private static void sub_1E21C(ref GameModel game, ref ItemModel item, int d0, int spikeItemId)
        {
            // Adds the 68 px base, converts pixels to 16.16 and subtracts the result from the
            // body's y. A larger d0 therefore places the spike higher on screen.
            d0 = d0 + 68;
            d0 = d0 << 16;
            d0 = -d0;
            d0 = d0 + item.position.y;

            game.ActOnSubItem(spikeItemId, (ref GameModel game, ref SubItemModel subItem) => {
                subItem.screenPosition.y = d0;
            });
        }
    }
}
