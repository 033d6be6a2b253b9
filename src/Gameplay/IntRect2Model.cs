namespace Sor2NewEra.Gameplay
{
    /// <summary>
    /// Position rectangles
    /// </summary>
    [System.Serializable]
    public struct IntRect2Model
    {
        /// <summary>
        /// Integer rectangle given by its starting corner and its size.
        /// </summary>
        public int x; // x starting position
        public int y; // y starting position
        public int width; // rect width
        public int height; // rect height
    }
}
