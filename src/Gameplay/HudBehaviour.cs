/*
 * Draws the in-game HUD as tiles: per-player names, health bars, lives and score, a bar for the
 * character each player is attacking or being attacked by, a two-digit clock, and banners for
 * continue, game over, time over, pause and network waiting. RomHudBehaviour.Setup rebuilds one
 * RomPlayerHud per player slot from the game model. After that, static effect events subscribed
 * while the component is enabled push incremental changes, and Update advances health
 * interpolation and moves slots 2 and 3 up when the slot above has game-overed. Overlay text goes
 * on a second RomUIBehaviour layer created on first request. RomUIBehaviour owns the tilemap and
 * maps characters to tile numbers, so its Setup must run before any drawing, and
 * StageClearScoreUIBehaviour prepares itself on Awake and right-aligns numbers.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Fusion;

using Sor2NewEra.Music;

using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    public class RomHudBehaviour : RomUIBehaviour
    {
        /// <summary>
        /// Seconds written to the showing slot's timeLeftToDropOther after each other-bar update
        /// unless the other is kept; when that value is zero or below at the next update, the bar
        /// is treated as stale and redrawn in full.
        /// </summary>
        private const float TimeToDropOtherInSeconds = 3f;
        /// <summary>
        /// Set in OnEnable and cleared to null in OnDisable.
        /// </summary>
        public static RomHudBehaviour Instance { get; private set; }

        /// <summary>
        /// Indexed by player number and sized to Players.Count by Clear; a slot's other-bar fields
        /// may hold the bar of the player two slots above it (see GetPlayerOtherHud).
        /// </summary>
        private RomPlayerHud[] playersHud;
        /// <summary>
        /// Last value drawn on the clock; SetupStaticClockFrame sets it to -1 so the next
        /// OnTimerChanged always draws.
        /// </summary>
        private int timerValue;

        /// <summary>
        /// Kept for GetExtraUILayer, which builds the overlay with the same texture.
        /// </summary>
        private Texture2D hudTexture;
        /// <summary>
        /// Lazily created overlay object and its UI behaviour; Clear leaves them in place, so
        /// overlay text stays across Setup calls unless overwritten.
        /// </summary>
        private GameObject hudExtra;
        private RomUIBehaviour extraUILayer;

        /// <summary>
        /// True from the moment the WAITING banner is drawn until Update sees the game running
        /// again; it also makes OnResumeGame redraw WAITING instead of clearing the row.
        /// </summary>
        private bool isNetworkedGameWaiting;

        /// <summary>
        /// Creates the overlay on first call as a separate object under this transform; the z
        /// offset of 11 puts it at local z 2 (-9 + 11), while this layer sits at -9. Every later
        /// call returns the same instance.
        /// </summary>
        public RomUIBehaviour GetExtraUILayer()
        {
            if (hudExtra == null)
            {
                hudExtra = new GameObject("Hud (extra)");
                hudExtra.layer = UnityLayers.UI;

                extraUILayer = hudExtra.AddComponent<RomUIBehaviour>();
                extraUILayer.Setup(transform, hudTexture, 11f);
            }
            return extraUILayer;
        }

        /// <summary>
        /// Resets the HUD and redraws each active player from the game model; the callback turns
        /// each player into the same HealthEffectData, lives, score and continue calls that the
        /// live events use, so initial and incremental drawing share one path.
        /// </summary>
        public void Setup(Transform root, in GameModel game, Texture2D hudTexture)
        {
            // Creates the base tilemap without smoothing, at local z -9.
            Setup(root, hudTexture, useSmoothing: false);
            // Must be stored before Clear, which reaches GetExtraUILayer through OnTimerChanged
            // and would otherwise build the overlay with the previous texture or none.
            this.hudTexture = hudTexture;

            Clear(game);

            // During the entering transition, health is only given a target and left to
            // interpolate in Update; otherwise it snaps straight to the model's value.
            var updateHealthImmediately = game.sceneState != SceneState.EnterSceneTransition;

            var players = game.players;
            players.Observe(game, (in GameModel game, in PlayerModel player) =>
            {
                ref readonly var characterModel = ref player.characterModel;
                ref readonly var itemModel = ref characterModel.itemModel;
                ref readonly var subItemModel = ref itemModel.subItemModel;

                // Inactive players get no update; with hasNinpoKageBunshin set, any entry whose
                // objectIndex is above 0 is skipped, so only slot 0 is drawn from here.
                if (!player.IsActive || GameSessionConfiguration.data.hasNinpoKageBunshin && subItemModel.objectIndex > 0)
                {
                    return;
                }

                // The -1 values mark that there is no other character; OnHealthChangedInternal
                // only touches the other bar when otherEntityType is not -1.
                var data = new HealthEffectData()
                {
                    playerNumber = subItemModel.objectIndex,
                    playerPack = subItemModel.pack,
                    playerEntityType = subItemModel.entityType,
                    playerHealth = characterModel.health,

                    otherPack = -1,
                    otherEntityType = -1,
                    otherPaletteLine = -1
                };

                // Prefer the character this player is attacking and fall back to the one attacking
                // it; a negative id means neither exists, and the other fields stay at -1.
                var otherId = characterModel.attackedCharacterId;
                if (otherId < 0)
                {
                    otherId = characterModel.attackerCharacterId;
                }
                data.otherObjectId = otherId;

                bool isGrabbing = false;
                if (otherId >= 0)
                {
                    // Grabbing pins the other bar: otherKeepOnHud becomes a drop timer of
                    // float.MaxValue instead of three seconds.
                    isGrabbing = itemModel.status1.HasFlag(ObjectStatus1.b5_IsGrabbing);

                    // Fills the other fields of the captured data from the character with that id.
                    game.ObserveCharacter(otherId, (in GameModel game, in CharacterModel character) =>
                    {
                        ref readonly var otherSubItemModel = ref character.itemModel.subItemModel;

                        data.otherPack = otherSubItemModel.pack;
                        data.otherEntityType = otherSubItemModel.entityType;
                        data.otherDisplayName = character.DisplayName;
                        data.otherHealth = character.health;
                        data.otherLives = character.lives;
                        // Never below current health, so the bar ratio never exceeds one: health
                        // 120 against a maximum of 100 gives a maximum of 120.
                        data.otherMaximumHealth = Mathf.Max(character.MaximumHealth, character.health);

                        data.otherKeepOnHud = isGrabbing;
                        data.otherPaletteLine = otherSubItemModel.paletteLine;
                    });
                }

                // Dead players still update the cached pack, type and target health, but nothing
                // is drawn.
                OnHealthChangedInternal(data, skipDrawing: !player.IsAlive, instantHealthUpdate: updateHealthImmediately);

                if (!player.IsAlive)
                {
                    // Default when the mode matches none of the cases below; GameOver mode chooses
                    // between the continue and game-over prompts by isSelectingGameOver.
                    var state = HudContinueEffect.ContinueState.GameOver;

                    switch (subItemModel.objectMode)
                    {
                        case PlayerState.GameOver:
                            state = player.isSelectingGameOver ? HudContinueEffect.ContinueState.SelectGameOver : HudContinueEffect.ContinueState.SelectContinue;
                            break;

                        case PlayerState.PressStart:
                            state = HudContinueEffect.ContinueState.SelectPlayer;
                            break;

                        case PlayerState.PressTwoUpStart:
                            // The slot itself handles this prompt on the overlay, and OnContinue
                            // is not called.
                            GetPlayerHud(subItemModel.objectIndex).StartPressTwoUpStart(GetExtraUILayer());
                            return;
                    }

                    // Same handler the HudContinueEffect event uses, so a dead player's prompt is
                    // built exactly as a live event would draw it.
                    OnContinue(state, subItemModel.objectIndex, subItemModel.entityType, characterModel.continues);
                }
                else
                {
                    // Only living players show lives and score; dead players get the continue UI
                    // instead.
                    OnLivesChanged(subItemModel.objectIndex, characterModel.lives);
                    OnScoreChanged(subItemModel.objectIndex, characterModel.score);
                }
            });

            // Runs once after all players are applied, so a slot-2 or slot-3 player whose upper
            // neighbour has game-overed moves up at once instead of waiting for Update.
            SortHuds();
        }

        /// <summary>
        /// Affects the main tilemap and each slot, not the overlay layer.
        /// </summary>
        public void SetHUDVisible(bool visible)
        {
            tilemap.SetVisible(visible);
            foreach (var player in playersHud)
            {
                player.SetVisible(visible);
            }
        }

        public bool IsVisible
        {
            get => tilemap.IsVisible;
        }

        /// <summary>
        /// Stopping coroutines also cancels a running GameOver sequence. Old slots get Cleanup
        /// before they are replaced, then the tilemap is wiped and the clock frame and the current
        /// time limit are drawn again.
        /// </summary>
        public void Clear(in GameModel game)
        {
            StopAllCoroutines();

            if (playersHud != null)
            {
                for (int i = 0; i < playersHud.Length; i++)
                {
                    playersHud[i]?.Cleanup();
                }
            }
            // Slot count follows Players.Count, not the number of active players; slot i is
            // created with index i.
            playersHud = new RomPlayerHud[Players.Count];
            for (int i = 0; i < playersHud.Length; i++)
            {
                playersHud[i] = new RomPlayerHud(this, i);
            }
            tilemap.Clear();

            SetupStaticClockFrame();
            OnTimerChanged(game.timeLimit);
        }

        /// <summary>
        /// Draws the frame around the 2x2 digit area at columns 19-20, rows 24-25 used by
        /// DrawClockNumber: tiles 91-94 along row 26, tile 29 down columns 18 and 21 (the right one
        /// with the extra flag set), tile 28 across row 23 and tile 30 at both row-23 corners.
        /// </summary>
        private void SetupStaticClockFrame()
        {
            for (int i = 0; i < 4; i++)
            {
                tilemap.SetTile(18 + i, 26, 91 + i);
            }

            for (int i = 0; i < 2; i++)
            {
                tilemap.SetTile(18, 24 + i, 29);
                tilemap.SetTile(21, 24 + i, 29, true);
                tilemap.SetTile(19 + i, 23, 28);
            }

            tilemap.SetTile(18, 23, 30);
            tilemap.SetTile(21, 23, 30, true);

            // Forces the next OnTimerChanged to draw even if the time equals the old value, since
            // the tilemap was just wiped.
            timerValue = -1;
        }

        /// <summary>
        /// Values above 99 show as 99; for example, 47 draws big digit 4 at column 19 and 7 at
        /// column 20, both spanning rows 24 and 25.
        /// </summary>
        private void DrawClockNumber(int number)
        {
            if (number > 99)
            {
                number = 99;
            }
            var dezenas = number / 10;
            var unidades = number % 10;

            DrawBigNumber(19, 24, dezenas);
            DrawBigNumber(20, 24, unidades);
        }

        /// <summary>
        /// Each OnPlayEvent is static, so handlers are wired once per enable and must be removed
        /// again, which OnDisable does through StopListeningToGameEvents.
        /// </summary>
        public void OnEnable()
        {
            Instance = this;

            HudHealthEffect.OnPlayEvent += OnHealthChanged;
            HudLivesEffect.OnPlayEvent += OnLivesChanged;
            HudScoreEffect.OnPlayEvent += OnScoreChanged;
            HudTimerEffect.OnPlayEvent += OnTimerChanged;
            HudHideOtherEffect.OnPlayEvent += OnHiddingOther;
            OnEnemyDeathEffect.OnPlayEvent += OnEnemyDeath;
            HudGameOverEffect.OnPlayEvent += OnGameOver;
            HudContinueEffect.OnPlayEvent += OnContinue;
        }

        public void OnDisable()
        {
            Instance = null;
            StopListeningToGameEvents();
        }

        /// <summary>
        /// Also called when the GameOver sequence starts, so effects arriving afterwards no longer
        /// redraw the HUD; removing a handler that is not subscribed does nothing, so the second
        /// removal in OnDisable has no effect.
        /// </summary>
        private void StopListeningToGameEvents()
        {
            HudHealthEffect.OnPlayEvent -= OnHealthChanged;
            HudLivesEffect.OnPlayEvent -= OnLivesChanged;
            HudScoreEffect.OnPlayEvent -= OnScoreChanged;
            HudTimerEffect.OnPlayEvent -= OnTimerChanged;
            HudHideOtherEffect.OnPlayEvent -= OnHiddingOther;
            OnEnemyDeathEffect.OnPlayEvent -= OnEnemyDeath;
            HudGameOverEffect.OnPlayEvent -= OnGameOver;
            HudContinueEffect.OnPlayEvent -= OnContinue;
        }

        /// <summary>
        /// While the game is not running, only a network wait for players is handled, once per wait
        /// through isNetworkedGameWaiting, and interpolation is frozen; when the game runs again
        /// after such a wait, the banner is cleared and music resumed before the per-frame health
        /// and slot updates.
        /// </summary>
        public void Update()
        {
            var instance = GameSessionBehavior.Instance;
            if (instance == null)
            {
                return;
            }
            if (!instance.IsGameRunning)
            {
                if (!instance.IsGamePaused && instance.GameStateReadonly.sceneState == SceneState.InGame && instance.IsNetworkWaitingPlayers)
                {
                    OnWaitingNetworkGame();
                }
                return;
            }
            // The first running frame after a wait clears the banner and resumes music.
            if (isNetworkedGameWaiting)
            {
                OnResumeNetworkGame();
            }

            UpdateHudHealth();
            SortHuds();
        }

        /// <summary>
        /// Only slots 2 and 3 can move, each into the place of the slot two above it.
        /// </summary>
        private void SortHuds(bool forceClear = false)
        {
            SortHud(2);
            SortHud(3);
        }

        /// <summary>
        /// Moves a lower slot (2 or 3) into the position of slot playerId - 2 once that upper slot
        /// has game-overed and the lower one has not; for example, with player 0 out and player 2
        /// playing, player 2's HUD moves to where player 0's was. Ids 0 and 1 return at once. A
        /// lower slot still in its game-over animation is left alone unless forceClear is set; with
        /// forceClear the tiles are cleared and the position changed, but nothing is redrawn, which
        /// leaves drawing to the caller.
        /// </summary>
        private void SortHud(int playerId, bool forceClear = false)
        {
            if (playerId < 2)
            {
                return;
            }
            var first = playerId - 2;

            if (playersHud[first].GameOvered &&
                !playersHud[first + 2].GameOvered &&
                playersHud[first].BasePosition != playersHud[first + 2].BasePosition)
            {
                var playerFix = playersHud[first + 2];
                if (!forceClear && playerFix.gameOverState != RomPlayerHud.GameOverState.Inactive)
                {
                    return;
                }

                // Both slots' tiles, including the other-bar area, are removed from the main
                // tilemap, and the moving slot's tiles from the overlay, before its position
                // changes, so nothing is left at the old location.
                playersHud[first].Clear(tilemap, includeOther: true);
                playerFix.Clear(tilemap, includeOther: true);
                playerFix.Clear(GetExtraUILayer().tilemap, includeOther: true);
                playerFix.BasePosition = playersHud[first].BasePosition;
                if (!forceClear)
                {
                    playerFix.Redraw(tilemap);
                }
            }
        }

        /// <summary>
        /// Called every running frame; each slot advances its player and other health interpolation
        /// on the main tilemap.
        /// </summary>
        private void UpdateHudHealth()
        {
            for (int i = 0; i < playersHud.Length; i++)
            {
                playersHud[i].UpdatePlayerHealthInterpolation(tilemap);
                playersHud[i].UpdateOtherHealthInterpolation(tilemap);
            }
        }

        private RomPlayerHud GetPlayerHud(int playerId)
        {
            return playersHud[playerId];
        }

        /// <summary>
        /// True when the slot paired two positions away (0 with 2, 1 with 3) is still playing;
        /// OnContinue uses this to choose the compressed prompt and to keep the shared other-bar
        /// area.
        /// </summary>
        private bool HasPlayerBellowOrAbove(int playerId)
        {
            return HasPlayerBellow(playerId) || (playerId >= 2 && !(playersHud[playerId - 2].GameOvered));
        }

        private bool HasPlayerBellow(int playerId)
        {
            // Only slots 0 and 1 have a slot below; for them, a playing slot two further down
            // takes over the other bar.
            return playerId < 2 && !playersHud[playerId + 2].GameOvered;
        }

        /// <summary>
        /// Chooses the slot that displays a player's other bar: for player 0 with player 2 playing
        /// it is slot 2, otherwise the player's own slot. So the other-bar fields of slot 2 may
        /// describe player 0's opponent.
        /// </summary>
        private RomPlayerHud GetPlayerOtherHud(int playerId)
        {
            if (HasPlayerBellow(playerId))
            {
                return playersHud[playerId + 2];
            }
            return playersHud[playerId];
        }

        private void OnHealthChanged(HealthEffectData data, int skipFrames)
        {
            OnHealthChangedInternal(data, skipFrames);
        }

        /// <summary>
        /// Out-of-range player numbers are ignored. The name is redrawn only when pack or entity
        /// type changes, and health only gets a new target unless instantHealthUpdate snaps it and
        /// draws it. The other bar is handled only when an other is present, on the slot that
        /// GetPlayerOtherHud picks.
        /// </summary>
        private void OnHealthChangedInternal(HealthEffectData data, int skipFrames = 0, bool skipDrawing = false, bool instantHealthUpdate = false)
        {
            var playerNumber = data.playerNumber;
            if (playerNumber < 0 || playerNumber >= playersHud.Length)
            {
                return;
            }
            var hudPlayer = GetPlayerHud(playerNumber);

            if (hudPlayer.playerEntityType != data.playerEntityType || hudPlayer.playerPack != data.playerPack)
            {
                hudPlayer.playerPack = data.playerPack;
                hudPlayer.playerEntityType = data.playerEntityType;
                if (!skipDrawing)
                {
                    hudPlayer.DrawPlayerName(this);
                }
            }

            hudPlayer.playerTargetHealth = data.playerHealth;
            if (instantHealthUpdate)
            {
                hudPlayer.playerHealth = hudPlayer.playerTargetHealth;
                if (!skipDrawing)
                {
                    hudPlayer.DrawPlayerHealth(tilemap);
                }
            }

            if (data.otherEntityType != -1)
            {
                hudPlayer = GetPlayerOtherHud(playerNumber);
                // The bar is fully redrawn when forced, when the drop timer has run out, or when
                // the other changed by id, display name or pack; a change of entity type alone
                // does not count.
                var redrawOther = instantHealthUpdate || hudPlayer.timeLeftToDropOther <= 0f;

                if (redrawOther || data.otherObjectId != hudPlayer.otherObjectId ||
                    data.otherDisplayName != hudPlayer.otherDisplayName ||
                    data.otherPack != hudPlayer.otherPack)
                {
                    redrawOther = true;
                    hudPlayer.otherObjectId = data.otherObjectId;
                    hudPlayer.otherPack = data.otherPack;
                    hudPlayer.otherEntityType = data.otherEntityType;
                    hudPlayer.otherDisplayName = data.otherDisplayName;
                    hudPlayer.otherPaletteLine = data.otherPaletteLine;
                    if (!skipDrawing)
                    {
                        hudPlayer.DrawOtherName(tilemap);
                    }
                }

                hudPlayer.otherTargetHealth = data.otherHealth;
                // Maximum is never below current health, as in Setup.
                hudPlayer.otherMaximumHealth = Mathf.Max(data.otherMaximumHealth, data.otherHealth);
                hudPlayer.otherLives = data.otherLives;
                if (redrawOther)
                {
                    // On a redraw the displayed other health restarts from otherPreviousHealth;
                    // otherwise it keeps its current displayed value.
                    hudPlayer.otherHealth = data.otherPreviousHealth;
                    if (!skipDrawing)
                    {
                        hudPlayer.DrawOtherHealth(tilemap);
                    }
                }

                // Every update restarts the drop timer: three seconds normally, and effectively
                // forever while otherKeepOnHud is set.
                hudPlayer.timeLeftToDropOther = data.otherKeepOnHud ? float.MaxValue : TimeToDropOtherInSeconds;
            }
        }

        private void OnHiddingOther(int playerNumber, int skipFrames = 0)
        {
            if (playerNumber < 0 || playerNumber >= playersHud.Length)
            {
                return;
            }

            // Clears the bar on whichever slot shows it, which may be the slot below.
            GetPlayerOtherHud(playerNumber).ClearOtherHealthbar(tilemap);
        }

        /// <summary>
        /// Scans all slots, because any slot can hold that id, including one showing the bar of the
        /// player above it.
        /// </summary>
        private void OnEnemyDeath(int enemyNumber, int skipFrames = 0)
        {
            for (int i = 0; i < playersHud.Length; i++)
            {
                var hudPlayer = playersHud[i];
                if (hudPlayer.otherObjectId == enemyNumber)
                {
                    hudPlayer.ClearOtherHealthbar(tilemap);
                }
            }
        }

        private void OnLivesChanged(int playerNumber, int lives, int skipFrames = 0)
        {
            if (playerNumber < 0 || playerNumber >= playersHud.Length)
            {
                return;
            }

            var hudPlayer = GetPlayerHud(playerNumber);
            // Unchanged values are not redrawn; OnContinue sets the cache to -1 so the next value
            // always draws.
            if (hudPlayer.playerLives == lives)
            {
                return;
            }

            hudPlayer.playerLives = lives;
            hudPlayer.DrawPlayerLives(tilemap);
        }

        private void OnGameOver(int skipFrames)
        {
            StartCoroutine(GameOver());
        }

        /// <summary>
        /// wasInSortedSpot is read before anything is cleared, since it depends on the neighbour's
        /// game-over state; when it is true, the other-bar area is kept because it may show a
        /// neighbour's bar, and continue prompts use their compressed layout.
        /// </summary>
        private void OnContinue(HudContinueEffect.ContinueState state, int playerNumber, int characterId, int continuesLeft, int skipFrames = 0)
        {
            var hudPlayer = GetPlayerHud(playerNumber);
            var extraUI = GetExtraUILayer();
            var wasInSortedSpot = HasPlayerBellowOrAbove(playerNumber);

            hudPlayer.Clear(tilemap, includeOther: !wasInSortedSpot);
            if (state != HudContinueEffect.ContinueState.SelectPlayer)
            {
                hudPlayer.Clear(extraUI.tilemap, includeOther: !wasInSortedSpot);
            }

            // Invalidate caches
            hudPlayer.playerLives = -1;
            // These reset values make the next lives, score, other-bar and health updates redraw
            // in full.
            hudPlayer.playerScore = -1;
            hudPlayer.otherPack = -1;
            hudPlayer.playerHealth = 0f;
            // For slots 2 and 3 this clears and repositions a lower slot at once, even during its
            // game-over animation; for slots 0 and 1 it does nothing.
            SortHud(playerNumber, forceClear: true);

            switch (state)
            {
                case HudContinueEffect.ContinueState.GameOver:
                    hudPlayer.StartGameOver(extraUI);
                    break;
                case HudContinueEffect.ContinueState.SelectPlayer:
                    // SelectPlayer always shows a character from the original pack, with
                    // characterId as its entity type, and draws name and health on the overlay.
                    hudPlayer.playerPack = ContentPacks.OriginalPackHash;
                    hudPlayer.playerEntityType = characterId;
                    hudPlayer.SetSelectPlayer(extraUI, wasInSortedSpot);
                    hudPlayer.DrawPlayerName(extraUI);
                    hudPlayer.DrawPlayerHealth(extraUI.tilemap, true);
                    break;
                case HudContinueEffect.ContinueState.SelectionComplete:
                    hudPlayer.StopGameOverCoroutine(extraUI, extraUI.tilemap);
                    hudPlayer.DrawPlayerName(this);
                    break;
                case HudContinueEffect.ContinueState.SelectContinue:
                case HudContinueEffect.ContinueState.SelectGameOver:
                    hudPlayer.DrawContinueGameover(extraUI, continuesLeft, isGameOver: state == HudContinueEffect.ContinueState.SelectGameOver, compressedVersion: wasInSortedSpot);
                    break;
            }
        }

        /// <summary>
        /// Game-over sequence: banner on the overlay, music M23 from the original pack, no more HUD
        /// updates, five seconds, fade out, two more seconds, then return to the main menu. Clear
        /// stops it through StopAllCoroutines.
        /// </summary>
        private IEnumerator GameOver()
        {
            // The 27-character text exceeds the limit of 17, so DrawText raises the limit and
            // draws all 27 half-width cells, starting at column 13 on the same row as TIME OVER.
            GetExtraUILayer().DrawText(13, 15.5f, "G  A  M  E       O  V  E  R", charactersLimit: 17, useHalfSize: true);

            {
                var music = ContentPacks.Get(ContentPacks.OriginalPackHash).GetMusic("M23");
                MusicBehaviour.Instance.PlayAsync(music, false);
            }

            StopListeningToGameEvents();
            yield return new WaitForSeconds(5);
            FadeCanvasLocator.Canvas.FadeOut();
            yield return new WaitForSeconds(2);
            GameSessionBehavior.Instance?.ReturnToMainMenu();
        }

        public void OnPauseGame()
        {
            // Drawn on the overlay row that ResumePauseOrWaiting clears; music stays paused until
            // that resume.
            GetExtraUILayer().DrawText(15, 15.5f, "   P  A  U  S  E   ", useHalfSize: true);
            MusicBehaviour.Instance.Pause();
        }

        /// <summary>
        /// Drawn once per wait; force lets OnResumeGame restore WAITING after a pause overwrote the
        /// row.
        /// </summary>
        private void OnWaitingNetworkGame(bool force = false)
        {
            if (!force && isNetworkedGameWaiting)
            {
                return;
            }

            isNetworkedGameWaiting = true;
            GetExtraUILayer().DrawText(15, 15.5f, "W  A  I  T  I  N  G", useHalfSize: true);
            MusicBehaviour.Instance.Pause();
        }

        private void OnResumeNetworkGame()
        {
            isNetworkedGameWaiting = false;
            ResumePauseOrWaiting();
        }

        private void ResumePauseOrWaiting()
        {
            // Clears 27 cells from column 15 at both half offsets, which is 54 half-width slots,
            // more than the 19-character PAUSE and WAITING texts cover.
            GetExtraUILayer().ClearRow(15, 15.5f, 27);
            MusicBehaviour.Instance.Resume();
        }

        /// <summary>
        /// Ending a pause during a network wait puts WAITING back and keeps music paused; otherwise
        /// the row is cleared and music resumes.
        /// </summary>
        public void OnResumeGame()
        {
            if (isNetworkedGameWaiting)
            {
                OnWaitingNetworkGame(true);
            }
            else
            {
                ResumePauseOrWaiting();
            }
        }

        private void OnScoreChanged(int playerNumber, int score, int skipFrames = 0)
        {
            if (playerNumber < 0 || playerNumber >= playersHud.Length)
            {
                return;
            }

            var hudPlayer = GetPlayerHud(playerNumber);
            if (hudPlayer.playerScore == score)
            {
                return;
            }

            // With hasImprovements set, crossing from below 999999 to above it also redraws the
            // name; for example, 999500 to 1000200 triggers it, while a previous score of exactly
            // 999999 does not. The -1 cache set by OnContinue counts as below.
            bool shouldRename = GameSessionConfiguration.data.hasImprovements && score > 999999 && hudPlayer.playerScore < 999999;

            hudPlayer.playerScore = score;
            if (shouldRename)
            {
                hudPlayer.DrawPlayerName(this);
            }
            hudPlayer.DrawPlayerScore();
        }

        /// <summary>
        /// Unchanged times are skipped. Time 0 writes TIME OVER at the GAME OVER banner position;
        /// any other value writes 27 spaces there, erasing either banner.
        /// </summary>
        private void OnTimerChanged(int timer, int skipFrames = 0)
        {
            if (timerValue == timer)
            {
                return;
            }
            timerValue = timer;

            DrawClockNumber(timerValue);

            var gameOverString = "                           ";
            if (timer == 0)
            {
                gameOverString = "T  I  M  E       O  V  E  R";
            }
            GetExtraUILayer().DrawText(13, 15.5f, gameOverString, charactersLimit: 17, useHalfSize: true);
        }
    }

    /// <summary>
    /// Base tile layer: Setup creates the tilemap that every drawing method writes to, so calling
    /// any of them before Setup hits a null tilemap.
    /// </summary>
    public class RomUIBehaviour : MonoBehaviour
    {
        internal HalfSizeTilemap tilemap;

        public void Setup(Transform root, in Texture2D hudTexture, float extraZOffset = 0f, bool useSmoothing = true)
        {
            // Cell size is 0.04 units, that is 4 pixels at 100 pixels per unit.
            root.gameObject.AddComponent<Grid>().cellSize = new Vector2(4f, 4f) * 0.01f;
            transform.SetParent(root, false);
            // Keeps local x and y and sets z to -9 plus the offset; the HUD passes 0 and its
            // overlay 11.
            transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, -9f + extraZOffset);

            var originalPackPalettes = ContentPacks.Get(ContentPacks.OriginalPackHash).GetPalette(0xA5E0);
            originalPackPalettes = Texture2DUtilities.Copy(originalPackPalettes);

            tilemap = new HalfSizeTilemap(transform, hudTexture, originalPackPalettes, "Unspecified", useSmoothing);
            var layer = UnityLayers.UI;
            // Every direct child present at this point, including any the tilemap created, goes
            // onto the UI layer.
            foreach (Transform child in transform)
            {
                child.gameObject.layer = layer;
            }
        }

        /// <summary>
        /// A limit below the text length is raised to it, so text is never cut, and a larger limit
        /// pads with spaces that erase leftover tiles. Characters map to tiles without regard to
        /// case: space 0, punctuation 1-15 plus a few extras, digits 16-25, A-Z 33-58; anything
        /// else logs a warning and uses 31, the '?' tile. For example, "A1" draws 33, then 17. Half
        /// size advances x by 0.5 per character through SetFloatTile; otherwise x and y are
        /// truncated to whole cells.
        /// </summary>
        public void DrawText(float x, float y, string text, int charactersLimit = int.MinValue, bool useHalfSize = false)
        {
            if (text.Length > charactersLimit)
            {
                charactersLimit = text.Length;
            }
            var characters = text.ToCharArray();
            for (int i = 0; i < charactersLimit; i++)
            {
                char my = i < characters.Length ? characters[i] : ' ';
                int tileNumber = 0;
                switch (my)
                {
                    case ' ':
                        tileNumber = 0;
                        break;
                    case '!':
                        tileNumber = 1;
                        break;
                    case '"':
                        tileNumber = 2;
                        break;
                    case '#':
                        tileNumber = 3;
                        break;
                    case '$':
                        tileNumber = 4;
                        break;
                    case '%':
                        tileNumber = 5;
                        break;
                    case '&':
                        tileNumber = 6;
                        break;
                    case '\'':
                        tileNumber = 7;
                        break;
                    case '(':
                        tileNumber = 8;
                        break;
                    case ')':
                        tileNumber = 9;
                        break;
                    case '_':
                        tileNumber = 10;
                        break;
                    case '>':
                        tileNumber = 11;
                        break;
                    case ',':
                    case '|':
                        tileNumber = 12;
                        break;
                    case '-':
                        tileNumber = 13;
                        break;
                    case '.':
                    case ':':
                        tileNumber = 14;
                        break;
                    case '/':
                        tileNumber = 15;
                        break;
                    case '*':
                        tileNumber = 26;
                        break;
                    case '?':
                        tileNumber = 31;
                        break;
                    case '©':
                        tileNumber = 32;
                        break;
                    case '»':
                        tileNumber = 27;
                        break;
                    default:
                        if (my >= '0' && my <= '9')
                        {
                            tileNumber = 16 + (my - '0');
                        }
                        else
                        {
                            var c = char.ToUpper(my);
                            if (c >= 'A' && c <= 'Z')
                            {
                                tileNumber = 33 + (c - 'A');
                            }
                            else
                            {
                                Debug.LogWarning($"Cannot represent char '{my}'");
                                tileNumber = 31;
                            }
                        }
                        break;
                }
                if (useHalfSize)
                {
                    tilemap.SetFloatTile(x + i * 0.5f, y, tileNumber);
                }
                else
                {
                    tilemap.SetTile((int)x + i, (int)y, tileNumber);
                }
            }
        }

        /// <summary>
        /// Clears numCharacters full cells from x, writing tile 0 at x + i and x + i + 0.5 so
        /// half-width text is erased too; for example, 3 clears six half slots, from x to x + 2.5.
        /// </summary>
        public void ClearRow(float x, float y, int numCharacters)
        {
            for (int i = 0; i < numCharacters; i++)
            {
                tilemap.SetFloatTile(x + i, y, 0);
                tilemap.SetFloatTile(x + i + 0.5f, y, 0);
            }
        }

        public void Clear()
        {
            tilemap.Clear();
        }

        /// <summary>
        /// Digit d uses two stacked tiles: 60 + 2d in row y + 1 and 61 + 2d in row y; for example,
        /// 7 gives 74 and 75.
        /// </summary>
        public void DrawBigNumber(int x, int y, int number)
        {
            int safeNumber = 60 + (number * 2);
            tilemap.SetTile(x, y + 1, safeNumber);
            tilemap.SetTile(x, y, safeNumber + 1);
        }

        /// <summary>
        /// Each character takes two columns starting at x + 2i. Spaces clear a 2x2 block, digits
        /// draw as big numbers in the first column only, and supported letters use four consecutive
        /// tiles: tile at (posX, y+1), tile+1 at (posX, y), tile+2 at (posX+1, y+1), tile+3 at
        /// (posX+1, y). For example, 'G' at x 4 writes 103-106 into columns 4 and 5. Unsupported
        /// characters log an error and leave their cells untouched, and a limit above the text
        /// length is lowered to it.
        /// </summary>
        public void DrawBigText(int x, int y, string text, int charactersLimit = int.MaxValue)
        {
            if (text.Length < charactersLimit)
            {
                charactersLimit = text.Length;
            }
            var characters = text.ToCharArray();
            for (int i = 0; i < charactersLimit; i++)
            {
                int posX = x + (i * 2);
                var c = char.ToUpper(characters[i]);
                if (c == ' ')
                {
                    tilemap.SetTile(posX, y + 1, 0);
                    tilemap.SetTile(posX, y, 0);
                    tilemap.SetTile(posX + 1, y + 1, 0);
                    tilemap.SetTile(posX + 1, y, 0);
                }
                else if (c >= '0' && c <= '9')
                {
                    DrawBigNumber(posX, y, ((int)(c - '0')));
                }
                else
                {
                    int tile = 0;
                    switch (c)
                    {
                        case 'A':
                            tile = 95;
                            break;
                        case 'E':
                            tile = 99;
                            break;
                        case 'G':
                            tile = 103;
                            break;
                        case 'I':
                            tile = 107;
                            break;
                        case 'M':
                            tile = 111;
                            break;
                        case 'O':
                            tile = 115;
                            break;
                        case 'P':
                            tile = 119;
                            break;
                        case 'R':
                            tile = 123;
                            break;
                        case 'S':
                            tile = 127;
                            break;
                        case 'T':
                            tile = 131;
                            break;
                        case 'U':
                            tile = 135;
                            break;
                        case 'V':
                            tile = 139;
                            break;
                        case 'B':
                            tile = 143;
                            break;
                        case 'C':
                            tile = 147;
                            break;
                        case 'K':
                            tile = 151;
                            break;
                        case 'L':
                            tile = 155;
                            break;
                        case 'X':
                            tile = 159;
                            break;
                        case 'Y':
                            tile = 163;
                            break;
                        case 'Z':
                            tile = 167;
                            break;
                        default:
                            Debug.LogError($"Cannot represent big char '{c}'");
                            continue;
                    }
                    tilemap.SetTile(posX, y + 1, tile);
                    tilemap.SetTile(posX, y, tile + 1);
                    tilemap.SetTile(posX + 1, y + 1, tile + 2);
                    tilemap.SetTile(posX + 1, y, tile + 3);
                }
            }
        }
    }

    /// <summary>
    /// Score layer that sets itself up on its own transform in Awake, using the original pack's HUD
    /// texture with smoothing.
    /// </summary>
    public class StageClearScoreUIBehaviour : RomUIBehaviour
    {
        void Awake()
        {
            Setup(transform, ((RomHudProvider)ContentPacks.Original.hudProvider).hudTexture, useSmoothing: true);
        }

        /// <summary>
        /// Counts digits (1 for anything below 10, else floor(log10 n) + 1), clears maxNumDigits
        /// cells, then shifts x right by the unused width; for example, 4521 with 6 digits has 4
        /// digits and starts at x + 2. A number longer than maxNumDigits starts left of x.
        /// </summary>
        public void DrawNumberJustifiedRight(int x, int y, int number, int maxNumDigits = 6)
        {
            int numDigits = number < 10 ? 1 : ((int)Math.Floor(Math.Log10(number) + 1));
            ClearRow(x, y, maxNumDigits);
            x += maxNumDigits - numDigits;
            DrawText(x, y, number.ToString());
        }
    }
}
