/*
 * Keeps the camera, the entity views, the screen fades and the scrolling background in step with
 * the game model each frame. UpdateView is the entry point. When the game is running and the model
 * is not behind the loaded scene, it moves the camera, updates the entity views and the fades. It
 * then always calls UpdateBackground, which either starts a coroutine that waits for the new
 * scene's background to load or scrolls the current background. lastLevelId and lastSceneId record
 * which scene's background is active; UnloadBackgrounds stops any pending load and resets them to
 * -1.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    public partial class GameView
    {
        /// <summary>
        /// Indexed directly by object index for both items and sub-items, with no bounds check, so
        /// an index outside the array throws.
        /// </summary>
        private ItemAutoView[] entitiesViews;
        /// <summary>
        /// Holds the model camera position scaled by -0.01 on both axes; UpdateBackgroundPosition
        /// converts it back to model units.
        /// </summary>
        public static Transform CameraPossitioner { get; private set; }
        /// <summary>
        /// True once LoadBackgrounds has recorded a level, because the ids stay -1 until then.
        /// </summary>
        private bool IsInitialized => lastLevelId >= 0;
        private int lastLevelId = -1;
        private int lastSceneId = -1;
        /// <summary>
        /// Non-null while a background is still loading; UpdateBackground does nothing else until
        /// it is cleared.
        /// </summary>
        private Coroutine delayedSceneLoadingCoroutine;

        public GameView()
        {
            Reset();
        }

        private void ResetCameraPosition()
        {
            CameraPossitioner.position = Vector3.zero;
        }

        private void UnloadBackgrounds(in GameModel game)
        {
            // Stops a pending load first, so it cannot call LoadBackgrounds and set the ids again
            // after they are cleared here.
            StopDelayedSceneLoadingCoroutine();

            if (lastLevelId >= 0 && lastSceneId >= 0)
            {
                ContentPacks.GetBackground(game.pack, lastLevelId, lastSceneId)?.Unload();
            }

            // With the ids at -1, IsInitialized becomes false and any level at or above 0 counts
            // as advanced, so the next UpdateView reloads the background.
            lastLevelId = -1;
            lastSceneId = -1;
        }

        public void UpdateView(in GameModel game, bool isRunning)
        {
            // Before any background is loaded, the view acts as if running, so UpdateBackground
            // starts the first load even while the game is paused.
            if (!IsInitialized)
            {
                isRunning = true;
            }

            if (isRunning && IsOnValidWave(game))
            {
                UpdateCameraPosition(game);
                UpdateEntities(game);

                // During the last 60 frames of an exit transition both faders fade out; in every
                // other case they are asked to fade back in.
                if (game.sceneState == SceneState.ExitSceneTransition && game.sceneTransitionFramesLeft <= 60)
                {
                    FadeCanvasLocator.Canvas.FadeOut(null, 1f);
                    Menu.BetweenStagesBehavior.Instance.WorldFader.FadeOut(null, 1f);
                }
                else
                {
                    EnsureFadeInForRunningGame(game, FadeCanvasLocator.Canvas);
                    EnsureFadeInForRunningGame(game, Menu.BetweenStagesBehavior.Instance.WorldFader);
                }
            }

            // Runs on every call, even when paused or when the model is on an earlier scene.
            UpdateBackground(game, isRunning);
        }

        private void EnsureFadeInForRunningGame(in GameModel game, FadeCanvasBehaviour fader)
        {
            // Fades in only while in game or entering a scene, and only once at least one player
            // is active; the HUD is shown in the same states.
            if (game.sceneState == SceneState.InGame || game.sceneState == SceneState.EnterSceneTransition)
            {
                if (fader.IsDarkening && GameController.GetNumberOfActivePlayers(game, true) > 0)
                {
                    fader.FadeIn(null, 1f);
                }

                var hud = GameSessionBehavior.Instance.GetHud();

                if (hud != null && !hud.IsVisible)
                {
                    hud.SetHUDVisible(true);
                }
            }

            // Runs for every scene state, and once for each fader per frame.
            if (Menu.BetweenStagesBehavior.Instance != null && Menu.BetweenStagesBehavior.Instance.HasClearInformation)
            {
                Menu.BetweenStagesBehavior.Instance.StopAndClearRoutines();
            }
        }

        internal void UpdateCameraPosition(in GameModel game)
        {
            // Example: camera (320, 40) with a truck offset of 2 gives the position (-3.2, -0.42).
            var levelOffset = GetLevelSpecificOffsetY(game);
            var offY = (game.cameraPosition.y + levelOffset.Item1) * -0.01f;

            var newPosition = new Vector2(game.cameraPosition.x * -0.01f, offY);

            // After a scene or level advance outside InGame, the camera snaps straight to the
            // target instead of smoothing.
            if (!HasSceneOrLevelAdvanced(game) || game.sceneState == SceneState.InGame)
            {
                // Any target 1 unit or more away (100 model units) falls through and snaps.
                if (Vector2.Distance(CameraPossitioner.position, newPosition) < 1f)
                { //To prevent a 'joom' from the previous position to the current camera position
                    // A zero x on either side snaps at once.
                    if(newPosition.x == 0 || CameraPossitioner.position.x == 0) {
                        CameraPossitioner.position = newPosition;
                        return;
                    }
                    // If the new x is smaller than the current x, the camera is left where it is
                    // for this frame, y included.
                    if (newPosition.x >= CameraPossitioner.position.x)
                    {
                        if (GameSessionConfiguration.data.hasImprovements)
                        {
                            // Moves 10% of the way toward the target, scaled by the frame
                            // fraction.
                            newPosition = Vector2.Lerp(
                                CameraPossitioner.position,
                                newPosition,
                                0.1f * ViewConstants.FrameFraction
                            );
                        }

                        CameraPossitioner.position = newPosition;
                        return;
                    }
                    return;
                }
            }



            CameraPossitioner.position = newPosition;
        }

        /// <summary>
        /// Returns the vertical shake offset in model units and whether this scene shakes at all.
        /// </summary>
        private (int, bool) GetLevelSpecificOffsetY(in GameModel game)
        {
            switch (ContentPacks.GetScene(game).ScreenShakeType)
            {
                case SceneScreenShakeType.Truck:
                    return (TruckShakeCamera.GetOffset(game), true);
                case SceneScreenShakeType.Boat:
                    return (BoatShakeCamera.GetOffset(game), true);
                default:
                    return (0, false);
            }
        }

        /// <summary>
        /// Example: with (level 2, scene 3) loaded, a model at (2, 2) counts only if its state is
        /// InGame, and a model at (2, 3) counts.
        /// </summary>
        public bool IsOnValidWave(in GameModel game)
        {
            return game.sceneState == SceneState.InGame
                || game.levelId > lastLevelId
                || (game.levelId == lastLevelId && game.sceneId >= lastSceneId);
        }

        /// <summary>
        /// Strictly after the loaded scene: with (2, 3) loaded, (2, 4) and (3, 0) return true but
        /// (2, 3) returns false.
        /// </summary>
        public bool HasSceneOrLevelAdvanced(in GameModel game)
        {
            return game.levelId > lastLevelId
                || (game.levelId == lastLevelId && game.sceneId > lastSceneId);
        }

        private void StopDelayedSceneLoadingCoroutine()
        {
            // StopCoroutine needs the session that hosts the coroutine; without it the reference
            // is simply dropped.
            if (GameSessionBehavior.Instance != null && delayedSceneLoadingCoroutine != null)
            {
                GameSessionBehavior.Instance.StopCoroutine(delayedSceneLoadingCoroutine);
            }

            delayedSceneLoadingCoroutine = null;
        }

        internal void UpdateBackground(in GameModel game, bool isRunning)
        {
            if (delayedSceneLoadingCoroutine != null || GameSessionBehavior.Instance == null)
            {
                return;
            }

            // On an advance the background is not scrolled this frame; the coroutine loads it and
            // positions it.
            if (isRunning && HasSceneOrLevelAdvanced(game))
            {
                delayedSceneLoadingCoroutine = GameSessionBehavior.Instance.StartCoroutine(DelayedSceneLoadingGame());
            }
            else
            {
                var background = ContentPacks.GetBackground(game);
                UpdateBackgroundPosition(game, background, isRunning);
            }
        }

        private void UpdateBackgroundPosition(
            in GameModel game,
            IScrollableBackground background,
            bool isRunning
        )
        {
            // Undoes the camera scaling: the camera at (-3.2, -0.42) gives (320, -42).
            Vector2 positionScreenSpace = (Vector2)(CameraPossitioner.position * 100);

            positionScreenSpace.x *= -1;

            if (background != null)
            {
                background.Update(positionScreenSpace, game, isRunning);
            }
        }

        private void LoadBackgrounds(in GameModel game, IScrollableBackground background)
        {
            // The previous scene's background is unloaded and passed the new one.
            if (lastLevelId != -1)
            {
                ContentPacks.GetBackground(game.pack, lastLevelId, lastSceneId)?.Unload(background);
            }

            //Just in case it has failed before somehow
            if (!background.IsLoaded)
            {
                PreloadNextSceneBackgrounds(game); //Load associated ones, like tile backgrounds.
            }

            // Activation follows the preload, so the background is loaded before it is shown.
            background.Activate();

            // Recording the ids makes HasSceneOrLevelAdvanced false for this scene, so the load is
            // not started again.
            lastLevelId = game.levelId;
            lastSceneId = game.sceneId;

            // Only for the original pack without improvements: for the listed level and scene
            // pairs, the HUD's first child goes to the Default layer at depth 18; for all others
            // it goes to the UI layer at the origin.
            if (
                !GameSessionConfiguration.data.hasImprovements
                && game.pack == ContentPacks.OriginalPackHash
            )
            {
                RomHudBehaviour hud = GameSessionBehavior.Instance.GetHud();
                if (hud != null)
                {
                    GameObject backgroundObject = hud.transform.GetChild(0).gameObject;
                    if (game.levelId == 0 && game.sceneId == 2
                        || game.levelId == 1 && game.sceneId <= 4
                        || game.levelId == 2 && game.sceneId == 4
                        || game.levelId == 3
                        || game.levelId == 4 && game.sceneId >= 3
                        || game.levelId == 5 && (game.sceneId <= 1 || game.sceneId == 5)
                        || game.levelId == 6
                        || game.levelId == 7
                    )
                    {
                        backgroundObject.layer = UnityLayers.Default;
                        backgroundObject.transform.localPosition = new Vector3(0f, 0f, 18f);
                    }
                    else
                    {
                        backgroundObject.layer = UnityLayers.UI;
                        backgroundObject.transform.localPosition = Vector3.zero;
                    }
                }
            }

            // Positions the new background at once, as if running.
            UpdateBackgroundPosition(game, background, true);
        }

        /// <summary>
        /// Iterators cannot take in parameters, so the coroutine reads the session's game state
        /// each time instead of getting the model.
        /// </summary>
        IEnumerator DelayedSceneLoadingGame()
        {
            //Just to wait a single frame, in case the graphics needs to be refreshed
            yield return null;

            IScrollableBackground background = ContentPacks.GetBackground(GameSessionBehavior.Instance.GameStateReadonly);

            // Waits one frame at a time and fetches the background again each time, so a scene
            // change during the wait switches to the newer background.
            while (background != null && !background.IsLoaded)
            {
                yield return null;
                background = ContentPacks.GetBackground(GameSessionBehavior.Instance.GameStateReadonly);
            }

            // A null background still ends the wait, but LoadBackgrounds is only called with a background.
            if (background != null)
            {
                LoadBackgrounds(GameSessionBehavior.Instance.GameStateReadonly, background);
            }

            // Clearing the reference lets UpdateBackground scroll again or start the next load.
            delayedSceneLoadingCoroutine = null;
        }

        public void UpdateEntities(in GameModel game)
        {
            // Item views are called without a null check, while sub-items with no view are skipped
            // by the ?. call.
            game.ObserveItems(
                (in GameModel game, in ItemModel item) =>
                    entitiesViews[item.subItemModel.objectIndex].UpdateView(game, item)
            );

            game.subItems.Observe(
                game,
                (in GameModel game, in SubItemModel subItem) =>
                    entitiesViews[subItem.objectIndex]?.UpdateView(subItem)
            );
        }

        public ItemAutoView GetView(int entityId)
        {
            return entitiesViews[entityId];
        }

        private void PreloadNextSceneBackgrounds(in GameModel game)
        {
            // Loads the backgrounds from the current scene onward and stops after the first scene
            // that has an exit code, including that scene. Example: from scene 1, with the exit in
            // scene 3, it loads scenes 1, 2 and 3; with no exit it loads to the end of the level.
            var levelData = ContentPacks.Get(game.pack).Levels[game.levelId];
            for (int i = game.sceneId; i < levelData.Scenes.Length; i++)
            {
                SceneData scene = levelData.Scenes[i];
                scene.ScrollableBackground.Load();

                if (scene.HasExitCode)
                {
                    break;
                }
            }
        }
    }
}
