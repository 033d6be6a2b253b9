namespace Sor2NewEra.Gameplay
{

  /// <summary>
  /// Signal's UpdateMove_0027 for ModeId_7 (Slide).
  /// Signal slides while the slide animation plays, hitting anything in its way,
  /// then returns to a standing state with a short random timer.
  /// </summary>
  public class SignalSlideController : IEnemyMoveController
  {
    public void UpdateMove(IUpdateFrameControllableInfo frameInfo, ref EnemyModel enemy, EnemyController controller)
    {
      ref GameModel game = ref frameInfo.EditableGameState;
      ref CharacterModel character = ref enemy.characterModel;
      ref ItemModel item = ref character.itemModel;
      ref SubItemModel subItem = ref item.subItemModel;

      if (controller.CheckGrabsAndHits(frameInfo, ref character))
        return;

      // During hit pause the slide freezes entirely, including the animation-end check.
      if (item.hitPauseTimer != 0)
      {
        item.hitPauseTimer--;
        return;
      }

      if (subItem.IsAnimationOver())
      {
        item.velocity2.x = 0;
        enemy.mode = 9;
        enemy.movementSpeed = 16;
        EnemyController.CheckDistanceData distances = new EnemyController.CheckDistanceData();
        controller.CheckDistanceToPlayers(ref game, ref enemy, ref distances, false);
        // After sliding, the enemy walks in direction 4 if the target is above and 0 otherwise,
        // for 25 frames plus a random amount.
        enemy.movingDinrection = distances.isTargetAbove_d1_1 ? 4 : 0;
        enemy.modeTimer = 25 + game.GetRandomValue_2(20);
        subItem.SetAnimation(AnimationId.i0_Standing);
        subItem.objectMode = 2;
        return;
      }

      // The slide moves and hits only in animation progress 24 to 53.
      if (subItem.currentAnimationFrameProgress < 24 || subItem.currentAnimationFrameProgress >= 54)
        return;

      // Apply velocity and acceleration
      item.velocity2.x += item.velocity.x;
      // Acceleration is applied after the position-velocity update, so it takes effect on the next
      // frame.
      item.velocity.x += item.velocity.y;

      controller.CheckHittingEntities_4FB2(frameInfo, ref character, true, false, false);
    }
  }
}
