
/*
 * Sets up Jack's starting state from the mode already stored in the enemy record. Mode 1 places
 * him at a fixed point, invulnerable and in object mode 32, then hands off to JackEnterFadeIn;
 * every other mode ends in the plain standing pose, and mode 3 also starts the invincibility timer
 * first.
 */
namespace Sor2NewEra.Gameplay
{
    public class JackInitializationController : IEnemyMoveController
    {
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            // The mode is read and then cleared before the switch, so every path leaves the enemy
            // in mode 0 whatever came in; e.g. mode 3 sets the timer flag, breaks out and still
            // reaches SetNormal.
            int mode = enemy.mode;
            enemy.mode = 0;
            switch (mode)
            {
                case 1:
                    SetEnterFadeIn(frameInfo, ref enemy, controller);
                    return;
                case 3:
                    FlagUtilities.SetFlag(ref enemy.enemyStatus, EnemyStatus.b3_ActivateInvincibilityTimer, true);
                    break;
            }
            SetNormal(frameInfo, ref enemy, controller);
        }

        private void SetNormal(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref SubItemModel subItemModel = ref enemy.characterModel.itemModel.subItemModel;
            FlagUtilities.SetFlag(ref enemy.enemyStatus, EnemyStatus.b0_IsExecutingAnEnemyMove, false);
            // Object mode 2 with the standing animation is the same idle pair the knife
            // controllers restore when their animations end.
            subItemModel.objectMode = 2;
            subItemModel.SetAnimation(AnimationId.i0_Standing);
        }

        private void SetEnterFadeIn(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref ItemModel itemModel = ref enemy.characterModel.itemModel;
            ref SubItemModel subItemModel = ref itemModel.subItemModel;
            // Mode 1 returns before SetNormal runs, so these two flags make the entering Jack
            // unhittable and the executing-move flag is left as it was.
            FlagUtilities.SetFlag(ref enemy.enemyStatus, EnemyStatus.b3_ActivateInvincibilityTimer, true);
            FlagUtilities.SetFlag(ref itemModel.status1, ObjectStatus1.b7_Vulnerable, false);
            subItemModel.objectMode = 32;
            subItemModel.SetAnimation(6);
            // The position is written before EnterFadeIn is called, so the fade-in starts from
            // this fixed point.
            itemModel.position = new IntVector2Model(0xB0C0000, 0x1680000);
            JackEnterFadeIn.EnterFadeIn(frameInfo, ref enemy, controller);
        }
    }
}
