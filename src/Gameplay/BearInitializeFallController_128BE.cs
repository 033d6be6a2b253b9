using UnityEngine;

namespace Sor2NewEra.Gameplay
{
    public partial class BearInitializeFallController_128BE : IEnemyMoveController
    {
	/// <summary>
	/// Forwards to the static Update so other controllers can run the same fall step directly.
	/// </summary>
	public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
	{
		Update(frameInfo, ref enemy, controller);
	}

	/// <summary>
	/// Holds the bear hidden above the screen until a player is within 64 horizontally (or he is
	/// left of the screen), then shows him and starts the fall of mode 42 (Barbon: 50, Abadede: 52) from rest.
	/// </summary>
	public static void Update(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, int fallMode = 42)
	{
		ref GameModel game = ref frameInfo.EditableGameState;
		ref ItemModel enemyItem = ref enemy.characterModel.itemModel;
		ref SubItemModel enemySubItem = ref enemyItem.subItemModel;
		EnemyController.CheckDistanceData data = default;
		bool hasTarget = controller.CheckDistanceToPlayers(ref game, ref enemy, ref data, false);
		if (game.cameraPosition.x + (enemyItem.position.x >> 16) >= 0 && (!hasTarget || data.distance_d2_d3.x > 64))
		{
			FlagUtilities.SetFlag(ref enemy.enemyStatus, EnemyStatus.b4_IgnoreWalls, true);
			return;
		}
		enemySubItem.IsFacingRight = data.isTargetToTheRight_d1_0;
		FlagUtilities.SetFlag(ref enemy.enemyStatus, EnemyStatus.b0_IsExecutingAnEnemyMove, false);
		enemySubItem.ignoreRendering = false;
		enemySubItem.objectMode = fallMode;
		enemySubItem.SetAnimation(AnimationId.i1E_FallingFromSky);
		enemyItem.velocity = IntVector2Model.zero;
	}
    }
}
