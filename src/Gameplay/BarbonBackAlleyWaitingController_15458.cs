/*
 * Keeps Barbon waiting until a player is close or the time limit falls below a difficulty-based
 * threshold, then wakes him and other waiting enemies. WaitForPlayer is this controller's update
 * and is also called directly by initialization mode 1, so it runs on the setup frame too. On
 * waking it walks game.enemies and schedules the voice clip "17".
 */
namespace Sor2NewEra.Gameplay
{
    /* Location: 0x15458 - 0x1547A */
    public class BarbonBackAlleyWaitingController_15458 : IEnemyMoveController
    {
        public static void WaitForPlayer(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref var game = ref frameInfo.EditableGameState;
            ref var itemModel = ref enemy.characterModel.itemModel;
            ref var subItemModel = ref itemModel.subItemModel;

            // The threshold depends on difficulty: 8900 at 12, 9300 at 14, and 8000 otherwise, so
            // difficulty 13 uses 8000.
            var activationTimeLimit = 8000;
            switch (game.difficulty)
            {
                case 12: activationTimeLimit = 8900; break;
                case 14: activationTimeLimit = 9300; break;
            }

            // Below the threshold both distance checks are skipped and Barbon wakes at once.
            if (game.timeLimit >= activationTimeLimit)
            {
                // This is the camera x plus the enemy's own integer x. A sum above 0x130 keeps him
                // waiting this frame.
                var playerOffsetX = itemModel.position.x >> 0x10;
                if (game.cameraPosition.x + playerOffsetX > 0x130)
                {
                    return;
                }

                var checkDistanceData = new EnemyController.CheckDistanceData();
                // He waits on if no player passes the check or the horizontal gap is over 0x58.
                if (!controller.CheckDistanceToPlayers(ref game, ref enemy, ref checkDistanceData, false) || checkDistanceData.distance_d2_d3.x > 0x58)
                {
                    return;
                }
            }

            game.enemies.Iterate(ref game, (ref GameModel game, ref EnemyModel actingEnemy)
                =>
                {
                    ref var actingEnemySubItemModel = ref actingEnemy.characterModel.itemModel.subItemModel;
                    // Enemies of entity type 7 in object mode 44 move to object mode 38 with mode
                    // and timer reset. This branch returns before the difficulty test.
                    if (actingEnemySubItemModel.entityType == 7 && actingEnemySubItemModel.objectMode == 44)
                    {
                        actingEnemySubItemModel.SetAnimation(6);
                        actingEnemySubItemModel.objectMode = 38;
                        actingEnemy.mode = 0;
                        actingEnemy.modeTimer = 0;
                        return true;
                    }
                    // From difficulty 12 up, enemies in object mode 22 or 36 go back to object
                    // mode 2 with a 0x14 timer. At exactly 12, only those with an even objectIndex
                    // do.
                    if (game.difficulty >= 12)
                    {
                        if (actingEnemySubItemModel.objectMode == 22 || actingEnemySubItemModel.objectMode == 36)
                        {
                            if (game.difficulty == 12)
                            {
                                if ((actingEnemySubItemModel.objectIndex & 1) != 0)
                                {
                                    return true;
                                }
                            }
                            actingEnemy.mode = 0;
                            actingEnemy.modeTimer = 0x14;
                            actingEnemySubItemModel.objectMode = 2;
                        }
                    }
                    return true;
                });

            // The index is copied to a plain local because a lambda cannot capture a ref local.
            var enemyId = subItemModel.objectIndex;
            IUpdateFrameControllableInfo.EffectCreator effectEffectCreator = () => new AudioEffect(enemyId, ContentPacks.OriginalPackHash, "17", AudioEffect.Channel.voice);
            frameInfo.Schedule(effectEffectCreator);
        }

        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            WaitForPlayer(frameInfo, ref enemy, controller);
        }
    }
}
