namespace Sor2NewEra.Gameplay
{
    /// <summary>
    /// Loadcue object data used on level definitions to define when and how a entity will be spawned.
    /// </summary>
    public class ItemLoadcueData : ABaseObjectLoadcueData
    {
        /// <summary>
        /// <para>Used to determine if an item is visible when first spawned.</para>
        ///
        /// <para>Unused.</para>
        /// </summary>
        public int status_2;

        /// <summary>
        /// Animation to play.
        /// </summary>
        public int animation_6;

        /// <summary>
        /// Whether a thing is destructible or whether it contains an item.
        /// </summary>
        public int mode_7;

        /// <summary>
        /// Height in which the thing spawns.
        /// </summary>
        public int height_8;

        /// <summary>
        /// Pack containing the spawned item.
        /// </summary>
        public int containedItemPack;

        /// <summary>
        /// Entity id of the item to be spawned.
        /// </summary>
        public int containedItemEntityId_10;

        /// <summary>
        /// Whether this should only appear as visible when two players are playing.
        /// </summary>
        public bool insideForTwoPlayersOnly_10_b7;
        
        /// <summary>
        /// Palette line to use for the item.
        /// </summary>
        public int paletteLine_E;
    }
}
