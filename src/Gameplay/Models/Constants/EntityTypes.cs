namespace Sor2NewEra.Gameplay
{
    /// <summary>
    /// Entity codes, the index of each entity in RomGuide.entityGuides.
    /// </summary>
    public static class EntityType
    {
        // RomGuide.SceneAltPaletteNames reads three palettes of Galsia, Donovan and Jack and two
        // of Electra and Shiva, so these name the guide rows holding that many (the rows labelled
        // Galsia, Donovan, Electra and Shiva hold only the default palette).
        public const int Galsia = 17;
        public const int Donovan = 7;
        public const int Jack = 6;
        public const int Electra = 18;
        public const int Hakuyo = 13;
        public const int Particle = 22;
        public const int Homer = 24;
        public const int Shiva = 19;
        public const int Grenade = 35;
    }

    public static class EntityTypes
    {
        public const int EnemyLaserProjectile = 22;
    }

    /// <summary>
    /// Enemy codes a knocked out enemy may turn into, in entity order. Codes 14, 20, 21, 23
    /// and 28 have no move table; Mr.X and Vehelits are left out.
    /// </summary>
    public static class EnemyId
    {
        public const int MetaFly = 4;
        public const int Metaly = 5;
        public const int XSato = 6;
        public const int Pounchobon = 7;
        public const int MiniMilord = 8;
        public const int XLady = 9;
        public const int WaveCannon = 10;
        public const int ExplosiveTurret = 11;
        public const int LightningBall = 12;
        public const int ASoundBall = 13;
        public const int SpinningPunchU = 15;
        public const int TomaHawkU = 16;
        public const int CrossHuge = 17;
        public const int MiniDelete = 18;
        public const int MiniDeleteU = 19;
        public const int MiniInfernoU = 22;
        public const int WaveCannonU = 25;
        public const int MiniNorthPole = 26;
        public const int MiniNorthPoleU = 27;
    }

    public static class ItemId
    {
        public const int TURKEY = 0x4A;
    }

    /// <summary>
    /// Player codes, the row order of PlayersMoves.movesControllers.
    /// </summary>
    public static class PlayerIdentifier
    {
        public const int Max = 0;
        public const int Axel = 1;
        public const int Blaze = 2;
        public const int Skater = 3;
    }
}
