/*
 * Component that plays one sprite animation on its own GameObject and destroys the object when the
 * frame count reaches the animation's TotalFrames. Setup builds a SpriteView only when there is
 * none or the entity has changed, draws the starting frame and invokes the callback once. After
 * that, FixedUpdate advances one frame per physics step and Update invokes the callback on each
 * rendered frame; both stop while the game is paused.
 */
using System;
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    /// <summary>
    /// Plays a sprite animation once and destroys its object when the animation ends.
    /// </summary>
    public class FireAndForgetSpriteViewComponent : MonoBehaviour
    {
        private SpriteView spriteView;

        private int animationId, frameId;
        private bool flip;
        private System.Action<GameObject> onUpdate;

        public void Setup(int entityPack, int entityId, Action<GameObject> onUpdate, int animationId = 0,
            int frameId = 0, bool flip = false, int paletteLine = 0)
        {
            this.animationId = animationId;
            this.frameId = frameId;
            this.flip = flip;
            this.onUpdate = onUpdate;

            // A repeat Setup for the same entity only updates the fields; the sprite is redrawn on
            // the next FixedUpdate, starting from the given frameId (SpriteEffect passes
            // skipFrames here).
            if (spriteView == null || spriteView.EntityId != entityId)
            {
                spriteView = new SpriteView(entityPack, entityId, this.gameObject);
                spriteView.UpdateSprite(animationId, frameId, flip, paletteLine);
                this.onUpdate?.Invoke(this.gameObject);
            }
        }

        private void Update()
        {
            var instance = GameSessionBehavior.Instance;
            if (instance == null || instance.IsGamePaused)
                return;

            this.onUpdate?.Invoke(this.gameObject);
        }

        private void FixedUpdate()
        {
            if (GameSessionBehavior.Instance.IsGamePaused)
                return;

            this.frameId++;

            // With TotalFrames 10 and a start at 0, frames 1 to 9 are drawn and the object is
            // destroyed on the step that reaches 10.
            if (this.frameId >= spriteView.EntityData.GetAnimationsData().animations[animationId].TotalFrames)
            {
                UnityEngine.Object.Destroy(this.gameObject);
                return;
            }

            spriteView.UpdateSprite(animationId, frameId, flip, 0);
        }
    }
}
