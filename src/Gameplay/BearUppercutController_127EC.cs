
/*
 * Runs the bear's jumping uppercut each frame after the hit, hit-pause and grab checks. In mode 0
 * it faces the target and seeds a rising speed in lastAttackedCharacterId. The speed is applied to
 * the height while the bear is airborne, and also during animation frames 12 to 15 while not in
 * mode 2. Touching the ground sets mode 2, and the end of the animation returns the bear to
 * standing.
 */
namespace Sor2NewEra.Gameplay
{
    public class BearUppercutController_127EC : IEnemyMoveController
    {
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref var game = ref frameInfo.EditableGameState;
            ref var character = ref enemy.characterModel;
            ref var item = ref character.itemModel;
            ref var subItem = ref item.subItemModel;
            if (controller.CheckBeingHit(frameInfo, ref character)) return;
            // Pause during being hit
            if (item.hitPauseTimer != 0) { item.hitPauseTimer--; return; }
            // Grabs are only checked while the bear is on the ground.
            if (item.velocity3.y == 0 && controller.CheckGrab(frameInfo, ref character)) return;
            if (enemy.mode == 0)
            {
                var checkedData = new EnemyController.CheckDistanceData();
                controller.CheckDistanceToPlayers(ref game, ref enemy, ref checkedData, true);
                subItem.IsFacingRight = checkedData.isTargetToTheRight_d1_0;

                enemy.mode = 1;
                // Reset coordinates tracking
                character.lastAttackedCharacterId = -163840;
                return;
            }
            else if (subItem.IsAnimationOver())
            {
                ReturnToStanding_12872(ref enemy);
                return;
            }
            else if (item.velocity3.y != 0 || enemy.mode != 2 && subItem.currentAnimationFrameProgress >= 12
                && subItem.currentAnimationFrameProgress < 16)
            {
                item.velocity3.y += character.lastAttackedCharacterId;
                // Each frame the upward speed shrinks by 16384 and eventually turns downward.
                character.lastAttackedCharacterId += 16384;
                if (item.velocity3.y >= 0)
                {
                    item.velocity3.y = 0;
                    character.lastAttackedCharacterId = 0;
                    // Mode 2 keeps frames 12 to 15 from relaunching the jump after landing.
                    enemy.mode = 2;
                }
            }
            controller.CheckHittingEntities_4FB2(frameInfo, ref character, true, false, false);
        }

        public static void ReturnToStanding_12872(ref EnemyModel enemy)
        {
            ref var subItem = ref enemy.characterModel.itemModel.subItemModel;
            enemy.mode = 0;
            subItem.SetAnimation(AnimationId.i0_Standing);
            subItem.objectMode = 2;
        }
    }
}
