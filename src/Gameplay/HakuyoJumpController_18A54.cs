namespace Sor2NewEra.Gameplay
{
    public partial class HakuyoJumpController_18A54 : IEnemyMoveController
    {
        /// <summary>
        /// Applies gravity each frame. velocity3.y is the height, which is negative in the air, and
        /// velocity.y grows by 16384, a quarter pixel, every frame.
        /// </summary>
        public static void loc_18AAE(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref var game = ref frameInfo.EditableGameState;
            ref var itemModel = ref enemy.characterModel.itemModel;
            ref var subItemModel = ref itemModel.subItemModel;
            itemModel.velocity2.x = itemModel.velocity.x;
            itemModel.velocity3.y += itemModel.velocity.y;
            itemModel.velocity.y += 16384;
            // On landing, all motion is cleared and the landing pose is held for 100 frames.
            // Animations 6 and 7 get 110 frames.
            if (itemModel.velocity3.y >= 0)
            {
                itemModel.velocity3.y = 0;
                itemModel.velocity2.x = 0;
                itemModel.velocity = IntVector2Model.zero;
                int animationRemainingFrames = 100;
                if ((subItemModel.currentAnimationId & ~1) == 6)
                {
                    animationRemainingFrames += 10;
                }
                subItemModel.currentAnimationFrameProgress = animationRemainingFrames;
                loc_18A7E(frameInfo, ref enemy, controller);
                return;
            }
            var enemyData = new Gameplay.EnemyController.CheckDistanceData();
            // Mode 32 means the jump kick has already started. Otherwise the kick starts only with
            // a target within 7 pixels in depth and 70 horizontally.
            if (subItemModel.objectMode == 32 ||
                !controller.CheckDistanceToPlayers(ref game, ref enemy, ref enemyData) ||
                enemyData.distance_d2_d3.y > 7 || enemyData.distance_d2_d3.x > 70)
            {
                loc_18A7E(frameInfo, ref enemy, controller);
                return;
            }
            subItemModel.SetAnimation(0x38);
            subItemModel.objectMode = 32;

            var objIndex = subItemModel.objectIndex;
            frameInfo.Schedule(() => new AudioEffect(objIndex, ContentPacks.OriginalPackHash, "31", channel: AudioEffect.Channel.voice));

        }

        public static void loc_18A7E(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            if (enemy.characterModel.itemModel.subItemModel.IsAnimationOver())
            {
                loc_18B24(frameInfo, ref enemy, controller);
            }
        }

        /// <summary>
        /// The jump. From the ground it springs toward where Hakuyo faces; in the air the arc
        /// runs (and may turn into the jump kick); after the landing it waits for the landing pose
        /// to end. The fall-in entrance starts already in the air.
        /// </summary>
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref var itemModel = ref enemy.characterModel.itemModel;
            ref var subItemModel = ref itemModel.subItemModel;
            if (controller.CheckBeingHit(frameInfo, ref enemy.characterModel))
            {
                return;
            }
            if (itemModel.velocity3.y == 0)
            {
                // The landing jumps the animation to frame 100 or later, so a grounded Hakuyo
                // past that frame is only finishing the landing pose.
                if (subItemModel.currentAnimationFrameProgress >= 100)
                {
                    loc_18A7E(frameInfo, ref enemy, controller);
                    return;
                }
                // Take-off: 4 px per frame upward and 1.5 px per frame forward, in 16.16.
                itemModel.velocity.y = -0x40000;
                itemModel.velocity.x = subItemModel.IsFacingRight ? 0x18000 : -0x18000;
            }
            loc_18AAE(frameInfo, ref enemy, controller);
        }

        /// <summary>
        /// End of the jump: Hakuyo stands and decides again.
        /// </summary>
        public static void loc_18B24(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref var subItemModel = ref enemy.characterModel.itemModel.subItemModel;
            enemy.mode = 0;
            enemy.modeTimer = 0;
            subItemModel.SetAnimation(AnimationId.i0_Standing);
            subItemModel.objectMode = 2;
        }
    }
}
