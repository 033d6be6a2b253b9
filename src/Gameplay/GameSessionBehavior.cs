/*
 * Runs one game session in a Unity scene. On Awake it sets up input recording or replay, speedrun
 * and achievement tracking. It then builds a fresh game state, restores one from the save file,
 * or, when joining an online game already past its pause frame, only clears the HUD. The
 * simulation lives in a GameCycle built from a GameModel: local input binders feed that cycle, and
 * while recording, each input added to its buffer is also written to disk by ReplayService. Save
 * states are the GameModel's raw bytes, gzip-compressed. Teardown through OnDestroy or
 * ReturnToMainMenu closes replay, speedrun and achievements and unsubscribes the continue handler.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

namespace Sor2NewEra.Gameplay
{
    public partial class GameSessionBehavior : MonoBehaviour, IUIInputBinder
    {
        /// <summary>
        /// Passed as both 600-frame size arguments of the GameCycle constructor in ResetGameCycle.
        /// </summary>
        private const int FrameBufferSize = 600;

        /// <summary>
        /// The one save file that LoadStateFromFile reads and HasSaveState checks, under Unity's
        /// per-user persistent data folder.
        /// </summary>
        private static readonly string SaveStateFileName =
            Path.Combine(Application.persistentDataPath, "SavedState.nes");

        /// <summary>
        /// Stays null on non-host clients of an online game, because TrySetupReplay returns before
        /// creating it, and after StopReplay or a failed initialization.
        /// </summary>
        private ReplayService replay;
        /// <summary>
        /// Created only for game modes valid for play or replay, and not on online non-host
        /// clients; CancelSpeedrun nulls it, for example when a continue switches character.
        /// </summary>
        private SpeedrunService speedrun;
        /// <summary>
        /// Exists only for valid plays in Anniversary mode.
        /// </summary>
        private AchievementsService achievements;

        /// <summary>
        /// One binder per local player; BindInput hands each the current GameCycle, and
        /// CheckBufferedInput flushes them.
        /// </summary>
        [SerializeField] private InGameInputBinder[] playersInputBinders;

        /// <summary>
        /// Needs both the configuration flag and a live ReplayService, since TrySetupReplay drops
        /// the service when the file cannot be opened.
        /// </summary>
        public bool IsReplaying => GameSessionConfiguration.UseRecordedInput && replay != null;
        public static bool HasSaveState => File.Exists(SaveStateFileName);
        public Menu.TouchScreenInGameButtonsBehaviour TouchBehaviour;
        public SpeedrunService Speedrun => speedrun;
        public GameView View => gameView;
        /// <summary>
        /// Null unless netplay is in its in-game state, so callers must null-check before sending
        /// RPCs.
        /// </summary>
        public Netplay.GameNetworkBehaviour Network =>
            Netplay.NetplayBehaviour.Instance != null && Netplay.NetplayBehaviour.Instance.IsInGameState
                ? (Netplay.GameNetworkBehaviour)Netplay.NetplayBehaviour.Instance?.CurrentState
                : null;

        /// <summary>
        /// Offline this is always true; online it also needs a network state in which every player
        /// reports ready.
        /// </summary>
        public bool IsNetworkedGameReady =>
            !Netplay.NetplayBehaviour.Instance.IsConnected || (Network != null && Network.AllPlayersReady);

        /// <summary>
        /// True only while connected with an in-game network state that is waiting for players.
        /// </summary>
        public bool IsNetworkWaitingPlayers =>
            Netplay.NetplayBehaviour.Instance.IsConnected && Network != null && Network.IsWaitingPlayers;

        /// <summary>
        /// One-shot request, consumed and reset by Awake before the load runs, so a failed load is
        /// not retried in the next session.
        /// </summary>
        public static bool ShouldLoadStateOnStartup = false;

        /// <summary>
        /// Frame sent with ready and pause RPCs: the current frame when pausing is allowed,
        /// otherwise the next one, e.g. frame 120 gives 121.
        /// </summary>
        private int OnlinePauseFrame => CurrentFrame + (CanPause ? 0 : 1);

        /// <summary>
        /// Running means not paused, marked ready, and, online, all peers ready; setting to true
        /// does not clear a pause.
        /// </summary>
        public bool IsGameRunning
        {
            get => !isGamePaused && isGameReadyToRun && IsNetworkedGameReady;
            set
            {
                isGameReadyToRun = value;
                // The IsInitialized check matters because OnlinePauseFrame reads CurrentFrame,
                // which dereferences gameCycle.
                if (IsInitialized && Netplay.NetplayBehaviour.Instance.IsConnected)
                    Network.RPC_OnPlayerReady(value, OnlinePauseFrame);
            }
        }

        public bool IsGamePaused { get => isGamePaused; private set => isGamePaused = value; }

        /// <summary>
        /// Dereferences gameCycle, so it is only valid once IsInitialized is true.
        /// </summary>
        public int CurrentFrame => gameCycle.CurrentFrame;

        public static GameSessionBehavior Instance => instance;

        public bool IsInitialized => gameCycle != null;

        private GameCycle gameCycle;
        private GameView gameView;

        private int ticksSkipCount = 0;
        private bool isGameReadyToRun = false;
        private bool isGamePaused = false;
        /// <summary>
        /// Set when a pause toggle is accepted and blocks further toggles until it is cleared
        /// again.
        /// </summary>
        private bool pauseToggledThisFrame = false;

        /// <summary>
        /// Set in Awake and cleared in ReturnToMainMenu; ReplayService.Close reads it through
        /// Instance to reach the speedrun.
        /// </summary>
        private static GameSessionBehavior instance;

        public ItemAutoView GetView(int entityId) => gameView?.GetView(entityId);

        /// <summary>
        /// Returns the view object's local position, or the origin (Vector2.zero widened to a
        /// Vector3) while no view exists yet for the entity.
        /// </summary>
        public Vector3 GetInterpolatedPosition(int entityId)
        {
            var obj = GetViewObject(entityId);
            if (obj == null)
                return Vector2.zero; // This should be used only on frame 0 at early stages of the game
            return obj.transform.localPosition;
        }

        public GameObject GetViewObject(int entityId)
        {
            var view = GetView(entityId);
            return view != null ? view.ViewObject : default;
        }

        /// <summary>
        /// Instance is assigned first so that code run during setup, such as ReplayService.Close,
        /// can find this session.
        /// </summary>
        private void Awake()
        {
            instance = this;

            // A false result means a replay file was requested but could not be opened, and
            // ReturnToMainMenu has already started loading the menu scene.
            if (!TrySetupReplay())
            {
                return;
            }

            SetupSpeedrun();
            SetupAchievements();

            // Short-circuiting matters: Network is read only after IsInGameState is known to be
            // true, so PauseFrame is never read through a null Network.
            bool inOnlineGame = Netplay.NetplayBehaviour.Instance.IsConnected &&
                                Netplay.NetplayBehaviour.Instance.IsInGameState && Network.PauseFrame > 0;
            if (!inOnlineGame)
            {
                // With a pending load, a failed load builds no fresh game either, leaving
                // gameCycle null and the game not marked running.
                if (ShouldLoadStateOnStartup)
                {
                    ShouldLoadStateOnStartup = false;
                    if (LoadStateFromFile())
                        IsGameRunning = true;
                }
                else
                    InitializeGame();
            }
            else
            {
                //Clear splash from loading lobby
                RomHudBehaviour hud = GetHud();
                if (hud != null)
                    hud.Clear();
            }

            // Created here only if nothing earlier in setup has created one.
            if (gameView == null)
                gameView = new GameView();

            Menu.GlobalInput.IsActive = true;
            Menu.GlobalInput.Instance.BindUI(this);
            Application.targetFrameRate = 60;

            // Removed again in CancelRun; without that, the static event would keep calling into a
            // destroyed session.
            HudContinueEffect.OnPlayEvent += OnContinue;

            AnnounceGameMode();
        }

        /// <summary>
        /// Offline, nothing is shown when no speedrun reference mode is set or save states were
        /// used; online the banner is always shown.
        /// </summary>
        private void AnnounceGameMode()
        {
            if (!Netplay.NetplayBehaviour.Instance.IsConnected)
            {
                if (GameSessionConfiguration.speedrunMode == SpeedrunService.SpeedrunReferenceMode.None ||
                    GameSessionConfiguration.UsedSaveStates)
                    return;
            }

            var isValidGameMode = GameSessionConfiguration.IsValidGameModeForPlayOrReplay;
            var gameModeText = GameSessionConfiguration.gameMode == GameMode.Custom
                ? "Custom"
                : RomOptionsUIBehaviour.GameModesDescriptions[(int)GameSessionConfiguration.gameMode];
            if (GameSessionConfiguration.gameMode != GameMode.Custom && !isValidGameMode)
                gameModeText += " (practice)";
            // The difficulty is halved to index the text table, e.g. difficulty 4 reads entry 2.
            var difficultyText = RomExtract.RomGuide.DifficultiesText[GameSessionConfiguration.difficulty / 2];
            var version = Application.version;
            const float duration = 2f;
            // The size tag is TextMeshPro rich text that draws the version line at 85% size.
            Menu.GameModeDisplayBehaviour.Show(gameModeText + ": " + difficultyText + "\n<size=85%>v" + version + "</size>", duration);
        }

        /// <summary>
        /// A finished continue selection that picks a character other than the configured one ends
        /// the speedrun, while play goes on.
        /// </summary>
        private void OnContinue(HudContinueEffect.ContinueState state, int playerNumber,
            int selectedCharacterId, int type, int visibility)
        {
            if (state == HudContinueEffect.ContinueState.SelectionComplete
                && GameSessionConfiguration.playersId[playerNumber] != selectedCharacterId)
            {
                CancelSpeedrun();
            }
        }

        /// <summary>
        /// After ReturnToMainMenu, CancelRun runs a second time here; its steps null-check or null
        /// their fields, and removing an absent handler does nothing.
        /// </summary>
        private void OnDestroy()
        {
            CancelRun();

            // Undoes any turbo speed-up, because timeScale is global and outlives the scene.
            Time.timeScale = 1f;

            var hud = GetHud();
            if (hud != null)
                hud.Clear();
        }

        /// <summary>
        /// A null recorded-input path means record this session; a non-null path means replay from
        /// that file.
        /// </summary>
        private bool TrySetupReplay()
        {
            // Online non-host clients neither record nor replay.
            if (Netplay.NetplayBehaviour.Instance.IsConnected && !Netplay.NetplayBehaviour.Instance.IsHost)
                return true;

            replay = new ReplayService();
            bool isOk = replay.Initialize(GameSessionConfiguration.recordedInputFilePath);
            // A failed recording setup only drops recording, while a failed replay of a requested
            // file aborts to the main menu.
            if (!isOk)
            {
                replay = null;
                if (GameSessionConfiguration.recordedInputFilePath != null)
                {
                    ReturnToMainMenu();
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Non-host clients never track splits, so only the host or an offline player keeps
        /// speedrun files.
        /// </summary>
        private void SetupSpeedrun()
        {
            if (Netplay.NetplayBehaviour.Instance.IsConnected && !Netplay.NetplayBehaviour.Instance.IsHost)
                return;

            if (GameSessionConfiguration.IsValidGameModeForPlayOrReplay)
                speedrun = new SpeedrunService(GameSessionConfiguration.recordedSplitsFilePath);
        }

        private void SetupAchievements()
        {
            if (GameSessionConfiguration.IsValidPlay && GameSessionConfiguration.gameMode == GameMode.Anniversary)
                achievements = new AchievementsService();
        }

        /// <summary>
        /// Unsubscribes before closing so that no input is written through a closed writer.
        /// </summary>
        private void StopReplay()
        {
            if (replay != null)
            {
                if (gameCycle != null)
                    gameCycle.InputBuffer.OnInputAdded -= replay.WriteInput;
                replay.Close();
                replay = null;
            }
        }

        /// <summary>
        /// Shared teardown for OnDestroy, ReturnToMainMenu and a successful state load.
        /// </summary>
        private void CancelRun()
        {
            StopReplay();
            CancelSpeedrun();

            achievements?.Close();
            achievements = null;

            HudContinueEffect.OnPlayEvent -= OnContinue;

            // Reset so the next session starts as a clean run unless a load sets it again.
            GameSessionConfiguration.UsedSaveStates = false;
        }

        private void CancelSpeedrun()
        {
            speedrun?.Close();
            speedrun = null;
        }

        /// <summary>
        /// Builds a new game from the current configuration, starting at frame 0.
        /// </summary>
        private void InitializeGame()
        {
            GameSessionConfiguration.UsedSaveStates = false;
            GameModel game = default;
            SetupInitialGameState(ref game);
            ResetGameCycle(in game);
        }

        /// <summary>
        /// Each call creates a fresh controller, effects buffer and cycle, dropping the previous
        /// cycle, then rebinds input to the new one.
        /// </summary>
        private void ResetGameCycle(in GameModel game, int frameId = 0)
        {
            var controller = new GameController();
            var effectsBuffer = new ViewEffectsBuffer();
            gameCycle = new GameCycle(in game, controller, FrameBufferSize, FrameBufferSize, effectsBuffer, frameId);
            BindInput(gameCycle);
        }

        private void SetGameCycleToAllPlayersInput(GameCycle gameCycle)
        {
            for (int i = 0; i < playersInputBinders.Length; i++)
                playersInputBinders[i].SetGameCycle(gameCycle);
        }

        /// <summary>
        /// Does nothing before a cycle exists.
        /// </summary>
        internal void SetCurrentFrame(int pauseFrame)
        {
            gameCycle?.SetFrame(pauseFrame);
        }

        /// <summary>
        /// Throws if called before a GameCycle exists.
        /// </summary>
        public void AddInput(int playerId, int frameId, InputEvent inputEvent)
        {
            gameCycle.InputBuffer.AddPlayerInput(playerId, frameId, inputEvent);
        }

        public RomHudBehaviour GetHud() => RomHudBehaviour.Instance;

        /// <summary>
        /// Static and driven only by GameSessionConfiguration, so it can build a starting state
        /// without a live session.
        /// </summary>
        public static void SetupInitialGameState(ref GameModel game)
        {
            game.InitializeIndexes();
            game.pack = GameSessionConfiguration.data.gamePackHash;
            game.levelId = GameSessionConfiguration.levelSelect;
            game.sceneId = GameSessionConfiguration.sceneSelect;
            game.difficulty = GameSessionConfiguration.difficulty;
            // The time limit and the random seed below are fixed values, not taken from
            // configuration or a clock.
            game.timeLimit = 9900;

            InitializePlayers(ref game);
            if (GameSessionConfiguration.data.hasNinpoKageBunshin)
                SetupNinpoKageBunshin(ref game);

            game.delayEnemyTimer = 0;
            game.randomNumber = 32552;
        }

        /// <summary>
        /// Fills all four player slots, whether or not each one is used.
        /// </summary>
        private static void InitializePlayers(ref GameModel game)
        {
            InitializePlayer(ref game.players.player1.characterModel, 0);
            InitializePlayer(ref game.players.player2.characterModel, 1);
            InitializePlayer(ref game.players.player3.characterModel, 2);
            InitializePlayer(ref game.players.player4.characterModel, 3);
        }

        /// <summary>
        /// With hasNinpoKageBunshin every slot copies player 0's pack, character and palette, so
        /// all four use the same fighter.
        /// </summary>
        private static void InitializePlayer(ref CharacterModel playerCharacter, int playerId)
        {
            if (GameSessionConfiguration.data.hasNinpoKageBunshin)
                playerId = 0;
            var pack = GameSessionConfiguration.playersPackHash[playerId];
            var characterId = GameSessionConfiguration.playersId[playerId];
            int startingLives = -1, paletteId = 0, objectMode = (int)ObjectMode.Blinking;
            startingLives = GameSessionConfiguration.startingLives;
            paletteId = GameSessionConfiguration.playersPaletteId[playerId];
            objectMode = (int)ObjectMode.Spawning;
            InitializePlayerWithData(ref playerCharacter, playerId, pack, characterId, startingLives, paletteId, objectMode);
        }

        /// <summary>
        /// A pack or character of -1 marks the slot Unused and returns early, leaving its other
        /// fields at their defaults.
        /// </summary>
        private static void InitializePlayerWithData(ref CharacterModel playerCharacter, int playerId, int pack,
            int characterId, int startingLives, int paletteId, int objectMode)
        {
            ref var itemModel = ref playerCharacter.itemModel;
            ref var subItemModel = ref itemModel.subItemModel;
            subItemModel.pack = pack;
            if (subItemModel.pack == -1 || characterId == -1)
            {
                subItemModel.objectMode = (int)ObjectMode.Unused;
                return;
            }

            subItemModel.entityType = characterId;
            subItemModel.paletteLine = (int)PaletteLines.GetPaletteLineForPlayerId(playerId);
            subItemModel.objectMode = objectMode;
            subItemModel.referencedObjectId = -1;
            playerCharacter.lives = startingLives;
            playerCharacter.continues = GameSessionConfiguration.startingContinues;
            // The -1 values below mean no linked character or contained item.
            playerCharacter.health = 104;
            playerCharacter.itemModel.CollisionBox = PlayersMoves.boundingBoxes[subItemModel.CodeId];
            playerCharacter.attackedCharacterId = -1;
            playerCharacter.attackerCharacterId = -1;
            playerCharacter.previousAttackedCharacterId_1 = -1;
            playerCharacter.previousAttackedCharacterId_2 = -1;
            playerCharacter.lastAttackedCharacterId = -1;
            itemModel.containedItemPackHash = -1;
            itemModel.containedItemEntityId = -1;
            RomExtract.RomContentPackSetup.UpdatePlayerPaletteLine(playerId, subItemModel.entityType, paletteId);
        }

        /// <summary>
        /// Reapplies each configured player's palette, skipping empty slots (negative character id)
        /// and negative palette ids.
        /// </summary>
        private void UpdatePlayerPalettes()
        {
            for (int i = 0; i < Players.Count; i++)
            {
                var characterId = GameSessionConfiguration.playersId[i];
                if (characterId < 0)
                    continue;
                var paletteId = GameSessionConfiguration.playersPaletteId[i];
                if (paletteId >= 0)
                    RomExtract.RomContentPackSetup.UpdatePlayerPaletteLine(i, characterId, paletteId);
            }
        }

        /// <summary>
        /// Gives every player a palette line by object index using player 0's palette, then tints
        /// the palette textures of slots 1 and up as clones.
        /// </summary>
        private static void SetupNinpoKageBunshin(ref GameModel game)
        {
            var paletteId = GameSessionConfiguration.playersPaletteId[0];
            game.players.Iterate(ref game, (ref GameModel _, ref PlayerModel player) =>
            {
                var playerIndex = player.characterModel.itemModel.subItemModel.objectIndex;
                player.characterModel.itemModel.subItemModel.paletteLine =
                    (int)PaletteLines.GetPaletteLineForPlayerId(playerIndex);
                RomExtract.RomContentPackSetup.UpdatePlayerPaletteLine(playerIndex,
                    player.characterModel.itemModel.subItemModel.entityType, paletteId);
                return true;
            });

            // Slot 0 keeps its original palette, so only the clones are tinted.
            for (int i = 0; i < Players.Count; i++)
            {
                if (i > 0)
                {
                    var palette = PaletteLines.GetPaletteLine((int)PaletteLines.GetPaletteLineForPlayerId(i));
                    for (int p = 0; p < 16; p++)
                    {
                        var color = palette.GetPixel(p, 0);
                        color.r *= UnityEngine.Random.Range(0.45f, 0.55f);
                        color.g *= UnityEngine.Random.Range(0.5f, 0.7f);
                        color.b *= UnityEngine.Random.Range(1.2f, 1.4f);
                        // Color times a float scales all four channels, alpha included; the factor
                        // is 0.75 + (3 − i)/15, so i = 1 gives about 0.883, i = 2 about 0.817 and
                        // i = 3 gives 0.75, making later clones darker.
                        var fadedColor = color * (0.75f + (3f - i) / 15f);
                        // Pixels that are still visible get extra opacity, while fully transparent
                        // ones stay transparent.
                        if (fadedColor.a > 0f)
                            fadedColor.a += UnityEngine.Random.Range(0.1f, 0.25f);
                        palette.SetPixel(p, 0, fadedColor);
                    }

                    palette.Apply();
                }
            }
        }

        /// <summary>
        /// When replaying, no binders get the cycle, so live controls cannot add input; when
        /// recording, every input added to the buffer is also written to the file.
        /// </summary>
        private void BindInput(GameCycle gameCycle)
        {
            if (GameSessionConfiguration.UseRecordedInput)
                return;
            if (replay != null)
                gameCycle.InputBuffer.OnInputAdded += replay.WriteInput;
            SetGameCycleToAllPlayersInput(gameCycle);
        }

        /// <summary>
        /// Creates the HUD from the game's content pack under the main camera's parent when none
        /// exists yet.
        /// </summary>
        private void CheckHudExistance(in GameModel game)
        {
            if (GetHud() == null)
                ContentPacks.Get(GameSessionConfiguration.data.gamePackHash).SetupHud(Camera.main.transform.parent,
                    in game);
        }

        /// <summary>
        /// True before a scene starts and once an exit transition has used up its last frame.
        /// </summary>
        private bool IsOnSceneTransition(in GameModel game)
        {
            return game.sceneState == SceneState.Uninitialized
                || (game.sceneState == SceneState.ExitSceneTransition
                    && game.sceneTransitionFramesLeft == 0);
        }

        /// <summary>
        /// Queues recorded input for the current frame and the frames ahead of it that the buffer
        /// can hold.
        /// </summary>
        private void CheckReplayInput()
        {
            if (!IsReplaying)
                return;
            replay.ReadInput(gameCycle.CurrentFrame, gameCycle.InputBuffer);
        }

        /// <summary>
        /// Binders that are null are skipped.
        /// </summary>
        private void CheckBufferedInput()
        {
            for (int i = 0; i < playersInputBinders.Length; i++)
                playersInputBinders[i]?.FlushBufferedInput();
        }

        /// <summary>
        /// Teardown runs before the scene load, so replay files are closed and peers are
        /// disconnected before the menu appears.
        /// </summary>
        public void ReturnToMainMenu()
        {
            CancelRun();
            DisconnectFromMultiplayerGame();
            AViewEffect.Cleanup();

            Music.MusicBehaviour.Instance.Stop();
            FadeCanvasLocator.Canvas.FadeIn(null, 1f);
            // Cleared so nothing finds this session through Instance while the scene unloads.
            instance = null;
            Menu.ChatMonoBehaviour.Instance.CloseChat(true);
            SceneManager.LoadScene("MainMenu");
        }

        private void DisconnectFromMultiplayerGame()
        {
            if (Netplay.NetplayBehaviour.Instance.IsConnected)
            {
                Netplay.NetplayBehaviour.Instance.Disconnect();
            }
        }

        /// <summary>
        /// Acts only on press, at most once per frame, once the game is marked ready, and only when
        /// pausing is allowed.
        /// </summary>
        public void TogglePause(bool pressed)
        {
            if (!pressed || pauseToggledThisFrame || !isGameReadyToRun || !CanPause)
                return;
            pauseToggledThisFrame = true;
            TogglePause();
        }

        /// <summary>
        /// Online, pausing tells peers this player is not ready and resuming tells them it is ready
        /// again.
        /// </summary>
        private void TogglePause()
        {
            IsGamePaused = !isGamePaused;
            RomHudBehaviour hud = GetHud();
            if (IsGamePaused)
                hud?.OnPauseGame();
            else
                hud?.OnResumeGame();

            if (Netplay.NetplayBehaviour.Instance.IsConnected)
                Network.RPC_OnPlayerReady(!IsGamePaused, OnlinePauseFrame);
        }

        /// <summary>
        /// The state is the GameModel's raw struct bytes, optionally gzip-compressed.
        /// </summary>
        private byte[] SerializeGameState(in GameModel gameState, bool compress)
        {
            var bytes = StructTools.RawSerialize(gameState);
            if (!compress)
                return bytes;

            // The GZipStream is disposed before ToArray so its last compressed block is flushed
            // into the memory stream.
            using (var output = new MemoryStream())
            {
                using (var gzip = new GZipStream(output, CompressionMode.Compress))
                {
                    gzip.Write(bytes, 0, bytes.Length);
                }

                return output.ToArray();
            }
        }

        /// <summary>
        /// The leaveOpen flag keeps the source stream open after decompression; bytes is then
        /// replaced by the decompressed buffer before the struct is rebuilt.
        /// </summary>
        internal static void DeserializeGameStateRaw(byte[] bytes, ref GameModel gameState, bool compressed)
        {
            if (compressed)
            {
                using (var output = new MemoryStream())
                {
                    using (var gzip = new GZipStream(new MemoryStream(bytes), CompressionMode.Decompress, true))
                    {
                        gzip.CopyTo(output);
                    }

                    bytes = output.ToArray();
                }
            }

            gameState = StructTools.RawDeserialize<GameModel>(bytes);
        }

        /// <summary>
        /// Always expects compressed bytes.
        /// </summary>
        public void DeserializeGameState(byte[] bytes, bool clearInput, int startingFrameId = 0)
        {
            GameModel gameState = default;
            DeserializeGameStateRaw(bytes, ref gameState, true);
            // With no cycle yet, or when asked to, each player's input is cleared and the whole
            // session is rebuilt at startingFrameId; otherwise the existing cycle takes the state
            // at that frame and keeps its buffered input.
            if (!IsInitialized || clearInput)
            {
                gameState.players.Iterate(ref gameState,
                    (ref GameModel game, ref PlayerModel player) =>
                    {
                        player.ClearInput(false, false, 0);
                        return true;
                    });
                CleanSession(in gameState, startingFrameId);
            }
            else
                gameCycle.SetState(startingFrameId, in gameState);
        }

        private bool LoadStateFromFile()
        {
            try
            {
                if (File.Exists(SaveStateFileName))
                {
                    var bytes = File.ReadAllBytes(SaveStateFileName);
                    DeserializeGameState(bytes, true, 0);

                    // Remove chance of ongoing running speedrun messing up the save state results
                    CancelRun();
                    // Also hides the offline game-mode banner, since AnnounceGameMode skips it for
                    // runs that used save states.
                    GameSessionConfiguration.UsedSaveStates = true;
                    Debug.Log("Load State");

                    if (Netplay.NetplayBehaviour.Instance.IsConnected)
                    {
                        Network.Resync(true);
                    }

                    return true;
                }

                // A missing file is only a warning and returns false; only IOException is caught.
                Menu.ErrorDisplayBehaviour.LogWarning($"'{SaveStateFileName}' doesn't exist", null, 10f);
            }
            catch (IOException e)
            {
                Menu.ErrorDisplayBehaviour.LogError($"Unable to load state from '{SaveStateFileName}'", e, 10f);
            }

            return false;
        }

        public void OnSaveStatePressed(bool pressed, InputControl control)
        {
            if (!pressed)
                return;
            SaveStateToFile();
            Debug.Log("Save State");
        }

        /// <summary>
        /// Online, only the host may load, and LoadStateFromFile then resyncs the peers.
        /// </summary>
        public void OnLoadStatePressed(bool pressed, InputControl control)
        {
            if (!pressed || (Netplay.NetplayBehaviour.Instance.IsConnected &&
                             !Netplay.NetplayBehaviour.Instance.IsHost))
                return;
            LoadStateFromFile();
        }

        /// <summary>
        /// These UI buttons have no action during a game.
        /// </summary>
        public void OnUp(bool pressed, InputControl control)
        {
        }

        public void OnDown(bool pressed, InputControl control)
        {
        }

        public void OnLeft(bool pressed, InputControl control)
        {
        }

        public void OnRight(bool pressed, InputControl control)
        {
        }

        public void OnA(bool pressed, InputControl control)
        {
        }

        public void OnB(bool pressed, InputControl control)
        {
        }

        public void OnC(bool pressed, InputControl control)
        {
        }

        public void OnX(bool pressed, InputControl control)
        {
        }

        public void OnY(bool pressed, InputControl control)
        {
        }

        public void OnZ(bool pressed, InputControl control)
        {
        }

        public void OnStart(bool pressed, InputControl control)
        {
        }

        /// <summary>
        /// Back leaves the game only while paused or while an online game is not ready, and is
        /// ignored while chat entry is open.
        /// </summary>
        public void OnBack(bool pressed, InputControl control)
        {
            if (!pressed || Menu.ChatMonoBehaviour.IsEnterChatOpen)
                return;
            if (isGamePaused || !IsNetworkedGameReady)
                ReturnToMainMenu();
        }

        /// <summary>
        /// Turbo scales Unity time 20× while held and back to 1× on release; it is ignored online.
        /// </summary>
        public void OnTurboPressed(bool pressed, InputControl control)
        {
            if (Netplay.NetplayBehaviour.Instance.IsConnected)
                return;
            if (pressed)
                Time.timeScale = 20;
            else
                Time.timeScale = 1;
        }

        public void OnChatPressed(bool pressed, InputControl control)
        {
            Menu.ChatMonoBehaviour.Instance?.OpenChatInput();
        }
    }

    /// <summary>
    /// Holds one replay file, either writing it while recording or reading it while replaying,
    /// never both at once.
    /// </summary>
    public class ReplayService
    {
        private const string RecordFileExtension = ".ner";
        public const string BestReplayFileSuffix = " - Best Replay" + RecordFileExtension;
        public static readonly string RecordFilePath =
            Path.Combine(Application.persistentDataPath, "Replay" + RecordFileExtension);

        private FileStream stream;
        private BinaryWriter writer;
        private BinaryReader reader;
        /// <summary>
        /// Frame of the next unread record; Close sets it to int.MaxValue so that ReadInput's loop
        /// stops.
        /// </summary>
        private int nextInputTime;

        /// <summary>
        /// Any failure is logged and everything is closed, returning false.
        /// </summary>
        public bool Initialize(string replayFilePath)
        {
            bool replaying = replayFilePath != null;
            try
            {
                if (replaying)
                    InitializeFileReplaying(replayFilePath);
                else
                    InitializeFileRecording();
            }
            catch (Exception e)
            {
                Menu.ErrorDisplayBehaviour.LogError((replaying ? "Replay" : "Record") + " failed: " + e.Message, e,
                    10f);
                Close();
                return false;
            }

            return true;
        }


        /// <summary>
        /// File.Create truncates any earlier recording, and the file then starts with the session
        /// configuration.
        /// </summary>
        private void InitializeFileRecording()
        {
            Close();
            stream = File.Create(RecordFilePath);
            writer = new BinaryWriter(stream);
            GameSessionConfiguration.Write(writer, false, true, true);
        }

        /// <summary>
        /// Reading the header overwrites the current GameSessionConfiguration with the recorded
        /// one, then loads the first record's frame.
        /// </summary>
        private void InitializeFileReplaying(string replayFilePath)
        {
            Close();
            stream = File.OpenRead(replayFilePath);
            reader = new BinaryReader(stream);
            GameSessionConfiguration.Read(reader, false, true, true);
            ReadNextInputTime();
        }

        /// <summary>
        /// Each record starts with its frame number, so this is read ahead of the record body; at
        /// end of stream the file is closed.
        /// </summary>
        private void ReadNextInputTime()
        {
            if (stream.Position < stream.Length)
                nextInputTime = reader.ReadInt32();
            else
                Close();
        }

        /// <summary>
        /// Repeated calls return early once everything is already closed.
        /// </summary>
        public void Close()
        {
            if (reader == null && writer == null && stream == null)
                return;
            reader?.Close();
            reader = null;
            writer?.Close();
            writer = null;
            stream?.Close();
            stream = null;
            // int.MaxValue keeps nextFrame + MaxFrame below it, so no further records are
            // requested.
            nextInputTime = int.MaxValue;
            var session = GameSessionBehavior.Instance;

            // Save Replay if New PB
            if (GameSessionConfiguration.IsValidPlay && session != null && session.Speedrun != null &&
                session.Speedrun.IsNewPersonalBest())
            {
                // When this is a valid play and a new personal best, the recording is copied next
                // to the speedrun files, overwriting any earlier best replay, provided that folder
                // exists.
                var newSegmentsBasePath = SpeedrunService.GetBaseFilePath();
                var newReplayPath = Path.Combine(newSegmentsBasePath,
                    GameSessionConfiguration.GetPlayersNamesInSingleString() + BestReplayFileSuffix);
                if (Directory.Exists(newSegmentsBasePath))
                    File.Copy(RecordFilePath, newReplayPath, true);
            }
        }

        /// <summary>
        /// Record layout: an int32 frame, the player id as one byte, then the input event's own
        /// encoding; any write error ends the recording.
        /// </summary>
        public void WriteInput(int playerId, int frame, InputEvent input)
        {
            try
            {
                writer.Write(frame);
                writer.Write((byte)playerId);
                input.Write(writer);
            }
            catch (Exception e)
            {
                Menu.ErrorDisplayBehaviour.LogError("Recording stopped unexpectedly", e, 10f);
                Close();
            }
        }

        /// <summary>
        /// Reads every record whose frame is at most nextFrame + MaxFrame, e.g. frame 100 with
        /// MaxFrame 8 queues records up to frame 108.
        /// </summary>
        public void ReadInput(int nextFrame, InputBuffer inputBuffer)
        {
            try
            {
                while (nextInputTime <= nextFrame + inputBuffer.MaxFrame)
                {
                    int playerId = reader.ReadByte();
                    InputEvent input = new InputEvent(reader);
                    inputBuffer.AddPlayerInput(playerId, nextInputTime, input);
                    ReadNextInputTime();
                }
            }
            catch (Exception e)
            {
                Menu.ErrorDisplayBehaviour.LogError("Replay Stream ended unexpectedly", e, 10f);
                Close();
            }
        }
    }
}
