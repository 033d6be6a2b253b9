namespace Sor2NewEra.Gameplay
{
    /// <summary>
    /// Common data shared by all objects that have to be loaded onto a new scene.
    /// </summary>
    public abstract class ABaseObjectLoadcueData
    {
        /// <summary>
        /// The suffixes are kept from the source record layout.
        /// </summary>
        public IntVector2Model position_A_C;
        public BoundingBox collisionBox_3_4_5;
        /// <summary>
        /// Pack and entityId together identify the entity to spawn.
        /// </summary>
        public int pack;
        public int entityId;
    }
}
