/*
 * Holds Unity layer indices for code, as static readonly ints.
 */
namespace Sor2NewEra.Gameplay
{
    /// <summary>Unity built in layers</summary>
    public static class UnityLayers
    {
        public static readonly int Default = 0;
        public static readonly int LayerEffects = 3;
        public static readonly int UI = 5;
    }
}
