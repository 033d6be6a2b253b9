/*
 * Keeps one GameObject with a SpriteView in step with a model entity. HandleViewExhistance
 * creates, recreates or destroys that object from the active flag and the pack and entity ids, and
 * UpdateSprite then passes animation frames to the SpriteView. Subclasses must get true from
 * HandleViewExhistance before they call UpdateSprite, because spriteView is null otherwise.
 */
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
	public abstract class AAutoSpriteView
	{
		private SpriteView spriteView;
		
		private GameObject viewObject;
		public GameObject ViewObject => viewObject;
		public SpriteRenderer Renderer => spriteView.Renderer;
		
		/// <summary>
		/// Returns false and destroys the view when the entity is inactive or either id is -1. If
		/// only the pack changes and the entity id stays the same, the existing object is kept.
		/// </summary>
		protected bool HandleViewExhistance(bool isActive, int entityPack, int entityId) {
			if(isActive && entityPack != -1 && entityId != -1) {
				if(viewObject == null || spriteView == null || spriteView.EntityId != entityId) {
					SetupViewObject(entityPack, entityId);
				}
			}
			if(!isActive || entityPack == -1 || entityId == -1) {
				DestroyViewObject();
				return false;
			}

			return true;
		}
		
		internal bool TryInstantiating(in SubItemModel subItem) {
			var isActive = subItem.IsActive;
			return HandleViewExhistance(isActive, subItem.pack, subItem.entityType);
		}

		private void SetupViewObject(int entityPack, int entityId) {
			if(viewObject != null) {
				DestroyViewObject();
			}
			viewObject = new GameObject(ContentPacks.Get(entityPack).GetEntity(entityId).Name);
			// Passing false for worldPositionStays keeps the local transform, so positions set
			// later are relative to the camera positioner.
			viewObject.transform.SetParent(GameView.CameraPossitioner, false);

			spriteView = new SpriteView(entityPack, entityId, viewObject);
		}
		
		internal void DestroyViewObject() {
			if(viewObject == null && spriteView == null) {
				return;
			}
			Object.Destroy(viewObject);
			viewObject = null;
			spriteView = null;
		}

		protected void UpdateSprite(int animationId, int currentFrame, bool flip = false, int paletteLine = -1) {
			spriteView.UpdateSprite(animationId, currentFrame, flip, paletteLine);
		}
	}
}
