/*
 * Runs the airborne part of the random jump each frame until he lands, then hands off with
 * animation 1A and object mode 34.
 */
namespace Sor2NewEra.Gameplay
{
    public class ZamzaStartJumpController_17FC4 : IEnemyMoveController
    {
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            // The random jump cannot be interrupted; it only follows its arc until landing.
            Jump_18000(ref enemy);
        }
        public static void Jump_18000(ref EnemyModel enemy)
        {
            ref CharacterModel character = ref enemy.characterModel;
            ref ItemModel item = ref character.itemModel;
            ref SubItemModel subItem = ref item.subItemModel;
            // The horizontal and vertical steps set by the jump setup are reapplied to velocity2
            // every frame. velocity.y serves as the height speed and grows by 16384 (0.25) per
            // frame.
            item.velocity2.x = item.velocity.x;
            item.velocity2.y = character.lastAttackedCharacterId;
            item.velocity3.y += item.velocity.y;
            item.velocity.y += 16384;
            // Height below 0 means he is still in the air. A launch at -5 pixels per frame from
            // height 0 lands on the 41st frame, where height and velocity2 are zeroed.
            if (item.velocity3.y < 0)
            {
                return;
            }

            item.velocity3.y = 0;
            item.velocity2 = IntVector2Model.zero;
            subItem.SetAnimation(AnimationId.i1A);
            subItem.objectMode = 34;
        }
    }
}
