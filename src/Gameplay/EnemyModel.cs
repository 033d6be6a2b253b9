using System;

namespace Sor2NewEra.Gameplay
{
    /// <summary>
    /// An enemy's per-frame state. The AI parameters are read from content pack tables, by row and
    /// column, instead of being stored here.
    /// </summary>
    [Serializable]
    public struct EnemyModel
    {
        public CharacterModel characterModel;

        //(Shiva only property) Representation of Shiva's phase
        public int shivaSpecific_B0;

        //Flag for Enemy Specific Rules
        public int enemySpecific_C0;
        //Flag for Abadede Mode 1
        public int abadedeSpecific_C1;
        //Flag for Abadede Mode 2
        public int abadedeSpecific_C2;

        //Mode for Enemy Specific Rules
        public int enemySpecific_C3;
        //Mode for Enemy Specific Rules
        public int enemySpecific_C4;

        //Counter for Enemy Specific Rules
        public int enemySpecificCounter_C5;

        //Speed last updated by the Abadede logic
        public int abadedeSpecific_C6;
        //Speed reference used by the Abadede logic
        public int abadedeSpecific_C7;

        //Target of Abadede fluctuation
        public int abadedeSpecificTargetId_C8;

        //If Biker is riding the bike
        public bool isBikerRidingBike_CA;

        public int bikerSpecialCounter_CB;

        //Counter for Abadede fluctuation
        public int abadedeSpecificCounter_CC;

        //Enemy Mode
        public int mode;

        public bool useBikerPipe;

        public int bikerNextAnimationId;

        //Used by Abadede as a reference for Ninja Hook climb height
        public int initialNinjaHookHeigh;

        //Timer for Enemy Mode
        public int modeTimer;

        //1 = Right, -1 = Left
        public int movingDinrection;

        //Minimum distance that Enemy must keep from target before walking with enemy target in mind
        public int distance;

        //Vertical speed (Axe/Iron Ball/Ronin only)
        public int movementSpeed;

        //Character Id that the Enemy is targeting for Homing
        public int homingTargetId;

        //Timer for it to stop chasing the above target id
        public int homingTimer;

        //See definitions at EnemyController
        public EnemyStatus enemyStatus;

        //Consecutive unsuccessful attacks;
        public int enemyAgressiveness;

        //Five values overwriting values that are normally gathered from internal logic
        public int override_aiData_E0;
        /// <summary>
        /// As with E0, a nonzero value replaces the table value for this probability.
        /// </summary>
        public int override_aiData_E1;
        public int override_aiData_E2;
        public int override_aiData_E3;
        public int override_aiData_E4;

        // Idle Behaviour
        public int ProbabilityMode_E0 => override_aiData_E0 == default ? GetAIValue(0) : override_aiData_E0;
        public int ProbabilityMode_E1 => override_aiData_E1 == default ? GetAIValue(1) : override_aiData_E1;
        public int ProbabilityMode_E2 => override_aiData_E2 == default ? GetAIValue(2) : override_aiData_E2;
        public int ProbabilityMode_E3 => override_aiData_E3 == default ? GetAIValue(3) : override_aiData_E3;
        public int ProbabilityMode_E4 => override_aiData_E4 == default ? GetAIValue(4) : override_aiData_E4;
        public int MinTimerMode_0_E6 => GetAIValue(6);
        public int RandomTimerMode_0_E7 => GetAIValue(7);
        public int MinTimerMode_1_E8 => GetAIValue(8);
        public int RandomTimerMode_1_E9 => GetAIValue(9);
        public int MinSpeedMode_1_EA => GetAIValue(10);
        public int RandomSpeedMode_1_EB => GetAIValue(11);
        public int TimerMode_2_EC => GetAIValue(12);
        public int MinSpeedMode_2_ED => GetAIValue(13);
        public int RandomSpeedMode_2_EE => GetAIValue(14);
        // Walking Behaviour
        public int MinDistanceMode_3_EF => GetAIValue(15);
        public int RandomDistanceMode_3_F0 => GetAIValue(16);
        public int MinTimerMode_3_F1 => GetAIValue(17);
        public int RandomTimerMode_3_F2 => GetAIValue(18);
        public int SpeedMode_3_F3 => GetAIValue(19);
        public int MinTimerMode_4_F4 => GetAIValue(20);
        public int RandomTimerMode_4_F5 => GetAIValue(21);
        public int MinSpeedMode_4_F6 => GetAIValue(22);
        public int RandomSpeedMode_4_F7 => GetAIValue(23);
        public int MinTimerMode_5_F8 => GetAIValue(24);
        public int RandomTimerMode_5_F9 => GetAIValue(25);
        public int MinSpeedMode_5_FA => GetAIValue(26);
        public int RandomSpeedMode_5_FB => GetAIValue(27);
        public int MinTimerMode_6_FC => GetAIValue(28);
        public int RandomTimerMode_6_FD => GetAIValue(29);
        public int MinTimerMode_7_FE => GetAIValue(30);
        public int RandomTimerMode_7_FF => GetAIValue(31);
        // Shiva shared values
        public int ShivaAI_C0 => GetAIValue(32);//Always -1
        public int ShivaAI_C1 => GetAIValue(33);//Behaviour roll and timer duration
        public int ShivaAI_C2 => GetAIValue(34);//Unused [lines 6++] do not have timers [0]
        public int ShivaAI_C3 => GetAIValue(35);//[0] Walking to left, [1] Walking to right, [2] Any Lasers
        public int ShivaAI_C4 => GetAIValue(36);//[lines 0-5] 2nd laser timer, [line 6] Ice Ball charge duration [line 7] Jump initial velocity
        public int ShivaAI_C5 => GetAIValue(37);//[lines 0-5] 3rd laser timer, [line 6] Ice Ball shoot duration [line 7] Jump threshold
        public int ShivaAI_C6 => GetAIValue(38);//[lines 0-5] 4th laser timer, [line 6] Min Ice Ball shoot limit [line 7] Jump gravity
        public int ShivaAI_C7 => GetAIValue(39);//[lines 0-5] 5th laser timer, [line 6] Random Ice Ball shoot limit [line 7] unused

        /// <summary>
        /// The row comes from enemyAgressiveness, capped at the table's last row, so more failed
        /// attacks keep using the last row.
        /// </summary>
        private int GetAIValue(int column)
        {
            ref var subItemModel = ref characterModel.itemModel.subItemModel;
            var aiData = ContentPacks.Get(subItemModel.pack).GetEntity(subItemModel.entityType).GetLogicData().aiData;
            // A negative value is not capped and would index out of range.
            var line = enemyAgressiveness;
            var maxLine = aiData.GetLength(0) - 1;
            if(line > maxLine)
            {
                line = maxLine;
            }
            return aiData[line, column];
        }

        public bool IsActive => characterModel.IsActive;

        /// <summary>
        /// With lives left, an enemy counts as alive even at 0 health.
        /// </summary>
        public bool IsAlive => IsActive && (characterModel.lives > 0 || characterModel.health > 0);
    }
}
