using System.Collections;
using Sor2NewEra.Gameplay;
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    /// <summary>
    /// Draws up to 13 letters as sub-items that ease from source to target positions, then can play
    /// the same move in reverse.
    /// </summary>
    public class BigLettersEffectView : MonoBehaviour
    {
        private const int MaxNumLetters = 13;
        private const int AssemblingFramesCount = 30;

        // Note: All letters have the same position x and fva variables
        private IntVector2Model[] lettersSourcePositions;
        private IntVector2Model[] lettersTargetPositions;

        private readonly SubItemModel[] lettersSubItems = new SubItemModel[MaxNumLetters];
        private readonly ItemAutoView[] lettersViews = new ItemAutoView[MaxNumLetters];

        /// <summary>
        /// The arrays need at least MaxNumLetters entries; SetupLetters and the animation loops
        /// read indices 0 to 12.
        /// </summary>
        public IEnumerator AnimateText(int[] text, IntVector2Model[] lettersSourcePositions, IntVector2Model[] lettersTargetPositions)
        {
            this.lettersSourcePositions = lettersSourcePositions;
            this.lettersTargetPositions = lettersTargetPositions;

            ConfigureTargetPositionsWithImprovements();

            SetupLetters(text);

            // OnDisable hides every letter, so the component has to be enabled before the
            // animation runs.
            enabled = true; // To start updating views
            yield return AnimateTextEnumerator();
        }

        private void ConfigureTargetPositionsWithImprovements()
        {
            if (!GameSessionConfiguration.data.hasImprovements)
                return;

            // Cloned before shifting so the arrays passed in by the caller stay unchanged.
            lettersSourcePositions = (IntVector2Model[])lettersSourcePositions.Clone();
            lettersTargetPositions = (IntVector2Model[])lettersTargetPositions.Clone();
            for (int i = 0; i < lettersSourcePositions.Length; i++)
            {
                // Move from X = 180 -> 200 | 56 -> 60 to
                //            X = 184 -> 211 | 56 -> 60
                lettersSourcePositions[i].x += 4;
                lettersTargetPositions[i].x += 11;
            }
        }

        public IEnumerator ReverseAnimation()
        {
            // Swapping the arrays makes the letters move back from target to source using the same
            // easing loop.
            var aux = lettersSourcePositions;
            lettersSourcePositions = lettersTargetPositions;
            lettersTargetPositions = aux;
            yield return AnimateTextEnumerator();
        }

        private void Awake()
        {
            for (var i = 0; i < lettersViews.Length; i++)
                lettersViews[i] = new ItemAutoView();
        }

        private void OnDisable()
        {
            for (int i = 0; i < MaxNumLetters; i++)
            {
                // Setting objectMode to 0 marks each letter inactive, so the update hides its
                // view.
                lettersSubItems[i].objectMode = 0;
                lettersViews[i].UpdateView(lettersSubItems[i], int.MaxValue, 0.5f);
            }
        }

        private void SetupLetters(int[] animationsToDisplay)
        {
            for (int i = 0; i < lettersViews.Length; i++)
            {
                ref var subItem = ref lettersSubItems[i];

                subItem.pack = ContentPacks.OriginalPackHash;
                subItem.entityType = 79;
                subItem.ignoreRendering = false;
                // Animation id 0 means no letter; that slot stays inactive.
                subItem.objectMode = animationsToDisplay[i] != 0 ? 2 : 0; // Active | Removed ?
                // Positions are stored as 16:16 fixed point, so whole pixels are shifted up 16
                // bits.
                subItem.screenPosition = lettersSourcePositions[i] << 16;
                subItem.currentAnimationId = animationsToDisplay[i];
                subItem.paletteLine = 0;
                subItem.hasJustTeleported = true; // To avoid camera easing function messing up the position
            }
        }

        private IEnumerator AnimateTextEnumerator()
        {
            for (int i = 0; i < AssemblingFramesCount; i++)
            {
                for (int j = 0; j < MaxNumLetters; j++)
                {
                    // This is a smooth interpolation used commonly locked to the logic framerate
                    lettersSubItems[j].screenPosition +=
                        ((lettersTargetPositions[j] << 16) - lettersSubItems[j].screenPosition) >> 3;
                }

                UpdateLetterViews();
                // Note: Not exactly the same as the original speed, because the view was separated from the logic and runs at a different speed
                // Each 8 frames in the original, 30 new frames
                // The view is not updated at the same time as the original, but at a different moment in time
                yield return new WaitForSeconds(Time.fixedDeltaTime);
            }

            // Snaps to the exact targets, since the eased approach never quite reaches them.
            for (int i = 0; i < MaxNumLetters; i++)
                lettersSubItems[i].screenPosition = lettersTargetPositions[i] << 16;
            UpdateLetterViews();
            yield return null;
        }

        public void UpdateLetterViews()
        {
            for (int i = 0; i < MaxNumLetters; i++)
            {
                lettersViews[i].UpdateView(lettersSubItems[i], int.MaxValue, 0);
                var letterObject = lettersViews[i].ViewObject;
                
                // Make letters children of BigLettersEffectView instance to make it easy to move them
                if (letterObject != null && letterObject.transform.parent != transform)
                {
                    letterObject.transform.SetParent(transform, false);
                    letterObject.layer = UnityLayers.UI;
                }
            }
        }

        /// <summary>
        /// Moves every letter up one pixel per fixed step, offsetY times; a zero or negative offset
        /// does nothing.
        /// </summary>
        public IEnumerator MoveGlobalPositionY(int offsetY)
        {
            for (int i = 0; i < offsetY; i++)
            {
                for (var j = 0; j < lettersViews.Length; j++)
                    lettersSubItems[j].screenPosition.y -= 1 << 16;

                UpdateLetterViews();
                // Note: Not exactly the same as the original speed, because the view was separated from the logic and runs at a different speed
                // Each 8 frames in the original, 30 new frames
                // The view is not updated at the same time as the original, but at a different moment in time
                yield return new WaitForSeconds(Time.fixedDeltaTime);
            }
        }
    }
}
