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
    }
}
