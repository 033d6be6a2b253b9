/*
 * A level is just the ordered array of its scenes.
 */
namespace Sor2NewEra.Gameplay
{
    public class LevelData
    {
        public SceneData[] Scenes;
    }
}
