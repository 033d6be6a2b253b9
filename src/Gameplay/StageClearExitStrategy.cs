/*
 * Ends a stage. It computes stage, time and difficulty bonuses, records each living player's score
 * and lives, adds the bonus through AddScore with its last argument false, then schedules a
 * StageClearEffect with the bonuses and the recorded values. It returns true with ExitFrames 0, so
 * SceneExitController starts a transition with no frames.
 */
namespace Sor2NewEra.Gameplay
{
    public class StageClearExitStrategy : ASceneExitStrategy
    {
        const int clockMultiplier = 1;
        /// <summary>
        /// The first table is indexed by levelId, covering levels 0 to 7, and the second by
        /// difficulty / 2.
        /// </summary>
        static int[] stagesClearScore_8AEA = { 5000, 10000, 15000, 20000, 25000, 30000, 35000, 40000 };
        static int[] difficultyScore_8B5A = { 0, 5000, 10000, 20000, 30000, 40000, 50000, 60000 };

        public override int ExitFrames => 0;

        public override bool InitializeExit(IUpdateFrameControllableInfo frameInfo)
        {
            ref GameModel gameState = ref frameInfo.EditableGameState;
            int stageScore = GetStageScore(in gameState);
            int timeScore = GetTimeScore(in gameState);
            int difficultyScore = GetDifficultyScore(in gameState);
            // There are four slots indexed by object index, and slots for dead or absent players
            // stay -1.
            int[] playersPreviousScore = new int[] { -1, -1, -1, -1 };
            int[] playersPreviousLives = new int[] { -1, -1, -1, -1 };
            gameState.players.Observe(in gameState, (in GameModel game, in PlayerModel player) =>
            {
                ref readonly CharacterModel character = ref player.characterModel;
                PlayerModel localPlayer = player;
                if (!localPlayer.IsAlive) // Just to avoid sonarcloud bug trigger
                {
                    return;
                }

                int playerId = character.itemModel.subItemModel.objectIndex;
                playersPreviousScore[playerId] = character.score;
                playersPreviousLives[playerId] = character.lives;
                frameInfo.Schedule(() => new HudHideOtherEffect(playerId), 0);
            });

            // Scores and lives are recorded above before this call, so the effect receives the
            // values from before the bonus.
            UpdatePlayersScoreSilently(frameInfo, stageScore, timeScore, difficultyScore);
            int pack = gameState.pack;
            base.InitializeExit(frameInfo);
            // pack is copied now, while levelId is read from the game state when the scheduled
            // factory runs.
            frameInfo.Schedule(() => new StageClearEffect(pack, frameInfo.EditableGameState.levelId, stageScore, timeScore, difficultyScore, playersPreviousScore, playersPreviousLives), 0);
            return true;
        }

        private int GetStageScore(in GameModel game)
        {
            return stagesClearScore_8AEA[game.levelId];
        }

        private int GetTimeScore(in GameModel game)
        {
            // Rounds up past the next hundred: a timeLimit of 4537 gives (45 + 1) * 100 = 4600,
            // and exactly 4500 also gives 4600.
            return ((game.timeLimit / 100) + 1) * 100;
        }

        private int GetDifficultyScore(in GameModel game)
        {
            // Two difficulty values share each entry; difficulty 5 uses index 2, worth 10000
            // points.
            return difficultyScore_8B5A[game.difficulty / 2];
        }

        private void UpdatePlayersScoreSilently(IUpdateFrameControllableInfo frameInfo, int stageScore, int timeScore, int difficultyScore)
        {
            ref GameModel gameState = ref frameInfo.EditableGameState;
            int bonusPoints = stageScore + timeScore + difficultyScore;
            gameState.players.Iterate(ref gameState, (ref GameModel game, ref PlayerModel player) =>
            {
                // Dead players get no bonus. With hasNinpoKageBunshin, only the player with object
                // index 0 gets it.
                if (!player.IsAlive || (GameSessionConfiguration.data.hasNinpoKageBunshin && player.characterModel.itemModel.subItemModel.objectIndex != 0))
                {
                    return true;
                }

                ref CharacterModel character = ref player.characterModel;
                CharacterController.AddScore(frameInfo, ref character, bonusPoints, false);
                return true;
            });
        }
    }
}
