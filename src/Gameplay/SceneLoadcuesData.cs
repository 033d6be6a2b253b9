namespace Sor2NewEra.Gameplay
{
    /// <summary>
    /// Describes how enemies and items are spawned on a scene.
    /// </summary>
    public class SceneLoadcuesData
    {
        /// <summary>
        /// Two parallel enemy lists, with matching extra lists for items and enemies below.
        /// </summary>
        public CharacterLoadcueData[] enemies1;
        public CharacterLoadcueData[] enemies2;
        public ItemLoadcueData[] items;

        public CharacterLoadcueData[] extraEnemies1;
        public CharacterLoadcueData[] extraEnemies2;
        public ItemLoadcueData[] extraItems;
    }
}
