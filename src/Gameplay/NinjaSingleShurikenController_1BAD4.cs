/*
 * Runs the ninja's single shuriken throw. On animation frame 14 it takes a free item slot and
 * configures a shuriken there. The shuriken starts at an offset from the ninja, flies toward his
 * facing and records him as its thrower. loc_1BAF0 then either ends the throw when the animation
 * is over or checks hits.
 */
using UnityEngine;

namespace Sor2NewEra.Gameplay
{
	public class NinjaSingleShurikenController_1BAD4 : IEnemyMoveController
	{
		public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
		{
			GameController ctrl = frameInfo.Controller;
			ref GameModel game = ref frameInfo.EditableGameState;

			ref CharacterModel enemyCharacter = ref enemy.characterModel;
			ref ItemModel enemyItem = ref enemyCharacter.itemModel;
			ref SubItemModel enemySub = ref enemyItem.subItemModel;

			if (controller.CheckHitsAndGrabs(frameInfo, ref enemyCharacter))
			{
				return;
			}

			// If this is not the release frame, or no slot is free, the throw animation continues
			// without a shuriken.
			if (enemySub.currentAnimationFrameProgress != 14)
			{
				loc_1BAF0(frameInfo, ref enemy, controller);
				return;
			}

			int newItemId = ctrl.GetFreeItemSlot_10F6C(ref game);
			if (newItemId < 0)
			{
				loc_1BAF0(frameInfo, ref enemy, controller);
				return;
			}

			void Predicate(ref GameModel game, ref ItemModel item)
			{
                ref SubItemModel sub = ref item.subItemModel;
                sub.pack = ContentPacks.OriginalPackHash;
                sub.entityType = 11;
            }
			game.ActOnItem(newItemId, Predicate);

			controller.CopyPosition_10FC8(ref game, ref enemyItem, newItemId, new IntVector2Model(-54 << 16, -59 << 16));

			// Copied into plain locals because local functions cannot capture ref locals.
			bool isFacingRight = enemySub.IsFacingRight;
			int objectIndex = enemySub.objectIndex;
			void Predicate2(ref GameModel game, ref ItemModel item)
			{
				ref SubItemModel sub = ref item.subItemModel;

				item.status4.SetFlag(ObjectStatus4.b1_EffectPlayersOnly);
				sub.SetAnimation(AnimationId.i64_NinjaShuriken, isFacingRight);
				sub.objectMode = 34;
				const int DefaultCollisionBoxSize = 8;
				item.CollisionBox = new(){rect = new IntRect2Model(){ width = DefaultCollisionBoxSize, height = DefaultCollisionBoxSize}, depth = DefaultCollisionBoxSize};
				item.customDamage_28 = 16;
				// 1 << 19 is 8 px per frame in 16.16, and it is negated to fly right. 1 << 14 is
				// 0.25 px per frame vertically.
				item.velocity.x = -1 << 19;
				item.velocity.y = 1 << 14;
				if(isFacingRight)
					item.velocity.x = -item.velocity.x;

				// Moves any pending velocity3.x into both the logical and the screen position,
				// then clears it.
				item.position.x += item.velocity3.x;
				sub.screenPosition.x += item.velocity3.x;
				item.velocity3.x = 0;
				// 60 is the flight count that NinjaShurikenMovementController_1BBD0 decrements
				// while the shuriken is airborne.
				item.custom_52 = 60;

				// heldItemId stores the thrower's object index.
				item.heldItemId = objectIndex;
			}
			game.ActOnItem(newItemId, Predicate2);

			int enemyId = enemySub.objectIndex;
			frameInfo.Schedule(() => new AudioEffect(enemyId, ContentPacks.OriginalPackHash, "SE4", AudioEffect.Channel.sfx), delay: 0);
			loc_1BAF0(frameInfo, ref enemy, controller);
		}

		/// <summary>
		/// Ends the throw by standing the ninja up once the animation is over. Until then, it
		/// checks hits each frame.
		/// </summary>
		private void loc_1BAF0(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
		{
			ref CharacterModel enemyCharacter = ref enemy.characterModel;
			if (enemyCharacter.itemModel.subItemModel.IsAnimationOver())
			{
				NinjaController_1BDA6.ReturnToStanding_1BBB4(ref enemy);
				return;
			}
			controller.CheckHittingEntities_4FB2(frameInfo, ref enemyCharacter, true, false, false);
		}
	}
}
