/*
 * When a knocked-out biker is still riding, this spawns the bike and schedules the BicycleRace
 * achievement trigger. The shared enemy knock-out update then runs either way.
 */
namespace Sor2NewEra.Gameplay
{
    using static ObjectStatus4;

    public class BikerKnockOutController_1D004 : IEnemyMoveController
    {
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            if (enemy.isBikerRidingBike_CA)
            {
                BikerController_1CCEE.SpawnBike_1D050(frameInfo, ref enemy, controller);
                frameInfo.ScheduleTrigger(() => {
                    return new AchievementTrigger(AchievementsService.Achievement.BicycleRace);
                }, 0);
            }
            EnemyKnockOutController.Update(frameInfo, ref enemy, controller);
        }
    }
}
