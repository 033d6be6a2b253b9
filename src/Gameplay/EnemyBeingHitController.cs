namespace Sor2NewEra.Gameplay
{
    public partial class EnemyBeingHitController : IEnemyMoveController
    {
        public void UpdateMove(
            IUpdateFrameControllableInfo frameInfo,
            ref EnemyModel enemy,
            EnemyController controller
        )
        {
            Update(frameInfo, ref enemy, controller);
        }

        /// <summary>
        /// Hit stun shared by the enemies: a new hit restarts it, grabs count from animation 18 on,
        /// and when the hit animation ends (or a throw has started) the enemy goes to the
        /// front-grabbed pose if it is held, or stands again.
        /// </summary>
        public static void Update(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref CharacterModel character = ref enemy.characterModel;
            ref ItemModel item = ref character.itemModel;
            ref SubItemModel subItem = ref item.subItemModel;
            if (controller.CheckBeingHit(frameInfo, ref character))
            {
                return;
            }
            if (subItem.nextAnimationId >= (int)AnimationId.i12_BeingHit)
            {
                if (controller.CheckGrab(frameInfo, ref character))
                {
                    return;
                }
            }
            bool isHeld = item.status5.HasFlag(ObjectStatus5.b7_InitiateThrow);
            if (!isHeld)
            {
                if (!subItem.IsAnimationOver())
                {
                    return;
                }
                isHeld = item.status1.HasFlag(ObjectStatus1.b4_IsBeingGrabbed);
            }
            if (isHeld)
            {
                subItem.SetAnimation(AnimationId.iC_BeingFrontGrabbed);
                subItem.objectMode = 12;
            }
            else
            {
                enemy.mode = 0;
                enemy.modeTimer = 0;
                subItem.SetAnimation(AnimationId.i0_Standing);
                subItem.objectMode = 2;
            }
        }
    }
}
