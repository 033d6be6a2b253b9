/*
 * Moves Jet sideways at velocity.x each frame until his screen x reaches 384. He then becomes a
 * vulnerable enemy heading for his target, and a music change is scheduled.
 */
namespace Sor2NewEra.Gameplay
{
	public class JetController_1A904 : IEnemyMoveController
	{
		public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
		{
			ref GameModel editableGameState = ref frameInfo.EditableGameState;
			ref ItemModel ptr = ref enemy.characterModel.itemModel;
			ref SubItemModel subItemModel = ref ptr.subItemModel;
			ptr.velocity2.x = ptr.velocity.x;
			// Screen x is the whole-pixel position (position.x >> 16) plus cameraPosition.x; below
			// 384 he keeps moving.
			if ((ptr.position.x >> 16) + editableGameState.cameraPosition.x < 384)
			{
				return;
			}
			subItemModel.customZOrder = 0;
			subItemModel.objectMode = ObjectMode.i2_GoingTowardsTarget;
			subItemModel.SetAnimation(AnimationId.i0_Standing);
			FlagUtilities.SetFlag<ObjectStatus1>(ref ptr.status1, ObjectStatus1.b7_Vulnerable, true);
			FlagUtilities.SetFlag<EnemyStatus>(ref enemy.enemyStatus, EnemyStatus.b0_IsExecutingAnEnemyMove, false);
			// A MusicEffect from the original pack is scheduled with delay 0 as the entrance ends.
			frameInfo.Schedule(() => new MusicEffect(ContentPacks.OriginalPackHash, "M2", true), 0);
		}
	}
}
