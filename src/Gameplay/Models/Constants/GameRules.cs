namespace Sor2NewEra.Gameplay
{
    /// <summary>
    /// Values of GameModel.difficulty, twice the index in RomGuide.DifficultiesText.
    /// </summary>
    public static class DifficultyMode
    {
        public const int VeryEasy = 0;
        public const int Easy = 2;
        public const int Hard = 6;
        public const int VeryHard = 8;
        public const int Harder = 10;
        public const int Difficultest = 12;
        public const int Impossible14 = 14;
    }

    /// <summary>
    /// Values of CharacterLoadcueData.triggerType (bits 0 to 2 of the cue byte).
    /// </summary>
    public static class EnemyTriggerType
    {
        public const int Immediately = 0;
        public const int SimultaneouslyWithAnotherEntityDepletion = 1;
        public const int DelayThenAppear = 2;
        public const int AfterDistanceFromOrigin = 3;
    }

    /// <summary>
    /// Player modes of a player that is out of lives.
    /// </summary>
    public static class PlayerState
    {
        public const int PressStart = ObjectMode.SELECTCHARACTERTOCONTINUE;
        public const int PressTwoUpStart = ObjectMode.EMPTY;
        public const int GameOver = ObjectMode.SELECTCONTINUEOROVER;
    }

    /// <summary>
    /// 16.16 fixed point, as in positions and velocities.
    /// </summary>
    public static class FixedPoint
    {
        public const int Unit = 1 << 16;
    }
}
