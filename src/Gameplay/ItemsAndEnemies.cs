/*
 * Keeps a fixed roster of twenty enemy slots and twenty item slots as plain struct fields, and
 * gives callers ways to visit them without arrays. Bulk walks always cover slots 1 to 6 and go on
 * to slots 7 to 20 only when GameSessionConfiguration.data.hasImprovements is true, matching the
 * Count properties; the reverse enemy walk is bounded by a caller-given count instead. Walk
 * callbacks receive each slot by ref so their edits land in the stored struct, may have inactive
 * slots skipped, and end the walk by returning false. ActOn and Observe reach one slot by
 * zero-based index, and Enemies routes item visits into each enemy's characterModel.itemModel
 * through Items.IterateItem.
 */
using System;
using UnityEngine;
using static Sor2NewEra.Gameplay.GameModel;

namespace Sor2NewEra.Gameplay
{
    /// <summary>
    /// Value type holding twenty EnemyModel slots as named fields; because it is a struct, the
    /// methods below change slots in place only when called on the stored instance, since a copy
    /// carries its own separate slots.
    /// </summary>
    [Serializable]
    public struct Enemies
    {
        /// <summary>
        /// Callback for bulk enemy walks: it gets the game model and one enemy slot by ref, and
        /// returning false stops the walk before any later slot is visited, while true moves on to
        /// the next slot.
        /// </summary>
        public delegate bool EnemiesIterator( ref GameModel gameModel, ref EnemyModel enemy );
        /// <summary>
        /// Callback for ActOn; it gets one slot by ref and has no way to signal a stop, since ActOn
        /// touches exactly one slot.
        /// </summary>
        public delegate void ActionOnEnemy( ref GameModel gameModel, ref EnemyModel enemy );

        /// <summary>
        /// Slots are named enemy1 to enemy20 in the walks and addressed as indices 0 to 19 in ActOn
        /// and Observe, so enemyN sits at index N-1; the bulk walks reach slots 7 to 20 only when
        /// hasImprovements is true.
        /// </summary>
        public EnemyModel enemy1;
        public EnemyModel enemy2;
        public EnemyModel enemy3;
        public EnemyModel enemy4;
        public EnemyModel enemy5;
        public EnemyModel enemy6;
        public EnemyModel enemy7;
        public EnemyModel enemy8;
        public EnemyModel enemy9;
        public EnemyModel enemy10;
        public EnemyModel enemy11;
        public EnemyModel enemy12;
        public EnemyModel enemy13;
        public EnemyModel enemy14;
        public EnemyModel enemy15;
        public EnemyModel enemy16;
        public EnemyModel enemy17;
        public EnemyModel enemy18;
        public EnemyModel enemy19;
        public EnemyModel enemy20;

        /// <summary>
        /// Number of slots the bulk walks cover in this session: 20 when hasImprovements is set,
        /// otherwise 6; it is read from the session data on every access, so it follows that flag
        /// if it changes.
        /// </summary>
        public static int Count
        {
            get
            {
                return GameSessionConfiguration.data.hasImprovements ? 20 : 6;
            }
        }

        /// <summary>
        /// Pairs one given character with each enemy's characterModel in slot order, passing both
        /// by ref so the callback can change either side. Returns false exactly when the callback
        /// returned false for some slot, which also stops the walk there; otherwise true. Example:
        /// with hasImprovements false and only enemy3's callback returning false, enemy1 and enemy2
        /// are visited, then false comes back and enemy4 is never reached.
        /// </summary>
        public bool Iterate( ref GameModel gameModel, ref CharacterModel character, CharacterToCharactersIterator iterator, bool includeInactive = false )
        {
            // Each call is wrapped so a false from the callback returns at once; a skipped
            // inactive enemy counts as true and does not end the walk.
            if ( !IterateEnemy( iterator, ref gameModel, ref character, ref enemy1, includeInactive ) ) return false;
            if ( !IterateEnemy( iterator, ref gameModel, ref character, ref enemy2, includeInactive ) ) return false;
            if ( !IterateEnemy( iterator, ref gameModel, ref character, ref enemy3, includeInactive ) ) return false;
            if ( !IterateEnemy( iterator, ref gameModel, ref character, ref enemy4, includeInactive ) ) return false;
            if ( !IterateEnemy( iterator, ref gameModel, ref character, ref enemy5, includeInactive ) ) return false;
            if ( !IterateEnemy( iterator, ref gameModel, ref character, ref enemy6, includeInactive ) ) return false;

            // Without improvements the walk ends after slot 6 and counts as completed, so true is
            // returned even though slots 7 to 20 were never looked at.
            if ( !GameSessionConfiguration.data.hasImprovements ) return true;

            if ( !IterateEnemy( iterator, ref gameModel, ref character, ref enemy7, includeInactive ) ) return false;
            if ( !IterateEnemy( iterator, ref gameModel, ref character, ref enemy8, includeInactive ) ) return false;
            if ( !IterateEnemy( iterator, ref gameModel, ref character, ref enemy9, includeInactive ) ) return false;
            if ( !IterateEnemy( iterator, ref gameModel, ref character, ref enemy10, includeInactive ) ) return false;
            if ( !IterateEnemy( iterator, ref gameModel, ref character, ref enemy11, includeInactive ) ) return false;
            if ( !IterateEnemy( iterator, ref gameModel, ref character, ref enemy12, includeInactive ) ) return false;
            if ( !IterateEnemy( iterator, ref gameModel, ref character, ref enemy13, includeInactive ) ) return false;
            if ( !IterateEnemy( iterator, ref gameModel, ref character, ref enemy14, includeInactive ) ) return false;
            if ( !IterateEnemy( iterator, ref gameModel, ref character, ref enemy15, includeInactive ) ) return false;
            if ( !IterateEnemy( iterator, ref gameModel, ref character, ref enemy16, includeInactive ) ) return false;
            if ( !IterateEnemy( iterator, ref gameModel, ref character, ref enemy17, includeInactive ) ) return false;
            if ( !IterateEnemy( iterator, ref gameModel, ref character, ref enemy18, includeInactive ) ) return false;
            if ( !IterateEnemy( iterator, ref gameModel, ref character, ref enemy19, includeInactive ) ) return false;
            if ( !IterateEnemy( iterator, ref gameModel, ref character, ref enemy20, includeInactive ) ) return false;

            return true;
        }

        /// <summary>
        /// Same forward walk as above, but the callback gets the EnemyModel itself rather than its
        /// characterModel, and the caller gets no result, so it cannot tell whether the walk
        /// stopped early.
        /// </summary>
        public void Iterate( ref GameModel gameModel, EnemiesIterator iterator, bool includeInactive = false )
        {
            if ( !IterateEnemy( iterator, ref gameModel, ref enemy1, includeInactive ) ) return;
            if ( !IterateEnemy( iterator, ref gameModel, ref enemy2, includeInactive ) ) return;
            if ( !IterateEnemy( iterator, ref gameModel, ref enemy3, includeInactive ) ) return;
            if ( !IterateEnemy( iterator, ref gameModel, ref enemy4, includeInactive ) ) return;
            if ( !IterateEnemy( iterator, ref gameModel, ref enemy5, includeInactive ) ) return;
            if ( !IterateEnemy( iterator, ref gameModel, ref enemy6, includeInactive ) ) return;

            // Here too slots 7 to 20 are left out unless hasImprovements is true.
            if ( !GameSessionConfiguration.data.hasImprovements ) return;

            if ( !IterateEnemy( iterator, ref gameModel, ref enemy7, includeInactive ) ) return;
            if ( !IterateEnemy( iterator, ref gameModel, ref enemy8, includeInactive ) ) return;
            if ( !IterateEnemy( iterator, ref gameModel, ref enemy9, includeInactive ) ) return;
            if ( !IterateEnemy( iterator, ref gameModel, ref enemy10, includeInactive ) ) return;
            if ( !IterateEnemy( iterator, ref gameModel, ref enemy11, includeInactive ) ) return;
            if ( !IterateEnemy( iterator, ref gameModel, ref enemy12, includeInactive ) ) return;
            if ( !IterateEnemy( iterator, ref gameModel, ref enemy13, includeInactive ) ) return;
            if ( !IterateEnemy( iterator, ref gameModel, ref enemy14, includeInactive ) ) return;
            if ( !IterateEnemy( iterator, ref gameModel, ref enemy15, includeInactive ) ) return;
            if ( !IterateEnemy( iterator, ref gameModel, ref enemy16, includeInactive ) ) return;
            if ( !IterateEnemy( iterator, ref gameModel, ref enemy17, includeInactive ) ) return;
            if ( !IterateEnemy( iterator, ref gameModel, ref enemy18, includeInactive ) ) return;
            if ( !IterateEnemy( iterator, ref gameModel, ref enemy19, includeInactive ) ) return;
            if ( !IterateEnemy( iterator, ref gameModel, ref enemy20, includeInactive ) ) return;
        }

        /// <summary>
        /// Walks enemies from the highest slot down, visiting only slots whose number is at most
        /// numEnemies; this bound comes from the caller and does not consult hasImprovements.
        /// Example: numEnemies 3 visits enemy3, enemy2, enemy1 in that order; 0 or a negative value
        /// visits nothing; 25 behaves like 20. A false from the callback stops the walk, so no
        /// lower slot is then visited.
        /// </summary>
        public void IterateReverse( ref GameModel gameModel, int numEnemies, EnemiesIterator iterator, bool includeInactive = false )
        {
            // The bound is tested first, so a slot above numEnemies is passed over without calling
            // the callback and the walk moves on to the next lower slot.
            if ( numEnemies >= 20 && !IterateEnemy( iterator, ref gameModel, ref enemy20, includeInactive ) ) return;
            if ( numEnemies >= 19 && !IterateEnemy( iterator, ref gameModel, ref enemy19, includeInactive ) ) return;
            if ( numEnemies >= 18 && !IterateEnemy( iterator, ref gameModel, ref enemy18, includeInactive ) ) return;
            if ( numEnemies >= 17 && !IterateEnemy( iterator, ref gameModel, ref enemy17, includeInactive ) ) return;
            if ( numEnemies >= 16 && !IterateEnemy( iterator, ref gameModel, ref enemy16, includeInactive ) ) return;
            if ( numEnemies >= 15 && !IterateEnemy( iterator, ref gameModel, ref enemy15, includeInactive ) ) return;
            if ( numEnemies >= 14 && !IterateEnemy( iterator, ref gameModel, ref enemy14, includeInactive ) ) return;
            if ( numEnemies >= 13 && !IterateEnemy( iterator, ref gameModel, ref enemy13, includeInactive ) ) return;
            if ( numEnemies >= 12 && !IterateEnemy( iterator, ref gameModel, ref enemy12, includeInactive ) ) return;
            if ( numEnemies >= 11 && !IterateEnemy( iterator, ref gameModel, ref enemy11, includeInactive ) ) return;
            if ( numEnemies >= 10 && !IterateEnemy( iterator, ref gameModel, ref enemy10, includeInactive ) ) return;
            if ( numEnemies >= 9 && !IterateEnemy( iterator, ref gameModel, ref enemy9, includeInactive ) ) return;
            if ( numEnemies >= 8 && !IterateEnemy( iterator, ref gameModel, ref enemy8, includeInactive ) ) return;
            if ( numEnemies >= 7 && !IterateEnemy( iterator, ref gameModel, ref enemy7, includeInactive ) ) return;
            if ( numEnemies >= 6 && !IterateEnemy( iterator, ref gameModel, ref enemy6, includeInactive ) ) return;
            if ( numEnemies >= 5 && !IterateEnemy( iterator, ref gameModel, ref enemy5, includeInactive ) ) return;
            if ( numEnemies >= 4 && !IterateEnemy( iterator, ref gameModel, ref enemy4, includeInactive ) ) return;
            if ( numEnemies >= 3 && !IterateEnemy( iterator, ref gameModel, ref enemy3, includeInactive ) ) return;
            if ( numEnemies >= 2 && !IterateEnemy( iterator, ref gameModel, ref enemy2, includeInactive ) ) return;
            // Last slot, so the callback's result has nothing left to stop and is ignored.
            if ( numEnemies >= 1 ) IterateEnemy( iterator, ref gameModel, ref enemy1, includeInactive );
        }

        /// <summary>
        /// Visits the item model inside each enemy's characterModel in slot order through
        /// Items.IterateItem; the inactive filter therefore checks the item's IsActive, not the
        /// enemy's, so an active item on an inactive enemy is still visited when includeInactive is
        /// false. Returns false if the callback stopped the walk, otherwise true.
        /// </summary>
        public bool Iterate( ref GameModel gameModel, Items.ItemsIterator iterator, bool includeInactive = false )
        {
            if ( !Items.IterateItem( iterator, ref gameModel, ref enemy1.characterModel.itemModel, includeInactive ) ) return false;
            if ( !Items.IterateItem( iterator, ref gameModel, ref enemy2.characterModel.itemModel, includeInactive ) ) return false;
            if ( !Items.IterateItem( iterator, ref gameModel, ref enemy3.characterModel.itemModel, includeInactive ) ) return false;
            if ( !Items.IterateItem( iterator, ref gameModel, ref enemy4.characterModel.itemModel, includeInactive ) ) return false;
            if ( !Items.IterateItem( iterator, ref gameModel, ref enemy5.characterModel.itemModel, includeInactive ) ) return false;
            if ( !Items.IterateItem( iterator, ref gameModel, ref enemy6.characterModel.itemModel, includeInactive ) ) return false;

            // Same six-slot cutoff; stopping here still returns true.
            if ( !GameSessionConfiguration.data.hasImprovements ) return true;

            if ( !Items.IterateItem( iterator, ref gameModel, ref enemy7.characterModel.itemModel, includeInactive ) ) return false;
            if ( !Items.IterateItem( iterator, ref gameModel, ref enemy8.characterModel.itemModel, includeInactive ) ) return false;
            if ( !Items.IterateItem( iterator, ref gameModel, ref enemy9.characterModel.itemModel, includeInactive ) ) return false;
            if ( !Items.IterateItem( iterator, ref gameModel, ref enemy10.characterModel.itemModel, includeInactive ) ) return false;
            if ( !Items.IterateItem( iterator, ref gameModel, ref enemy11.characterModel.itemModel, includeInactive ) ) return false;
            if ( !Items.IterateItem( iterator, ref gameModel, ref enemy12.characterModel.itemModel, includeInactive ) ) return false;
            if ( !Items.IterateItem( iterator, ref gameModel, ref enemy13.characterModel.itemModel, includeInactive ) ) return false;
            if ( !Items.IterateItem( iterator, ref gameModel, ref enemy14.characterModel.itemModel, includeInactive ) ) return false;
            if ( !Items.IterateItem( iterator, ref gameModel, ref enemy15.characterModel.itemModel, includeInactive ) ) return false;
            if ( !Items.IterateItem( iterator, ref gameModel, ref enemy16.characterModel.itemModel, includeInactive ) ) return false;
            if ( !Items.IterateItem( iterator, ref gameModel, ref enemy17.characterModel.itemModel, includeInactive ) ) return false;
            if ( !Items.IterateItem( iterator, ref gameModel, ref enemy18.characterModel.itemModel, includeInactive ) ) return false;
            if ( !Items.IterateItem( iterator, ref gameModel, ref enemy19.characterModel.itemModel, includeInactive ) ) return false;
            if ( !Items.IterateItem( iterator, ref gameModel, ref enemy20.characterModel.itemModel, includeInactive ) ) return false;

            return true;
        }

        /// <summary>
        /// Runs one action by ref on the slot at a zero-based index, so changes land in the stored
        /// enemy. All of 0 to 19 is accepted whatever hasImprovements says, so index 10 reaches
        /// enemy11 even in a six-slot session.
        /// </summary>
        public void ActOn( int enemyIndex, ref GameModel game, ActionOnEnemy action )
        {
            switch ( enemyIndex )
            {
                case 0: action( ref game, ref enemy1 ); break;
                case 1: action( ref game, ref enemy2 ); break;
                case 2: action( ref game, ref enemy3 ); break;
                case 3: action( ref game, ref enemy4 ); break;
                case 4: action( ref game, ref enemy5 ); break;
                case 5: action( ref game, ref enemy6 ); break;
                case 6: action( ref game, ref enemy7 ); break;
                case 7: action( ref game, ref enemy8 ); break;
                case 8: action( ref game, ref enemy9 ); break;
                case 9: action( ref game, ref enemy10 ); break;
                case 10: action( ref game, ref enemy11 ); break;
                case 11: action( ref game, ref enemy12 ); break;
                case 12: action( ref game, ref enemy13 ); break;
                case 13: action( ref game, ref enemy14 ); break;
                case 14: action( ref game, ref enemy15 ); break;
                case 15: action( ref game, ref enemy16 ); break;
                case 16: action( ref game, ref enemy17 ); break;
                case 17: action( ref game, ref enemy18 ); break;
                case 18: action( ref game, ref enemy19 ); break;
                case 19: action( ref game, ref enemy20 ); break;
                // Indices below 0 or above 19 only log an error; the action is not run and nothing
                // is thrown, so the log is the only sign of the failure.
                default: Debug.LogError( $"Enemy index out of range {enemyIndex}" ); break;
            }
        }

        /// <summary>
        /// Hands the action a read-only view of the item model inside the enemy at the given
        /// zero-based index, not the enemy itself; active state is not checked, so items of
        /// inactive enemies are observed too.
        /// </summary>
        public void Observe( int enemyIndex, in GameModel game, Items.ObservationOnItem action )
        {
            switch ( enemyIndex )
            {
                case 0: action( in game, in enemy1.characterModel.itemModel ); break;
                case 1: action( in game, in enemy2.characterModel.itemModel ); break;
                case 2: action( in game, in enemy3.characterModel.itemModel ); break;
                case 3: action( in game, in enemy4.characterModel.itemModel ); break;
                case 4: action( in game, in enemy5.characterModel.itemModel ); break;
                case 5: action( in game, in enemy6.characterModel.itemModel ); break;
                case 6: action( in game, in enemy7.characterModel.itemModel ); break;
                case 7: action( in game, in enemy8.characterModel.itemModel ); break;
                case 8: action( in game, in enemy9.characterModel.itemModel ); break;
                case 9: action( in game, in enemy10.characterModel.itemModel ); break;
                case 10: action( in game, in enemy11.characterModel.itemModel ); break;
                case 11: action( in game, in enemy12.characterModel.itemModel ); break;
                case 12: action( in game, in enemy13.characterModel.itemModel ); break;
                case 13: action( in game, in enemy14.characterModel.itemModel ); break;
                case 14: action( in game, in enemy15.characterModel.itemModel ); break;
                case 15: action( in game, in enemy16.characterModel.itemModel ); break;
                case 16: action( in game, in enemy17.characterModel.itemModel ); break;
                case 17: action( in game, in enemy18.characterModel.itemModel ); break;
                case 18: action( in game, in enemy19.characterModel.itemModel ); break;
                case 19: action( in game, in enemy20.characterModel.itemModel ); break;
                // Out-of-range index: logged, and the action is not called.
                default: Debug.LogError( $"Enemy index out of range {enemyIndex}" ); break;
            }
        }

        /// <summary>
        /// Shared filter for the enemy walks: when inactive enemies are excluded, an inactive one
        /// is skipped by reporting true so the walk continues; otherwise the callback's answer
        /// decides whether the walk goes on.
        /// </summary>
        private bool IterateEnemy( EnemiesIterator iterator, ref GameModel gameModel, ref EnemyModel enemy, bool includeInactive )
        {
            if ( !includeInactive && !enemy.IsActive ) return true;
            return iterator( ref gameModel, ref enemy );
        }

        /// <summary>
        /// Variant that passes the outer character and the enemy's characterModel, both by ref,
        /// into the callback, with the same skip-as-true rule for inactive enemies.
        /// </summary>
        private bool IterateEnemy( CharacterToCharactersIterator iterator, ref GameModel gameModel, ref CharacterModel character, ref EnemyModel enemy, bool includeInactive )
        {
            if ( !includeInactive && !enemy.IsActive ) return true;
            return iterator( ref gameModel, ref character, ref enemy.characterModel );
        }

        /// <summary>
        /// Shows each enemy's item model to the observer read-only, in slot order, with no active
        /// filter and no way to stop early; slots 7 to 20 are included only when hasImprovements is
        /// true.
        /// </summary>
        public void Observe( in GameModel gameModel, Items.ObservationOnItem observer )
        {
            observer( in gameModel, in enemy1.characterModel.itemModel );
            observer( in gameModel, in enemy2.characterModel.itemModel );
            observer( in gameModel, in enemy3.characterModel.itemModel );
            observer( in gameModel, in enemy4.characterModel.itemModel );
            observer( in gameModel, in enemy5.characterModel.itemModel );
            observer( in gameModel, in enemy6.characterModel.itemModel );

            if ( !GameSessionConfiguration.data.hasImprovements ) return;

            observer( in gameModel, in enemy7.characterModel.itemModel );
            observer( in gameModel, in enemy8.characterModel.itemModel );
            observer( in gameModel, in enemy9.characterModel.itemModel );
            observer( in gameModel, in enemy10.characterModel.itemModel );
            observer( in gameModel, in enemy11.characterModel.itemModel );
            observer( in gameModel, in enemy12.characterModel.itemModel );
            observer( in gameModel, in enemy13.characterModel.itemModel );
            observer( in gameModel, in enemy14.characterModel.itemModel );
            observer( in gameModel, in enemy15.characterModel.itemModel );
            observer( in gameModel, in enemy16.characterModel.itemModel );
            observer( in gameModel, in enemy17.characterModel.itemModel );
            observer( in gameModel, in enemy18.characterModel.itemModel );
            observer( in gameModel, in enemy19.characterModel.itemModel );
            observer( in gameModel, in enemy20.characterModel.itemModel );
        }
    }

    /// <summary>
    /// Value type holding twenty ItemModel slots with the same layout and access rules as Enemies:
    /// item1 to item6 are always walked, item7 to item20 only with hasImprovements, and a copy of
    /// the struct has its own slots.
    /// </summary>
    [Serializable]
    public struct Items
    {
        /// <summary>
        /// Read-only callback used by the Observe methods here and in Enemies; it returns nothing,
        /// so observing cannot end a walk.
        /// </summary>
        public delegate void ObservationOnItem( in GameModel gameModel, in ItemModel item );
        /// <summary>
        /// Walk callback: gets one item by ref and returns false to stop the walk, true to go on.
        /// </summary>
        public delegate bool ItemsIterator( ref GameModel gameModel, ref ItemModel item );
        /// <summary>
        /// Single-item action for ActOn, given the item by ref so its changes are kept.
        /// </summary>
        public delegate void ActionOnItem( ref GameModel gameModel, ref ItemModel item );

        public ItemModel item1;
        public ItemModel item2;
        public ItemModel item3;
        public ItemModel item4;
        public ItemModel item5;
        public ItemModel item6;

        /// <summary>
        /// item7 to item20 are the extra slots that the walks and Count include only when
        /// hasImprovements is true.
        /// </summary>
        public ItemModel item7;
        public ItemModel item8;
        public ItemModel item9;
        public ItemModel item10;
        public ItemModel item11;
        public ItemModel item12;
        public ItemModel item13;
        public ItemModel item14;
        public ItemModel item15;
        public ItemModel item16;
        public ItemModel item17;
        public ItemModel item18;
        public ItemModel item19;
        public ItemModel item20;

        /// <summary>
        /// 20 with hasImprovements, else 6, read anew on each access and matching the cutoff used
        /// by Iterate and Observe below.
        /// </summary>
        public static int Count
        {
            get
            {
                return GameSessionConfiguration.data.hasImprovements ? 20 : 6;
            }
        }

        /// <summary>
        /// Forward walk over item1 to item6 and then, with hasImprovements, item7 to item20; it
        /// stops at the first slot whose callback returns false and reports nothing back. Example:
        /// with hasImprovements false and all items active, a callback that always returns true
        /// runs 6 times.
        /// </summary>
        public void Iterate( ref GameModel gameModel, ItemsIterator iterator, bool includeInactive = false )
        {
            if ( !IterateItem( iterator, ref gameModel, ref item1, includeInactive ) ) return;
            if ( !IterateItem( iterator, ref gameModel, ref item2, includeInactive ) ) return;
            if ( !IterateItem( iterator, ref gameModel, ref item3, includeInactive ) ) return;
            if ( !IterateItem( iterator, ref gameModel, ref item4, includeInactive ) ) return;
            if ( !IterateItem( iterator, ref gameModel, ref item5, includeInactive ) ) return;
            if ( !IterateItem( iterator, ref gameModel, ref item6, includeInactive ) ) return;

            // Six-slot sessions end the walk here.
            if ( !GameSessionConfiguration.data.hasImprovements ) return;

            if ( !IterateItem( iterator, ref gameModel, ref item7, includeInactive ) ) return;
            if ( !IterateItem( iterator, ref gameModel, ref item8, includeInactive ) ) return;
            if ( !IterateItem( iterator, ref gameModel, ref item9, includeInactive ) ) return;
            if ( !IterateItem( iterator, ref gameModel, ref item10, includeInactive ) ) return;
            if ( !IterateItem( iterator, ref gameModel, ref item11, includeInactive ) ) return;
            if ( !IterateItem( iterator, ref gameModel, ref item12, includeInactive ) ) return;
            if ( !IterateItem( iterator, ref gameModel, ref item13, includeInactive ) ) return;
            if ( !IterateItem( iterator, ref gameModel, ref item14, includeInactive ) ) return;
            if ( !IterateItem( iterator, ref gameModel, ref item15, includeInactive ) ) return;
            if ( !IterateItem( iterator, ref gameModel, ref item16, includeInactive ) ) return;
            if ( !IterateItem( iterator, ref gameModel, ref item17, includeInactive ) ) return;
            if ( !IterateItem( iterator, ref gameModel, ref item18, includeInactive ) ) return;
            if ( !IterateItem( iterator, ref gameModel, ref item19, includeInactive ) ) return;
            if ( !IterateItem( iterator, ref gameModel, ref item20, includeInactive ) ) return;
        }

        /// <summary>
        /// Runs one action by ref on the item at a zero-based index: 0 gives item1, 19 gives
        /// item20. The whole 0 to 19 range works regardless of hasImprovements.
        /// </summary>
        public void ActOn( int itemIndex, ref GameModel game, ActionOnItem action )
        {
            switch ( itemIndex )
            {
                case 0: action( ref game, ref item1 ); break;
                case 1: action( ref game, ref item2 ); break;
                case 2: action( ref game, ref item3 ); break;
                case 3: action( ref game, ref item4 ); break;
                case 4: action( ref game, ref item5 ); break;
                case 5: action( ref game, ref item6 ); break;
                case 6: action( ref game, ref item7 ); break;
                case 7: action( ref game, ref item8 ); break;
                case 8: action( ref game, ref item9 ); break;
                case 9: action( ref game, ref item10 ); break;
                case 10: action( ref game, ref item11 ); break;
                case 11: action( ref game, ref item12 ); break;
                case 12: action( ref game, ref item13 ); break;
                case 13: action( ref game, ref item14 ); break;
                case 14: action( ref game, ref item15 ); break;
                case 15: action( ref game, ref item16 ); break;
                case 16: action( ref game, ref item17 ); break;
                case 17: action( ref game, ref item18 ); break;
                case 18: action( ref game, ref item19 ); break;
                case 19: action( ref game, ref item20 ); break;
                // An index such as 20 or -1 only produces an error log, and the action is skipped.
                default: Debug.LogError( $"Item index out of range {itemIndex}" ); break;
            }
        }

        /// <summary>
        /// Read-only counterpart of ActOn: the action sees the item at the given index through an
        /// in reference and cannot change it; active state is not checked.
        /// </summary>
        public void Observe( int itemIndex, in GameModel game, ObservationOnItem action )
        {
            switch ( itemIndex )
            {
                case 0: action( in game, in item1 ); break;
                case 1: action( in game, in item2 ); break;
                case 2: action( in game, in item3 ); break;
                case 3: action( in game, in item4 ); break;
                case 4: action( in game, in item5 ); break;
                case 5: action( in game, in item6 ); break;
                case 6: action( in game, in item7 ); break;
                case 7: action( in game, in item8 ); break;
                case 8: action( in game, in item9 ); break;
                case 9: action( in game, in item10 ); break;
                case 10: action( in game, in item11 ); break;
                case 11: action( in game, in item12 ); break;
                case 12: action( in game, in item13 ); break;
                case 13: action( in game, in item14 ); break;
                case 14: action( in game, in item15 ); break;
                case 15: action( in game, in item16 ); break;
                case 16: action( in game, in item17 ); break;
                case 17: action( in game, in item18 ); break;
                case 18: action( in game, in item19 ); break;
                case 19: action( in game, in item20 ); break;
                default: Debug.LogError( $"Item index out of range {itemIndex}" ); break;
            }
        }

        /// <summary>
        /// Public so Enemies can apply the same inactive-skip rule to the items held in its
        /// enemies. When inactive items are excluded, an inactive one yields true so the caller's
        /// walk continues; otherwise the callback's result is passed back as the signal to go on or
        /// stop.
        /// </summary>
        public static bool IterateItem( ItemsIterator iterator, ref GameModel gameModel, ref ItemModel item, bool includeInactive )
        {
            // Skipping reports true on purpose: a false here would end the caller's walk as if the
            // callback had asked to stop.
            if ( !includeInactive && !item.IsActive ) return true;
            return iterator( ref gameModel, ref item );
        }

        /// <summary>
        /// Calls the observer once per item slot, active or not, in slot order: 6 calls without
        /// hasImprovements, 20 with it.
        /// </summary>
        public void Observe( in GameModel gameModel, ObservationOnItem observer )
        {
            observer( in gameModel, in item1 );
            observer( in gameModel, in item2 );
            observer( in gameModel, in item3 );
            observer( in gameModel, in item4 );
            observer( in gameModel, in item5 );
            observer( in gameModel, in item6 );

            if ( !GameSessionConfiguration.data.hasImprovements ) return;

            observer( in gameModel, in item7 );
            observer( in gameModel, in item8 );
            observer( in gameModel, in item9 );
            observer( in gameModel, in item10 );
            observer( in gameModel, in item11 );
            observer( in gameModel, in item12 );
            observer( in gameModel, in item13 );
            observer( in gameModel, in item14 );
            observer( in gameModel, in item15 );
            observer( in gameModel, in item16 );
            observer( in gameModel, in item17 );
            observer( in gameModel, in item18 );
            observer( in gameModel, in item19 );
            observer( in gameModel, in item20 );
        }
    }
}
