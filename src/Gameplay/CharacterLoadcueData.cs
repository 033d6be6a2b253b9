/*
 * Holds the spawn settings for one character placed in a level, and can copy them field by field
 * from another instance.
 */
namespace Sor2NewEra.Gameplay
{
    /// <summary>
    /// Loadcue object data used on level definitions to define when and how a entity will be spawned.
    /// </summary>
    public class CharacterLoadcueData : ABaseObjectLoadcueData
    {
        public int triggerType;
        public int minimumDifficulty;
        public int paletteLine;
        public int enemyAgressiveness;
        public bool useBossSlot;
        public int introductionType;
        public bool bikerWeaponFlag;
        public int ninjaHookHeight;
        public int triggerArgument;
        public int health;
        public int deathScore;
        public string displayName;

        /// <summary>
        /// Leaves every field at its default (zero, false or null) for the caller to fill in.
        /// </summary>
        public CharacterLoadcueData()
        {

        }

        /// <summary>
        /// Copies all four inherited fields and all twelve declared here; a field added to either
        /// class must also be added here, or copies will silently lose it.
        /// </summary>
        public CharacterLoadcueData(CharacterLoadcueData other)
        {
            position_A_C = other.position_A_C;
            collisionBox_3_4_5 = other.collisionBox_3_4_5;
            pack = other.pack;
            entityId = other.entityId;
            triggerType = other.triggerType;
            minimumDifficulty = other.minimumDifficulty;
            paletteLine = other.paletteLine;
            enemyAgressiveness = other.enemyAgressiveness;
            useBossSlot = other.useBossSlot;
            introductionType = other.introductionType;
            bikerWeaponFlag = other.bikerWeaponFlag;
            ninjaHookHeight = other.ninjaHookHeight;
            triggerArgument = other.triggerArgument;
            health = other.health;
            deathScore = other.deathScore;
            displayName = other.displayName;
        }
    }
}
