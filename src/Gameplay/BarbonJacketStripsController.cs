/*
 * Moves and flickers every sub-item that shares this item's code id until a per-item countdown
 * ends. While the timer is nonzero, each match adds its velocity to its screen position, its y
 * velocity grows by 4096, and its visibility toggles on even global-timer frames. At zero the
 * item's references are cleared and the item is switched off.
 */
using Sor2NewEra.RomExtract;

namespace Sor2NewEra.Gameplay
{
    public class BarbonJacketStripsController : IItemMoveController
    {
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref ItemModel item)
        {
            ref GameModel model = ref frameInfo.EditableGameState;
            ref SubItemModel subItemModel = ref item.subItemModel;
            var barbonJacketCode = subItemModel.CodeId;
            // Pre-decrement: a timer set to N gives N-1 moving frames, and the cleanup runs on the
            // Nth call.
            if (--item.modeSpecificTimer == 0)
            {
                frameInfo.Controller.ClearReferencedItems_570A(ref model, ref subItemModel);
                subItemModel.objectMode = 0;
                item.status1 = (ObjectStatus1)0;
            }
            else
            {
                var shouldToggleVisibility = (model.globalTimer & 1) == 0;
                model.subItems.Iterate(
                    (ref SubItemModel subItem) =>
                    {
                        if (subItem.CodeId == barbonJacketCode)
                        {
                            subItem.screenPosition += subItem.customVelocity_DecBuffer_0_4;
                            subItem.customVelocity_DecBuffer_0_4.y += 64 * 64;
                            if (shouldToggleVisibility)
                                subItem.ignoreRendering = !subItem.ignoreRendering;
                        }

                        return true;
                    }, false);
            }
        }
    }
}
