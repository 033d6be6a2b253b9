namespace Sor2NewEra.Menu
{
    /// <summary>
    /// Slots of a player's twelve controls, in the order GlobalInput.Bind lays out the binder
    /// callbacks: Up, Down, Left, Right, A, B, C, X, Y, Start, Back, Z.
    /// </summary>
    public enum PlayerInputButton
    {
        B = 5,
        C = 6,
        X = 7,
        BACK = 10
    }
}
