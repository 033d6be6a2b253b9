using System;
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    /// <summary>
    /// Identity, animation and screen data that every kind of object carries.
    /// </summary>
    [Serializable]
    public partial struct SubItemModel
    {
        // A reference for each object.
        // Can be a pack, a type and a reference to an animation
        // But these ones will not be changed. Instead, a subsequent model will get the new ones.
        // Players get their packs and types changed when entering god mode
        // Items get their packs and types changed when being generated via general code type 0x6 (Throw item)
        public int pack;
        public int entityType;
        public int objectIndex; // 0 to FFFF, originally 8b header
        public int paletteLine;
        public int objectMode; // 0: not active
        // 16:16 format
        public IntVector2Model screenPosition;

        // If the last byte here is 0x80, the object is in front of everything
        public int customZOrder;

        // 16:16 format
        // DEC -> It is through the game's memory
        public IntVector2Model customVelocity_DecBuffer_0_4;
        // 16:16 format
        // DEC -> It is through the game's memory
        public IntVector2Model customVelocity2_DecBuffer_8_C;
        // DEC -> It is through the game's memory
        public int customDecBuffer_10;
        // DEC -> It is through the game's memory
        public int customDecBuffer_14;
        // DEC -> It is through the game's memory
        public int customBulletLifetimeDecBuffer_18;

        // Detects if it teleported to another position, and with this hide other objects that
        // no longer collide with an object due to extreme speed
        public bool hasJustTeleported;

        public int nextAnimationId;
        public int currentAnimationId;
        public int currentAnimationFrameProgress;

        // Players get false when entering god mode
        public bool ignoreRendering;

        public int referencedObjectId; // ContentPacks - object object index

        /// <summary>
        /// Bit 0 of nextAnimationId stores facing, so animation ids themselves must be even.
        /// </summary>
        public bool IsFacingRight
        {
            get => (nextAnimationId & 1) == 1;
            set => nextAnimationId = value ? nextAnimationId | 1 : nextAnimationId & ~1;
        }

        public int CodeId => entityType;

        public string Name => ContentPacksUtils.GetEntityData(this)?.Name;
        public bool IsActive => objectMode != 0;

        public bool IsAnimationOver()
        {
            // -1 means none
            if (currentAnimationId < 0)
                return false;
            var animationsLogicData = ContentPacksUtils.GetLogicData(this).animationsLogic;
            // 2 byte de-index
            var currentAnimationIdIndex = currentAnimationId >> 1;
            // An id past the table is treated as finished after logging, so callers waiting for
            // the end do not stall.
            if (currentAnimationIdIndex >= animationsLogicData.Length)
            {
                Debug.LogError($"Invalid animation ID {currentAnimationId} for logics of entity \"{entityType}\"");
                return true;
            }
            var currentAnimationDuration = animationsLogicData[currentAnimationIdIndex].duration;
            // Ends on the last frame, duration minus one, not after it.
            return currentAnimationFrameProgress >= currentAnimationDuration - 1;
        }

        /// <summary>
        /// The logic of the current animation, or null when there is none (-1) or its entity has
        /// no logic data for it.
        /// </summary>
        public AnimationLogicData GetCurrentAnimationLogic()
        {
            var animationsLogic = ContentPacksUtils.GetLogicData(this)?.animationsLogic;
            int animationIndex = currentAnimationId >> 1;
            if (animationsLogic == null || currentAnimationId < 0 || animationIndex >= animationsLogic.Length)
                return null;
            return animationsLogic[animationIndex];
        }

        public void SetAnimation(int animationId)
        {
            // Keep the facing
            nextAnimationId &= 1;
            nextAnimationId |= animationId;
        }

        public void SetAnimation(AnimationId animationId)
        {
            SetAnimation((int)animationId);
        }

        public void SetAnimation(int animationId, bool isFacingRight)
        {
            // Replaces the whole value, so facing comes only from isFacingRight here.
            nextAnimationId = animationId + (isFacingRight ? 1 : 0);
        }

        public void SetAnimation(AnimationId animationId, bool isFacingRight)
        {
            SetAnimation((int)animationId, isFacingRight);
        }
    }
}
