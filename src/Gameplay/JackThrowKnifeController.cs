
/*
 * Runs Jack's knife throw. After the hit and grab check, it waits for animation progress 20; there
 * it clears Jack's weapon flag and, if he was armed, launches the held knife as a dropped item
 * that affects only players, moving away in the direction he faces, and plays a sound. When the
 * animation ends he returns to the idle standing pose.
 */
namespace Sor2NewEra.Gameplay
{
    public class JackThrowKnifeController : IEnemyMoveController
    {
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref GameModel gameModel = ref frameInfo.EditableGameState;
            ref CharacterModel characterModel = ref enemy.characterModel;
            ref ItemModel itemModel = ref characterModel.itemModel;
            ref SubItemModel subItemModel = ref itemModel.subItemModel;
            if (controller.CheckHitsAndGrabs(frameInfo, ref characterModel))
            {
                return;
            }
            if (subItemModel.IsAnimationOver())
            {
                subItemModel.SetAnimation(AnimationId.i0_Standing);
                subItemModel.objectMode = SubItemModel.ObjectMode.Idle_02;
                return;
            }
            if (subItemModel.currentAnimationFrameProgress == 20)
            {
                bool hasWeapon = itemModel.status4.HasFlag(ObjectStatus4.b0_HasWeapon);
                // The flag is cleared before the test, so frame 20 always leaves Jack unarmed, and
                // the knife is released only if he held one at that moment.
                FlagUtilities.SetFlag(ref itemModel.status4, ObjectStatus4.b0_HasWeapon, false);
                if (!hasWeapon)
                {
                    return;
                }
                bool isFacingRight = subItemModel.IsFacingRight;
                gameModel.ActOnItem(itemModel.heldItemId, delegate (ref GameModel game, ref ItemModel item)
                {
                    ref SubItemModel subItem2 = ref item.subItemModel;
                    FlagUtilities.SetFlag(ref item.status4, ObjectStatus4.b0_HasWeapon, false);
                    FlagUtilities.SetFlag(ref item.status4, ObjectStatus4.b1_EffectPlayersOnly, true);
                    subItem2.ignoreRendering = false;
                    subItem2.objectMode = SubItemModel.ObjectMode._06_Dropped;
                    subItem2.SetAnimation(0x0C, isFacingRight);
                    // Facing right gives direction -1, so velocity.x is +0x80000 and position.x
                    // moves by +0x45F000; facing left negates both, so the knife starts ahead of
                    // Jack and flies forward.
                    int direction = isFacingRight ? -1 : 1;
                    item.velocity.x = -0x80000 * direction;
                    item.velocity.y = 0x32;
                    item.position.x += -0x45F000 * direction;
                    item.velocity3.x = 0;
                    item.velocity3.y = -0x3A0000;
                    // screenPosition is copied after the shift so it matches the knife's new
                    // position.
                    subItem2.screenPosition = item.position;
                });
                int knifeObjectIndex = subItemModel.objectIndex;
                // Like the draw sound, this is tied to Jack's objectIndex, not the knife slot.
                frameInfo.Schedule(() => new AudioEffect(knifeObjectIndex, ContentPacks.OriginalPackHash, "SE4", AudioEffect.Channel.sfx, false), 0);
            }
        }
    }
}
