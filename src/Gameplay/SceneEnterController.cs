/*
 * Sets up and runs a scene entrance. InitializeEntrance wipes enemies, items and sub-items,
 * optionally keeping carried weapons, then resets the clock, places the camera, places each living
 * player by the scene's enter code and spawns the first enemies. The camera must be placed before
 * the players, because player positions are computed relative to cameraPosition. Each frame,
 * UpdateFrame pushes players right until they reach their start x. Only when no player is still
 * walking does sceneTransitionFramesLeft count down, and at zero ResumeGame hands input back and
 * sets the scene to InGame.
 */
using System.Linq;

namespace Sor2NewEra.Gameplay
{
    public class SceneEnterController
    {
        /// <summary>
        /// Values match the scene's SceneEnterCodeId. An id outside these four leaves the player
        /// with the default falling setup and no new position.
        /// </summary>
        enum SceneEnterType
        {
            JumpInOrNone = 0,
            Standing = 1,
            Left = 2,
            Ahead = 3
        }

        public void InitializeEntrance(IUpdateFrameControllableInfo frameInfo)
        {
            ref GameModel gameState = ref frameInfo.EditableGameState;
            // UpdateFrame counts this down only once every player has stopped walking in, so play
            // resumes after 30 still frames.
            gameState.sceneTransitionFramesLeft = 30;
            ClearAllButPlayers(frameInfo);
            frameInfo.Controller.ResetClock(frameInfo);
            int gamePack = gameState.pack;
            int levelId = gameState.levelId;
            int sceneId = gameState.sceneId;
            // The ids are copied into locals, so the scheduled factory uses this scene's values
            // and does not read gameState later.
            frameInfo.Schedule(() => new EnterSceneEffect(gamePack, levelId, sceneId), 0);
            PositionCamera(ref gameState);
            // Both secondary camera positions start equal to the freshly placed main one.
            gameState.cameraPosition2 = gameState.cameraPosition;
            gameState.cameraPosition4 = gameState.cameraPosition;
            gameState.players.Iterate(ref gameState, (ref GameModel game, ref PlayerModel player) =>
            {
                int playerId = player.characterModel.itemModel.subItemModel.objectIndex;
                frameInfo.Schedule(() => new HudHideOtherEffect(playerId), 0);
                if (player.IsAlive)
                {
                    // Dead players get no position or health display, but every player already has
                    // the HUD effect scheduled above.
                    InitializeScreenEntranceForPlayer(ref game, ref player);
                    CharacterController.UpdateVisualHealth(frameInfo, in player.characterModel, -1, true, true);
                }
                return true;
            });
            SpawnEnemies(frameInfo);
        }

        /// <summary>
        /// Builds an array indexed by player object index. A slot holds the player's heldItemId
        /// when the player is alive and carries a weapon, and -1 otherwise. Inactive players are
        /// visited too, so every slot gets a value.
        /// </summary>
        private int[] GetHeldItems(ref GameModel game)
        {
            int[] heldItems = new int[Players.Count];
            game.players.Iterate(ref game, (ref GameModel game, ref PlayerModel player) =>
            {
                ref ItemModel item = ref player.characterModel.itemModel;
                int index = item.subItemModel.objectIndex;
                if (player.IsAlive && item.status4.HasFlag(ObjectStatus4.b0_HasWeapon))
                {
                    heldItems[index] = item.heldItemId;
                }
                else
                {
                    heldItems[index] = -1;
                }
                return true;
            }, includeInactive: true);
            return heldItems;
        }

        private void ClearAllButPlayers(IUpdateFrameControllableInfo frameInfo)
        {
            ref GameModel gameState = ref frameInfo.EditableGameState;
            gameState.enemies.Iterate(ref gameState, (ref GameModel game, ref EnemyModel enemy) =>
            {
                enemy = default;
                return true;
            }, includeInactive: true);

            int[] heldItems = null;
            // Weapons are carried over only with improvements enabled and never into scene 0.
            // ResetPlayerVariables uses the same condition to keep the HasWeapon flag.
            bool keepWeapon = GameSessionConfiguration.data.hasImprovements && gameState.sceneId > 0;
            if (keepWeapon)
            {
                heldItems = GetHeldItems(ref gameState);
            }

            gameState.items.Iterate(ref gameState, (ref GameModel game, ref ItemModel item) =>
            {
                // When keepWeapon is false the left side is false, so && never calls Contains on
                // the null heldItems. An item survives only if it is active and its object index
                // equals a heldItemId gathered by GetHeldItems.
                if (item.IsActive & keepWeapon && heldItems.Contains(item.subItemModel.objectIndex))
                {
                    item.grabComboCount = 3;
                }
                else
                {
                    item = default;
                }

                return true;
            }, includeInactive: true);

            gameState.subItems.Iterate((ref SubItemModel subItem) =>
            {
                subItem = default;
                return true;
            }, includeInactive: true);
            gameState.InitializeIndexes();
            gameState.stage2DoorBroken = false;
        }

        private void SpawnEnemies(IUpdateFrameControllableInfo frameInfo)
        {
            ref GameModel gameState = ref frameInfo.EditableGameState;
            GameController controller = frameInfo.Controller;
            // delayEnemyTimer is -1 only for the CheckAreaSpawns call and is set to 50 before
            // UpdateEnemies runs.
            gameState.delayEnemyTimer = -1;
            controller.CheckAreaSpawns(frameInfo);
            gameState.delayEnemyTimer = 50;
            controller.UpdateEnemies(frameInfo);
        }

        /// <summary>
        /// The camera starts at the scene's left scroll limit. When the previous scene has no exit
        /// code, the camera instead continues from that scene's scroll limit. Its y is then taken
        /// from the nearest earlier scene with diagonal scroll, searching backward until the index
        /// drops below zero or a scene with an exit code is reached.
        /// </summary>
        private void PositionCamera(ref GameModel game)
        {
            SceneData sceneData = ContentPacks.GetScene(in game);
            game.cameraPosition = new IntVector2Model(sceneData.ScrollXLeftLimit, 0);
            if (game.sceneId == 0)
            {
                return;
            }

            SceneData previousScene = ContentPacks.GetPreviousScene(in game);
            if (previousScene.HasExitCode)
            {
                return;
            }

            game.cameraPosition.x = GameController.GetScrollXLimit(in game, previousScene);
            int sceneIdNavigation = game.sceneId - 1;
            bool hasDiagonalScroll;
            // Example for sceneId 3: scene 2 is checked first, then scene 1 and then scene 0. If
            // scene 1 has an exit code, the search stops without checking it, and with no diagonal
            // scroll found y stays 0.
            do
            {
                hasDiagonalScroll = previousScene.HasDiagonalScroll;
                if (hasDiagonalScroll)
                {
                    break;
                }

                if (--sceneIdNavigation >= 0)
                {
                    previousScene = ContentPacks.GetScene(game.pack, game.levelId, sceneIdNavigation);
                }
            }
            while (sceneIdNavigation >= 0 && !previousScene.HasExitCode);

            if (hasDiagonalScroll)
            {
                game.cameraPosition.y = previousScene.DiagonalScrollLimit.y;
            }
        }

        /// <summary>
        /// Every frame, each living player's input is cleared. A player whose pixel x is left of
        /// its starting x, shifted by camera x as in ResetPlayerVariables, gets HoldRight.
        /// </summary>
        public void UpdateFrame(IUpdateFrameControllableInfo frameInfo, AllEntitiesAnimationsController animationsUpdator, PlayerController[] controllers)
        {
            ref GameModel gameState = ref frameInfo.EditableGameState;
            animationsUpdator.UpdateAnimations(ref gameState);
            bool playersAreMoving = false;
            gameState.players.Iterate(ref gameState, (ref GameModel game, ref PlayerModel player) =>
            {
                if (!player.IsAlive)
                {
                    return true;
                }

                player.ClearInput(false, false);
                // Positions are stored as 16.16 fixed point, as ResetPlayerVariables shows, so the
                // shift gives whole pixels.
                int xPosition = player.characterModel.itemModel.position.x >> 16;
                int playerIndex = player.characterModel.itemModel.subItemModel.objectIndex;
                // playerIndex is passed by ref and may be lowered by 2 in closed rooms; it is not
                // used again here.
                int entranceLimit = GetStartingPosXForPlayer(ref game, ref player, ref playerIndex).Item1;
                entranceLimit -= game.cameraPosition.x;
                if (xPosition < entranceLimit)
                {
                    playersAreMoving = true;
                    PlayersAutoMove.ForceAutoMoveInput(ref game, ref player);
                }
                return true;
            });

            PlayersAutoMove.UpdatePlayersMovingIn(frameInfo, controllers);
            // While any player is still walking, the countdown is held, so the 30 frames start
            // only after the last player arrives.
            if (playersAreMoving)
            {
                return;
            }

            if (--gameState.sceneTransitionFramesLeft <= 0)
            {
                ResumeGame(frameInfo);
            }
        }

        private void ResumeGame(IUpdateFrameControllableInfo frameInfo)
        {
            ref GameModel gameState = ref frameInfo.EditableGameState;
            gameState.sceneState = SceneState.InGame;
            gameState.players.Iterate(ref gameState, (ref GameModel gameState, ref PlayerModel player) =>
            {
                // Scripted input is replaced by each player's independentInputState.
                player.inputState = player.independentInputState;
                return true;
            });
        }

        private void InitializeScreenEntranceForPlayer(ref GameModel gameState, ref PlayerModel player)
        {
            ref ItemModel item = ref player.characterModel.itemModel;
            ref SubItemModel subItem = ref item.subItemModel;
            int playerNumber = subItem.objectIndex;
            // These are the defaults for a falling entrance. The enter-code cases below set the
            // position, and JumpIn also overrides all three values.
            item.velocity3.y = 0;
            subItem.nextAnimationId = 1;
            subItem.objectMode = 2; // Falling
            switch ((SceneEnterType)ContentPacks.GetScene(in gameState).SceneEnterCodeId)
            {
                default:
                    break;
                case SceneEnterType.JumpInOrNone:
                    InitializeJumpInScreenEntranceForPlayer(ref gameState, ref player, playerNumber);
                    break;
                case SceneEnterType.Standing:
                    InitializeStandingEntranceForPlayer(ref gameState, ref player, playerNumber);
                    break;
                case SceneEnterType.Left:
                    InitializeWalkFromLeftEntranceForPlayer(ref gameState, ref player, playerNumber);
                    break;
                case SceneEnterType.Ahead:
                    InitializeAheadEntranceForPlayer(ref gameState, ref player, playerNumber);
                    break;
            }
        }

        /// <summary>
        /// Sets velocity3.y to -16 * 1048576, which is -256 whole pixels once shifted by 16. It
        /// then sets animation 35 and mode 50 and places the player as in a standing entrance.
        /// </summary>
        public static void InitializeJumpInScreenEntranceForPlayer(ref GameModel gameState, ref PlayerModel player, int playerNumber)
        {
            ref ItemModel item = ref player.characterModel.itemModel;
            ref SubItemModel subItem = ref item.subItemModel;
            item.velocity3.y = -16 * 1048576;
            subItem.nextAnimationId = 35;
            subItem.objectMode = 50; // Jump and land
            InitializeStandingEntranceForPlayer(ref gameState, ref player, playerNumber, true);
        }

        /// <summary>
        /// GetStartingPosXForPlayer may lower playerNumber by 2 through the ref, and the lowered
        /// number is what GetStartingPosYForPlayer and the check below see.
        /// </summary>
        private static void InitializeStandingEntranceForPlayer(ref GameModel game, ref PlayerModel player, int playerNumber, bool jumpIn = false)
        {
            bool isFacingRight;
            IntVector2Model initialPosition = new();
            (initialPosition.x, isFacingRight) = GetStartingPosXForPlayer(ref game, ref player, ref playerNumber);
            initialPosition.y = GetStartingPosYForPlayer(ref game, ref player, playerNumber);
            ResetPlayerVariables(ref game, ref player, initialPosition);
            player.characterModel.itemModel.subItemModel.IsFacingRight = isFacingRight;
            // After that adjustment, only players 2 and 3 in scenes that are neither closed rooms
            // nor stage 8 elevator starts get here. They get a world collision check at their
            // start spot.
            if (playerNumber > 1)
            {
                PlayerController.UpdatePosAndCheckWorldCollisions(ref game, ref player.characterModel, out bool squashedHorizontally, out bool squashedVertically);
            }
        }

        /// <summary>
        /// Base x is initialPos - 16 * playerNumber, for example 72, 56, 40 and 24 for players 0 to
        /// 3. Outside closed rooms and the stage 8 elevator start, this is shifted left by
        /// HalfScreenExtraWidth and every player faces right.
        /// </summary>
        private static (int, bool) GetStartingPosXForPlayer(ref GameModel game, ref PlayerModel player, ref int playerNumber, int initialPos = 72)
        {
            int xPos = initialPos - 16 * playerNumber;
            bool isFacingRight = true;
            SceneData sceneData = ContentPacks.GetScene(in game);
            if (sceneData.StartOffsetType != SceneStartOffsetType.ClosedRoom
                && sceneData.StartOffsetType != SceneStartOffsetType.Stage8ElevatorStartOffset)
            {
                return (xPos - GameModel.HalfScreenExtraWidth, isFacingRight);
            }

            // Players 2 and 3 start on the right side facing left, and playerNumber is lowered by
            // 2 through the ref. Player 3 thus gets ScreenWidth - padding - 72 - 16 and counts as
            // number 1 for the caller from then on.
            if (playerNumber > 1)
            {
                playerNumber -= 2;
                int wideScreenPadding = GameSessionConfiguration.data.hasWideScreen ? 72 : 0;
                xPos = GameModel.ScreenWidth - wideScreenPadding - initialPos - 16 * playerNumber;
                isFacingRight = false;
            }
            else if (GameSessionConfiguration.data.hasImprovements)
            {
                // With improvements, players 0 and 1 swap places: player 0 gets 72 - 16 = 56 and
                // player 1 gets 72 - 0 = 72.
                xPos = initialPos - 16 * ((playerNumber + 1) % 2);
            }

            return (xPos, isFacingRight);
        }

        /// <summary>
        /// Players start left of their usual spot with initialPos -40, moved further left by
        /// HalfScreenExtraWidth in stage 7 elevator starts. UpdateFrame then walks them right to
        /// the x that the default initialPos of 72 gives.
        /// </summary>
        private static void InitializeWalkFromLeftEntranceForPlayer(ref GameModel game, ref PlayerModel player, int playerNumber)
        {
            IntVector2Model initialPosition = new();
            int xNegativeOffset = -40;
            if (ContentPacks.GetScene(in game).StartOffsetType == SceneStartOffsetType.Stage7ElevatorStartOffset)
            {
                xNegativeOffset -= GameModel.HalfScreenExtraWidth;
            }

            (initialPosition.x, _) = GetStartingPosXForPlayer(ref game, ref player, ref playerNumber, xNegativeOffset);
            initialPosition.y = GetStartingPosYForPlayer(ref game, ref player, playerNumber);
            ResetPlayerVariables(ref game, ref player, initialPosition);
        }

        private static void InitializeAheadEntranceForPlayer(ref GameModel gameState, ref PlayerModel player, int playerNumber)
        {
            IntVector2Model initialPosition = new();
            // x is computed directly, so none of the start-offset-type or right-side handling in
            // GetStartingPosXForPlayer applies. ResetPlayerVariables still adds its own offsets.
            initialPosition.x = 168 - 16 * playerNumber;
            initialPosition.y = GetStartingPosYForPlayer(ref gameState, ref player, playerNumber);
            ResetPlayerVariables(ref gameState, ref player, initialPosition);
        }

        /// <summary>
        /// Rows step up by 16 from 216, giving 216, 200, 184 and 168. Players 0 and 1 always get
        /// their row, while a row above WallLimitsData[0] is replaced for players 2 and 3.
        /// </summary>
        private static int GetStartingPosYForPlayer(ref GameModel game, ref PlayerModel player, int playerNumber)
        {
            int yPos = 216 - 16 * playerNumber;
            if (playerNumber > 1)
            {
                int minYPos = ContentPacks.GetScene(in game).WallLimitsData[0];
                int previousYPos = 216 - 16 * (playerNumber - 1);
                if (yPos < minYPos)
                {
                    // Example: player 3 with a wall limit of 175 is too high at 168, and 184 - 175
                    // = 9 leaves room, so 175 is used. With a limit of 180 the gap is 4, and y
                    // falls back to 216 - 16 + 8 = 208.
                    if (playerNumber == 3)
                    {
                        if (previousYPos - minYPos >= 8)
                        {
                            return minYPos;
                        }
                    }
                    else if (previousYPos - minYPos >= 16)
                    {
                        // Example: player 2 with a wall limit of 190 is too high at 184, and 200 -
                        // 190 = 10 is under 16, so y falls back to 216 + 8 = 224.
                        return (previousYPos + minYPos) / 2;
                    }

                    return 216 - 16 * (playerNumber - 2) + 8;
                }
            }

            return yPos;
        }

        /// <summary>
        /// Converts the start spot to a 16.16 position after start-offset and camera adjustments,
        /// then resets combat, timer and link fields. It reads cameraPosition, so it must run after
        /// PositionCamera.
        /// </summary>
        private static void ResetPlayerVariables(ref GameModel game, ref PlayerModel player, IntVector2Model initialPosition)
        {
            ref CharacterModel character = ref player.characterModel;
            ref ItemModel item = ref character.itemModel;
            ref SubItemModel subItem = ref item.subItemModel;
            switch (ContentPacks.GetScene(in game).StartOffsetType)
            {
                case SceneStartOffsetType.Stage3SwingingBoatStartOffset:
                    initialPosition.x += 64;
                    break;
                case SceneStartOffsetType.Stage5TopBoatStartOffset:
                    initialPosition.x += 128;
                    break;
                case SceneStartOffsetType.Stage8ElevatorStartOffset:
                    // Here the camera moves instead of the player. Subtracting camera x below then
                    // adds 96 to the player's x.
                    game.cameraPosition.x = -96;
                    break;
                default:
                    break;
            }

            subItem.currentAnimationId = -1;
            item.velocity3.x = 0;
            item.velocity2 = default;
            initialPosition.x -= game.cameraPosition.x;
            initialPosition.y += game.cameraPosition.y;
            item.position = initialPosition << 16;
            // The short cast keeps only the low 16 bits of velocity3.y. For the jump-in value -16
            // * 1048576 those bits are zero, so screen y equals world y here.
            initialPosition.y += (short)item.velocity3.y;
            subItem.screenPosition = initialPosition << 16;

            // Flags
            item.status1 = ObjectStatus1.b7_Vulnerable;
            item.status5 = default;

            // Variables
            character.comboCount = 0;
            character.comboResetTimer = 0;
            player.attackSpamTimer = default;
            character.runTimer = 0;
            character.attackedCharacterId = -1;
            character.attackerCharacterId = -1;
            character.previousAttackedCharacterId_1 = -1;
            character.previousAttackedCharacterId_2 = -1;
            character.previousAttackedCharacterId_3 = -1;
            item.hitPauseTimer = 0;
            character.isHittingSomeone = default;
            player.holdBAttackTimer = default;
            item.requestedKnockdownAttack = default;
            player.previousHoldButtons1 = HoldInputButtons.None;
            player.previousHoldButtons2 = HoldInputButtons.None;
            item.velocity = default;

            // This matches keepWeapon in ClearAllButPlayers. Past scene 0 with improvements, only
            // HasWeapon survives the status4 reset and heldItemId is left as is, so the kept item
            // stays linked to the player.
            if (GameSessionConfiguration.data.hasImprovements && game.sceneId > 0)
            {
                bool hasWeapon = item.status4.HasFlag(ObjectStatus4.b0_HasWeapon);
                item.status4 = default;
                FlagUtilities.SetFlag(ref item.status4, ObjectStatus4.b0_HasWeapon, hasWeapon);
            }
            else
            {
                item.heldItemId = -1;
                item.status4 = default;
            }

            subItem.ignoreRendering = false;
            subItem.hasJustTeleported = true;
            item.lastHitboxIndex = -1;
            item.containedItemPackHash = -1;
            item.containedItemEntityId = -1;
            player.specialSpamTimer = default;
            subItem.referencedObjectId = -1;
            character.lastAttackedCharacterId = -1;
            if (game.sceneId == 0)
            {
                // Health is set to 104 only on a level's first scene; later scenes keep current
                // health.
                character.health = 104;
            }
        }
    }
}
