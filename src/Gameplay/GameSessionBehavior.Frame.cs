using System.IO;
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    /// <summary>
    /// The per-frame driver of the session: the simulation steps once per fixed frame (60 per
    /// second) while the game runs, and the view follows the latest state every rendered frame.
    /// A session that has been left (ReturnToMainMenu clears the instance before the scene
    /// change) is no longer driven.
    /// </summary>
    public partial class GameSessionBehavior
    {
        /// <summary>
        /// The latest simulated state.
        /// </summary>
        public ref readonly GameModel GameStateReadonly => ref gameCycle.GameStateReadOnly;

        /// <summary>
        /// Pausing is refused while a scene is being set up or torn down.
        /// </summary>
        private bool CanPause => IsInitialized && !IsOnSceneTransition(in GameStateReadonly);

        private void FixedUpdate()
        {
            if (!IsInitialized || !IsGameRunning || instance != this)
                return;

            int framesToRun = GetFramesToRun();
            for (int i = 0; i < framesToRun; i++)
            {
                CheckBufferedInput();
                CheckReplayInput();
                gameCycle.UpdateFrame();
            }
        }

        private void Update()
        {
            if (IsInitialized && instance == this)
            {
                ref readonly GameModel game = ref GameStateReadonly;
                // A new scene reloads the palette lines, so the players' palettes are set again.
                if (IsOnSceneTransition(in game))
                    UpdatePlayerPalettes();
                // A scene not started yet has nothing to show: the stage banner plays until the game runs.
                if (IsGameRunning || game.sceneState != SceneState.Uninitialized)
                {
                    CheckHudExistance(in game);
                    gameView.UpdateView(in game, IsGameRunning);
                }
            }

            // One pause toggle per rendered frame.
            pauseToggledThisFrame = false;
        }

        /// <summary>
        /// Online, a client ahead of the host holds every other tick and one behind runs a second
        /// frame, until the distance reported by the network is made up.
        /// </summary>
        private int GetFramesToRun()
        {
            var network = Network;
            int distance = network != null ? network.GetGameAheadOrBehindDistance() : 0;
            if (distance > 0)
            {
                if (ticksSkipCount++ % 2 == 0)
                {
                    network.OnFrameCompensation(-1);
                    return 0;
                }
                return 1;
            }

            ticksSkipCount = 0;
            if (distance < 0)
            {
                network.OnFrameCompensation(1);
                return 2;
            }
            return 1;
        }

        /// <summary>
        /// Starts a new cycle on the given state: the effects and views of the state being
        /// replaced are dropped first.
        /// </summary>
        private void CleanSession(in GameModel gameState, int startingFrameId)
        {
            AViewEffect.Cleanup();
            if (IsInitialized)
                gameView?.Reset(in GameStateReadonly);
            // The HUD only follows the game's changes: it is built again from the new state.
            if (GetHud() != null)
                Destroy(GetHud().gameObject);
            ResetGameCycle(in gameState, startingFrameId);
        }

        private void SaveStateToFile()
        {
            if (!IsInitialized)
                return;
            try
            {
                File.WriteAllBytes(SaveStateFileName, SerializeGameState(in GameStateReadonly, true));
            }
            catch (IOException e)
            {
                Menu.ErrorDisplayBehaviour.LogError($"Unable to save state to '{SaveStateFileName}'", e, 10f);
            }
        }

        /// <summary>
        /// The state of the given frame (-1: the latest), serialized as the save state is.
        /// </summary>
        public byte[] SerializeGameState(int frame, bool compress)
        {
            return frame < 0
                ? SerializeGameState(in GameStateReadonly, compress)
                : SerializeGameState(in gameCycle.GetState(frame), compress);
        }

        /// <summary>
        /// A cheap fingerprint of the state of a frame for the netplay sync check: the random
        /// seed, the clock and the players' positions, health and modes. It must be the same on
        /// every machine, so it is built by hand rather than from GetHashCode.
        /// </summary>
        public int GetStateBasicHash(int frame)
        {
            ref readonly GameModel game = ref gameCycle.GetState(frame);
            int hash = game.randomNumber;
            hash = hash * 31 + game.globalTimer;
            hash = hash * 31 + game.levelId * 100 + game.sceneId;
            game.players.Observe(game, (in GameModel gameState, in PlayerModel player) =>
            {
                ref readonly ItemModel item = ref player.characterModel.itemModel;
                hash = hash * 31 + item.position.x;
                hash = hash * 31 + item.position.y;
                hash = hash * 31 + player.characterModel.health;
                hash = hash * 31 + item.subItemModel.objectMode;
            });
            return hash;
        }

        public bool IsPlayerActive(int playerId)
        {
            bool isActive = false;
            GameStateReadonly.players.Observe(playerId, GameStateReadonly, (in GameModel game, in PlayerModel player) =>
            {
                isActive = player.IsActive;
            });
            return isActive;
        }
    }
}
