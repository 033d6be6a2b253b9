namespace Sor2NewEra.Gameplay
{

  /// <summary>
  /// Signal's UpdateMove_0024 for ModeId_2-3 (Distance Activation / Arcade).
  /// Checks if any player is within activation distance; if so it activates the enemy (mode=0, modeTimer=20) else waits facing the given direction.
  /// </summary>
  public class SignalDistanceActivationController : IEnemyMoveController
  {
    public static void CheckDistanceActivation(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller, bool facingRight = false)
    {
      ref GameModel game = ref frameInfo.EditableGameState;
      ref CharacterModel character = ref enemy.characterModel;
      ref ItemModel item = ref character.itemModel;
      ref SubItemModel subItem = ref item.subItemModel;

      if (controller.CheckHitsAndGrabs(frameInfo, ref character))
        return;

      // Once the enemy's screen-adjusted x is at least 64, activation waits for a player within 64
      // horizontally. Below that, the enemy activates at once.
      if (game.cameraPosition.x + (item.position.x >> 16) >= 64)
      {
        EnemyController.CheckDistanceData distances = new EnemyController.CheckDistanceData();
        if (!controller.CheckDistanceToPlayers(ref game, ref enemy, ref distances, false) || distances.distance_d2_d3.x > 64)
        {
          // While waiting, the enemy ignores walls and is kept facing the given direction.
          enemy.enemyStatus.SetFlag(EnemyStatus.b4_IgnoreWalls, true);
          subItem.IsFacingRight = facingRight;
          return;
        }
      }

      enemy.mode = 0;
      enemy.modeTimer = 20;
      subItem.objectMode = 2;
    }

    public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
    {
      CheckDistanceActivation(frameInfo, ref enemy, controller, true);
    }
  }
}
