namespace Sor2NewEra.Gameplay
{

  /// <summary>
  /// Signal's UpdateMove_002B for ModeId_0B (Jump-In Activation).
  /// Checks if any player is within 64px; if so, it activates the enemy (sets it falling and in jumping animation).
  /// If not, it stays hidden.
  /// </summary>
  public class SignalJumpInActivationController : IEnemyMoveController
  {
    public static void CheckJumpIn(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
    {
      ref GameModel game = ref frameInfo.EditableGameState;
      ref ItemModel item = ref enemy.characterModel.itemModel;
      ref SubItemModel subItem = ref item.subItemModel;

      // Uses the same gate as distance activation: the screen x threshold and the 64-pixel
      // horizontal range.
      if (game.cameraPosition.x + (item.position.x >> 16) >= 64)
      {
        EnemyController.CheckDistanceData distances = new EnemyController.CheckDistanceData();
        if (!controller.CheckDistanceToPlayers(ref game, ref enemy, ref distances, false) || distances.distance_d2_d3.x > 64)
        {
          // The enemy stays unrendered until a player comes near.
          subItem.ignoreRendering = true;
          return;
        }
      }

      subItem.ignoreRendering = false;
      enemy.enemyStatus.SetFlag(EnemyStatus.b0_IsExecutingAnEnemyMove, false);
      // Values are in 16.16 fixed point: a vertical speed of -0x38 pixels per frame, with
      // velocity.y at -4, which is used as an acceleration elsewhere.
      item.velocity3.y = -0x380000;
      item.velocity.y = -0x40000;
      subItem.SetAnimation(AnimationId.i6_Falling);
      subItem.objectMode = 34;
    }

    public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
    {
      CheckJumpIn(frameInfo, ref enemy, controller);
    }
  }
}
