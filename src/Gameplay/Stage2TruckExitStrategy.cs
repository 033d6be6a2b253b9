/*
 * Plays a scripted exit in which players are walked right toward a fixed spot and break a door on
 * the way, before the fade. Each frame, UpdateFrame forces auto-move input on every player. The
 * first player to reach x 480 sets stage2DoorBroken, gets A as that frame's input, and turns the
 * sub-items into debris that is moved every following frame. When all players reach the target x,
 * or when the counter reaches FadeFrames + 1, the counter is set to FadeFrames and the fades are
 * scheduled. Once the counter is at or below FadeFrames, UpdateFrame returns false immediately.
 */
namespace Sor2NewEra.Gameplay
{
    public class Stage2TruckExitStrategy : ASceneExitStrategy
    {
        /// <summary>
        /// The target is in whole screen pixels: x 640 is the finish line and y 184 is the lane
        /// players are steered to.
        /// </summary>
        private static IntVector2Model target = new IntVector2Model(640, 184);

        public override int ExitFrames => 600;

        public override bool UpdateFrame(IUpdateFrameControllableInfo frameInfo,
                                         AllEntitiesAnimationsController animationsUpdator,
                                         PlayerController[] controllers)
        {
            ref GameModel game = ref frameInfo.EditableGameState;
            if (game.sceneTransitionFramesLeft <= FadeFrames)
            {
                return false;
            }

            animationsUpdator.UpdateAnimations(ref game);

            bool allPlayerReachedTarget = true;
            game.players.Iterate(ref game, (ref GameModel game, ref PlayerModel player) =>
            {
                ref SubItemModel subItem = ref player.characterModel.itemModel.subItemModel;
                int posX = subItem.screenPosition.x >> 16;
                int posY = subItem.screenPosition.y >> 16;
                // Uses &=, so a single player short of x 640 keeps the walk going.
                allPlayerReachedTarget &= posX >= target.x;

                // Players always hold right, plus up or down toward y 184 until they are on it.
                // Input stays forced even after a player passes the target.
                InputButtons input = InputButtons.HoldRight;
                if (posY != target.y)
                {
                    input |= posY > target.y ? InputButtons.HoldUp : InputButtons.HoldDown;
                }

                if (posX >= 480 && !game.stage2DoorBroken)
                {
                    game.stage2DoorBroken = true;
                    // The breaking player's input for this frame is A alone, which drops the right
                    // and up/down holds.
                    input = InputButtons.A;
                    SpawnBrokenParticles(frameInfo);
                }
                PlayersAutoMove.ForceAutoMoveInput(ref game, ref player, input);

                return true;
            }, false);

            if (allPlayerReachedTarget || game.sceneTransitionFramesLeft == FadeFrames + 1)
            {
                // Setting the counter to FadeFrames meets the early-return check at the top of
                // this method.
                game.sceneTransitionFramesLeft = FadeFrames;
                ScheduleScreenFadeOut(frameInfo);
                ScheduleMusicFadeOut(frameInfo);
            }

            if (game.stage2DoorBroken)
            {
                UpdateBrokenParticles(frameInfo);
            }

            PlayersAutoMove.UpdatePlayersMovingIn(frameInfo, controllers);
            return false;
        }

        private void SpawnBrokenParticles(IUpdateFrameControllableInfo frameInfo)
        {
            ref GameModel game = ref frameInfo.EditableGameState;
            game.subItems.Iterate((ref SubItemModel subItem) =>
            {
                subItem.pack = ContentPacks.OriginalPackHash;
                subItem.entityType = 50;
                subItem.objectMode = 2;
                // The animation id is twice the slot number modulo 4, so slots give 0, 2, 4, 6 and
                // then repeat. Every piece starts at (496, 64) in 16.16 with an X speed of 8.
                int index = subItem.objectIndex - GameModel.SubItemsIndex;
                index &= 3;
                index += index;

                subItem.nextAnimationId = index;
                subItem.currentAnimationId = -1;
                subItem.screenPosition = new IntVector2Model(496, 64) << 16;
                subItem.ignoreRendering = false;
                subItem.paletteLine = 3;
                subItem.customVelocity_DecBuffer_0_4 = new IntVector2Model(8, 0);
                subItem.customZOrder = 0;
                return true;
            }, true);

        }


        /// <summary>
        /// Pairs of per-frame speed changes, X first and then Y, consumed in order across the
        /// sub-items. There are 13 pairs.
        /// </summary>
        private static int[] debrisData_86D0 = new int[]
        {
            1, 1,
            1, 2,
            2, 3,
            2, 1,
            3, 3,
            3, 2,
            4, 1,
            4, 2,
            3, 3,
            2, 1,
            1, 2,
            0, 2,
            0, 1,
        };

        private void UpdateBrokenParticles(IUpdateFrameControllableInfo frameInfo)
        {
            ref GameModel gameState = ref frameInfo.EditableGameState;
            int dataIndex = 0;
            gameState.subItems.Iterate((ref SubItemModel subItem) =>
            {
                ref GameModel game = ref frameInfo.EditableGameState;
                IntVector2Model customVel = IntVector2Model.zero;
                // The velocity is read from the slot at SubItemsIndex plus the pair number, before
                // this callback changes subItem's own stored velocity.
                game.ActOnSubItem(GameModel.SubItemsIndex + (dataIndex / 2), (ref GameModel otherGame, ref SubItemModel otherSubItem) =>
                {
                    customVel = otherSubItem.customVelocity_DecBuffer_0_4;
                });
                int velX = customVel.x;

                // Each frame the X speed drops by the pair's first value and the Y speed grows by
                // the second.
                subItem.customVelocity_DecBuffer_0_4.x -= debrisData_86D0[dataIndex++];
                int velY = customVel.y;
                subItem.customVelocity_DecBuffer_0_4.y += debrisData_86D0[dataIndex++];

                // X moves by a quarter of the speed (two right shifts, rounding toward negative
                // infinity), so a speed of 8 moves 2 pixels. Y moves by the full speed.
                velX >>= 1;
                velX >>= 1;

                subItem.screenPosition.x += velX << 16;
                subItem.screenPosition.y += velY << 16;

                if (subItem.screenPosition.y >= (256 << 16))
                {
                    subItem.objectMode = 0; // Destroy
                }

                // The callback returns false once all 13 pairs have been used.
                return dataIndex < debrisData_86D0.Length;
            }, false);
        }
    }
}
