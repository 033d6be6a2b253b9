/*
 * Per-entity state for items, also embedded in characters: the physics, hit-pause, status and
 * carrying fields layered on top of the SubItemModel that holds identity, screen position and
 * animation.
 */
using System;
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    [Serializable]
    public struct ItemModel
    {
        public SubItemModel subItemModel;
        
        public IntVector2Model position;

        public int customDamage_28;

        // 16:16 format
        public IntVector2Model velocity;
        
        // Pack and Type
        public int containedItemPackHash;
        public int containedItemEntityId;
        public int heldItemId;
        
        public bool insideForTwoPlayersOnly;

        public int modeSpecificTimer;
        
        // 16:16 format
        public IntVector2Model velocity2;
        
        public int hitPauseTimer;
        
        // Calculation: value * 8 / 3 == number of frames of delay
        public int customHitPauseDelayFrames;

        public int invincibilityTimer;

        public bool requestedKnockdownAttack;

        // 12:20 format. Not the same format as velocity.
        public IntVector2Model velocity3;
        
        public IntVector2Model unknownPosition4_62_66;
    
        public BoundingBox CollisionBox;
        
        public int grabComboCount;

        public ObjectStatus4 status4;

        public ObjectStatus5 status5;
        
        public ObjectStatus1 status1;
        
        public int killCount;
        public int lastHitboxIndex;
        public int grenadeVelocity_78;
        public int custom_52;
        
        /// <summary>
        /// Active means the embedded sub-item's objectMode is nonzero.
        /// </summary>
        public bool IsActive => subItemModel.IsActive;
        /// <summary>
        /// Requires both an active object and the b7_Vulnerable bit in status1; an inactive item is
        /// never vulnerable even with the bit set.
        /// </summary>
        public bool IsVulnerable => IsActive && status1.HasFlag(ObjectStatus1.b7_Vulnerable);
    }
}
