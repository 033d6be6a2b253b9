namespace Sor2NewEra.Gameplay
{
    /// <summary>
    /// Looks up the data of an entity from its pack and entity id.
    /// </summary>
    public static class ContentPacksUtils
    {
        public static AEntityData GetEntityData(in SubItemModel subItem)
        {
            return GetEntityData(subItem.pack, subItem.entityType);
        }

        /// <summary>
        /// Null when the pack is not registered or has no such entity.
        /// </summary>
        public static AEntityData GetEntityData(int pack, int entityId)
        {
            return ContentPacks.Get(pack)?.GetEntity(entityId);
        }

        public static LogicData GetLogicData(in SubItemModel subItem)
        {
            return GetLogicData(subItem.pack, subItem.entityType);
        }

        public static LogicData GetLogicData(int pack, int entityId)
        {
            return GetEntityData(pack, entityId)?.GetLogicData();
        }
    }
}
