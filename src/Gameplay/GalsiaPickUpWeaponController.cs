/*
 * Finishes an enemy's weapon pick-up, and until the animation ends it only checks hits and grabs.
 * After that, a held item whose CodeId matches the enemy (31 for CodeId 5, 30 for CodeId 4) makes
 * it an armed knife enemy. Any other held item is dropped, and the enemy returns to standing in
 * object mode 2.
 */
namespace Sor2NewEra.Gameplay
{
    public class GalsiaPickUpWeaponController : IEnemyMoveController
    {
        public void UpdateMove(
            IUpdateFrameControllableInfo frameInfo,
            ref EnemyModel enemy,
            EnemyController controller)
        {
            ref GameModel game = ref frameInfo.EditableGameState;
            ref CharacterModel characterModel = ref enemy.characterModel;
            ref ItemModel itemModel = ref characterModel.itemModel;
            ref SubItemModel subItemModel = ref itemModel.subItemModel;
            if (!subItemModel.IsAnimationOver())
            {
                controller.CheckHitsAndGrabs(frameInfo, ref characterModel);
            }
            else
            {
                bool knifeSet = false;
                if (itemModel.heldItemId != -1)
                {
                    // itemCodeId is a plain local so the lambda can set it; its starting value of
                    // -1 matches neither pair.
                    int itemCodeId = -1;
                    game.ActOnSubItem(itemModel.heldItemId, delegate (ref GameModel game, ref SubItemModel subItem)
                    {
                        itemCodeId = subItem.CodeId;
                    });
                    if ((subItemModel.CodeId == 5 && itemCodeId == 31)
                        || (subItemModel.CodeId == 4 && itemCodeId == 30))
                    {
                        GalsiaInitializationController.SetKnifeGalsia(frameInfo, ref enemy, controller);
                        knifeSet = true;
                    }
                    else
                    {
                        // Facing is flipped around DisposeWeapon so the item is dropped as if the
                        // enemy faced the other way, then restored.
                        subItemModel.IsFacingRight = !subItemModel.IsFacingRight;
                        CharacterController.DisposeWeapon(ref game, ref characterModel);
                        subItemModel.IsFacingRight = !subItemModel.IsFacingRight;
                    }
                }
                // The enemy returns to standing unless SetKnifeGalsia ran, so the object mode 34
                // it set is kept.
                if (!knifeSet)
                {
                    subItemModel.SetAnimation(AnimationId.i0_Standing);
                    subItemModel.objectMode = 2;
                }
            }
        }
    }
}
