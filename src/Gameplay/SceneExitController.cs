/*
 * Runs scene exits through one strategy per exit code. InitializeExit picks the strategy from
 * exitStrategies by the scene's SceneExitCodeId and lets it start. If the strategy returns true, a
 * transition of ExitFrames frames begins; otherwise ExitFrames goes into delayEnemyTimer and no
 * transition is set. UpdateFrame lets the strategy update each frame and, unless it returns true,
 * counts sceneTransitionFramesLeft down and moves on at zero.
 */
namespace Sor2NewEra.Gameplay
{
    public class SceneExitController
    {
        public enum SceneExitType
        {
            None = 0,
            SimpleFadeOut = 1,
            LeaveToTheRight = 2,
            BreakTruckDoor = 3,
            EnterBaseballElevator = 4,
            LeaveBaseballElevator = 5,
            Level8ElevatorHealth = 6,
            LevelEnding = 7,
            EndGame = 8
        }

        /// <summary>
        /// Positions match SceneExitType values. Slot 0 (None) has no strategy, and LevelEnding and
        /// EndGame both use the stage clear strategy.
        /// </summary>
        private static ASceneExitStrategy[] exitStrategies =
        {
            null,
            new SimpleFadeoutExitStrategy(), // 1
            new WalkRightExitStrategy(), // 2
            new Stage2TruckExitStrategy(), // 3
            new Stage4StadiumExitStrategy(), // 4
            new Stage4ElevatorExitStrategy(), // 5
            new Stage8ElevatorExitStrategy(), // 6
            new StageClearExitStrategy(), // 7
            new StageClearExitStrategy(), // 8
        };

        public bool InitializeExit(IUpdateFrameControllableInfo frameInfo)
        {
            ref GameModel gameState = ref frameInfo.EditableGameState;
            SceneData scene = ContentPacks.GetScene(in gameState);
            ASceneExitStrategy strategy = exitStrategies[(int)scene.SceneExitCodeId];
            bool wasStrategyFound = strategy.InitializeExit(frameInfo);
            if (wasStrategyFound)
            {
                gameState.sceneTransitionFramesLeft = strategy.ExitFrames;
            }
            else
            {
                gameState.delayEnemyTimer = strategy.ExitFrames;
            }

            return wasStrategyFound;
        }

        public void UpdateFrame(IUpdateFrameControllableInfo frameInfo, AllEntitiesAnimationsController animationsUpdator, PlayerController[] controllers)
        {
            ref GameModel gameState = ref frameInfo.EditableGameState;
            SceneData scene = ContentPacks.GetScene(in gameState);
            if (exitStrategies[(int)scene.SceneExitCodeId].UpdateFrame(frameInfo, animationsUpdator, controllers))
            {
                return;
            }

            if (--gameState.sceneTransitionFramesLeft <= 0)
            {
                MoveToNextScene(frameInfo);
            }
        }

        /// <summary>
        /// After a level's last scene (sceneId 4 of 5, for example), the level advances. If levelId
        /// then runs past the pack's levels, sceneState is left unchanged. Otherwise the next scene
        /// is selected and sceneState returns to Uninitialized.
        /// </summary>
        private void MoveToNextScene(IUpdateFrameControllableInfo frameInfo)
        {
            ref GameModel gameState = ref frameInfo.EditableGameState;
            LevelData[] levels = ContentPacks.Get(gameState.pack).Levels;
            int sceneCount = levels[gameState.levelId].Scenes.Length;
            if (gameState.sceneId >= sceneCount - 1)
            {
                frameInfo.Controller.AdvanceLevel(frameInfo);
                if (gameState.levelId >= levels.Length)
                {
                    return;
                }
            }
            else
            {
                frameInfo.Controller.AdvanceScene(ref gameState);
            }

            gameState.sceneState = SceneState.Uninitialized;
        }
    }
}
