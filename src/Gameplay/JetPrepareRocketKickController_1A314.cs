
namespace Sor2NewEra.Gameplay
{
	/// <summary>
	/// Controller with no per-frame behaviour of its own.
	/// </summary>
	public class JetPrepareRocketKickController_1A314 : IEnemyMoveController
	{
		/// <summary>
		/// Hovers while the wind-up animation plays, then launches the rocket kick (mode 32) at 3
		/// px per frame for at most 40 frames.
		/// </summary>
		public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
		{
			ref ItemModel itemModel = ref enemy.characterModel.itemModel;
			ref SubItemModel subItemModel = ref itemModel.subItemModel;
			if (controller.CheckHitsAndGrabs(frameInfo, ref enemy.characterModel))
			{
				return;
			}
			JetController_1A77E.Hover_1A060(frameInfo, ref enemy, controller);
			if (!subItemModel.IsAnimationOver())
			{
				return;
			}
			enemy.modeTimer = 40;
			itemModel.velocity.x = 196608;
			subItemModel.SetAnimation(0x2E);
			subItemModel.objectMode = 32;
			int objectIndex = subItemModel.objectIndex;
			frameInfo.Schedule(() => new AudioEffect(objectIndex, ContentPacks.OriginalPackHash, "SE27", AudioEffect.Channel.sfx, false), 0);
		}
	}
}
