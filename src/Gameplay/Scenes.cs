namespace Sor2NewEra.Gameplay
{
    /// <summary>
    ///     Names of the Unity scenes used by the game.
    /// </summary>
    public static class Scenes
    {
        /// <summary>
        /// These strings must match the scene names in the Unity build settings.
        /// </summary>
        public const string MainMenuSceneName = "MainMenu";
        public const string EndGameSceneName = "EndGame";
        public const string TitleScreenSceneName = "TitleScreen";
        public const string SelectScreenSceneName = "SelectScreen";
        public const string GameSceneName = "GameScene";
    }
}
