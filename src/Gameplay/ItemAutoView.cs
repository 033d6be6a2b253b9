/*
 * Draws an item. A held weapon follows its holder's interpolated position, weapon offset and
 * facing. A free item goes through the base UpdateView, and for objects below ItemsIndex a
 * callback chain through ObserveDummy and ObserveItem adds a shadow and tint flashes. The charge
 * flash wins over the invincibility flash, and both write the "_AddedColor" material property.
 */
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
	public class ItemAutoView : SubItemAutoView
	{
		private static readonly Color InvincibilityColor = Color.white * 0.2f;
		private static readonly Color ChargeColor = Color.white;
		private const           float InvincibilityBlinkFrequency = 0.1f;
		private const           float ChargeBlinkTime             = 0.2f;
		
		private SpriteView shadowSpriteView;
		private GameObject shadowObject;

		private float invincibilityProgress;
		private float chargeBlinkProgress;

		/// <summary>
		/// Does nothing unless hasImprovements is set; otherwise it restarts the charge fade at
		/// full strength.
		/// </summary>
		public void ApplyChargeEffect() {
			if(!GameSessionConfiguration.data.hasImprovements) {
				return;
			}

			chargeBlinkProgress = 1;
		}
		
		/// <summary>
		/// An item counts as held when the weapon flag in status4 is set, this object's index is at
		/// or above ItemsIndex, and the holder's id is below ItemsIndex.
		/// </summary>
		private bool IsHeldItem(in ItemModel item) {
			return item.status4.HasFlag(ObjectStatus4.b0_HasWeapon) && item.subItemModel.objectIndex >= GameModel.ItemsIndex && item.heldItemId < GameModel.ItemsIndex;
		}
		
		internal void UpdateView(in GameModel game, in ItemModel item) {
			if(IsHeldItem(in item)) {
				if(!HandleViewExhistance(item.subItemModel.IsActive, item.subItemModel.pack, item.subItemModel.entityType)) {
					return;
				}
				var holder       = GameSessionBehavior.Instance.GetView(item.heldItemId);
				var holderPos    = GameSessionBehavior.Instance.GetInterpolatedPosition(item.heldItemId);
				var weaponOffset = holder.InterpolatedWeaponOffset;
				var weaponAnim   = holder.InterpolatedWeaponData;

				// With no weapon animation, the sprite is cleared with animation -1. The exception
				// is a holder whose entity type is 6: then control falls through to the free-item
				// path below.
				if(weaponAnim == null) {
					bool holderIsJack = false;
					game.ObserveSubItem(item.heldItemId, (in GameModel game, in SubItemModel subItem) => { holderIsJack = subItem.entityType == 6; });
					if(!holderIsJack) {
						UpdateSprite(-1, 0, false, -1);
						return;
					}
				}
				else {
					// Depth starts at the holder's z and moves 0.00001 one way or the other
					// depending on showBehind, so the weapon sits just to one side of the holder
					// in depth.
					float behindItems = holderPos.z;
					behindItems += ((weaponAnim.showBehind ? 1 : -1) * 0.00001f);
					UpdateSprite((int)weaponAnim.direction, 0, !holder.InterpolatedFacingRight, item.subItemModel.paletteLine);
				
					// The offset is divided by 65536 and then scaled by 0.01, so 655360 gives 0.1
					// world units.
					holderPos.x += weaponOffset.x / 65536 * 0.01f;
					holderPos.y -= weaponOffset.y / 65536 * 0.01f;

					ViewObject.transform.localPosition = new Vector3(holderPos.x, holderPos.y, behindItems);
					return;
				}
			}

			var shouldObservateDummy = item.subItemModel.objectIndex < GameModel.ItemsIndex;
			var resultWasUpdate = UpdateView(in item.subItemModel, item.position.y, 0.5f, false, shouldObservateDummy ? ObserveDummy : null);

			// The shadow is hidden whenever the base update reports false or the dummy callback
			// was not used.
			if(shadowObject != null) {
				if(!resultWasUpdate || !shouldObservateDummy) {
					shadowObject.SetActive(false);
				}
			}
		}

		private void ObserveDummy(in GameModel game, in SubItemModel subItem) {
			game.ObserveItem(subItem.objectIndex, ObserveItem);
		}

		private void ObserveItem(in GameModel game, in ItemModel item) {
			UpdateShadow(in item);
			if(!TryUpdateChargeFlash(in item)) {
				UpdateInvincibilityFlash(in game, in item);
			}

			if(item.status1.HasFlag(ObjectStatus1.b4_IsBeingGrabbed)) {
				// A grabbed item is pushed 0.0006 further along z after the base update has placed
				// it.
				ViewObject.transform.localPosition += new Vector3(0, 0, 0.0006f);
			}
		}

		private void UpdateShadow(in ItemModel item) {
			// No shadow object is created until the item first has nonzero vertical velocity.
			// After that the object is kept and only switched on or off.
			if(item.velocity3.y == 0 && shadowObject == null) {
				return;
			}

			SetupShadow();
            
			shadowObject.SetActive(!item.subItemModel.ignoreRendering && item.velocity3.y != 0  && item.subItemModel.customZOrder == 0);
			if(item.velocity3.y == 0) {
				return;
			}
			
			Vector3 position = ViewObject.transform.position;
			// Only y and z are recomputed; x stays with the view. Worked example: a position.y of
			// 100 << 16 gives 100, 0xdd minus that gives 121, and multiplying by 0.01 gives 1.21.
			position.y = item.position.y >> 16;
			position.y = 0xdd - position.y;
			position.y *= 0.01f;
			position.z = 9.889999f;
			shadowObject.transform.position = position;
		}

		private void SetupShadow() {
			if(shadowObject != null) {
				return;
			}

			shadowObject = new GameObject("Shadow");
			shadowSpriteView = new SpriteView(ContentPacks.OriginalPackHash, 80, shadowObject);
			
			shadowSpriteView.UpdateSprite(0, 0, false, 0);
			// The shadow is parented to the item view with zero local offset and starts inactive;
			// UpdateShadow decides when it is shown.
			shadowObject.transform.parent = ViewObject.transform;
			shadowObject.transform.localPosition = Vector3.zero;
			shadowObject.SetActive(false);
		}

		private void UpdateInvincibilityFlash(in GameModel game, in ItemModel item) {
			if(!GameSessionConfiguration.data.hasImprovements || !GameSessionConfiguration.visualEnhancements.HasFlag(GameSessionConfiguration.VisualEnhancements.RecoveryBlink)) {
				return;
			}
			
			if(item.invincibilityTimer > 0 && game.sceneState == SceneState.InGame) {
				// 1 minus sin squared equals cos squared, so the tint starts at full
				// InvincibilityColor and pulses once per π of progress. Progress grows by 10 per
				// second, so that is about one pulse every 0.31 seconds.
				var colorPercentage = Mathf.Sin(invincibilityProgress);
				colorPercentage = 1.0f - (colorPercentage * colorPercentage);
				
				Renderer.material.SetColor("_AddedColor", InvincibilityColor * colorPercentage);
				invincibilityProgress += Time.deltaTime / InvincibilityBlinkFrequency;
				
			}
			else {
				// Outside invincibility or gameplay, the tint is cleared and the phase reset, so
				// the next blink starts at full color.
				Renderer.material.SetColor("_AddedColor", Color.black);
				invincibilityProgress = 0;
			}
		}

		private bool TryUpdateChargeFlash(in ItemModel item) {
			if(!GameSessionConfiguration.data.hasImprovements || !GameSessionConfiguration.visualEnhancements.HasFlag(GameSessionConfiguration.VisualEnhancements.ChargeBlink)) {
				return false;
			}

			// At or below zero the tint is cleared, and returning false lets the invincibility
			// flash run instead.
			if(chargeBlinkProgress <= 0) {
				Renderer.material.SetColor("_AddedColor", Color.black);
				return false;
			}
			Renderer.material.SetColor("_AddedColor", ChargeColor * chargeBlinkProgress);
			
			// Starting from 1, progress drops by deltaTime/0.2 each frame, so the white tint fades
			// out over about 0.2 seconds.
			chargeBlinkProgress -= Time.deltaTime / ChargeBlinkTime;
			return true;
		}
	}
}
