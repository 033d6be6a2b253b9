using System;
using Sor2NewEra.Netplay;
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    /// <summary>
    /// Class to be bound to a GameObject to get drawn on the EntitiesMap tilemap
    /// </summary>
    public class SubItemAutoView : AAutoSpriteView
    {
        public Vector3 lastRealPosition = default;

        /// <remarks>This values don't have anything related to gameplay. Is just how it looks better..</remarks>
        private static Vector3 GlobalSpritesOffset => GameSessionConfiguration.data.hasWideScreen
            ? new Vector2(2f, -1f)
            : new Vector2(3f, 0f);

        public IntVector2Model InterpolatedWeaponOffset { get; private set; }

        public AnimationFrameWeaponData InterpolatedWeaponData { get; private set; }

        public bool InterpolatedFacingRight { get; private set; }

        public int FramesDisplaidInThePast { get; private set; }

        private bool IsHoldingItem(in ItemModel item) =>
            item.status4.HasFlag(ObjectStatus4.b0_HasWeapon)
            && item.subItemModel.objectIndex < GameModel.ItemsIndex
            && item.heldItemId < GameModel.ItemsIndex;

        /// <summary>
        /// Clears the weapon data before observing so that a stale offset is never drawn for a
        /// sub-item that stopped holding a weapon this frame.
        /// </summary>
        private void UpdateInterpolatedHeldData(in GameModel game, in SubItemModel subItem)
        {
            InterpolatedWeaponData = null;

            if (subItem.objectIndex < GameModel.SubItemsIndex) //Just in case any subitem has no parent. Draw it anyway.
            {
                game.ObserveItem(
                    subItem.objectIndex,
                    (in GameModel game, in ItemModel item) =>
                    {
                        if (IsHoldingItem(item))
                        {
                            (IntVector2Model localPosition, AnimationFrameWeaponData frameData)
                                = GameController.GetWeaponOffset_11060(item);
                            // Takes away the parent's vertical velocity, so the weapon stays
                            // attached to the hand while the holder is moving up or down.
                            localPosition.y -= item.velocity3.y;
                            InterpolatedWeaponOffset = localPosition;
                            InterpolatedWeaponData = frameData;
                            InterpolatedFacingRight = item.subItemModel.IsFacingRight;
                        }
                    }
                );
            }
        }

        /// <summary>
        /// Update the entity drawing parameters based on the current data model.
        /// </summary>
        /// <param name="subItem">The entity`s model to be used as data source</param>
        /// <returns>True if the entity is still active. False otherwise.</returns>
        internal bool UpdateView(
            in SubItemModel subItem,
            int zPosition = int.MaxValue,
            float smoothing = 0.5f,
            bool skipInterpolation = false,
            SubItems.ObservationOnSubItem extraAction = null
        )
        {
            bool result = false;

            ActOnInterpolatedItem(
                subItem,
                (in GameModel game, in SubItemModel subItem) =>
                {
                    // An inactive or missing view returns false and skips the rest, so no sprite,
                    // depth or weapon data is touched for it.
                    if (!HandleViewExhistance(subItem.IsActive, subItem.pack, subItem.entityType))
                    {
                        result = false;
                        return;
                    }

                    // A nonzero customZOrder always wins; otherwise int.MaxValue acts as "not
                    // given" and depth falls back to the screen Y.
                    if (subItem.customZOrder != 0)
                    {
                        zPosition = subItem.customZOrder;
                    }
                    else if (zPosition == int.MaxValue)
                    {
                        zPosition = subItem.screenPosition.y;
                    }

                    UpdateViewObject(subItem, zPosition, smoothing);

                    UpdateInterpolatedHeldData(game, subItem);

                    extraAction?.Invoke(game, subItem);

                    result = true;
                },
                skipInterpolation
            );

            return result;
        }

        /// <summary>
        /// Runs the action on the sub-item with the session's game state. Views draw the present
        /// state, interpolation only smoothing the way there (UpdatePosition, SpriteView), so no
        /// frame is displayed in the past whether or not it is skipped.
        /// </summary>
        private void ActOnInterpolatedItem(in SubItemModel subItem, SubItems.ObservationOnSubItem action, bool skipInterpolation)
        {
            FramesDisplaidInThePast = 0;
            // The select screen's previews have no session: they are drawn with an empty game state.
            if (GameSessionBehavior.Instance == null)
                action(default, subItem);
            else
                action(GameSessionBehavior.Instance.GameStateReadonly, subItem);
        }

        /// <summary>
        /// Update the valuable information of the entity to draw, like frame, flip, position, etc...
        /// </summary>
        /// <param name="subItem">The entity`s model to be used as data source</param>
        protected void UpdateViewObject(in SubItemModel subItem, int zPosition, float smoothing)
        {
            // Animation ids come in pairs, so dividing by two gives the sprite animation; -1 tells
            // UpdateSprite to clear the sprite.
            int animationId = subItem.ignoreRendering ? -1 : subItem.currentAnimationId / 2;
            UpdateSprite(animationId, subItem.currentAnimationFrameProgress, !subItem.IsFacingRight, subItem.paletteLine);
            UpdatePosition(subItem, zPosition, smoothing);
        }

        protected void UpdatePosition(in SubItemModel subItem, int zPosition, float smoothing)
        {
            IntVector2Model dataPosition = subItem.screenPosition;
            const int maxPosModelY = 0xDD0000;
            // Inverts Y against the top of the model range, because model Y grows downward and
            // Unity Y grows upward.
            dataPosition.y = maxPosModelY - dataPosition.y;
            int subItemId = subItem.objectIndex;

            float zOverOverTen;
            if (subItemId < GameModel.ItemsIndex)
            {
                // Items are ordered after the other entries in the fractional depth term, so
                // indices below ItemsIndex are shifted by Items.Count. The fraction stays under
                // one tenth of a depth unit.
                zOverOverTen = (float)(Items.Count + subItemId) / GameModel.SubItemsIndex;
            }
            else
            {
                zOverOverTen = (float)(subItemId - GameModel.ItemsIndex) / GameModel.SubItemsIndex;
            }

            float overzInitial = maxPosModelY - zPosition; 

            Vector3 position = new Vector3(dataPosition.x, dataPosition.y, overzInitial);
            // Converts fixed-point model units to pixels. For example, 0x10000 becomes 1.
            position /= 65536;

            if (!GameSessionConfiguration.data.hasImprovements)
            {
                // Truncates to whole pixels so the look matches the unimproved mode.
                position.x = (int) position.x;
                position.y = (int) position.y;
            }

            position += GlobalSpritesOffset * (subItem.IsFacingRight ? -1 : 1);

            // Truncates depth to whole units before adding the tie-breaker, so entities at the
            // same Y differ only by their index fraction.
            position.z = (int)position.z;
            position.z +=  zOverOverTen / 10f;

            // Converts pixels to Unity units at 100 pixels per unit.
            position *= 0.01f;

            bool wouldCauseAPosition = position != lastRealPosition;
            lastRealPosition = position;

            if (
                (
                    GameSessionConfiguration.data.hasImprovements
                    || (NetplayBehaviour.Instance != null && NetplayBehaviour.Instance.IsConnected)
                )
                && !subItem.hasJustTeleported
                && wouldCauseAPosition
                && smoothing != 0
                && Vector2.Distance(ViewObject.transform.localPosition, position) < 1
            ) //To prevent sprite quickly moving from a far position.
            {
                // The lerp is done in 2D, so the exact depth is saved and put back afterwards.
                // Otherwise the draw order would drift toward the old Z.
                overzInitial = position.z;
                position = Vector2.Lerp(
                    ViewObject.transform.localPosition,
                    position,
                    smoothing * ViewConstants.FrameFraction
                );
                position.z = overzInitial;
            }

            ViewObject.transform.localPosition = position;
        }
    }
}
