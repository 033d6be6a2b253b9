namespace Sor2NewEra.Gameplay
{
    public partial class GalsiaFallFromSkyController : IEnemyMoveController
    {
        /// <summary>
        /// Drop from above the screen; on landing the enemy crouches in the stand-up mode 38.
        /// </summary>
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            if (!Fall(frameInfo, ref enemy))
            {
                return;
            }
            ref SubItemModel subItem = ref enemy.characterModel.itemModel.subItemModel;
            subItem.SetAnimation(AnimationId.i1E_LandFromJump);
            subItem.objectMode = 38;
        }

        /// <summary>
        /// One frame of a fall, shared by the enemies that drop in: the height in velocity3.y
        /// grows by the speed in velocity.y, which gains 0x4000 (a quarter pixel) each frame.
        /// Returns true on the landing frame, once the motion is stopped and the landing sound is
        /// scheduled.
        /// </summary>
        public static bool Fall(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy)
        {
            ref ItemModel item = ref enemy.characterModel.itemModel;
            item.velocity3.y += item.velocity.y;
            item.velocity.y += 0x4000;
            if (item.velocity3.y < 0)
            {
                return false;
            }
            item.velocity3.y = 0;
            item.velocity = IntVector2Model.zero;
            int enemyId = item.subItemModel.objectIndex;
            frameInfo.Schedule(() => new AudioEffect(enemyId, ContentPacks.OriginalPackHash, "SE2", AudioEffect.Channel.sfx, false), 0);
            return true;
        }
    }
}
