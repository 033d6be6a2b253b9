using FalcoEngine;

public static class EntryPoint
{
    /// <summary>
    /// The body is empty, so calling this does nothing.
    /// </summary>
    static void main()
    {

    }
}
