using UnityEngine;

namespace Sor2NewEra.Gameplay
{
	/// <summary>
	/// Move controller for one ninja state; its members live elsewhere.
	/// </summary>
	public class NinjaController_1BFD6 : IEnemyMoveController
	{
		/// <summary>
		/// Armed leap (mode 58): velocity is the launch, lastAttackedCharacterId the sideways push added
		/// each frame (mirrored for the facing), and gravity a quarter pixel per frame. The leap hits
		/// whoever it crosses and ends on landing.
		/// </summary>
		public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
		{
			ref CharacterModel character = ref enemy.characterModel;
			ref ItemModel item = ref character.itemModel;
			if (controller.CheckBeingHit(frameInfo, ref character))
			{
				return;
			}
			item.velocity2.x = item.velocity.x;
			item.velocity.x += character.lastAttackedCharacterId;
			item.velocity3.y += item.velocity.y;
			item.velocity.y += 16384;
			controller.CheckHittingEntities_4FB2(frameInfo, ref character, true, false, false);
			if (item.velocity3.y < 0)
			{
				return;
			}
			item.velocity3.y = 0;
			item.velocity = IntVector2Model.zero;
			character.lastAttackedCharacterId = -1;
			NinjaController_1BDA6.ReturnToStanding_1BBB4(ref enemy);
		}
	}
}
