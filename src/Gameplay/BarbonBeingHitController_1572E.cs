/*
 * Runs Barbon's reaction to a hit. On the first frame of a hit he may turn it into a block with
 * pushback; otherwise he plays out the hit animation, then stands, or takes the front-grab pose if
 * he is grabbed. enemySpecific_C0 records that the block roll was already made for this hit.
 */
namespace Sor2NewEra.Gameplay
{
    /* Location: 0x1572E - 0x157CA */
    public class BarbonBeingHitController_1572E : IEnemyMoveController
    {
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref var editableGameState = ref frameInfo.EditableGameState;
            ref var characterModel = ref enemy.characterModel;
            ref var itemModel = ref characterModel.itemModel;
            ref var subItemModel = ref itemModel.subItemModel;

            if (enemy.enemySpecific_C0 == 0)
            {
                // While he is grabbed, no roll is made and C0 stays 0, so the roll can still
                // happen once he is released.
                if (!itemModel.status1.HasFlag(ObjectStatus1.b4_IsBeingGrabbed))
                {
                    // The block chance works like this: with RandomTimerMode_6_FD at 64, low bytes
                    // 0 to 63 block and 64 to 255 do not.
                    if ((editableGameState.ScrambleNumber() & 0xFF) < enemy.RandomTimerMode_6_FD)
                    {
                        FlagUtilities.SetFlag(ref itemModel.status5, ObjectStatus5.b0_IsBlocking);
                        itemModel.velocity.x = FixedPoint.Unit * 3;

                        subItemModel.SetAnimation(AnimationId.i1C_BlockingPunch);
                        subItemModel.objectMode = 40;
                        return;
                    }

                    // This stops the roll from repeating every frame. It goes back to 0 when the
                    // hit animation ends.
                    enemy.enemySpecific_C0 = 1;
                }
            }

            if (controller.CheckBeingHit(frameInfo, ref characterModel))
            {
                return;
            }

            if (subItemModel.nextAnimationId >= (int)AnimationId.i12_Block_Standing)
            {
                if (controller.CheckGrab(frameInfo, ref characterModel))
                {
                    return;
                }
            }

            // A pending throw skips the wait for the animation to end and goes straight to the
            // front-grab pose.
            var isThrown = itemModel.status5.HasFlag(ObjectStatus5.b7_InitiateThrow);
            if (!isThrown)
            {
                if (!subItemModel.IsAnimationOver())
                {
                    return;
                }

                enemy.enemySpecific_C0 = 0;
                isThrown = itemModel.status1.HasFlag(ObjectStatus1.b4_IsBeingGrabbed);
            }

            if (isThrown)
            {
                subItemModel.SetAnimation(AnimationId.iC_BeingFrontGrabbed);
                subItemModel.objectMode = 12;
            }
            else
            {
                subItemModel.SetAnimation(AnimationId.i0_Standing);
                subItemModel.objectMode = 2;
            }
        }
    }
}
