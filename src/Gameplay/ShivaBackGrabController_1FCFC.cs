/*
 * Holds Shiva's back grab until the throw. Each frame it stops if he is being hit. It drops back
 * to standing if he is no longer grabbing or the target is no longer marked as grabbed. Otherwise
 * it counts down modeTimer, and when the count reaches exactly zero it launches the throw: an
 * upward speed of 3 px, a throw flag on the victim, cleared grab and vulnerable flags on Shiva,
 * animation 64, objectMode 34 and a voice clip.
 */
namespace Sor2NewEra.Gameplay
{
    public partial class ShivaBackGrabController_1FCFC : IEnemyMoveController
    {
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref GameModel game = ref frameInfo.EditableGameState;
            ref CharacterModel self = ref enemy.characterModel;
            ref ItemModel item = ref self.itemModel;
            ref SubItemModel subItem = ref item.subItemModel;

            if (controller.CheckBeingHit(frameInfo, ref self))
                return;

            bool isTargetBeingGrabbed = false;

            game.ActOnItem(self.attackedCharacterId, (ref GameModel game, ref ItemModel item) => {
                isTargetBeingGrabbed = item.status1.HasFlag(ObjectStatus1.b4_IsBeingGrabbed);
            });

            // Both sides must still agree on the grab; if either flag is gone, the hold ends
            // without a throw.
            if (!item.status1.HasFlag(ObjectStatus1.b5_IsGrabbing) || !isTargetBeingGrabbed)
            {
                ReturnToIddle_1FDCE(frameInfo, ref enemy, controller);
                return;
            }

            // The throw happens only on the frame the decrement reaches exactly zero.
            if (--enemy.modeTimer != 0)
                return;

            // This upward speed is what ShivaBackSlamController_1FD6E then consumes, adding 0x4000
            // per frame until he lands.
            item.velocity.y = -(3 << 16); // -3.0 Fixed

            int objectIndex = subItem.objectIndex;

            game.ActOnCharacter(self.attackedCharacterId, (ref GameModel game, ref CharacterModel character) => {
                ref ItemModel item = ref character.itemModel;

                item.status1.SetFlag(ObjectStatus1.b7_Vulnerable, false);
                item.status5.SetFlag(ObjectStatus5.b7_InitiateThrow, true);

                // Only with hasImprovements does the thrown character record Shiva's index as its
                // attacker.
                if (GameSessionConfiguration.data.hasImprovements)
                    character.attackerCharacterId = objectIndex;
            });

            item.status1.SetFlag(ObjectStatus1.b5_IsGrabbing, false);
            item.status1.SetFlag(ObjectStatus1.b7_Vulnerable, false);
            enemy.enemyStatus = 0;

            subItem.SetAnimation(64);
            subItem.objectMode = 34;

            int enemyId = subItem.objectIndex;
            // enemyId is a plain copy because the ref local subItem cannot be captured by the
            // lambda.
            frameInfo.Schedule(() => new AudioEffect(enemyId, ContentPacks.OriginalPackHash, "29", AudioEffect.Channel.voice, false), 0);
        }

        /// <summary>
        /// Shared exit of the grab states (1FDCE): both grab flags are dropped and Shiva stands,
        /// vulnerable again.
        /// </summary>
        public static void ReturnToIddle_1FDCE(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            // Both grab exits share ReturnToStanding_1FDCE from the front-grab controller.
            ShivaFrontGrabController_1FCBC.ReturnToStanding_1FDCE(ref enemy);
        }
    }
}
