using FalcoEngine;

public static class EntryPoint
{
    /// <summary>
    /// The program's start: registers every scene, loads the menu (or the scene named on the command
    /// line) and runs frames until the user quits.
    /// </summary>
    static void main()
    {
        AddScenes();
        SceneManager.LoadScene("Scenes/Menu.scene");
        Host.Run();
    }

    static void Main()
    {
        main();
    }

    /// <summary>
    /// Scenes are built in code (falco/Scenes.cs). Level n sets next_level to n+1: Level.scene is level 1,
    /// Level_k.scene is level k+1. The ball game, the stacker and the samples are reached by name only.
    /// </summary>
    public static void AddScenes()
    {
        Host.AddScene("Scenes/Menu.scene", Scenes.Menu);
        Host.AddScene("Scenes/Level.scene", () => Scenes.Level(2));
        for (int k = 1; k <= 9; k++)
        {
            int next_level = k + 2;
            Host.AddScene("Scenes/Level_" + k + ".scene", () => Scenes.Level(next_level));
        }
        Host.AddScene("Scenes/Table.scene", Scenes.Table);
        Host.AddScene("Scenes/Stacker.scene", Scenes.Stacker);
        Host.AddScene("Scenes/Samples.scene", Scenes.Samples);
    }
}
