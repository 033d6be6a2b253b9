/*
 * Sets up Barbon's starting state from the spawn value in enemy.mode and hands over to the logic
 * that runs next. Each case writes an object mode and animation: 34, 44, 46 or 48 for spawn values
 * 0, 1, 3 and 4, and 2 for anything else. Cases 1 and 4 run their follow-on controller's logic in
 * the same frame.
 */
namespace Sor2NewEra.Gameplay
{
    /* Location: 0x14E5E - 0x14FD8 */
    public class BarbonInitializationController : IEnemyMoveController
    {
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            var modeValue = enemy.mode;
            // The mode is cleared before dispatch, so whatever runs next sees mode 0.
            enemy.mode = 0;

            switch (modeValue)
            {
                case 0:
                    Loc_14F74(frameInfo, ref enemy, controller);
                    break;

                case 1:
                    Loc_14F42(frameInfo, ref enemy, controller);
                    CheckSewerPipeAchievement(frameInfo);
                    break;

                case 3:
                    Loc_14F94(frameInfo, ref enemy, controller);
                    break;

                case 4:
                    Loc_14FBC(frameInfo, ref enemy, controller);
                    break;

                // Every other value, such as 2, 5 or a negative mode, gives plain standing in
                // object mode 2.
                default:
                    Loc_14E5E(frameInfo, ref enemy, controller);
                    break;
            }
        }

        /// <summary>
        /// Walks the items and schedules the PlumberBros trigger on the first item with entity type
        /// 31. The callback returns false there and true to keep going.
        /// </summary>
        private void CheckSewerPipeAchievement(IUpdateFrameControllableInfo frameInfo)
        {
            frameInfo.EditableGameState.IterateItems((ref GameModel game, ref ItemModel item)
                =>
                {
                    if (item.subItemModel.entityType == 31)
                    {
                        frameInfo.ScheduleTrigger(() => new AchievementTrigger(AchievementsService.Achievement.PlumberBros));
                        return false;
                    }

                    return true;
                });
        }

        private void Loc_14F74(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref var subItemModel = ref enemy.characterModel.itemModel.subItemModel;
            subItemModel.objectMode = 34;
            subItemModel.SetAnimation(0x20);
            // Walls are ignored from the start only when improvements are on.
            if (GameSessionConfiguration.data.hasImprovements)
            {
                FlagUtilities.SetFlag(ref enemy.enemyStatus, EnemyStatus.b4_IgnoreWalls);
            }
        }

        private void Loc_14F42(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref var itemModel = ref enemy.characterModel.itemModel;
            ref var subItemModel = ref itemModel.subItemModel;

            // Boss mode starts with the invincibility timer on and vulnerability off. The wait
            // then runs on this same frame, so a player already close, or a low timer, wakes him
            // at once.
            FlagUtilities.SetFlag(ref enemy.enemyStatus, EnemyStatus.b3_ActivateInvincibilityTimer);
            FlagUtilities.SetFlag(ref enemy.enemyStatus, EnemyStatus.b2_IsBossMode);

            FlagUtilities.SetFlag(ref itemModel.status1, ObjectStatus1.b7_Vulnerable, false);

            subItemModel.objectMode = 44;
            subItemModel.SetAnimation(0x1A);
            BarbonBackAlleyWaitingController_15458.WaitForPlayer(frameInfo, ref enemy, controller);
        }

        private void Loc_14E5E(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref var subItemModel = ref enemy.characterModel.itemModel.subItemModel;

            FlagUtilities.SetFlag(ref enemy.enemyStatus, EnemyStatus.b0_IsExecutingAnEnemyMove, false);
            subItemModel.objectMode = 2;
            subItemModel.SetAnimation(AnimationId.i0_Standing);
        }

        private void Loc_14F94(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref var subItemModel = ref enemy.characterModel.itemModel.subItemModel;

            FlagUtilities.SetFlag(ref enemy.enemyStatus, EnemyStatus.b0_IsExecutingAnEnemyMove, false);
            subItemModel.objectMode = 46;
            subItemModel.SetAnimation(AnimationId.i0_Standing);

            // The standing setup is written first, then InitEnemyByPlayerDistance is called.
            controller.InitEnemyByPlayerDistance(frameInfo, ref enemy);
        }

        private void Loc_14FBC(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref var itemModel = ref enemy.characterModel.itemModel;
            ref var subItemModel = ref itemModel.subItemModel;

            // He is hidden and moved up by 1 << 0x18 in screen y, 256 pixels in 16.16, with
            // velocity3.y set to the same negative amount. CheckFalling then runs in this same
            // frame.
            itemModel.velocity3.y = -(1 << 0x18);

            subItemModel.screenPosition.y -= 1 << 0x18;
            subItemModel.ignoreRendering = true;
            subItemModel.objectMode = 48;
            subItemModel.SetAnimation(AnimationId.i0_Standing);

            BarbonStartFallingFromSkyController_15882.CheckFalling(frameInfo, ref enemy, controller);
        }
    }
}
