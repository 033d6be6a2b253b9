namespace Sor2NewEra.Gameplay
{
    /// <summary>
    /// One shadow copy of the Ninpo Kage Bunshin mode: the leader (player 1), the copy, and the
    /// leader's character as it stood before any copy followed it this frame.
    /// </summary>
    public struct NinpoKageBunshinModel
    {
        public PlayerModel leader;
        public PlayerModel player;
        public CharacterModel pastCharacter;

        public NinpoKageBunshinModel(PlayerModel leader, PlayerModel player, CharacterModel pastCharacter)
        {
            this.leader = leader;
            this.player = player;
            this.pastCharacter = pastCharacter;
        }
    }

    /// <summary>
    /// Keeps the shadow copies on player 1. Writes go to the copy's slot in the game state; the
    /// model only carries the values to write.
    /// </summary>
    public static class NinpoKageBunshinController
    {
        /// <summary>
        /// A copy that is spawning again appears where the leader stands.
        /// </summary>
        public static void SetPositionToRevive(IUpdateFrameControllableInfo frameInfo, in NinpoKageBunshinModel model)
        {
            if (model.player.characterModel.itemModel.subItemModel.objectMode != ObjectMode.Spawning)
                return;

            ItemModel leaderItem = model.pastCharacter.itemModel;
            frameInfo.EditableGameState.ActOnPlayer(model.player.characterModel.itemModel.subItemModel.objectIndex, (ref GameModel game, ref PlayerModel player) =>
            {
                ref ItemModel item = ref player.characterModel.itemModel;
                item.position = leaderItem.position;
                item.subItemModel.screenPosition = leaderItem.subItemModel.screenPosition;
                item.subItemModel.IsFacingRight = leaderItem.subItemModel.IsFacingRight;
            });
        }

        /// <summary>
        /// The copy becomes the leader's character, keeping its own slot, palette, weapon, fight
        /// links, score and continues, and the lives of the model (its own, or the leader's on the
        /// leader's last life).
        /// </summary>
        public static void FollowPlayer(IUpdateFrameControllableInfo frameInfo, in NinpoKageBunshinModel model)
        {
            CharacterModel leaderCharacter = model.pastCharacter;
            int lives = model.player.characterModel.lives;
            frameInfo.EditableGameState.ActOnPlayer(model.player.characterModel.itemModel.subItemModel.objectIndex, (ref GameModel game, ref PlayerModel player) =>
            {
                CharacterModel own = player.characterModel;
                ref CharacterModel character = ref player.characterModel;
                character = leaderCharacter;
                character.lives = lives;
                character.score = own.score;
                character.continues = own.continues;
                character.attackedCharacterId = own.attackedCharacterId;
                character.attackerCharacterId = own.attackerCharacterId;
                character.previousAttackedCharacterId_1 = own.previousAttackedCharacterId_1;
                character.previousAttackedCharacterId_2 = own.previousAttackedCharacterId_2;
                character.previousAttackedCharacterId_3 = own.previousAttackedCharacterId_3;
                character.lastAttackedCharacterId = own.lastAttackedCharacterId;

                ref ItemModel item = ref character.itemModel;
                item.heldItemId = own.itemModel.heldItemId;
                FlagUtilities.SetFlag(ref item.status4, ObjectStatus4.b0_HasWeapon, own.itemModel.status4.HasFlag(ObjectStatus4.b0_HasWeapon));
                item.killCount = own.itemModel.killCount;
                item.subItemModel.objectIndex = own.itemModel.subItemModel.objectIndex;
                item.subItemModel.paletteLine = own.itemModel.subItemModel.paletteLine;
                item.subItemModel.referencedObjectId = own.itemModel.subItemModel.referencedObjectId;
            });
        }
    }
}
