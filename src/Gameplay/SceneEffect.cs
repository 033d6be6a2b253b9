/*
 * Scene transition effects. EnterSceneEffect halts game logic, resumes it on the next frame,
 * resets the fade canvas, fades in and starts the music picked by content pack, level and scene.
 * ExitSceneEffect fades the canvas out and optionally fades the music over one second; cancelling
 * it fades back in. Both use a 300-frame matching window and no reference entity.
 */
using Sor2NewEra.Music;
using System.Collections;
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    public class EnterSceneEffect : AViewEffect
    {
        private readonly int contentPack;
        private readonly int levelId;
        private readonly int sceneId;

        protected override int FramesToBeReused => 5 * 60;

        public EnterSceneEffect(int contentPack, int levelId, int sceneId)
            : base(-1) //EnterSceneEffect does not refer to any entity.
        {
            this.contentPack = contentPack;
            this.levelId = levelId;
            this.sceneId = sceneId;
        }

        protected override bool Equals(AViewEffect y)
        {
            if (!(y is EnterSceneEffect))
                return false;

            var castedEffect = y as EnterSceneEffect;
            // All three identifiers must match.
            return contentPack == castedEffect.contentPack
                && levelId == castedEffect.levelId
                && sceneId == castedEffect.sceneId;
        }

        protected override void OnCancel(GameObject root)
        {
        }

        protected override void OnPlay(GameObject root, int skipFrames = 0)
        {
            //Halts all game logic (both on FixedUpdate and Update).
            GameSessionBehavior.Instance.IsGameRunning = false;
            // Uses the shared behaviour directly, so it must be set. This coroutine is not
            // tracked, and the empty OnCancel never stops it.
            rootTestViewer.StartCoroutine(DelayedEnter());
        }

        private IEnumerator DelayedEnter()
        {
            //Wait for other scene-related fx to finish
            yield return null;

            //Restarts game logic
            GameSessionBehavior.Instance.IsGameRunning = true;

            // The wait loop below only holds if something sets IsGameRunning to false again after
            // it was set above.
            FadeCanvasLocator.Canvas.Reset(1f);

            //Wait until the game logic is running
            while (!GameSessionBehavior.Instance.IsGameRunning)
            {
                yield return null;
            }
            FadeCanvasLocator.Canvas.FadeIn(null, 1f);

            // Music is looked up by level and scene within the content pack.
            AMusicPlayer musicPlayer = ContentPacks.GetMusic(contentPack, levelId, sceneId);
            MusicBehaviour.Instance.PlayAsync(musicPlayer, true, true);
        }
    }

    public class ExitSceneEffect : AViewEffect
    {
        private bool fadeoutMusic;

        protected override int FramesToBeReused => 5 * 60;

        public ExitSceneEffect(bool fadeoutMusic)
            : base(-1) //ExitSceneEffect does not refer to any entity.
        {
            this.fadeoutMusic = fadeoutMusic;
        }

        protected override bool Equals(AViewEffect y)
        {
            return y is ExitSceneEffect && fadeoutMusic == (y as ExitSceneEffect).fadeoutMusic;
        }

        protected override void OnCancel(GameObject root)
        {
            // Cancelling reverses the screen fade only; a music fade is not undone.
            FadeCanvasLocator.Canvas.FadeIn(null, 1f);
        }

        protected override void OnPlay(GameObject root, int skipFrames = 0)
        {
            FadeCanvasLocator.Canvas.FadeOut(null, 1f);

            if(fadeoutMusic)
                MusicBehaviour.Instance.FadeOut(1.0f);
        }
    }
}
