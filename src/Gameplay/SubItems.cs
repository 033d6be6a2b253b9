/*
 * Holds forty sub-item slots as separate value fields of a serializable struct and gives loop-like
 * and index-based access to them without an array. The session flag
 * GameSessionConfiguration.data.hasImprovements decides whether the walks cover the first 12 slots
 * or all 40, and Count reports the same bound. Iterate and IterateReverse pass each slot by
 * reference to a callback, which can change the slot and can stop the walk by returning false;
 * inactive slots are skipped unless asked for. ActOn and Observe take a zero-based index to reach
 * one slot, while the whole-set Observe gives read-only access to every slot in range, active or
 * not.
 */
using System;
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    /// <summary>
    /// Because this is a struct, the forty slots live inline. Assigning a SubItems value copies
    /// every slot, and changes made through the ref callbacks land only in the instance the method
    /// was called on, so calling these methods on a temporary copy loses the changes.
    /// </summary>
    [Serializable]
    public struct SubItems
    {
        /// <summary>
        /// Recomputed from the session flag on every read, so it follows any change to the flag. It
        /// gives 12 when hasImprovements is false and 40 when true, matching the slots that
        /// Iterate, IterateReverse and the whole-set Observe visit.
        /// </summary>
        public static int Count => (GameSessionConfiguration.data.hasImprovements) ? 40 : 12;

        /// <summary>
        /// Slot fields are numbered from 1, while ActOn and Observe take zero-based indices, so
        /// index 0 reaches subItem1 and index 39 reaches subItem40. Slots 13 to 40 stay in the
        /// struct even when the session flag is off; the walks just leave them out.
        /// </summary>
        public SubItemModel subItem1;
        public SubItemModel subItem2;
        public SubItemModel subItem3;
        public SubItemModel subItem4;
        public SubItemModel subItem5;
        public SubItemModel subItem6;
        public SubItemModel subItem7;
        public SubItemModel subItem8;
        public SubItemModel subItem9;
        public SubItemModel subItem10;
        public SubItemModel subItem11;
        public SubItemModel subItem12;
        public SubItemModel subItem13;
        public SubItemModel subItem14;
        public SubItemModel subItem15;
        public SubItemModel subItem16;
        public SubItemModel subItem17;
        public SubItemModel subItem18;
        public SubItemModel subItem19;
        public SubItemModel subItem20;
        public SubItemModel subItem21;
        public SubItemModel subItem22;
        public SubItemModel subItem23;
        public SubItemModel subItem24;
        public SubItemModel subItem25;
        public SubItemModel subItem26;
        public SubItemModel subItem27;
        public SubItemModel subItem28;
        public SubItemModel subItem29;
        public SubItemModel subItem30;
        public SubItemModel subItem31;
        public SubItemModel subItem32;
        public SubItemModel subItem33;
        public SubItemModel subItem34;
        public SubItemModel subItem35;
        public SubItemModel subItem36;
        public SubItemModel subItem37;
        public SubItemModel subItem38;
        public SubItemModel subItem39;
        public SubItemModel subItem40;

        /// <summary>
        /// Callback for Iterate and IterateReverse. It may modify the slot in place through the
        /// reference, and its return value decides whether the walk goes on (true) or stops at once
        /// (false).
        /// </summary>
        public delegate bool SubItemsIterator(ref SubItemModel subItem);
        /// <summary>
        /// Callback for ActOn, which receives both the game model and the chosen slot by reference
        /// so it can change either.
        /// </summary>
        public delegate void ActionOnSubItem(ref GameModel gameModel, ref SubItemModel subItem);
        /// <summary>
        /// Read-only callback for both Observe overloads: the in parameters pass the game model and
        /// slot by reference but do not let the callback assign to them.
        /// </summary>
        public delegate void ObservationOnSubItem(in GameModel gameModel, in SubItemModel subItem);

        /// <summary>
        /// Walks the slots from subItem1 upward and hands each qualifying slot to the iterator.
        /// With includeInactive false, a slot whose IsActive is false is passed over without
        /// calling the iterator, and that does not end the walk. If the iterator returns false on,
        /// say, the third slot it is given, every later slot is left unvisited.
        /// </summary>
        public void Iterate(SubItemsIterator iterator, bool includeInactive = false)
        {
            // Each step returns as soon as IterateSubItem reports false, which happens only when
            // the iterator itself returned false.
            if (!IterateSubItem(iterator, ref subItem1, includeInactive)) return;
            if (!IterateSubItem(iterator, ref subItem2, includeInactive)) return;
            if (!IterateSubItem(iterator, ref subItem3, includeInactive)) return;
            if (!IterateSubItem(iterator, ref subItem4, includeInactive)) return;
            if (!IterateSubItem(iterator, ref subItem5, includeInactive)) return;
            if (!IterateSubItem(iterator, ref subItem6, includeInactive)) return;
            if (!IterateSubItem(iterator, ref subItem7, includeInactive)) return;
            if (!IterateSubItem(iterator, ref subItem8, includeInactive)) return;
            if (!IterateSubItem(iterator, ref subItem9, includeInactive)) return;
            if (!IterateSubItem(iterator, ref subItem10, includeInactive)) return;
            if (!IterateSubItem(iterator, ref subItem11, includeInactive)) return;
            if (!IterateSubItem(iterator, ref subItem12, includeInactive)) return;
            // Slots 13 to 40 are reached only when the session flag is on. With the flag off, the
            // walk ends after subItem12, matching a Count of 12.
            if (!GameSessionConfiguration.data.hasImprovements) return;
            if (!IterateSubItem(iterator, ref subItem13, includeInactive)) return;
            if (!IterateSubItem(iterator, ref subItem14, includeInactive)) return;
            if (!IterateSubItem(iterator, ref subItem15, includeInactive)) return;
            if (!IterateSubItem(iterator, ref subItem16, includeInactive)) return;
            if (!IterateSubItem(iterator, ref subItem17, includeInactive)) return;
            if (!IterateSubItem(iterator, ref subItem18, includeInactive)) return;
            if (!IterateSubItem(iterator, ref subItem19, includeInactive)) return;
            if (!IterateSubItem(iterator, ref subItem20, includeInactive)) return;
            if (!IterateSubItem(iterator, ref subItem21, includeInactive)) return;
            if (!IterateSubItem(iterator, ref subItem22, includeInactive)) return;
            if (!IterateSubItem(iterator, ref subItem23, includeInactive)) return;
            if (!IterateSubItem(iterator, ref subItem24, includeInactive)) return;
            if (!IterateSubItem(iterator, ref subItem25, includeInactive)) return;
            if (!IterateSubItem(iterator, ref subItem26, includeInactive)) return;
            if (!IterateSubItem(iterator, ref subItem27, includeInactive)) return;
            if (!IterateSubItem(iterator, ref subItem28, includeInactive)) return;
            if (!IterateSubItem(iterator, ref subItem29, includeInactive)) return;
            if (!IterateSubItem(iterator, ref subItem30, includeInactive)) return;
            if (!IterateSubItem(iterator, ref subItem31, includeInactive)) return;
            if (!IterateSubItem(iterator, ref subItem32, includeInactive)) return;
            if (!IterateSubItem(iterator, ref subItem33, includeInactive)) return;
            if (!IterateSubItem(iterator, ref subItem34, includeInactive)) return;
            if (!IterateSubItem(iterator, ref subItem35, includeInactive)) return;
            if (!IterateSubItem(iterator, ref subItem36, includeInactive)) return;
            if (!IterateSubItem(iterator, ref subItem37, includeInactive)) return;
            if (!IterateSubItem(iterator, ref subItem38, includeInactive)) return;
            if (!IterateSubItem(iterator, ref subItem39, includeInactive)) return;
            // This is the last slot, so nothing follows and its continue-or-stop result is not
            // needed.
            IterateSubItem(iterator, ref subItem40, includeInactive);
        }

        /// <summary>
        /// Mirror of Iterate that starts at the highest slot in range and moves down to subItem1.
        /// It skips inactive slots in the same way and stops early in the same way when the
        /// iterator returns false.
        /// </summary>
        public void IterateReverse(SubItemsIterator iterator, bool includeInactive = false)
        {
            // The flag is checked up front here rather than midway, because the extended slots 40
            // down to 13 must come first. With the flag off, the walk starts at subItem12.
            if (GameSessionConfiguration.data.hasImprovements)
            {
                if (!IterateSubItem(iterator, ref subItem40, includeInactive)) return;
                if (!IterateSubItem(iterator, ref subItem39, includeInactive)) return;
                if (!IterateSubItem(iterator, ref subItem38, includeInactive)) return;
                if (!IterateSubItem(iterator, ref subItem37, includeInactive)) return;
                if (!IterateSubItem(iterator, ref subItem36, includeInactive)) return;
                if (!IterateSubItem(iterator, ref subItem35, includeInactive)) return;
                if (!IterateSubItem(iterator, ref subItem34, includeInactive)) return;
                if (!IterateSubItem(iterator, ref subItem33, includeInactive)) return;
                if (!IterateSubItem(iterator, ref subItem32, includeInactive)) return;
                if (!IterateSubItem(iterator, ref subItem31, includeInactive)) return;
                if (!IterateSubItem(iterator, ref subItem30, includeInactive)) return;
                if (!IterateSubItem(iterator, ref subItem29, includeInactive)) return;
                if (!IterateSubItem(iterator, ref subItem28, includeInactive)) return;
                if (!IterateSubItem(iterator, ref subItem27, includeInactive)) return;
                if (!IterateSubItem(iterator, ref subItem26, includeInactive)) return;
                if (!IterateSubItem(iterator, ref subItem25, includeInactive)) return;
                if (!IterateSubItem(iterator, ref subItem24, includeInactive)) return;
                if (!IterateSubItem(iterator, ref subItem23, includeInactive)) return;
                if (!IterateSubItem(iterator, ref subItem22, includeInactive)) return;
                if (!IterateSubItem(iterator, ref subItem21, includeInactive)) return;
                if (!IterateSubItem(iterator, ref subItem20, includeInactive)) return;
                if (!IterateSubItem(iterator, ref subItem19, includeInactive)) return;
                if (!IterateSubItem(iterator, ref subItem18, includeInactive)) return;
                if (!IterateSubItem(iterator, ref subItem17, includeInactive)) return;
                if (!IterateSubItem(iterator, ref subItem16, includeInactive)) return;
                if (!IterateSubItem(iterator, ref subItem15, includeInactive)) return;
                if (!IterateSubItem(iterator, ref subItem14, includeInactive)) return;
                if (!IterateSubItem(iterator, ref subItem13, includeInactive)) return;
            }
            // Reached either with the flag off or after every extended slot has answered continue.
            // A false result inside the block above returns from the whole method, so in that case
            // the base slots are not visited.
            if (!IterateSubItem(iterator, ref subItem12, includeInactive)) return;
            if (!IterateSubItem(iterator, ref subItem11, includeInactive)) return;
            if (!IterateSubItem(iterator, ref subItem10, includeInactive)) return;
            if (!IterateSubItem(iterator, ref subItem9, includeInactive)) return;
            if (!IterateSubItem(iterator, ref subItem8, includeInactive)) return;
            if (!IterateSubItem(iterator, ref subItem7, includeInactive)) return;
            if (!IterateSubItem(iterator, ref subItem6, includeInactive)) return;
            if (!IterateSubItem(iterator, ref subItem5, includeInactive)) return;
            if (!IterateSubItem(iterator, ref subItem4, includeInactive)) return;
            if (!IterateSubItem(iterator, ref subItem3, includeInactive)) return;
            if (!IterateSubItem(iterator, ref subItem2, includeInactive)) return;
            IterateSubItem(iterator, ref subItem1, includeInactive);
        }

        /// <summary>
        /// Runs the action on one slot chosen by zero-based index, passing the game model and slot
        /// by reference so both can be changed in place. The index is mapped only by this switch
        /// and does not consult the session flag or Count. For example, index 20 reaches subItem21
        /// even when hasImprovements is off.
        /// </summary>
        public void ActOn(int subItemIndex, ref GameModel game, ActionOnSubItem action)
        {
            switch (subItemIndex)
            {
                case 0: action(ref game, ref subItem1); break;
                case 1: action(ref game, ref subItem2); break;
                case 2: action(ref game, ref subItem3); break;
                case 3: action(ref game, ref subItem4); break;
                case 4: action(ref game, ref subItem5); break;
                case 5: action(ref game, ref subItem6); break;
                case 6: action(ref game, ref subItem7); break;
                case 7: action(ref game, ref subItem8); break;
                case 8: action(ref game, ref subItem9); break;
                case 9: action(ref game, ref subItem10); break;
                case 10: action(ref game, ref subItem11); break;
                case 11: action(ref game, ref subItem12); break;
                case 12: action(ref game, ref subItem13); break;
                case 13: action(ref game, ref subItem14); break;
                case 14: action(ref game, ref subItem15); break;
                case 15: action(ref game, ref subItem16); break;
                case 16: action(ref game, ref subItem17); break;
                case 17: action(ref game, ref subItem18); break;
                case 18: action(ref game, ref subItem19); break;
                case 19: action(ref game, ref subItem20); break;
                case 20: action(ref game, ref subItem21); break;
                case 21: action(ref game, ref subItem22); break;
                case 22: action(ref game, ref subItem23); break;
                case 23: action(ref game, ref subItem24); break;
                case 24: action(ref game, ref subItem25); break;
                case 25: action(ref game, ref subItem26); break;
                case 26: action(ref game, ref subItem27); break;
                case 27: action(ref game, ref subItem28); break;
                case 28: action(ref game, ref subItem29); break;
                case 29: action(ref game, ref subItem30); break;
                case 30: action(ref game, ref subItem31); break;
                case 31: action(ref game, ref subItem32); break;
                case 32: action(ref game, ref subItem33); break;
                case 33: action(ref game, ref subItem34); break;
                case 34: action(ref game, ref subItem35); break;
                case 35: action(ref game, ref subItem36); break;
                case 36: action(ref game, ref subItem37); break;
                case 37: action(ref game, ref subItem38); break;
                case 38: action(ref game, ref subItem39); break;
                case 39: action(ref game, ref subItem40); break;
                // An index below 0 or above 39 does not throw. An error is logged and the action
                // is not called, so the caller gets no sign of the bad index beyond the log.
                default: Debug.LogError($"SubItem index out of range {subItemIndex}"); break;
            }
        }

        /// <summary>
        /// Read-only counterpart of ActOn, with the same zero-based mapping and the same logging on
        /// a bad index. The slot and game model reach the callback as in arguments, so it cannot
        /// assign to them.
        /// </summary>
        public void Observe(int subItemIndex, in GameModel game, ObservationOnSubItem action)
        {
            switch (subItemIndex)
            {
                case 0: action(in game, in subItem1); break;
                case 1: action(in game, in subItem2); break;
                case 2: action(in game, in subItem3); break;
                case 3: action(in game, in subItem4); break;
                case 4: action(in game, in subItem5); break;
                case 5: action(in game, in subItem6); break;
                case 6: action(in game, in subItem7); break;
                case 7: action(in game, in subItem8); break;
                case 8: action(in game, in subItem9); break;
                case 9: action(in game, in subItem10); break;
                case 10: action(in game, in subItem11); break;
                case 11: action(in game, in subItem12); break;
                case 12: action(in game, in subItem13); break;
                case 13: action(in game, in subItem14); break;
                case 14: action(in game, in subItem15); break;
                case 15: action(in game, in subItem16); break;
                case 16: action(in game, in subItem17); break;
                case 17: action(in game, in subItem18); break;
                case 18: action(in game, in subItem19); break;
                case 19: action(in game, in subItem20); break;
                case 20: action(in game, in subItem21); break;
                case 21: action(in game, in subItem22); break;
                case 22: action(in game, in subItem23); break;
                case 23: action(in game, in subItem24); break;
                case 24: action(in game, in subItem25); break;
                case 25: action(in game, in subItem26); break;
                case 26: action(in game, in subItem27); break;
                case 27: action(in game, in subItem28); break;
                case 28: action(in game, in subItem29); break;
                case 29: action(in game, in subItem30); break;
                case 30: action(in game, in subItem31); break;
                case 31: action(in game, in subItem32); break;
                case 32: action(in game, in subItem33); break;
                case 33: action(in game, in subItem34); break;
                case 34: action(in game, in subItem35); break;
                case 35: action(in game, in subItem36); break;
                case 36: action(in game, in subItem37); break;
                case 37: action(in game, in subItem38); break;
                case 38: action(in game, in subItem39); break;
                case 39: action(in game, in subItem40); break;
                default: Debug.LogError($"SubItem index out of range {subItemIndex}"); break;
            }
        }

        /// <summary>
        /// Shared step of both walks. It returns the iterator's answer when the slot is visited and
        /// true when the slot is skipped, so a skipped inactive slot never stops the walk.
        /// </summary>
        private bool IterateSubItem(SubItemsIterator iterator, ref SubItemModel subItem, bool includeInactive)
        {
            // The double negation reduces to includeInactive || subItem.IsActive, so the iterator
            // runs when inactive slots were asked for or the slot is active. For example, with
            // includeInactive false and an inactive slot, the condition is false and the method
            // falls through to return true.
            if (!(!includeInactive && !subItem.IsActive)) return iterator(ref subItem);
            return true;
        }

        /// <summary>
        /// Whole-set read-only pass that differs from Iterate: it calls the observer for every slot
        /// in range in ascending order, active or not, and cannot stop early because the observer
        /// returns nothing. With the flag off it calls the observer 12 times; with it on, 40 times.
        /// </summary>
        public void Observe(in GameModel gameModel, ObservationOnSubItem observer)
        {
            observer(in gameModel, in subItem1);
            observer(in gameModel, in subItem2);
            observer(in gameModel, in subItem3);
            observer(in gameModel, in subItem4);
            observer(in gameModel, in subItem5);
            observer(in gameModel, in subItem6);
            observer(in gameModel, in subItem7);
            observer(in gameModel, in subItem8);
            observer(in gameModel, in subItem9);
            observer(in gameModel, in subItem10);
            observer(in gameModel, in subItem11);
            observer(in gameModel, in subItem12);
            // Same cut-off as in Iterate: the session flag is read only after the first 12 calls,
            // so the observer sees the base slots in either mode.
            if (!GameSessionConfiguration.data.hasImprovements) return;
            observer(in gameModel, in subItem13);
            observer(in gameModel, in subItem14);
            observer(in gameModel, in subItem15);
            observer(in gameModel, in subItem16);
            observer(in gameModel, in subItem17);
            observer(in gameModel, in subItem18);
            observer(in gameModel, in subItem19);
            observer(in gameModel, in subItem20);
            observer(in gameModel, in subItem21);
            observer(in gameModel, in subItem22);
            observer(in gameModel, in subItem23);
            observer(in gameModel, in subItem24);
            observer(in gameModel, in subItem25);
            observer(in gameModel, in subItem26);
            observer(in gameModel, in subItem27);
            observer(in gameModel, in subItem28);
            observer(in gameModel, in subItem29);
            observer(in gameModel, in subItem30);
            observer(in gameModel, in subItem31);
            observer(in gameModel, in subItem32);
            observer(in gameModel, in subItem33);
            observer(in gameModel, in subItem34);
            observer(in gameModel, in subItem35);
            observer(in gameModel, in subItem36);
            observer(in gameModel, in subItem37);
            observer(in gameModel, in subItem38);
            observer(in gameModel, in subItem39);
            observer(in gameModel, in subItem40);
        }
    }
}
