/*
 * Effect that spawns a one-shot animated sprite from a content pack and places it by one of
 * several positioning strategies. On the first play, OnPlay creates a GameObject with a
 * FireAndForgetSpriteViewComponent and gives it OnUpdate as the per-frame callback, starting at
 * skipFrames so a late effect catches up. OnUpdate places the sprite relative to the reference
 * entity's view object or to the main camera. OnCancel destroys the sprite object, and the
 * component also destroys itself when the animation ends.
 */
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
	public class SpriteEffect : AViewEffect
	{
		public const float DefaultInFrontZOrder = -6.2f;
		
		public enum PositioningStrategy {
			SetOnce,
			AccompanyOnX,
			AccompanyOnXAndY,
			AccompanyScreen,
			/// <summary>
			/// With None, OnUpdate leaves the position untouched.
			/// </summary>
			None
		}
		
		private readonly int entityPack;
		private readonly int entityId;

		private int animationId;
		private bool flip;
		private Vector2 referencePositionOffset;
		private float zOrder;

		private FireAndForgetSpriteViewComponent spriteComponent;
		/// <summary>
		/// Marks that the first placement for SetOnce or AccompanyOnX has happened.
		/// </summary>
		private bool positionSetOnce;

		private int paletteLine;
		private PositioningStrategy positioningStrategy;

		protected override int FramesToBeReused => 1;

		public SpriteEffect(int entityPack, int entityId, int referenceEntityId, Vector2 referencePositionOffset, float zOrder, PositioningStrategy positioningStrategy = PositioningStrategy.SetOnce,
		                    int animationId = 0, bool flip = false, int paletteLine = 0) : base(referenceEntityId)
		{
			this.entityPack        = entityPack;
			this.entityId          = entityId;
			this.animationId       = animationId;
			this.flip              = flip;
			this.zOrder            = zOrder;
			this.referencePositionOffset = referencePositionOffset;
			this.positioningStrategy = positioningStrategy;
			this.paletteLine       = paletteLine;
		}
		
		protected override bool Equals(AViewEffect y) {
			if(!(y is SpriteEffect a)) {
				return false;
			}

			// Pack, z order and palette line are not part of the match.
			return entityId == a.entityId && animationId == a.animationId && flip == a.flip && referenceEntityId == a.referenceEntityId && referencePositionOffset.Equals(a.referencePositionOffset) && positioningStrategy == a.positioningStrategy;
		}

		protected override void OnCancel(GameObject root) {
			// Unity's == reports a destroyed component as null, so a later OnPlay creates a fresh
			// object.
			if(spriteComponent != null && spriteComponent.gameObject != null) {
				UnityEngine.Object.Destroy(spriteComponent.gameObject);
			}
		}
		
		protected void OnUpdate(GameObject gameObject) {
			switch(positioningStrategy) {
				case PositioningStrategy.SetOnce:
					if(positionSetOnce) {
						return;
					}
					positionSetOnce = true;
					SetRelativePosition(gameObject);
					
					return;
				case PositioningStrategy.AccompanyOnX:
					// After the first full placement, only x follows the entity and y keeps its
					// first value.
					if(positionSetOnce) {
						SetRelativePosition(gameObject, ignoreY: true);
						return;
					}
					positionSetOnce = true;
					SetRelativePosition(gameObject);
					return;
				case PositioningStrategy.AccompanyOnXAndY:
					SetRelativePosition(gameObject);
					return;
				case PositioningStrategy.AccompanyScreen:
					SetScreenPosition(gameObject);
					return;
			}
		}

		protected void SetRelativePosition(GameObject gameObject, bool ignoreY = false) {
			var referenceObject = GameSessionBehavior.Instance?.GetViewObject(referenceEntityId);
			
			// When the reference view object is gone, the sprite is destroyed.
			if(referenceObject == null) {
				OnCancel(null);
				return;
			}
			
			var targetPosition = default(Vector3);
			// Offsets are in pixels at 0.01 units each, so (10, -5) becomes (0.1, -0.05).
			targetPosition.x   = referencePositionOffset.x * 0.01f;
			targetPosition.y   = referencePositionOffset.y * 0.01f;
			
			targetPosition += referenceObject.transform.position;
			if(ignoreY) {
				targetPosition.y = gameObject.transform.position.y;
			}
			targetPosition.z = zOrder;
			gameObject.transform.position = targetPosition;
		}
		
		protected void SetScreenPosition(GameObject gameObject) {
			var targetPosition = default(Vector3);
			targetPosition.x   = referencePositionOffset.x * 0.01f;
			targetPosition.y   = referencePositionOffset.y * 0.01f;
			// Origin is the bottom-left of a ScreenWidth × 224 pixel area centred on the main
			// camera; GoEffect's (ScreenWidth - 64, 141) lands 64 pixels from the right edge and
			// 141 above the bottom.
			targetPosition += Camera.main.transform.position - new Vector3(GameModel.ScreenWidth, 224) * 0.5f * 0.01f;
			targetPosition.z = zOrder;
			gameObject.transform.position = targetPosition;
		}

		protected override void OnPlay(GameObject root, int skipFrames = 0) {
			AEntityData entityData = ContentPacks.Get(entityPack)?.GetEntity(entityId);

			// Cancel stops any pending play and destroys any existing sprite.
			if(entityData == null) {
				Cancel();
				return;
			}

			// An existing object is reused; Setup then rebuilds the SpriteView only if the entity
			// changed.
			if(spriteComponent == null) {
				var gameObject  = new GameObject(entityData.Name);
				spriteComponent = gameObject.AddComponent<FireAndForgetSpriteViewComponent>();
			}

			// skipFrames becomes the starting animation frame.
			spriteComponent.Setup(entityPack, entityId, OnUpdate, animationId, skipFrames, flip, paletteLine);
		}
	}
}
