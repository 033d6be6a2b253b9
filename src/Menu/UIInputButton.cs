namespace Sor2NewEra.Menu
{
    /// <summary>
    /// Slots of the ten UI controls, in the order GlobalInput.BindUI lays out the binder callbacks;
    /// slot 6 is the chat key.
    /// </summary>
    public enum UIInputButton
    {
        UP = 0,
        DOWN = 1,
        LEFT = 2,
        RIGHT = 3,
        START = 4,
        BACK = 5,
        SAVE_STATE = 7,
        LOAD_STATE = 8,
        TURBO = 9
    }
}
