namespace Sor2NewEra.Gameplay
{
    public partial struct SubItemModel
    {
        /// <summary>
        /// Jack's modes and the player modes he checks; the prefix repeats the hex value.
        /// </summary>
        public static class ObjectMode
        {
            public const int Idle_02 = 0x02;
            public const int _06_Dropped = 0x06;
            public const int _08_Kazuya = 0x08;
            public const int _0A_Axel = 0x0A;
            public const int _16_Hit = 0x16;
            public const int _1A_Raise = 0x1A;
            public const int _1E_ThrowWeapon = 0x1E;
            public const int _22_PickUpWeapon = 0x22;
        }

        public static class EntityType
        {
            public const int Weapons_30 = 30;
        }
    }
}
