/*
 * Holds one character's gameplay state as a serializable value type. The display name is stored as
 * eight separate char fields rather than a string, and reading it falls back to the item model's
 * sub-item name when no custom name is set. The maximum health getter never reports less than
 * current health. Activity is taken from the embedded item model.
 */
using System;
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    [Serializable]
    public struct CharacterModel
    {
        char name0;
        char name1;
        char name2;
        char name3;
        char name4;
        char name5;
        char name6;
        char name7;
        int maximumHealth;

        public string DisplayName
        { 
            // A zero first char means no custom name, so the sub-item name is returned. Otherwise
            // all eight chars are concatenated, including '\0' padding: a stored "Axel" comes back
            // as "Axel" followed by four NUL chars.
            get => name0 == 0 ? itemModel.subItemModel.Name : name0.ToString() + name1 + name2 + name3 + name4 + name5 + name6 + name7;
            set
            {
                // Null is treated as empty. That sets name0 to '\0', which switches the getter
                // back to the sub-item name.
                if (value == null)
                {
                    value = "";
                }

                // Only the first eight characters are kept. "Characters" is stored as "Characte",
                // and shorter names are padded with '\0'.
                name0 = value.Length > 0 ? value[0] : '\0';
                name1 = value.Length > 1 ? value[1] : '\0';
                name2 = value.Length > 2 ? value[2] : '\0';
                name3 = value.Length > 3 ? value[3] : '\0';
                name4 = value.Length > 4 ? value[4] : '\0';
                name5 = value.Length > 5 ? value[5] : '\0';
                name6 = value.Length > 6 ? value[6] : '\0';
                name7 = value.Length > 7 ? value[7] : '\0';
            }
        }

        public ItemModel itemModel;

        public int previousHealth;
        public int health;
        public int MaximumHealth
        {
            // The getter returns whichever is larger. With maximumHealth 100 and health 120 it
            // reports 120. The setter writes the raw field unchanged.
            get => health <= maximumHealth ? maximumHealth : health;
            set => maximumHealth = value;
        }


        public int lives;

        public int attackedCharacterId;

        public int attackerCharacterId;

        public int previousAttackedCharacterId_1;
        public int previousAttackedCharacterId_2;
        public int previousAttackedCharacterId_3;
        // Last punch damage taken (Takedown calculation);
        public int damageTaken;

        public int knockedAndThrownVelocityX;

        // Takedown calculation (Random component) part 1;
        public int unknownCounter_9A;

        public int score;

        public bool isStaticGrabAttack;

        public int comboCount;

        public int comboResetTimer;

        public bool canAdvanceComboCount;

        public bool isHittingSomeone;

        public int lastAttackedCharacterId;

        public bool isVaulting;

        public int continues;

        public int runTimer;

        public int thrownHitCount;

        public int beingComboedCount;

        public bool IsActive => itemModel.IsActive;
    }
}
