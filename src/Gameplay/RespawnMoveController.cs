/*
 * Counts down a blinking respawn delay, then spends a life. When lives run out with shared lives
 * on, it may borrow a life from a teammate. It then respawns the player or spends a continue and
 * goes to the continue or game-over choice; IsGameOver also serves
 * SelectContinueOrGameOverController.
 */
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    public class RespawnMoveController : IPlayerMoveController
    {
        public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref PlayerModel player, PlayerController controller)
        {
            ref GameModel game = ref frameInfo.EditableGameState;
            ref CharacterModel character = ref player.characterModel;
            ref ItemModel item = ref character.itemModel;
            ref SubItemModel subItem = ref item.subItemModel;

            --item.modeSpecificTimer;
            if (item.modeSpecificTimer > 0)
            {
                // While counting down, rendering is hidden whenever the 0x2 bit of the timer is
                // set, which makes the character blink.
                subItem.ignoreRendering = FlagUtilities.HasFlag(item.modeSpecificTimer, 0x2);
                return;
            }

            --character.lives;
            CheckNoDeathAndTurkeyAchievement(frameInfo);
            // A donor is only sought once this player's lives are negative, the shared option is
            // on and the Ninpo Kage Bunshin setting is off.
            if (character.lives < 0 && GameSessionConfiguration.shareLivesOnGameOver && GameSessionConfiguration.data.hasNinpoKageBunshin == false)
            {
                int maxNumContinues = character.continues;
                int maxNumLives = 0;
                int playerIdWithMostLives = -1;
                // Dead players, and players with zero lives and no health, are skipped. A donor
                // needs more continues with lives left, or equal continues and the most lives;
                // ties keep the first found. If this player has 2 continues, a teammate with 2
                // continues and 1 life is taken, then replaced by one with 3 continues and 2
                // lives.
                game.players.Iterate(ref game, (ref GameModel game, ref PlayerModel player)=>
                {
                    if (player.IsAlive == false) return true;

                    ref CharacterModel character = ref player.characterModel;
                    int continues = character.continues;
                    int lives = character.lives;
                    if (lives == 0 && character.health <= 0)
                    {
                        return true;
                    }
                    if ((continues > maxNumContinues && lives > 0) || (continues == maxNumContinues && lives > maxNumLives))
                    {
                        playerIdWithMostLives = character.itemModel.subItemModel.objectIndex;
                        maxNumContinues = continues;
                        maxNumLives = lives;
                    }

                    return true;
                });
                // The donor loses one life and this player gains it, taking -1 back to 0 so the
                // respawn below happens.
                if (playerIdWithMostLives != -1)
                {
                    game.ActOnCharacter(playerIdWithMostLives, (ref GameModel game, ref CharacterModel character) =>
                    {
                        --character.lives;
                        CharacterController.UpdateVisualLives(frameInfo, in character);
                    });
                    ++character.lives;
                }
            }
            CharacterController.UpdateVisualLives(frameInfo, in character);

            int objectId = subItem.objectIndex;
            frameInfo.Schedule(() => { return new HudHideOtherEffect(objectId); });

            // With lives left, every enemy is marked for knockdown before the respawn.
            if (character.lives >= 0)
            {
                game.requestedToKnockdownAllEnemies = true;
                controller.Respawn(frameInfo, ref player);
                return;
            }
            // With no lives left, a continue is spent first: 1 continue becomes 0 and leads to
            // game over below.
            character.continues--;
            ProcessContinueOrGameOver(frameInfo, ref player, controller);
        }

        private static void CheckNoDeathAndTurkeyAchievement(IUpdateFrameControllableInfo frameInfo)
        {
            if (!GameSessionConfiguration.IsValidPlay) return;

            ref GameModel game = ref frameInfo.EditableGameState;

            // Losing a life on this level resets progress on the TooDeep achievement.
            if (game.levelId == 3) // Level 4.
            {
                frameInfo.ScheduleTrigger(() => { return new AchievementResetTrigger(AchievementsService.Achievement.TooDeep); });
            }

            // Any turkey item still present schedules GetDaTurkey; the callback returns false once
            // a turkey is found, and true otherwise.
            game.items.Iterate(ref game, (ref GameModel game, ref ItemModel item) =>
            {
                if (item.subItemModel.entityType == ItemId.TURKEY)
                {
                    frameInfo.ScheduleTrigger(() => { return new AchievementTrigger(AchievementsService.Achievement.GetDaTurkey); });
                    return false;
                }
                return true;
            });
        }

        public static bool IsGameOver(in GameModel game)
        {
            return GameController.GetNumberOfActivePlayers(game) == 0;
        }

        private void ProcessContinueOrGameOver(IUpdateFrameControllableInfo frameInfo, ref PlayerModel player, PlayerController controller)
        {
            ref GameModel game = ref frameInfo.EditableGameState;
            ref CharacterModel character = ref player.characterModel;
            ref SubItemModel subItem = ref character.itemModel.subItemModel;
            int playerNumber = subItem.objectIndex;
            int characterId = subItem.entityType;
            int continuesLeft = character.continues;

            // At zero continues the player's slot becomes EMPTY. The full game-over HUD is only
            // shown when no active players remain.
            if (character.continues == 0)
            {
                subItem.objectMode = ObjectMode.EMPTY;

                frameInfo.Schedule(() => { return new HudContinueEffect(HudContinueEffect.ContinueState.GameOver, playerNumber, characterId, continuesLeft); });
                if (IsGameOver(game) == true)
                {
                    frameInfo.Schedule(() => { return new HudGameOverEffect(); });
                }
            }
            else
            {
                // Otherwise the choice menu opens on the continue option, since the flag is reset
                // and SelectContinue is shown.
                subItem.objectMode = ObjectMode.SELECTCONTINUEOROVER;
                player.isSelectingGameOver = false;

                frameInfo.Schedule(() => { return new HudContinueEffect(HudContinueEffect.ContinueState.SelectContinue, playerNumber, characterId, continuesLeft); });
            }
        }
    }
}
