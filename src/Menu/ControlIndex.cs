namespace Sor2NewEra.Menu
{
    /// <summary>
    /// The four direction controls a touch on the d-pad can press; they are the first four of a
    /// player's control slots.
    /// </summary>
    public enum ControlIndex
    {
        BtnUp = 0,
        BtnDown = 1,
        BtnLeft = 2,
        BtnRight = 3
    }
}
