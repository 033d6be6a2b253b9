
/*
 * Moves a biker who is airborne on his bike. It releases any grab and checks hits on difficulty
 * above 2. It adds speed to the height with gravity of 16384 per frame. With improvements,
 * entering a solid knocks him off the bike. Once the height reaches zero he lands sitting in
 * object mode 62.
 */
namespace Sor2NewEra.Gameplay
{
    public class BikerBikeRidingAirController_1CEE0 : IEnemyMoveController
    {
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            Update(frameInfo, ref enemy, controller);
        }

        public static void Update(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref var game = ref frameInfo.EditableGameState;
            ref var character = ref enemy.characterModel;
            ref var item = ref character.itemModel;
            ref var subItem = ref item.subItemModel;

            if (controller.CheckBeingHit(frameInfo, ref character)) return;

            sub_1CFD0(frameInfo, ref enemy, controller);
            // Only above difficulty 2 does the airborne bike damage what it touches.
            if (game.difficulty > 2)
                controller.CheckHittingEntities_4FB2(frameInfo, ref character, true, false, false);
            item.velocity2.x = item.velocity.x;
            item.velocity3.y += item.velocity.y;
            item.velocity.y += 16384;

            if (GameSessionConfiguration.data.hasImprovements)
            {
                // Allow entering walls
                EnemyController.UpdateItemPositionAndCheckWorldCollisions(ref game, ref item, out _, out var enteredSolid, -1);
                // The flag is set after the move each frame, and only with improvements.
                enemy.enemyStatus.SetFlag(EnemyStatus.b4_IgnoreWalls, true);
                if (enteredSolid)
                {
                    BikerController_1CB80.loc_1CD36(frameInfo, ref enemy, controller);
                    return;
                }
            }

            if (item.velocity3.y < 0) // Continue jump if moving upward
                return;

            item.velocity3.y = 0;
            item.velocity.y = 0;
            // Landing clears both vertical values and direction, and sets a timer of 2.
            enemy.modeTimer = 2;
            enemy.movingDinrection = 0;
            subItem.objectMode = 62;
            subItem.SetAnimation(AnimationId.i30_Sitting);
        }

        public static void sub_1CFD0(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
        {
            ref var character = ref enemy.characterModel;
            ref var item = ref character.itemModel;
            // The being-grabbed flag is always cleared. Only when it was set does the biker get 60
            // invincibility frames and the grabber lose its grabbing flag.
            var wasBeingGrabbed = item.status1.HasFlag(ObjectStatus1.b4_IsBeingGrabbed);
            item.status1.SetFlag(ObjectStatus1.b4_IsBeingGrabbed, false);
            if (!wasBeingGrabbed) return;
            item.invincibilityTimer = 60;

            // Detach the player
            void onGrabbedEnds(ref GameModel game, ref ItemModel item) =>
                item.status1.SetFlag(ObjectStatus1.b5_IsGrabbing, false);
            frameInfo.EditableGameState.ActOnItem(character.attackerCharacterId, onGrabbedEnds);
        }
    }
}
