using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    //0x02099C in SOR2.
    public partial class VehelitsStandingController_2099C : IEnemyMoveController
    {
        //0x02099E.
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            // Called with no start position, so initialPosX keeps its -1 default; only
            // initialization passes a real value.
            Update(frameInfo, ref enemy, controller);
        }

        //0x0209A0.
        public static void Update(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, int initialPosX = -1)
        {
            GameController game = frameInfo.Controller;
            ref GameModel editableGame = ref frameInfo.EditableGameState;
            ref CharacterModel character = ref enemy.characterModel;
            ref ItemModel item = ref character.itemModel;
            ref SubItemModel subItem = ref item.subItemModel;

            //0x0209B2.
            if (CheckBeingHit_20B4C(frameInfo, ref enemy, controller))
                return;

            //0x0209D4.
            controller.CheckHittingEntities_4FB2(frameInfo, ref character, true, false);
            
            //0x0209CC.
            enemy.enemySpecific_C0--;
            // This uses the same random 160 to 200 frame engine-sound timer as the spawn phase, so
            // the sound keeps repeating without a break.
            if (enemy.enemySpecific_C0 < 0)
            {
                enemy.enemySpecific_C0 = EnemyController.GetRandomValue_2(ref editableGame, 160, 200);
                int objectIndex = subItem.objectIndex;
                frameInfo.Schedule(() =>
                {
                    return new AudioEffect(objectIndex, ContentPacks.OriginalPackHash, "SE45", AudioEffect.Channel.prioritary);
                }, 0);
            }

            //0x0209E8.
            subItem.SetAnimation(AnimationId.i48);

            //0x0209FA.
            item.lastHitboxIndex = -1;

            //0x020A02.
            VehelitsDeathController_20B94.sub_209E0(frameInfo, ref enemy, controller, initialPosX);
        }

        //0x020B4C.
        /// <summary>
        /// The flying machine takes hits without being knocked about, so the common hit check
        /// (which would also free its body chain) is not used. A hit costs health; while health
        /// or lives remain it flashes for 16 frames (mode 22); the last hit scores the kill and
        /// sends it into the death flight (mode 6), which ends in the explosion. Returns true on
        /// a hit.
        /// </summary>
        public static bool CheckBeingHit_20B4C(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref CharacterModel character = ref enemy.characterModel;
            ref ItemModel item = ref character.itemModel;
            ref SubItemModel subItem = ref item.subItemModel;

            if (!item.status1.HasFlag(ObjectStatus1.b2_IsBeingHit))
                return false;

            FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b2_IsBeingHit, false);
            FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b6_IsKnockedDown, false);
            character.health -= character.damageTaken;
            if (character.health <= 0 && character.lives != 0)
            {
                character.lives--;
                CharacterController.UpdateVisualLives(frameInfo, in character);
                character.health += 104;
                character.MaximumHealth = 104;
            }
            CharacterController.UpdateVisualHealth(frameInfo, in character, character.attackerCharacterId, true, false);

            if (character.health <= 0)
            {
                character.health = 0;
                EnemyDeathController.AddDeathScoreAndIncreaseKOCount(frameInfo, in character, controller);
                item.status1 = 0;
                subItem.ignoreRendering = false;
                subItem.objectMode = 6;
                return true;
            }

            item.modeSpecificTimer = 16;
            subItem.objectMode = 22;
            return true;
        }
    }
}
