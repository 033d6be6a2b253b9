using System;

namespace Sor2NewEra.Gameplay
{
    /// <summary>
    /// Negative values are special lines rather than palette indices. Values 1 to 7 are
    /// game-specific lines.
    /// </summary>
    public enum DefaultPaletteLines
    {
        // Special lines
        Black = -2,
        Invalid = -1,

        Default = 0,

        // Game specific palette lines
        Enemy1 = 1,
        Background1 = 2,
        Background2 = 3,
        Player1 = 4,
        Player2 = 5,
        Player3 = 6,
        Player4 = 7,

        // Other names for the lines above
        BlackColor = Black,
        CompilationPalette1 = Background1, // the scene's first palette; its second goes to the next line
        HighPriorityPalette = Enemy1, // the one line a background plane gets no tilemap for
    };

    public enum SceneScreenShakeType
    {
        Default,
        Truck,
        Boat
    }

    public enum SceneStartOffsetType
    {
        Default,
        ClosedRoom,
        Stage1PosterStartOffset,
        Stage3SwingingBoatStartOffset,
        Stage5TopBoatStartOffset,
        Stage7ElevatorStartOffset,
        Stage8ElevatorStartOffset,
    }

    [Serializable]
    public enum Filter
    {
        None,
        SelectiveComposite,
        Vga,
        Composite,
    }
}
