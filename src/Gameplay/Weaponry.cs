
/*
 * Per-frame movement for two item kinds. FlyingWeaponController switches the item off when a
 * projectile hit registers, ends its flight when a counter in velocity.y reaches zero, and knocks
 * it back with a sound when world collision reports a bounce. GrenadeController_11C62 sets a
 * random timer and hands over to GrenadeController_11C7A in the same frame.
 */
namespace Sor2NewEra.Gameplay
{
    public class FlyingWeaponController : IItemMoveController
    {
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref ItemModel item)
        {
            var gameController = frameInfo.Controller;
            ref var game = ref frameInfo.EditableGameState;
            ref var subItemModel = ref item.subItemModel;
            // Zeroed first, so a nonzero value after CheckProjectileHit_4B92 means that call
            // registered a hit this frame.
            item.hitPauseTimer = 0;
            gameController.CheckProjectileHit_4B92(frameInfo, ref item);
            if (item.hitPauseTimer != 0)
            {
                subItemModel.objectMode = 0;
                item.status1 = (ObjectStatus1)0;
                subItemModel.ignoreRendering = false;
                return;
            }

            item.velocity2.x += item.velocity.x;
            // Here velocity.y counts down by one each frame, and the frame it reaches 0 ends the
            // flight.
            item.velocity.y--;
            if (item.velocity.y == 0)
            {
                item.velocity2 = new IntVector2Model();
                item.velocity3.y = 0;
                subItemModel.objectMode = 8;
                subItemModel.SetAnimation(22);
                EnemyController.UpdateItemPositionAndCheckWorldCollisions(ref game, ref item, out _, out var bounce);
                return;
            }

            EnemyController.UpdateItemPositionAndCheckWorldCollisions(ref game, ref item, out _, out var bounce2);
            if (!bounce2)
                return;
            subItemModel.objectMode = 4;
            subItemModel.SetAnimation(20);
            item.velocity.y = -2 * 65536;
            // Negated before the arithmetic shift, so the x speed reverses and is quartered: 65536
            // becomes -16384.
            item.velocity.x = -item.velocity.x >> 2;
            var index = subItemModel.objectIndex;
            frameInfo.Schedule(() =>
                new AudioEffect(index, ContentPacks.OriginalPackHash, "SE10", AudioEffect.Channel.sfx, false), 0);
        }
    }

    public class GrenadeController_11C62 : IItemMoveController
    {
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref ItemModel item)
        {
            var _ = frameInfo.Controller;
            ref var model = ref frameInfo.EditableGameState;
            ref var subItemModel = ref item.subItemModel;
            // The random killCount comes from the range 60 to 200.
            item.killCount = EnemyController.GetRandomValue_2(ref model, 60, 200);
            subItemModel.objectMode = 8;
            GrenadeController_11C7A.Update(frameInfo, ref item);
        }
    }
}
