/*
 * Holds the whole simulation state as one serializable struct: scene and timing counters, the four
 * entity pools, camera positions, spawn cursors and a 16-bit random state. All entities share one
 * flat ID space laid out as players, enemies, items, then sub-items. InitializeIndexes writes
 * those IDs into each entity, and the Is* checks plus the ActOn and Observe helpers map an ID back
 * to its pool by subtracting the range start. Pool access goes through callbacks that receive the
 * game by ref or in, because lambdas inside a struct cannot capture this. ScrambleNumber advances
 * randomNumber on each draw.
 */
using System;
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    [Serializable]
    public struct GameModel
    {
        /// <summary>
        /// Observation callbacks take the game and entity by in and cannot change them; action and
        /// iterator callbacks take them by ref, and an iterator's bool result is what the Iterate
        /// calls below test.
        /// </summary>
        public delegate void ObservationOnCharacter(in GameModel gameModel, in CharacterModel character);
        public delegate void ActionOnCharacter(ref GameModel gameModel, ref CharacterModel character);
        public delegate bool CharacterToCharactersIterator(ref GameModel game, ref CharacterModel character, ref CharacterModel otherCharacter);

        public const int WidescreenWidth = 400;
        public const int ScreenHeight = 224;
        public const int MaxHealth = 104;

        public SceneState sceneState;
        public int sceneTransitionFramesLeft;
        /// <summary>
        /// IsInSlowMotion reads this as true while it is above zero.
        /// </summary>
        public int slowMotionFramesLeft;

        public int pack;

        public int globalTimer;
        public int timeLimit;

        public Players players;
        public Enemies enemies;
        public Items items;
        public SubItems subItems;

        public IntVector2Model cameraPosition;
        public IntVector2Model cameraPosition2;
        public IntVector2Model cameraPosition3;
        public IntVector2Model cameraPosition4;

        public int levelId;
        public int sceneId;
        public int difficulty;
        public bool hadLagFrame;
        public bool requestedSceneUpdate;
        public bool requestedToKnockdownAllEnemies;
        public int delayEnemyTimer;
        public int spawnEnemyIndex1;
        public int spawnEnemyIndex2;
        public int spawnItemIndex;
        public int spawnExtraEnemyIndex1;
        public int spawnExtraEnemyIndex2;
        public int spawnExtraItemIndex;
        public int spawnLowestDistance;
        /// <summary>
        /// 16-bit state of ScrambleNumber; a state of 0 maps to 0, so it stays 0 on every later
        /// step.
        /// </summary>
        public ushort randomNumber;
        public bool stage2DoorBroken;

        /// <summary>
        /// Half of the 80 extra widescreen pixels: (400 - 320) / 2 = 40 on each side, or 0 without
        /// widescreen.
        /// </summary>
        public static int HalfScreenExtraWidth => GameSessionConfiguration.data.hasWideScreen ? 40 : 0;
        public static int ScreenWidth => GameSessionConfiguration.data.hasWideScreen ? WidescreenWidth : 320;

        // This indexes are updated in every call to InitializeIndexes
        // that must be done whenever there's a new game session.
        // These are calculated this way because Players, Enemies and the
        // rest can have different array sizes in different game configuration.
        public bool IsInSlowMotion => slowMotionFramesLeft > 0;
        /// <summary>
        /// Players start at 0, and each later range starts where the previous ends: with 2 players
        /// and 6 enemies, enemies take IDs 2 to 7 and items start at 8.
        /// </summary>
        public static int EnemiesIndex => Players.Count;
        public static int ItemsIndex => EnemiesIndex + Enemies.Count;
        public static int SubItemsIndex => ItemsIndex + Items.Count;
        public static int EntitiesCount => SubItemsIndex + SubItems.Count;

        /// <summary>
        /// Writes each entity's flat ID into its objectIndex. Each pool restarts its counter at its
        /// own range start, so a pool's IDs do not depend on how many entries the previous pass
        /// visited.
        /// </summary>
        public void InitializeIndexes()
        {
            var index = 0;
            players.Iterate(ref this, (ref GameModel game, ref PlayerModel player) =>
            {
                player.characterModel.itemModel.subItemModel.objectIndex = index++;
                return true;
            }, true);
            index = EnemiesIndex;
            enemies.Iterate(ref this, (ref GameModel game, ref EnemyModel enemy) =>
            {
                enemy.characterModel.itemModel.subItemModel.objectIndex = index++;
                return true;
            }, true);
            index = ItemsIndex;
            items.Iterate(ref this, (ref GameModel game, ref ItemModel item) =>
            {
                item.subItemModel.objectIndex = index++;
                return true;
            }, true);
            index = SubItemsIndex;
            subItems.Iterate((ref SubItemModel subItem) =>
            {
                subItem.objectIndex = index++;
                return true;
            }, true);
        }

        /// <summary>
        /// A negative ID, or one at or past EntitiesCount, fails all four range checks.
        /// </summary>
        public static bool IsPlayer(int itemId) =>
            itemId >= 0 && itemId < EnemiesIndex;

        public static bool IsEnemy(int itemId) =>
            itemId >= EnemiesIndex && itemId < ItemsIndex;

        public static bool IsItem(int itemId) =>
            itemId >= ItemsIndex && itemId < SubItemsIndex;

        public static bool IsSubItem(int itemId) =>
            itemId >= SubItemsIndex && itemId < SubItemsIndex + SubItems.Count;

        /// <summary>
        /// Returns the pack and entity type of any entity by ID, or -1 for both after logging when
        /// the ID fits no range.
        /// </summary>
        public void GetItemIdentification(int itemId, out int pack, out int entityType)
        {
            // Lambdas cannot use out parameters, so results go to these locals and are copied out
            // at the end.
            var tempPack = -1;
            var tempType = -1;
            if (IsPlayer(itemId))
            {
                players.ActOn(itemId, ref this, (ref GameModel game, ref PlayerModel player) =>
                {
                    ref var subItemModel = ref player.characterModel.itemModel.subItemModel;
                    tempPack = subItemModel.pack;
                    tempType = subItemModel.entityType;
                });
            }
            else if (IsEnemy(itemId))
            {
                // Pools are indexed locally, so the range start is subtracted: enemy ID 5 with
                // EnemiesIndex 2 is enemies slot 3.
                enemies.ActOn(itemId - EnemiesIndex, ref this, (ref GameModel game, ref EnemyModel enemy) =>
                {
                    ref var subItemModel = ref enemy.characterModel.itemModel.subItemModel;
                    tempPack = subItemModel.pack;
                    tempType = subItemModel.entityType;
                });
            }
            else if (IsItem(itemId))
            {
                items.ActOn(itemId - ItemsIndex, ref this, (ref GameModel game, ref ItemModel item) =>
                {
                    ref var subItemModel = ref item.subItemModel;
                    tempPack = subItemModel.pack;
                    tempType = subItemModel.entityType;
                });
            }
            else if (IsSubItem(itemId))
            {
                subItems.ActOn(itemId - SubItemsIndex, ref this, (ref GameModel game, ref SubItemModel subItem) =>
                {
                    tempPack = subItem.pack;
                    tempType = subItem.entityType;
                });
            }
            else
            {
                Debug.LogError($"Game model's item out of range {itemId}");
            }
            pack = tempPack;
            entityType = tempType;
        }

        /// <summary>
        /// Only players and enemies count as characters; the callback gets the embedded
        /// characterModel, and item or sub-item IDs only log an error.
        /// </summary>
        public void ObserveCharacter(int objectId, ObservationOnCharacter observation)
        {
            if (IsPlayer(objectId))
                players.ActOn(objectId, ref this, (ref GameModel game, ref PlayerModel player) =>
                    observation(game, player.characterModel));
            else if (IsEnemy(objectId))
                enemies.ActOn(objectId - EnemiesIndex, ref this, (ref GameModel game, ref EnemyModel enemy) =>
                    observation(game, enemy.characterModel));
            else
                Debug.LogError($"Game model's character out of range {objectId}");
        }

        /// <summary>
        /// Player IDs need no offset because their range starts at 0.
        /// </summary>
        public void ActOnPlayer(int itemId, Players.ActionOnPlayer action)
        {
            if (IsPlayer(itemId))
                players.ActOn(itemId, ref this, action);
            else
                Debug.LogError($"Not a player index: {itemId}");
        }

        public void ActOnEnemy(int itemId, Enemies.ActionOnEnemy action)
        {
            if (IsEnemy(itemId))
                enemies.ActOn(itemId - EnemiesIndex, ref this, action);
            else
                Debug.LogError($"Not an enemy index: {itemId}");
        }

        /// <summary>
        /// Lets one ref callback edit a player's or an enemy's characterModel in place inside its
        /// pool.
        /// </summary>
        public void ActOnCharacter(int itemId, ActionOnCharacter action)
        {
            if (IsPlayer(itemId))
                players.ActOn(itemId, ref this, (ref GameModel game, ref PlayerModel player) =>
                    action(ref game, ref player.characterModel));
            else if (IsEnemy(itemId))
                enemies.ActOn(itemId - EnemiesIndex, ref this, (ref GameModel game, ref EnemyModel enemy) =>
                    action(ref game, ref enemy.characterModel));
            else
                Debug.LogError($"Not a character index: {itemId}");
        }

        /// <summary>
        /// Players and enemies pass their embedded itemModel, and plain items go to the callback
        /// directly; a sub-item ID logs an error.
        /// </summary>
        public void ActOnItem(int itemId, Items.ActionOnItem action)
        {
            if (IsPlayer(itemId))
                players.ActOn(itemId, ref this, (ref GameModel game, ref PlayerModel player) =>
                    action(ref game, ref player.characterModel.itemModel));
            else if (IsEnemy(itemId))
                enemies.ActOn(itemId - EnemiesIndex, ref this, (ref GameModel game, ref EnemyModel enemy) =>
                    action(ref game, ref enemy.characterModel.itemModel));
            else if (IsItem(itemId))
                items.ActOn(itemId - ItemsIndex, ref this, action);
            else
                Debug.LogError($"Not an item index: {itemId}");
        }

        /// <summary>
        /// Covers all four ranges by handing over the innermost subItemModel of whatever entity
        /// owns the ID.
        /// </summary>
        public void ActOnSubItem(int itemId, SubItems.ActionOnSubItem action)
        {
            if (IsPlayer(itemId))
                players.ActOn(itemId, ref this, (ref GameModel game, ref PlayerModel player) =>
                    action(ref game, ref player.characterModel.itemModel.subItemModel));
            else if (IsEnemy(itemId))
                enemies.ActOn(itemId - EnemiesIndex, ref this, (ref GameModel game, ref EnemyModel enemy) =>
                    action(ref game, ref enemy.characterModel.itemModel.subItemModel));
            else if (IsItem(itemId))
                items.ActOn(itemId - ItemsIndex, ref this, (ref GameModel game, ref ItemModel item) =>
                    action(ref game, ref item.subItemModel));
            else if (IsSubItem(itemId))
                subItems.ActOn(itemId - SubItemsIndex, ref this, action);
            else
                Debug.LogError($"Not a sub-item index: {itemId}");
        }

        /// <summary>
        /// Read-only counterpart of ActOnSubItem over the same four ranges.
        /// </summary>
        public void ObserveSubItem(int itemId, SubItems.ObservationOnSubItem action)
        {
            if (IsPlayer(itemId))
                players.Observe(itemId, this, (in GameModel game, in PlayerModel player) =>
                    action(game, player.characterModel.itemModel.subItemModel));
            else if (IsEnemy(itemId))
                enemies.Observe(itemId - EnemiesIndex, this, (in GameModel game, in ItemModel item) =>
                    action(game, item.subItemModel));
            else if (IsItem(itemId))
                items.Observe(itemId - ItemsIndex, this, (in GameModel game, in ItemModel item) =>
                    action(game, item.subItemModel));
            else if (IsSubItem(itemId))
                subItems.Observe(itemId - SubItemsIndex, this, action);
            else
                Debug.LogError($"Not a sub-item index: {itemId}");
        }

        /// <summary>
        /// Read-only lookup for players, enemies and items; sub-item IDs log an error.
        /// </summary>
        public void ObserveItem(int itemId, Items.ObservationOnItem action)
        {
            if (IsPlayer(itemId))
                players.Observe(itemId, this, (in GameModel game, in PlayerModel player) =>
                    action(game, player.characterModel.itemModel));
            else if (IsEnemy(itemId))
                enemies.Observe(itemId - EnemiesIndex, this, (in GameModel game, in ItemModel item) =>
                    action(game, item));
            else if (IsItem(itemId))
                items.Observe(itemId - ItemsIndex, this, action);
            else
                Debug.LogError($"Not a sub-item index: {itemId}");
        }

        /// <summary>
        /// Runs the iterator over players, then over enemies only when players.Iterate returned
        /// true.
        /// </summary>
        public void IterateCharacters(ref CharacterModel character, CharacterToCharactersIterator iterator)
        {
            // Optimization: players and enemies can't overlap each others
            if (players.Iterate(ref this, ref character, iterator, false))
                enemies.Iterate(ref this, ref character, iterator, false);
        }

        /// <summary>
        /// The &amp;&amp; short-circuits: enemies are visited only if the players pass returned
        /// true, and items only if both returned true.
        /// </summary>
        public void IterateItems(Items.ItemsIterator iterator)
        {
            // Optimization: players and enemies can't overlap each others and objects
            if (players.Iterate(ref this, iterator, false) && enemies.Iterate(ref this, iterator, false))
                items.Iterate(ref this, iterator, false);
        }

        /// <summary>
        /// Unlike IterateItems, all three pools are observed with no early stop.
        /// </summary>
        public void ObserveItems(Items.ObservationOnItem observer)
        {
            players.Observe(this, observer);
            enemies.Observe(this, observer);
            items.Observe(this, observer);
        }

        /// <summary>
        /// Draws from 0 to input - 1 using only the low 8 bits of input, scaling the 16-bit
        /// scrambled value by input and shifting right 16. For example, input 10 with a scramble of
        /// 32768 gives 327680 &gt;&gt; 16 = 5. Input 0, or any multiple of 256, returns 0 without
        /// advancing randomNumber.
        /// </summary>
        public int GetRandomValue_1(int input)
        {
            input &= 255;
            if (input == 0)
                return input;
            var multiplicand = (ushort) input;
            input = ScrambleNumber();
            return (int) ((uint) (multiplicand * input) >> 16);
        }

        /// <summary>
        /// Same scaling over the low 16 bits of input. In unchecked arithmetic, the cast to uint
        /// keeps the product's bits even past int range, as with 65535 * 65535. Input 0 returns 0
        /// without advancing randomNumber.
        /// </summary>
        public int GetRandomValue_2(int input)
        {
            if (input == 0)
                return input;
            var multiplicand = (ushort) input;
            input = ScrambleNumber();
            return (int) ((uint) (multiplicand * input) >> 16);
        }

        /// <summary>
        /// Steps a 16-bit shift register and returns the new state. The state moves left one bit,
        /// the top bit drops, and the new low bit is bit 14 XOR bit 0 of the old state. Starting
        /// from 1, the rotate gives 4, XOR 1 gives 5, the low bit is 1, and the result is 1 + 1 + 1
        /// = 3.
        /// </summary>
        public int ScrambleNumber()
        {
            var eax = randomNumber;
            var dx = eax;
            // Rotates the 16-bit value left by 2, which brings old bit 14 down to bit 0.
            dx = (ushort) ((ushort) (dx << 2) | (ushort) (dx >> 14));
            dx ^= eax;
            var removedBit = dx & 1;
            dx >>= 1;
            // eax + eax + bit is a left shift by one with the feedback bit inserted; the ushort
            // cast drops the old top bit.
            eax = (ushort) (eax + (eax + removedBit));
            randomNumber = eax;
            return eax;
        }
    }
}
