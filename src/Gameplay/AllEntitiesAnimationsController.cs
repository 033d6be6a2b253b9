namespace Sor2NewEra.Gameplay
{
    /// <summary>
    /// Advances the animation of every active entity by one tick, once their moves have run.
    /// Animations loop; IsAnimationOver is true on the last tick, before the wrap.
    /// </summary>
    public class AllEntitiesAnimationsController
    {
        public void UpdateAnimations(ref GameModel game)
        {
            game.IterateItems((ref GameModel gameState, ref ItemModel item) =>
            {
                // A hit pause holds the current frame until its delay has run out.
                if (item.customHitPauseDelayFrames > 0)
                {
                    item.customHitPauseDelayFrames--;
                    return true;
                }
                UpdateAnimation(ref item.subItemModel);
                return true;
            });
            game.subItems.Iterate((ref SubItemModel subItem) =>
            {
                UpdateAnimation(ref subItem);
                return true;
            });
        }

        private static void UpdateAnimation(ref SubItemModel subItem)
        {
            // A different animation (the low bit is only the facing), or a current id of -1,
            // starts the next animation from its first tick.
            bool isNewAnimation = subItem.currentAnimationId < 0 || (subItem.currentAnimationId >> 1) != (subItem.nextAnimationId >> 1);
            subItem.currentAnimationId = subItem.nextAnimationId;
            if (isNewAnimation)
            {
                subItem.currentAnimationFrameProgress = 0;
                return;
            }

            // Animations with no logic data (the pack's extra effects) run on without wrapping; the
            // view then keeps their last frame.
            int duration = subItem.GetCurrentAnimationLogic()?.duration ?? 0;
            subItem.currentAnimationFrameProgress++;
            if (duration > 0 && subItem.currentAnimationFrameProgress >= duration)
            {
                subItem.currentAnimationFrameProgress = 0;
            }
        }
    }
}
