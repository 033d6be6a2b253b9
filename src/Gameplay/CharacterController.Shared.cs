namespace Sor2NewEra.Gameplay {
    using Sor2NewEra.RomExtract;

    /// <summary>
    /// Routines shared by players, enemies and the move controllers: hit checks of the current
    /// hitbox, score, the HUD health bars and the explosion spawn.
    /// </summary>
    public abstract partial class CharacterController {
        /// <summary>
        /// Checks the hitbox of the current animation frame against the other entities. Opponents
        /// are the enemies for a player and the players for an enemy; allies are the other side
        /// (other players only with friendly damage on). Frames with no hitbox end the attack, so
        /// the next hitbox may strike the same targets again. Returns true when a character was
        /// hit. PlayerController and EnemyController hand on to it from CheckHittingEntities_4FB2.
        /// </summary>
        public bool CheckHittingEntities(IUpdateFrameControllableInfo frameInfo, ref CharacterModel character, bool checkOpponents = true, bool checkAllies = false, bool checkContainers = false) {
            ref ItemModel item = ref character.itemModel;
            HitboxData hitbox = GetCurrentHitbox(in item.subItemModel);
            if (hitbox == null) {
                FlagUtilities.SetFlag(ref item.status1, ObjectStatus1.b1_IsHittingSomeone, false);
                return false;
            }
            bool isPlayer = GameModel.IsPlayer(item.subItemModel.objectIndex);
            bool checkPlayers = isPlayer ? checkAllies && GameSessionConfiguration.HasFriendlyDamage : checkOpponents;
            bool checkEnemies = isPlayer ? checkOpponents : checkAllies;
            bool hitCharacter = CheckHittingCharacters(frameInfo, ref character, hitbox, checkPlayers, checkEnemies);
            if (checkContainers) {
                CheckHittingContainers(frameInfo, ref character, hitbox);
            }
            return hitCharacter;
        }

        /// <summary>
        /// The hitbox active on the current tick of the current animation, or null.
        /// </summary>
        private static HitboxData GetCurrentHitbox(in SubItemModel subItem) {
            AnimationLogicData animationLogic = subItem.GetCurrentAnimationLogic();
            if (animationLogic?.hitboxes == null) {
                return null;
            }
            int hitboxIndex = animationLogic.GetHitBoxIndexForFrame(subItem.currentAnimationFrameProgress, 0);
            return hitboxIndex < 0 ? null : animationLogic.hitboxes[hitboxIndex];
        }

        /// <summary>
        /// Adds score to a player (other characters keep their score as the reward paid on their
        /// death). Crossing a threshold of RomGuide.ScoreForLives gives extra lives. Without
        /// updateVisualScore the score changes silently; increaseKOCount counts a knocked out enemy.
        /// </summary>
        public static void AddScore(IUpdateFrameControllableInfo frameInfo, ref CharacterModel character, int score, bool updateVisualScore = true, bool increaseKOCount = false) {
            int objectIndex = character.itemModel.subItemModel.objectIndex;
            if (!GameModel.IsPlayer(objectIndex)) {
                return;
            }
            int previousScore = character.score;
            character.score += score;
            if (increaseKOCount) {
                character.itemModel.killCount++;
            }
            int extraLives = GetExtraLivesFromScoreUpdate(previousScore, character.score);
            if (extraLives > 0) {
                character.lives += extraLives;
                frameInfo.Schedule(() => {
                    return new AudioEffect(objectIndex, ContentPacks.OriginalPackHash, "SE8", AudioEffect.Channel.prioritary, false);
                });
                UpdateVisualLives(frameInfo, in character);
            }
            if (updateVisualScore) {
                UpdateVisualScore(frameInfo, in character);
            }
        }

        /// <summary>
        /// Shows a character's health on the HUD. A player's own bar shows it, with otherObjectId
        /// (-1: none) as the opponent beside it. Any character is also shown as the opponent of the
        /// player given by otherObjectId, or else of every player fighting it (its attacked or
        /// attacker id). With updateVisualHealth the opponent bar drains from the health before
        /// this frame (previousHealth), otherwise it starts at the current health. With
        /// decreaseIfHealthIsZero a health of zero or less (overkill) shows as an empty bar.
        /// </summary>
        public static void UpdateVisualHealth(IUpdateFrameControllableInfo frameInfo, in CharacterModel character, int otherObjectId = -1, bool updateVisualHealth = true, bool decreaseIfHealthIsZero = true) {
            ref GameModel game = ref frameInfo.EditableGameState;
            CharacterModel shown = character;
            int objectIndex = shown.itemModel.subItemModel.objectIndex;
            int shownHealth = decreaseIfHealthIsZero && shown.health < 0 ? 0 : shown.health;
            int shownPreviousHealth = updateVisualHealth ? shown.previousHealth : shownHealth;

            game.players.Observe(game, (in GameModel gameState, in PlayerModel player) => {
                ref readonly CharacterModel playerCharacter = ref player.characterModel;
                int playerIndex = playerCharacter.itemModel.subItemModel.objectIndex;
                bool isSelf = playerIndex == objectIndex;
                bool isFighting = otherObjectId >= 0
                    ? otherObjectId == playerIndex
                    : playerCharacter.attackedCharacterId == objectIndex || playerCharacter.attackerCharacterId == objectIndex;
                // Only players in the game get HUD effects: empty slots keep their ids at 0.
                if (!player.IsActive || !isSelf && !isFighting) {
                    return;
                }
                var data = new HealthEffectData() {
                    playerNumber = playerIndex,
                    playerPack = playerCharacter.itemModel.subItemModel.pack,
                    playerEntityType = playerCharacter.itemModel.subItemModel.entityType,
                    playerHealth = isSelf ? shownHealth : playerCharacter.health,
                    otherObjectId = isSelf ? otherObjectId : objectIndex,
                    otherPack = -1,
                    otherEntityType = -1,
                    otherPaletteLine = -1
                };
                if (!isSelf) {
                    SetOtherHealthData(ref data, in shown, shownHealth, shownPreviousHealth);
                } else if (otherObjectId >= 0) {
                    HealthEffectData selfData = data;
                    gameState.ObserveCharacter(otherObjectId, (in GameModel g, in CharacterModel other) => {
                        SetOtherHealthData(ref selfData, in other, other.health, updateVisualHealth ? other.previousHealth : other.health);
                    });
                    data = selfData;
                }
                // While grabbing, the opponent bar stays pinned on the HUD.
                data.otherKeepOnHud = playerCharacter.itemModel.status1.HasFlag(ObjectStatus1.b5_IsGrabbing);
                frameInfo.Schedule(() => {
                    return new HudHealthEffect(data);
                });
            });
        }

        private static void SetOtherHealthData(ref HealthEffectData data, in CharacterModel other, int health, int previousHealth) {
            ref readonly SubItemModel otherSubItem = ref other.itemModel.subItemModel;
            data.otherPack = otherSubItem.pack;
            data.otherEntityType = otherSubItem.entityType;
            data.otherDisplayName = other.DisplayName;
            data.otherHealth = health;
            data.otherPreviousHealth = previousHealth;
            data.otherLives = other.lives;
            data.otherMaximumHealth = other.MaximumHealth;
            data.otherPaletteLine = otherSubItem.paletteLine;
        }

        /// <summary>
        /// Starts an explosion of the given mode (8 hurts players only, 10 everything) with
        /// bitsCount further blasts (1 to 10, see ExplosionController_18DF8). A zero coordinate
        /// of position takes the item's own one; the explosion keeps the item's height.
        /// </summary>
        public static void SpawnExplosion(IUpdateFrameControllableInfo frameInfo, ref ItemModel item, IntVector2Model position, int objectMode, int bitsCount) {
            if (position.x == 0) {
                position.x = item.position.x;
            }
            if (position.y == 0) {
                position.y = item.position.y;
            }
            int height = item.velocity3.y;
            var screenPosition = new IntVector2Model(position.x, position.y + height);
            SpawnSubExplosion_18C74(frameInfo, position, objectMode, bitsCount, position.x, screenPosition, height);
        }
    }
}
