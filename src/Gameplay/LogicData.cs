using System;

namespace Sor2NewEra.Gameplay
{
    /// <summary>
    /// Info about the entity's gameplay logic.
    /// </summary>
    [Serializable]
    public class LogicData
    {
        /// <summary>
        /// Entity's speed.
        /// </summary>
        public int walkSpeed;

        /// <summary>
        /// Behaviour based on entity's code id.
        /// </summary>
        public int codeId;

        /// <summary>
        /// When grabbed in front, grabbers have this separation.
        /// </summary>
        public int frontGrabOffset;

        /// <summary>
        /// When grabbed from behind, grabbers have this separation.
        /// </summary>
        public int backGrabOffset;

        /// <summary>
        /// Logic for each animation.
        /// </summary>
        public AnimationLogicData[] animationsLogic;

        /// <summary>
        /// Screen shake strength when the entity is knocked down. ROM data stores this as a byte
        /// scaled by 63.
        /// </summary>
        public float knockedDownQuakeEffect;

        /// <summary>
        /// Screen shake strength when the entity is thrown.
        /// </summary>
        public float thrownQuakeEffect;

        /// <summary>
        /// Whether the character is playable.
        /// </summary>
        public bool isPlayable;

        /// <summary>
        /// Various data used for AI.
        /// </summary>
        public int[,] aiData;
    }
}
